/// <summary>
/// Unit variant of the spawn button. init hides an optional ManaImage child. drawToColorInXSeconds
/// uses the global time planner to repaint the tinted images to a given color after a given number
/// of seconds.
/// </summary>
public class SpawnUnitButton : SpawnButton {
	private float _coldDown;
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _numUnits;
	
	// Color to restore after a temporary change due to new spells/spawns
	private UnityEngine.Color _colorSaved;

	public override void init(int index, AttackItem atkItem){
		base.init(index, atkItem);

		if(transform.Find("ManaImage") != null) {
			transform.Find("ManaImage").gameObject.SetActive(false);
		}
	}

	public override void doAction() {
	}
	
	public override void setSelected(bool selected) {
		base.setSelected(selected);
	}
	
	public virtual void changeInNumUnits(AttackItem ui){}

	// Temporary color draw for unit button
	public void drawToColorInXSeconds (UnityEngine.Color color, float seconds) {
		// Only one pending color is kept: a second call before the first timer fires overwrites
		// it, so both timers paint the latest color.
		_colorSaved = color;
		
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID (), seconds, new InvokeTimeFinish (drawToColorSaved), seconds);			
	}
	
	public void drawToColorSaved () {
		drawColor (_colorSaved);
	}
		
	public void setSpriteAbility(UnityEngine.Sprite sprite){

	}

	public void setSpriteUnselect(UnityEngine.Sprite sprite){
		
	}	
}
