/// <summary>
/// Spell variant of the spawn button. In replays init hides the mana image, the amount text and
/// downImage. Each time a background sprite is set, the background is shrunk to 90 percent of its
/// size.
/// </summary>
public class SpawnSpellButton : SpawnButton {
	public override void init(int index, AttackItem atkItem){
		base.init(index, atkItem);

		if(SingletonMono<SceneManager>.Instance.isReplay()){
			transform.Find("ManaImage").gameObject.SetActive(false);
			_textAmount.gameObject.SetActive(false);
			transform.Find("downImage").gameObject.SetActive(false);
		}
	}

	public override void setBackroundSprite(UnityEngine.Sprite sprite) {
		base.setBackroundSprite (sprite);

		//hack to scale image correctly (canvasMultiple(2) * 0.45)
		UnityEngine.RectTransform bgImage = transform.Find("WhiteImage").GetComponent<UnityEngine.RectTransform>();
		bgImage.sizeDelta *= 0.9f;
	}

	public override void doAction() {
		UnityEngine.Debug.Log("spell");
	}
}
