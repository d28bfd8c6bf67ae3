/*
 * All GUI element thouls extends this class
 * when they want to manage the active state depending on the scene
 *
 * this script adds the ability to you to toggle visibility
 * based on the actual scene;
 * just add the scene that you want to see
 */

using UnityEngine;
using System.Collections.Generic;



public class GUISceneActivation : MonoBehaviour
{

    public List<EScene> _whereActive;
    public bool inQuest = false;
    //On Awake, register to the event OnBattleMapSceneWasLoaded
    virtual protected void Awake()
    {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneLoaded;
    }

    //Called when the scene is loaded, also at the first load.
    virtual public void sceneLoaded(GameScene gameScene)
    {
        if (SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            return;
        }
        gameObject.SetActive(showInCurrentScene());
    }

    //true if we have to show this gui in the current scene
    virtual protected bool showInCurrentScene()
    {
        bool ret = false;
        EScene scene = SingletonMono<SceneManager>.Instance.getCurScene().sceneType;
        ret = _whereActive.Contains(scene);
        return ret;
    }

    //The object will be deleted
    virtual protected void OnDestroy()
    {
        if (GameApplication.reLoading || GameApplication.quitting)
        {//reloadingApp
            return;
        }
        if (SingletonMono<SceneManager>.Instance != null)
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneLoaded;
        }
    }
}
