/*
 * Parses small inline CSV tables into a private Row model to check how BaseModel fills level rows
 * and reads quoted cells. It then loads the shipped tables through LoadCSVAssetsTask and checks
 * four kinds of lookup: by name, by TID and level, to the next level, and by index.
 */
using System;
using Prot2D.Loading;
using UnityEngine;
using Xunit;

// The game data tables: BaseModel's CSV text rules that the shipped files rely on, and lookups answered from those files.
public class DataTests
{
    public DataTests() { EngineLoop.Reset(); }

    // A table of its own, so that parsing inline text leaves the game's tables as loaded.
    [Serializable]
    public class Row : BaseModel<Row>
    {
        public string Name;
        public TID TID;
        public int Cost;
        public string Text;
    }

    [Fact]
    public void laterLevelRowsTakeTheirEmptyCellsFromTheNamesFirstRow()
    {
        // The first line names the columns and the second gives their types. A row with an empty
        // Name is the next level of the name above, and it copies its empty cells from that name's
        // first row. So Wall level 2 keeps its TID and text and takes cost 100, while Mine gets
        // levels 2 and 3, with level 3 fully copied. Asking for a level past the last gives back
        // the first row.
        BaseModel<Row>.workWithData(
            "Name,TID,Cost,Text,Unread\n" +
            "string,enum,int,string,int\n" +
            "Wall,TID_BUILDING_WALL,50,stone wall,1\n" +
            ",,100,,\n" +
            "Mine,TID_BUILDING_GOLD_MINE,10,gold mine,\n" +
            ",,20,,\n" +
            ",,,,\n", false);

        Row wall2 = BaseModel<Row>.FindByName("Wall", 2);
        Assert.Equal(new object[] { 2, TID.TID_BUILDING_WALL, 100, "stone wall" }, new object[] { wall2.Level, wall2.TID, wall2.Cost, wall2.Text });
        Row mine3 = BaseModel<Row>.getByTID(TID.TID_BUILDING_GOLD_MINE, 3);
        Assert.Equal(new object[] { 3, "Mine", 10, "gold mine" }, new object[] { mine3.Level, mine3.Name, mine3.Cost, mine3.Text });
        Assert.Equal(3, BaseModel<Row>.getLevelCount(TID.TID_BUILDING_GOLD_MINE));
        Assert.Same(BaseModel<Row>.FindByName("Wall", 1), BaseModel<Row>.FindByName("Wall", 5));
    }

    [Fact]
    public void quotedCellsKeepTheirCommasAndLineBreaks()
    {
        // With the second argument true, a quoted cell keeps its commas and line breaks and loses
        // its quotes.
        BaseModel<Row>.workWithData(
            "Name,Text\n" +
            "string,string\n" +
            "Hint,\"Drag it, then confirm.\"\n" +
            "Finish,\"Now the village is yours.\nBuild, train, and raid!\"\n" +
            "Plain,no quotes\n", true);

        Assert.Equal("Drag it, then confirm.", BaseModel<Row>.FindByName("Hint").Text);
        Assert.Equal("Now the village is yours.\nBuild, train, and raid!", BaseModel<Row>.FindByName("Finish").Text);
        Assert.Equal("no quotes", BaseModel<Row>.FindByName("Plain").Text);
    }

    [Fact]
    public void theShippedTablesLoadAndAnswerEachKindOfLookup()
    {
        StartGameFlow flow = new GameObject("StartGameFlow").AddComponent<StartGameFlow>();
        // The flow is disabled so that its own updates don't run. The task is stepped here until
        // it stops doing, for at most 100 frames.
        flow.enabled = false;
        LoadCSVAssetsTask load = new LoadCSVAssetsTask(flow, null, null);
        load.execute();
        for (int i = 0; i < 100 && load.isDoing(); i++) EngineLoop.Step();
        Assert.Equal(Prot2D.Loading.Task.State.ReadyToComplete, load.state);

        Assert.Equal(10, GlobalsModel.FindByName("ATTACK_ENERGY_GEM_COST").NumberValue);

        BuildingModel storage2 = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_GOLD_STORAGE, 2);
        Assert.Equal(new object[] { 2, 750, "Gold" }, new object[] { storage2.Level, storage2.BuildCost, storage2.BuildResource });
        BuildingModel storage3 = storage2.getNextLevel(TID.TID_BUILDING_GOLD_STORAGE);
        Assert.Equal(new object[] { 3, 1500 }, new object[] { storage3.Level, storage3.BuildCost });
        Assert.Null(storage3.getNextLevel(TID.TID_BUILDING_GOLD_STORAGE));

        Assert.Equal(new Color(40 / 255f, 80 / 255f, 200 / 255f), ClanFlagModel.getColor(2));
        Assert.Equal("Keeps the gold your mines produce, safe from most raiders.", storage2.getDescription());
    }
}
