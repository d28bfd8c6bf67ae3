/*
 * Translates a TID to its paired TID through a static dictionary built on first use from every
 * table row, and returns the input unchanged when the TID has no pair.
 */
using System.Collections.Generic;

public class HeroVirtualTableModel : BaseModel<HeroVirtualTableModel> {
	public static Dictionary<TID, TID> virtualTable;
	public static bool initialized = false;

	public string Name;
	public string Is;

	private static void initializeTable() {
		HeroVirtualTableModel[] models = HeroVirtualTableModel.getAllExcelRows();
		virtualTable = new Dictionary<TID, TID>(models.Length);

		for (int i = 0; i < models.Length; i++) {
			TID key = ParseUtils.parseEnum<TID>(models[i].Name, TID.TID_NONE);
			TID value = ParseUtils.parseEnum<TID>(models[i].Is, TID.TID_NONE);

			// Bi-directional "virtual" TID enum mapping:
			virtualTable[key] = value;
			// Storing the reverse entry lets one dictionary serve both lookups: a row mapping A to
			// B makes genKeyOf(A) give B and individualKeyOf(B) give A, so the two methods perform
			// the same lookup.
			virtualTable[value] = key;
		}

		initialized = true;
	}

	public static TID genKeyOf(TID individualKey) {
		if (!initialized) {
			initializeTable();
		}

		TID genKey;
		if (virtualTable.TryGetValue(individualKey, out genKey))
			return genKey;
		return individualKey;
	}

	public static TID individualKeyOf(TID genKey) {
		if (!initialized) {
			initializeTable();
		}
		
		TID individualKey;
		if (virtualTable.TryGetValue(genKey, out individualKey))
			return individualKey;
		return genKey;
	}
}
