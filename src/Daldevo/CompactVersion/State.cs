/*
 * Names two drag states, DragOff as 0 and DragOn as 1.
 */
#pragma warning disable 109,114



namespace Daldevo.CompactVersion {
	public enum State {
		DragOff = 0,
		DragOn = 1,
	}
}
