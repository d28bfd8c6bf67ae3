/*
 * Fills the army tab of the attack summary dialog with one reusable element per army camp unit,
 * equipped hero and equipped spell, and drives the energy panel shown beside them. Active reads
 * the main player, lays out attack units and then monsters in the troop list, then heroes and
 * spells. Each list reuses existing child elements by position and instantiates PrefabRef only
 * when it runs out of children. GUIArmyEnergyComplement shows the energy count and switches
 * between full and refilling views. It keeps an energy listener registered only while energy is
 * not full, and removes it on change, hide, finish-now and disable.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class GUIArmyContent : SummaryTabContent {

	public override GUIAttackSummaryDialog.SummaryTab SummaryTab { get { return GUIAttackSummaryDialog.SummaryTab.Army; } }

	public const GUIAttackSummaryDialog.SummaryTab SummaryTabID = GUIAttackSummaryDialog.SummaryTab.Army;

	public GameObject PrefabRef;
	public Transform TroopsScrollContent;
	public Transform HeroesScrollContent;
	public Transform SpellsScrollContent;

	/// <summary>
	/// Main player, refreshed on every Active call and read by the three Init methods, so they must
	/// run after it is set.
	/// </summary>
	private Player p;

	public GUIArmyEnergyComplement Energy;
	
	public override void Active() {
		base.Active();
		p = Singleton<DataPersistent>.Instance.getMainPlayer();

		int count = 0;
		// Monsters continue from the slot index where the attack units stopped, so both kinds
		// share TroopsScrollContent with attack units first; e.g. 3 attack camps and 2 monster
		// camps fill slots 0 to 4.
		count = InitUnits(count, "Attack", TroopsScrollContent);
		InitUnits(count, "Monster", TroopsScrollContent);
		
		InitHeroes();
		
		InitSpells();
		
		Energy.Parent = this;
		Energy.updateData();
	}
	
	public override void Inactive() {
		base.Inactive();
	}
	
	/// <summary>
	/// Creates or refreshes one element per army camp whose unit type matches typeStr, starting at
	/// slot childCount. A slot equal to parent.childCount means no child exists yet, so a new
	/// prefab is instantiated and parented. Returns the next free slot; e.g. starting at 0 with 4
	/// children and 5 matches, it reuses slots 0 to 3, creates the fifth and returns 5.
	/// </summary>
	private int InitUnits(int childCount, string typeStr, Transform parent) {
		List<DefenseArmy> da = p.getEntitties().getAllBuildingsByType<DefenseArmy>(TID.TID_BUILDING_ARMY_CAMP);
		for (int i = 0; i < da.Count; i++) {
			int id = da[i].getID();
			UnitModel um = da[i].getUnitModel();
			AttackInfoElementEquiped element = null;
			if (um.UnitType == typeStr) {
				if (childCount == parent.childCount) {
					element = Instantiate(PrefabRef).AddComponent<AttackInfoElementEquiped>();
					element.transform.SetParent(parent);
				} else {
					element = parent.GetChild(childCount).GetComponent<AttackInfoElementEquiped>();
				}
				childCount++;
				// The camp's own ID is passed, so the element's later housing and level lookups
				// use that camp.
				element.Init(um, id, this);
			}
		}
		return childCount;
	}
	
	private void InitHeroes() {
		HeroAltar ha = p.getEntitties().getBuildingByType<HeroAltar>(TID.TID_BUILDING_HERO_ALTAR);
		// Without a hero altar the whole hero list is hidden and no element is built.
		if(ha==null) {
			HeroesScrollContent.gameObject.SetActive(false);
			return;
		}
		
		HerosEquipped heroesEquiped = p.getHerosEquipped();
		
		List<TID> heroes = heroesEquiped.getHeroes();
		// j counts only filled slots, so empty hero slots (TID.NONE) leave no gap in the list.
		int j = 0;
		for (int i = 0; i < heroes.Count; i++) {
			if (heroes[i] != TID.NONE) {
				AttackInfoElementEquiped element;
				if (j == HeroesScrollContent.childCount) {
					element = Instantiate(PrefabRef).AddComponent<AttackInfoElementEquiped>();
					element.transform.SetParent(HeroesScrollContent);
				} else {
					element = HeroesScrollContent.GetChild(j).GetComponent<AttackInfoElementEquiped>();
				}
				j++;
				
				UnitModel model = BaseModel<UnitModel>.getByTID(heroes[i]);
				// Every hero element is tied to the altar's ID rather than to a building of its
				// own.
				element.Init(model, ha.getID(), this);

			}
		}
		
	}
	
	private void InitSpells() {
		SpellHouse sh = p.getEntitties().getBuildingByType<SpellHouse>(TID.TID_BUILDING_SPELL_HOUSE);
		// Same pattern as InitHeroes: with no spell house the spell list is hidden, and empty
		// spell slots are skipped below.
		if(sh==null) {
			SpellsScrollContent.gameObject.SetActive(false);
			return;
		}
		
		SpellEquipped se = p.getSpellEquipped();
		
		List<TID> spells = se.getSpells();
		int j = 0;
		for (int i = 0; i < spells.Count; i++) {
			if (spells[i] != TID.NONE) {
				AttackInfoElementEquiped element;
				if (j == SpellsScrollContent.childCount) {
					element = Instantiate(PrefabRef).AddComponent<AttackInfoElementEquiped>();
					element.transform.SetParent(SpellsScrollContent);
				} else {
					element = SpellsScrollContent.GetChild(j).GetComponent<AttackInfoElementEquiped>();
				}
				j++;
				
				SpellModel model = BaseModel<SpellModel>.getByTID(spells[i]);
				element.Init(model, sh.getID(), this);
			}
		}
	}
}

/// <summary>
/// Energy readout and refill controls for the army tab; Parent must be set before hide runs, since
/// hide closes Parent's dialog.
/// </summary>
public class GUIArmyEnergyComplement : MonoBehaviour {

	public GUIArmyContent Parent { get; set; }

	public GUIAttackEnergyFullContent FullContent;
	public GUIAttackEnergyNotFullContent NotFullContent;

	public TextMeshProUGUI AmountCapacityText;
	public TextMeshProUGUI AmountCapacityText2;
	public TextMeshProUGUI NoMoreAttackEnergyText;

	private void Awake()
	{
		// Only the components are disabled here; updateData picks the visible view by toggling its
		// GameObject.
		FullContent.enabled = false;
		NotFullContent.enabled = false;
	}

	private void OnDisable()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		// Drops the energy listener when the panel is disabled, so onEnergyChange does not run for
		// a hidden panel.
		if (player != null) player.getResourceManager().removeListener(EResource.ENERGY, onEnergyChange);
	}

	public virtual void updateData() {
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		EnergySystem es = player.getEnergySystem();
		ResourceManager rm = player.getResourceManager();
		// Both labels get the same text, e.g. "3/5" for 3 current and 5 max energy.
		AmountCapacityText.text =
		AmountCapacityText2.text = rm.getCurrentValue(EResource.ENERGY) + "/" + rm.getMaxValue(EResource.ENERGY);


		FullContent.gameObject.SetActive(es.isFull());
		NotFullContent.gameObject.SetActive(!es.isFull());
		
		if (es.isFull()) {
			FullContent.updateData();
		} else {
			NotFullContent.Parent2 = this;
			NotFullContent.updateData();
			// Removing before adding keeps repeated updateData calls from registering the handler
			// twice.
			rm.removeListener(EResource.ENERGY, onEnergyChange);
			rm.addListener(EResource.ENERGY, onEnergyChange);
		}
	}

	/// <summary>
	/// On any energy change the listener is dropped and the refilling view disposed, then
	/// updateData rebuilds the panel and registers again only if energy is still not full.
	/// </summary>
	private void onEnergyChange(int current, int max) {
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResourceManager rm = player.getResourceManager();
		rm.removeListener(EResource.ENERGY, onEnergyChange);
		NotFullContent.Dispose();
		updateData();
	}
	
	public void hide() {
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResourceManager rm = player.getResourceManager();
		rm.removeListener(EResource.ENERGY, onEnergyChange);
		// Parent.Parent is the dialog holding the army tab, so this closes the whole dialog.
		Parent.Parent.hide();
	}

	public void FinishNow() {
		Player p = Singleton<DataPersistent>.Instance.getMainPlayer();
		EnergySystem es = p.getEnergySystem();
		int cost = es.getCostToFinishNow();
		// spendGems reports whether the gems were paid; only then is the refill completed.
		if (SingletonMono<GUIManager>.Instance.spendGems(cost)) {
			ResourceManager rm = p.getResourceManager();
			rm.removeListener(EResource.ENERGY, onEnergyChange);
			es.FinishNow ();
			string title = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_FINISH_NOW_ENERGY);
			SingletonMono<BothGUIManager>.Instance.showMessage (title, Color.white);
			Locator.getEffectSys().playEffect("GUIButtonEffect");
			Locator.getEffectSys().playEffect ("TrainingFinished");
		} else {
			// When the gems cannot be paid, a CampaignScene object, if one exists, is sent back;
			// in both cases the dialog is hidden below.
			GameObject campaignScene = GameObject.Find ("CampaignScene");
			if (campaignScene != null) {
				campaignScene.GetComponent<CampaignScene> ().back ();
			}
		}
		hide ();
	}
}
