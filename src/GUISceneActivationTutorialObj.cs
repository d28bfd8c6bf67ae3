using UnityEngine;
using UnityEngine.UI;
using EvtaDor.Tutorial;

public class GUISceneActivationTutorialObj : GUISceneActivation
{	
	protected override void Awake ()
	{
		base.Awake ();
	}

	public override void sceneLoaded (GameScene gameScene)
	{
		base.sceneLoaded (gameScene);
		if(!SingletonMono<GameInfo>.Instance.playingTutorial) // no hay tutorial en curso, eliminar la pantalla
		{
			GameObject.Destroy(this.gameObject);
		}
	}
}
