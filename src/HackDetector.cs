/*
 * Starts three anti-cheat detectors, each reporting to OnHackDetected, which only sets the _isHack
 * flag. Start then checks for a fixed list of files that the code treats as signs of a jailbroken
 * device. The file check stops at the first path that exists, shows that path in a message and
 * leaves the flag set.
 */
using System.IO;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HackDetector : MonoBehaviour
{
    /// <summary>
    /// Set by any detector callback or a found file; nothing here clears it.
    /// </summary>
    private bool _isHack;

    private void Start()
    {
        ObscuredCheatingDetector.StartDetection(OnHackDetected);
        InjectionDetector.StartDetection(OnHackDetected);
        SpeedHackDetector.StartDetection(OnHackDetected);
        
        checkJailBroken();
    }

    private void obscuredCheatingDetector()
    {
        SingletonMono<BothGUIManager>.Instance.showMessage("obscuredCheatingDetector", Color.white);
    }
    
    private void injectionDetector()
    {
        SingletonMono<BothGUIManager>.Instance.showMessage("injectionDetector: ", Color.white);
    }

    private void speedHackDetector()
    {
        SingletonMono<BothGUIManager>.Instance.showMessage("speedHackDetector", Color.white);
    }

    private void checkJailBroken()
    {
        IsJailBroken();
    }

    private void OnHackDetected()
    {
        hackDetectedReload();
    }

    public void hackDetectedReload()
    {
        _isHack = true;
    }
    
    private void hackDetectedJailBreakNotSupported()
    {
        string stringHeader = TextModel.findByNameAndReplaceLbs(TID.TID_JAILBREAK_DETECTED_HEADER);
        string stringDescription = TextModel.findByNameAndReplaceLbs(TID.TID_JAILBREAK_DETECTED);
        string labelAccept = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_RELOAD);
        // Builds a dialog from localized header, description and accept label, with reloadGame as
        // the accept action.
        SingletonMono<ModalPanel>.Instance.Choice(
            true,
            stringHeader, 
            stringDescription,
            labelAccept,
            reloadGame, 
            false);
    }

    private void reloadGame()
    {
    }
    
    public void IsJailBroken()
    {
        string[] paths =
        {
            "/Applications/Cydia.app",
            "/private/var/lib/cydia",
            "/private/var/tmp/cydia.log",
            "/System/Library/LaunchDaemons/com.saurik.Cydia.Startup.plist",
            "/Applications/FakeCarrier.app",
            "/Applications/SBSettings.app",
            "/Applications/WinterBoard.app"
        };
        
        // The flag is tested first, so if a detector has already fired, no files are checked;
        // otherwise the loop stops at the first existing path.
        for (int i = 0; !_isHack && i < paths.Length; i++)
        {
            _isHack = File.Exists(paths[i]);
            if (_isHack)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(paths[i]+ " JAILBRAKE APP", Color.white);
            }
        }
    }
}
