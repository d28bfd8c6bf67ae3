/*
 * Attack summary dialog with one tab content per SummaryTab. Menu selection switches which content
 * is active. Open picks the starting tab, enables tabs according to which buildings exist, and
 * resets the drag pointer.
 */
using System;
using UnityEngine;

public class GUIAttackSummaryDialog : GUIDialogContent {

	public enum SummaryTab{ Army, Troops, Spells, Beasts, Heroes };

	public GUITabMenu menu;

	private SummaryTabContent[] contents;

	public int DraggingId { get; set; }
	public int OpenWithTab { get; set; }
	
	private void Awake() {
		menu.OnSelectedChanged += Menu_OnSelectedChanged;
		contents = GetComponentsInChildren<SummaryTabContent>();
		// Sorting by SummaryTab makes each array index equal its enum value, which the menu
		// indices rely on.
		Array.Sort<SummaryTabContent>(contents, (x, y) => x.SummaryTab.CompareTo(y.SummaryTab));
		for (int i = 0; i < contents.Length; i++) {
			contents[i].Parent = this;
			contents[i].Inactive();
		}
	}
	
	private void Menu_OnSelectedChanged(int index) {
		// menu.Selected is treated as the tab being left.
		int last = menu.Selected;
		contents[last].Inactive();
		contents[index].Active();
	}
	
	public void Open(SummaryTab tab) {
		// A pending OpenWithTab overrides the requested tab and is then cleared to -1; its default
		// of 0 selects Army.
		if(OpenWithTab!=-1) {
			tab = (SummaryTab)OpenWithTab;
			OpenWithTab = -1;
		}
		if(menu.Selected == (int)tab) {
			contents[menu.Selected].Active();
		}
		else {
			menu.Select((int)tab);
		}
		PlayerEntities pe = Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties();
		Building spellHouse = pe.getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);
		bool isThereSpellFactory = spellHouse != null && !spellHouse.getController().isCreating();
		Building beastiary = pe.getBuildingByTID(TID.TID_BUILDING_BEASTIARY);
		bool isThereBeastiary = beastiary != null && !beastiary.getController().isCreating();
		Building ha = pe.getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR);
		bool isThereHeroAltar = ha != null && !ha.getController().isCreating();
		
		// Indices 2 to 4 are Spells, Beasts and Heroes, each enabled only when its building exists
		// and is not under construction.
		menu.ActivateTab(2, isThereSpellFactory);
		menu.ActivateTab(3, isThereBeastiary);
		menu.ActivateTab(4, isThereHeroAltar);
		DraggingId = int.MaxValue;
	}
	
	protected override void updateData() {
		Open(SummaryTab.Army);
	}

	public override void hide () {
		base.hide ();
		contents[menu.Selected].Inactive();
	}
}
