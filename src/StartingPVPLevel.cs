/*
 * A developer button that asks for a level number. On send, it wipes saved data and asks the
 * client to start that player-versus-player level, reloading the application when the request
 * succeeds. Separately, it listens for the loading flow to finish. Unless the form was opened, it
 * then destroys its own object twenty seconds later.
 */
using UnityEngine;
using System.Text;

public class StartingPVPLevel : MonoBehaviour
{
    /// <summary>
    /// Used only to build the hint that is logged when the typed text is not an integer.
    /// </summary>
    public int[] playerLvls = new int[] { 1, 5, 10, 15, 20, 25, 30, 35 }; // DOESN'T CHANGE!! It is hardCoded in game code!


    private bool showForm = false;

    private string myText = string.Empty;

    private float destroyTime;
    private bool loadCompleted;

    private void OnGUI()
    {
        if (!showForm)
        {
            if (GUI.Button(new Rect(100, 0, 100, 20), "Start Level"))
            {
                showForm = true;
            }
        }
        else
        {
            myText = GUI.TextField(new Rect(100, 0, 50, 20), myText);
            if (GUI.Button(new Rect(150, 0, 50, 20), "Send"))
            {
                int intMyText = 0;

                // Any integer is sent as typed. Text such as "abc" instead logs "Levels available:
                // 1, 5, 10, 15, 20, 25, 30, 35, ".
                if (int.TryParse(myText, out intMyText))
                {
                    Singleton<SaveSys>.Instance.deleteAll();
                    Prot2D.Game.Client.startingPVPLevel(intMyText, onActionComplete);
                    // Disabling stops both OnGUI and Update, so the self-destruct countdown no
                    // longer runs afterwards.
                    this.enabled = false;
                }
                else
                {
                    StringBuilder auxStrBuilder = new StringBuilder();
                    auxStrBuilder.Append("Levels available: ");

                    for (int i = 0; i < playerLvls.Length; ++i)
                    {
                        auxStrBuilder.Append(playerLvls[i]).Append(", ");
                    }

                    Debug.LogError(auxStrBuilder.ToString());
                }
            }
        }
    }

    private void Start()
    {
        // Needs a scene object named StartGameFlow that carries that component.
        GameObject.Find("StartGameFlow").GetComponent<Prot2D.Loading.StartGameFlow>().OnTaskCountChanged += HandleOnTaskCountChanged;
    }

    void HandleOnTaskCountChanged(short taskDone, short taskTotal)
    {
        // Runs when every loading task is done, arming a 20-second countdown.
        if (taskDone == taskTotal)
        {
            this.destroyTime = 20;
            this.loadCompleted = true;
        }
    }

    private void onActionComplete(Prot2D.Game.ClientAction ca)
    {
        if (ca.success())
        {
            SingletonMono<GameApplication>.Instance.doReload();
        }
        else
        {
            Debug.Log("Error: " + ca.Response.Metadata.StatusCode);
        }
    }

    private void Update()
    {
        // Opening the form pauses the countdown, so the button stays alive while it is being used.
        if (this.loadCompleted && !showForm)
        {
            this.destroyTime -= Time.deltaTime;
            if (this.destroyTime < 0)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
