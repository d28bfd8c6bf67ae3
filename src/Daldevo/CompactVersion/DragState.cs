/*
 * Names three drag states: none, over a valid spawn position, or over an invalid one.
 */
#pragma warning disable 109,114



namespace Daldevo.CompactVersion {
	public enum DragState {
		None = 0,
		ValidSpawnPos = 1,
		InvalidSpawnPos = 2,
	}
}
