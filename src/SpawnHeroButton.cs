/// <summary>
/// Hero variant of the unit button. init also finds the WhiteImage background and the HPBar, hides
/// the bar, and sets the icon from the unit model for the item's TID and level. While a hero unit
/// is tracked, each hit-point change refills the bar. A drop to zero or below removes the listener,
/// stops the flickering, hides the bar and greys the button. flickeringOn starts three endless
/// pulse actions, and finishFlickering stops all three together. OnDestroy unsubscribes the spawn
/// handler and the unit handlers.
/// </summary>
public class SpawnHeroButton : SpawnUnitButton {
	private UnityEngine.UI.Image _hpBarImage;

	private UnityEngine.UI.Image _bgImage;

	private Unit _unit;

	private UnityEngine.GameObject _hpObject;

	private UnityEngine.Color disableColor = UnityEngine.Color.grey;

	private bool heroTransforms;

	/// <summary>
	/// Base init must run first, because it sets _unitImage, which setSprite at the end of this
	/// method writes to.
	/// </summary>
	public override void init(int index, AttackItem atkItem) {
		base.init (index, atkItem);
		_bgImage 	= transform.Find("WhiteImage").GetComponent<UnityEngine.UI.Image>();
		_hpBarImage = transform.Find("HPBar/Fill").GetComponent<UnityEngine.UI.Image>();
		_hpObject = transform.Find("HPBar").gameObject;
		_hpObject.SetActive(false);

		TID idType = atkItem.getTID();
		int level = atkItem.getLevel();

		UnitModel unitModel = BaseModel<UnitModel>.getByTID(idType, level);
		UnityEngine.Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(unitModel.IconExportName);
		this.setSprite(sprite);
	}
	
	/// <summary>
	/// Left empty so hero buttons ignore changes in unit count.
	/// </summary>
	public override void changeInNumUnits(AttackItem ui) {
	}
	
	// When a hero is killed will transform back into original unit, this method handles that hero transformation cycle and death events 
	private void HandleOnStateChanged(BattleMapGameEntity.Status state) {
		// On the disabled status it stops watching this unit's state and waits for the next
		// post-spawn event, whose unit onSpawn then tracks.
		if (state == BattleMapGameEntity.Status.disabled) {
			BattleMapGameEntity.UnitPostSpawnEvent += this.onSpawn;
			_unit.OnStateChanged -= this.HandleOnStateChanged; 
		}
	}

	private void onSpawn(Unit u) {
		// Unsubscribes from the spawn event at once, so only one spawned unit is taken. It then
		// moves the HP listener from the old unit to the new one.
		BattleMapGameEntity.UnitPostSpawnEvent -= this.onSpawn;
		_unit.OnHitPointsChanged -= this.onHPChanged; 

		_unit = u;
		_unit.OnHitPointsChanged += this.onHPChanged;
		heroTransforms = false;
	}
	
	public void flickeringOn () {

		//add new animation
		float delay = 0.3f;
		UnityEngine.UI.Image image;

		Cocos2D.CCScaleTo scaleit = new Cocos2D.CCScaleTo(delay, 1.025f);
		Cocos2D.CCScaleTo scaleit2 = new Cocos2D.CCScaleTo(delay, 1f);
		Cocos2D.CCSequence sequence = new Cocos2D.CCSequence(scaleit, scaleit2);
		
		Cocos2D.CCRepeatForever forever = new Cocos2D.CCRepeatForever(sequence);
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction(forever, transform, false);

		// Each image's tint alternates between its current color darkened by 0.3 and that same
		// color, taking 0.3 s each way; the color read now is the one restored.
		float scale = 0.3f;

		//color to BG image
		image = _bgImage;
		
		UnityEngine.Color prevColor = image.color;
		
		Cocos2D.CCTintTo tintit = new Cocos2D.CCTintTo (delay, prevColor.makeColorDarker (scale));
		Cocos2D.CCTintTo tintit2 = new Cocos2D.CCTintTo(delay, prevColor);
		sequence = new Cocos2D.CCSequence (tintit, tintit2);
		
		forever = new Cocos2D.CCRepeatForever(sequence);
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction(forever, image, false);

		//color to Unit image
		image = _unitImage;
		
		prevColor = _unitImage.color;
		
		tintit = new Cocos2D.CCTintTo (delay, prevColor.makeColorDarker (scale));
		tintit2 = new Cocos2D.CCTintTo(delay, prevColor);
		sequence = new Cocos2D.CCSequence (tintit, tintit2);
		
		forever = new Cocos2D.CCRepeatForever(sequence);
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction(forever, image, false);
	}

	private void onHPChanged (int curHP, int maxHP){
		
		if (curHP <= 0) {
			unitDied();
		} else {
			// For 150 of 200 HP the fill is 0.75; the cast to float keeps the division from
			// truncating to 0.
			_hpBarImage.fillAmount = (float)curHP/maxHP;
		}
	}

	void unitDied(){
		_unit.OnHitPointsChanged -= this.onHPChanged;
		_unit = null ;

		finishFlickering();
		_hpObject.SetActive(false);
		disableButton ();		
	}

	public void finishFlickering () {
		// Clears every action on the three targets used by flickeringOn, not only the pulses, and
		// then resets the scale.
		Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget (transform);
		Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget (_bgImage);
		Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget (_unitImage);

		//for some reason, after the action is finished I still getting a smaller scale...
		transform.localScale = UnityEngine.Vector3.one;
	}

	/// <summary>
	/// Unlike the base version this does not check _enable, so it always repaints and stops the
	/// flickering, and it leaves the amount text color unchanged.
	/// </summary>
	public override void disableButton(){
		this._enable = false;
		drawColor(disableColor);
		finishFlickering ();
	}
	public override void checkItemStateChanged(){
	}

	private void drawColorBackground(UnityEngine.Color color){
		_bgImage.color = color;
	}

	void OnDestroy () {
		BattleMapGameEntity.UnitPostSpawnEvent -= this.onSpawn;
		if (_unit != null) {
			_unit.OnHitPointsChanged -= this.onHPChanged;
			
			if (heroTransforms) {
				_unit.OnStateChanged -= this.HandleOnStateChanged; 
			}
		}
	}
}
