/*
 * A serializable quest record with only public fields. MinCount, MaxCount and SelectionWeight are
 * stored as plain values with no checks here.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class QuestModel : BaseModel<QuestModel>
{
	public string Name;
	public TID TID;
	public int MinCount;
	public int MaxCount;
	public string QuestDescription;
	public bool RequiresBeastiary;
	public bool RequiresHeroAltar;
	public bool RequiresSpellHouse;
	public string IconExportName;
	public int SelectionWeight;
	public bool WinBattleRequired;
}
