/// <summary>
/// Shows attack progress as stars and a destroyed percentage. init runs from Start but can also be
/// called earlier. Outside scout scenes it runs once: it resets the text, hides all stars,
/// registers with the attack GUI manager and, in attack scenes with _setPos set, moves itself above
/// the HeroesScroll/List panel. Stars are shown cumulatively, and each one pops once when it is
/// first shown if scaleStars is set.
/// </summary>
public class StarsCounter : UnityEngine.MonoBehaviour {
	public bool _setPos;

	public float _offset;

	public TMPro.TextMeshProUGUI pcDestroyedText;
	
	public UnityEngine.UI.Image[] _stars;
	
	TMPro.TextMeshProUGUI _reward1;
	TMPro.TextMeshProUGUI _reward2;
	TMPro.TextMeshProUGUI _reward3;
	
	UnityEngine.UI.Image _bar;
	
	private bool _initialized;

	public bool scaleStars;

	// Use this for initialization
	void Start () {
		init ();
	}

	public void init() {
		// The scout check comes before the _initialized guard, so a scout scene hides the object
		// even after an earlier init.
		if(SingletonMono<SceneManager>.Instance.isScout()) {
			gameObject.SetActive(false);
			return;
		}
		if(_initialized)
			return;

		pcDestroyedText.text = "00%";
		for(int j = 0; j < _stars.Length; j++) {
			_stars[j].gameObject.SetActive(false);
		}
		
		SingletonMono<AttackGUIManager>.Instance.setStarCounter(this);
		_initialized = true;

		if(SingletonMono<SceneManager>.Instance.isAttack() && _setPos) {
			UnityEngine.Transform trans = UnityEngine.GameObject.Find("HeroesScroll/List").transform;
			// The Y position is the list's world Y, plus its height scaled by lossyScale, plus
			// _offset scaled the same way.
			float scroll = trans.transform.position.y + trans.GetComponent<UnityEngine.RectTransform>().sizeDelta.y * trans.transform.lossyScale.y +
				trans.transform.lossyScale.y * _offset;
			transform.position = new UnityEngine.Vector3(transform.position.x, scroll, transform.position.z);
		}
	}

	public void updateData(int stars, float percentageDestroyed) {
		updateStars(stars);

		updatePercentageDestroyed(percentageDestroyed);

	}
	
	public void updateStars(int stars) {
		// stars must not exceed _stars.Length. A lower count never hides stars that are already
		// shown.
		for(int j = 0; j < stars; j++) {
			enableStar(_stars[j]);
		}
	}

	private void enableStar(UnityEngine.UI.Image starToEnable) {
		if(starToEnable.gameObject.activeSelf) {
			return;
		}
		starToEnable.gameObject.SetActive(true);
		if(scaleStars) {
			Cocos2D.CCFiniteTimeAction scaleTo1 = new Cocos2D.CCScaleTo(0.1f, 1.5f, 1.5f);
			Cocos2D.CCFiniteTimeAction scaleTo2 = new Cocos2D.CCScaleTo(0.1f, 1f, 1f);
			
			Cocos2D.CCSequence actionSequence = new Cocos2D.CCSequence(scaleTo1, scaleTo2);
			Singleton<Cocos2D.CCActionManager>.Instance.AddAction(actionSequence, starToEnable.transform, false);
		}
	}

	public void updatePercentageDestroyed(float percentageDestroyed) {
		// percentageDestroyed is a fraction: 0.456 rounds to 46 and shows "46%".
		int intPercentageDestroyed = (UnityEngine.Mathf.RoundToInt(percentageDestroyed * 100));

		System.Text.StringBuilder sb = Utils.sharedSB;
		// Utils.sharedSB is shared, so its length is reset before the text is built.
		sb.Length = 0;
		pcDestroyedText.text = sb.Append(intPercentageDestroyed).Append("%").ToString();
		
	}
}
