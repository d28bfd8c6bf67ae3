/// <summary>
/// Base button for attack items. init binds the button to an AttackItem, looks up its child images
/// and texts by name, and sets enabled to false so Unity stops calling this component's frame
/// callbacks. Selection, sprites, texts and level are set from outside through the setters.
/// disableButton and enableButton switch between a grey look and a white look, and both are guarded
/// by _enable so repeated calls do nothing. Subclasses override init, doAction, setSelected,
/// disableButton and checkItemStateChanged to add their own behaviour.
/// </summary>
public class SpawnButton : UnityEngine.MonoBehaviour {
	protected UnityEngine.UI.Image _selectionImage;    //image that enable and disable to show who is selected

	protected UnityEngine.UI.Image _unitImage;
	protected TMPro.TextMeshProUGUI _textAmount;
	protected TMPro.TextMeshProUGUI _levelText;
	protected int _index;    //button index
	protected bool _selected;

    protected UnityEngine.Sprite _normalSprite; 

	protected AttackItem _attackItem;

	protected bool _enable = true;

	private float _durationScale = 0.1f;

	public virtual void init(int index, AttackItem atkItem){
		_attackItem = atkItem;

		UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();

		button.onClick.AddListener(() => {
			click();
		}
		                           );

		// In a replay the button is neither enabled nor interactable, so clicks are not delivered.
		button.enabled = button.interactable = !SingletonMono<SceneManager>.Instance.isReplay();

		// SelectionImage, UnitImage and LevelText are required children. Only Text is optional, so
		// _textAmount is null when that child is missing.
		_selectionImage = transform.Find("SelectionImage") .GetComponent<UnityEngine.UI.Image>();
		
		_unitImage = transform.Find("UnitImage") .GetComponent<UnityEngine.UI.Image>();

		UnityEngine.Transform textAmount = transform.Find("Text");
		if(textAmount != null) {
			_textAmount = textAmount.GetComponent<TMPro.TextMeshProUGUI>();
		}
		_levelText = transform.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>();
		_levelText.text = string.Empty;

		_index = index;

		// Disables only this component's frame callbacks; the GameObject and its Button stay
		// active.
		this.enabled = false;

	}

	public void drawColorToIcon(UnityEngine.Color color){
		_unitImage.color = color;
	}

	public void drawColor(UnityEngine.Color color){
		// Tints every Image on this object and its children, except those named SelectionImage,
		// Fill or BG, which keep their colors.
		UnityEngine.UI.Image[] images = GetComponentsInChildren<UnityEngine.UI.Image>();
		foreach(UnityEngine.UI.Image i in images) {
			if(i.name.CompareTo("SelectionImage") == 0 ||
			        i.name.CompareTo("Fill") == 0 ||
				i.name.CompareTo("BG") == 0)
				continue;

			i.color = color;
		}
	}

	public void click(){

	}

	public  virtual void doAction() {

	}

	public int getIndex(){
		return _index;
	}

	public bool isSelected(){
		return _selected;
	}

	/**
	 * Called by the Attack Manager
	 **/
	public virtual void setSelected(bool selected) {
		_selectionImage.transform.gameObject.SetActive (selected);
		_selected = selected;
	}

	public virtual void setBackroundSprite(UnityEngine.Sprite sprite) {
		// With a null sprite the WhiteImage child is hidden rather than cleared.
		UnityEngine.UI.Image image = transform.Find("WhiteImage") .GetComponent<UnityEngine.UI.Image>();

		if( sprite != null) {
			image.sprite = sprite;
		}
		else {
			image.gameObject.SetActive(false);
		}
	}

	/**
	 * Called By the Attack Manager to set the sprite depending if is Selected or not
	 **/
	public void setSelectedSprite(UnityEngine.Sprite sprite) {
		if(sprite != null) {
			_selectionImage.sprite = sprite;
			// SetNativeSize resizes the selection image to the new sprite's pixel size.
			_selectionImage.SetNativeSize();
		}
		else {
			_selectionImage.enabled = false;
		}
	}

	public void setSprite(UnityEngine.Sprite sprite) {
		// _normalSprite keeps the first non-null sprite passed; later calls never replace it.
		if( _normalSprite == null) {
			_normalSprite = sprite;
		}

		if(sprite != null){
			_unitImage.sprite = sprite;
		} else{
			_unitImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Needs the optional Text child, because _textAmount is used here without a null check.
	/// </summary>
	public virtual void setText(string text) {
		if(!string.IsNullOrEmpty(text)) {
			_textAmount.text = text;
		}
		else {
			_textAmount.text = string.Empty;
		}
	}

	/// <summary>
	/// A level of 0 or below clears the label. For level 7, onlyNumber shows "7"; otherwise the
	/// TID_UNIT_LEVEL_GUI text is shown with &lt;level&gt; replaced by 7.
	/// </summary>
	public virtual void setLevel(int level, bool onlyNumber = false) {
		if(level > 0) {
			if(onlyNumber) {
				_levelText.text = level.ToString();
			}
			else {
				System.Collections.Generic.KeyValuePair<string, string> replace = new System.Collections.Generic.KeyValuePair<string, string>("<level>", level.ToString());
				_levelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, replace);
			}
		}
		else {
			_levelText.text = string.Empty;
		}
	}

	public virtual void setTextColor(UnityEngine.Color color) {
		_textAmount.color = color;
	}

	/// <summary>
	/// Returns early when already disabled, so the grey tint and the red count are applied once per
	/// change from enabled to disabled.
	/// </summary>
	public virtual void disableButton() {
		if(!_enable) 
			return;

		_enable = false;

		drawColor(UnityEngine.Color.grey);
		if(_textAmount != null){
			_textAmount.color = UnityEngine.Color.red;
		}
	}
	public void enableButton() {
		if(_enable)
			return;

		_enable = true;

		drawColor(UnityEngine.Color.white);

		if(_textAmount != null){
			_textAmount.color = UnityEngine.Color.white;
		}

		// Plays a pop on this transform: it scales to 1.5 over 0.1 s, then back to 1 over another
		// 0.1 s.
		Cocos2D.CCFiniteTimeAction scaleTo1 = new Cocos2D.CCScaleTo(_durationScale, 1.5f, 1.5f);
		Cocos2D.CCFiniteTimeAction scaleTo2 = new Cocos2D.CCScaleTo(_durationScale, 1f, 1f);

		Cocos2D.CCSequence _actionSequence = new Cocos2D.CCSequence(scaleTo1, scaleTo2);
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction(_actionSequence, this.transform, false);
	}

	public AttackItem getAttackItem() {
		return _attackItem;
	}

	public virtual void checkItemStateChanged(){

	}

}
