#pragma warning disable 109,114



namespace Daldevo.CompactVersion {
	public enum WLEventType {
		None = 0, //For Drag&UnitSelector, events used for this Base derivated type.
		
		Selected = 1,
		Unselected = 2,
		BeginDrag = 3,
		EndDrag = 4,
		DragPauseChange = 5,
		DragPauseOn = 6,
		DragPauseOff = 7,
		CancelDrag = 8,
		Spawn = 9,
		ItemChange = 10,
		AbilityApplied = 11,
	}
}
