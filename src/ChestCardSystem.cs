/*
 * Keeps the player's owned count for each card and decides what a chest contains.
 * openChest(ChestProperties) picks a probability model from the chest size and current league. It
 * then either fills fixed contents for early sequence chests, or runs the random pipeline: split
 * the card count across qualities, pick concrete cards, then turn overflow into dust.
 * finishOpenChest adds the net cards to _cardsAmounts, sends one AddCards command and raises
 * onOpenChest. _lastChestOpened is shared between the methods that prepare a chest and
 * openLastChest. Every count change goes through setCardsAmount or modifyCardsAmount, which raise
 * onCardChange.
 */
using Prot2D.Game;
using EvtaDor.Chests;
using EvtaDor.Quality;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using static GUIManager;

/* Quando a caixa é escolhida e aberta a lista de quantidades de cartas agora é
 * atualizada no objeto ChestCardSystem fazendo com que a quantidade de cartas atualizadas seja
 * refletida no display dentro da area de deckbuilding (gui) sem a necessidade
 * de fechar e abrir a area de deckbuilding novamente.
 */


public partial class ChestCardSystem
{
    /// <summary>
    /// Signature of onOpenChest; the handler gets the properties after their cards and dust have
    /// already been added to the owned counts.
    /// </summary>
    public delegate void OpenChestDelegate(ChestProperties chestProperties);
    /// <summary>
    /// Signature of onCardChange; currentCards is the new total for that card, not the amount
    /// added.
    /// </summary>
    public delegate void OnNumberCardChange(TID card, int currentCards);

    /// <summary>
    /// Raised as the last step of finishOpenChest, so listeners already see updated totals.
    /// </summary>
    public event OpenChestDelegate onOpenChest;
    /// <summary>
    /// Raised only by cancelOpenChest; nothing in this class changes state when it fires.
    /// </summary>
    public event GenericDelegates.VoidDelegate onCancelChest;
    /// <summary>
    /// Raised after every setCardsAmount and modifyCardsAmount call, including magic dust updates.
    /// </summary>
    public event OnNumberCardChange onCardChange;

    /// <summary>
    /// Sequence indices 0, 1 and 2 get scripted contents in openChest, but only while the main base
    /// level is 1 or lower; openFakeChest handles exactly these three indices.
    /// </summary>
    private const int FAKE_CHESTS = 3;

    /// <summary>
    /// Written by getChestFromSequence, openChest(QualityChest) and openChest(ChestProperties);
    /// read back by openLastChest and getLastChestOpened. Stays null until one of those writers
    /// runs.
    /// </summary>
    private ChestProperties _lastChestOpened;

    /// <summary>
    /// Mapping from tid to the number of copies of that tid
    /// the player has.
    /// </summary>
    private Dictionary<TID, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> _cardsAmounts;
    /// <summary>
    /// Taken from the player once at construction and used for research availability, levels and
    /// the card currently being researched.
    /// </summary>
    private ResearchInfo _researchInfo;
    /// <summary>
    /// Source of the current league, single chest controller, resource manager and replay system.
    /// </summary>
    private Player p;

    /// <summary>
    /// Starts with no cards; getCurrentCards reports 0 for any card not in the dictionary.
    /// </summary>
    public ChestCardSystem(Player p)
    {
        _cardsAmounts = new Dictionary<TID, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>();
        this.p = p;
        _researchInfo = p.getResearchInfo();
    }

    /// <summary>
    /// Expects a JSON object whose keys are integer card ids and whose values are counts, such as
    /// {"12": 5}. Each entry is parsed on its own, so a key that Convert.ToInt32 rejects is logged
    /// and skipped while the other entries still load. No handler can be subscribed while the
    /// constructor runs, so onCardChange reaches nobody here.
    /// </summary>
    public ChestCardSystem(JSONNode node, Player p) : this(p)
    {
        foreach (KeyValuePair<string, JSONNode> data in node.AsObject)
        {
            try
            {
                TID tid = (TID)Convert.ToInt32(data.Key);

                // Overwrites rather than adds, so a repeated id keeps the last value.
                setCardsAmount(tid, data.Value.AsInt);
            }
            catch (Exception e)
            {
                Debug.LogError("Error Parsing Chest TID " + e.ToString());
            }
        }
    }

    /// <summary>
    /// Open the normal chest
    /// </summary>
    public void openChest(QualityChest qualityChest)
    {
        // Only prepares _lastChestOpened and shows the chest dialog, asking it to open on its next
        // update. No cards are generated or granted in this method.
        LeaguesModel currentLeague = p.getLeagues().getCurrent();
        _lastChestOpened = new ChestProperties();
        _lastChestOpened.chestQuality = qualityChest.getQuality();
        _lastChestOpened.chestSize = qualityChest.getChestSize();

        // force first chest to be medios when in tutorial
        if(SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            // Replaces the size read from qualityChest before the model lookup below, so the
            // tutorial chest uses the Med probability row.
            _lastChestOpened.chestSize = EChestSizeType.Med.ToString();
        }
        
        _lastChestOpened.model = ChestProbabilityModel.getChestProbability(_lastChestOpened.chestSize, currentLeague.Name);

        GUIChestDialog dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(EDialogs.ChestDialog) as GUIChestDialog;
        dialog.openChestNextUpdateData(true);
        SingletonMono<GUIManager>.Instance.openDialog(EDialogs.ChestDialog);
    }

    /// <summary>
    /// Stores a chest taken from the chest sequence without opening it. Only NO_BONUS sets a size;
    /// for any other quality chestSize keeps whatever ChestProperties starts with, and the model
    /// lookup receives that value.
    /// </summary>
    public void getChestFromSequence(ChestSequenceQuality chestQuality, int index)
    {
        _lastChestOpened = new ChestProperties();
        _lastChestOpened.chestQuality = chestQuality;
        calculateChestSize(_lastChestOpened, index);

        LeaguesModel currentLeague = p.getLeagues().getCurrent();
        _lastChestOpened.model = ChestProbabilityModel.getChestProbability(_lastChestOpened.chestSize, currentLeague.Name);
    }

    private void calculateChestSize(ChestProperties chestProperties, int index)
    {
        // index must be a valid row of the sequence table; the DailyChest column holds the size
        // name.
        ChestSequenceModel[] rowChests = ChestSequenceModel.getAllExcelRows();
        switch (chestProperties.chestQuality)
        {
            case ChestSequenceQuality.NO_BONUS:
                chestProperties.chestSize = rowChests[index].DailyChest;
                break;
        }
    }

    /// <summary>
    /// Opens the last chest
    /// </summary>
    public void openLastChest()
    {
        // Passes a ChestProperties, so the openChest(ChestProperties) overload runs.
        // _lastChestOpened must already be set, because that overload reads its model and getBy
        // straight away.
        openChest(getLastChestOpened());
    }

	public void openChest(ChestProbabilityModel model)
	{
		// Because model is already set, openChest skips its own size-based lookup; size, quality
		// and getBy keep their ChestProperties starting values.
		ChestProperties temp = new ChestProperties ();
        temp.model = model;
		openChest (temp);
    }

	/// <summary>
	/// Opens the chest
	/// </summary>
	/// <param name="chestProperties">Chest properties.</param
    public void openChest(ChestProperties chestProperties, bool isBuyChest = false)
    {
        // Runs the full opening: resolve the model, fill contents, grant them, then record the
        // chest and claim it. The order matters, because finishOpenChest reads cardsChoosen and
        // fixDust that the earlier steps fill.
        LeaguesModel currentLeague = p.getLeagues().getCurrent();
        // Callers that supply a model (as openChest(ChestProbabilityModel) does) keep it;
        // otherwise it comes from chestSize and the current league name.
        if (chestProperties.model == null)
        {
            chestProperties.model = ChestProbabilityModel.getChestProbability(chestProperties.chestSize, currentLeague.Name);
        }

        // Scripted path check, traced: a Normal chest with main base level 1 and sequence index 2
        // goes to openFakeChest03. Index 3, or base level 2 at any index, falls through to the
        // random pipeline.
        bool normalChestWithNoBonus = false;
        if(chestProperties.getBy == EChestGetBy.Normal)
        {
            normalChestWithNoBonus = Singleton<BuildingManager>.Instance.getMainBaseLevel() <= 1;
            if(normalChestWithNoBonus)
            {
                int sequenceIndex = p.getSingleChestController().getSequenceIndex();
                normalChestWithNoBonus = sequenceIndex < FAKE_CHESTS;
                if(normalChestWithNoBonus)
                {
                    openFakeChest(chestProperties, sequenceIndex);
                }
            }
        }

        if (!normalChestWithNoBonus)
        {
            // Order is required: qualities fill itemsQualities and the candidate pools, card
            // picking turns those into cardsChoosen, and dust reads cardsChoosen.numberCards to
            // compute cardsToDust.
            calculateChestItemsQualities(chestProperties, currentLeague);
            calculateCardsInsideBox(chestProperties, currentLeague);            
            calculateDust(chestProperties, currentLeague, chestProperties.model.MagicDust);
        }
        
        // Cards are granted before the chest is recorded and claimed, so onOpenChest handlers
        // still see the previous _lastChestOpened.
        finishOpenChest(chestProperties);
        _lastChestOpened = chestProperties;

        // Only Normal chests opened outside the tutorial are claimed on the single chest
        // controller; Quest chests and tutorial chests are not.
        if (chestProperties.getBy == EChestGetBy.Normal && !SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            p.getSingleChestController().claim(chestProperties.chestQuality);
        }
    }

    /// <summary>
    /// Open the chest to be available in mobile
    /// </summary>
    /// <param name="chestProperties">Chest properties.</param>
    private void openFakeChest(ChestProperties chestProperties, int sequenceIndex)
    {
        // Four slots, one per quality index, as on the random path; finishOpenChest skips the
        // slots left null here.
        chestProperties.cardsChoosen = new ChestPropertiesItemsChoosen[4];
        if (SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            // The tutorial is checked first, so it overrides the sequence index.
            openFakeChestTutorial(chestProperties);
        }
        else if (sequenceIndex <= 0)
        {           
            // The three branches cover indices 0, 1 and 2; a negative index also lands here
            // because of <=.
            openFakeChest01(chestProperties);
        }
        else if(sequenceIndex <= 1)
        {
            openFakeChest02(chestProperties);
        }
        else if (sequenceIndex <= 2)
        {
            openFakeChest03(chestProperties);
        }        
    }

    /// <summary>
    /// Open Chest tutorial
    /// </summary>
    /// <param name="chestProperties"></param>
    private void openFakeChestTutorial(ChestProperties chestProperties)
    {
        // All three tutorial cards go into slot 0 whatever their rarity, since finishOpenChest
        // grants every slot the same way.
        ChestPropertiesItemsChoosen itemChoosen = new ChestPropertiesItemsChoosen();
        itemChoosen.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_PALADIN, 1), 5);
        itemChoosen.addUnitAndCardAmount(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1), 2);
        itemChoosen.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_ARCHER, 1), 1);
        // The scripted path never calls calculateDust, so the model's MagicDust is set as fixed
        // dust here; finishOpenChest adds it to TID_MAGIC_DUST.
        chestProperties.fixDust = chestProperties.model.MagicDust;
        chestProperties.cardsChoosen[0] = itemChoosen;
    }

    /// <summary>
    /// Open Chest 01
    /// </summary>
    /// <param name="chestProperties"></param>
    private void openFakeChest01(ChestProperties chestProperties)
    {
        ChestPropertiesItemsChoosen itemChoosen = new ChestPropertiesItemsChoosen();
        // Same shape as the tutorial chest: one slot holding 5 archers, 1 tank and 2 earthquake
        // spells.
        itemChoosen.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_ARCHER, 1), 5);
        itemChoosen.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_TANK, 1), 1);
        itemChoosen.addUnitAndCardAmount(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1), 2);
        chestProperties.fixDust = chestProperties.model.MagicDust;
        chestProperties.cardsChoosen[0] = itemChoosen;
    }

    /// <summary>
    /// Open Chest 02
    /// </summary>
    /// <param name="chestProperties"></param>
    private void openFakeChest02(ChestProperties chestProperties)
    {
        ChestPropertiesItemsChoosen itemChoosen = new ChestPropertiesItemsChoosen();
        // 3 earthquake spells and 1 tank, all in slot 0.
        itemChoosen.addUnitAndCardAmount(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, 1), 3);
        itemChoosen.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_TANK, 1), 1);
        chestProperties.cardsChoosen[0] = itemChoosen;
        chestProperties.fixDust = chestProperties.model.MagicDust;
    }

    /// <summary>
    /// Open Chest 03
    /// </summary>
    /// <param name="chestProperties"></param>
    private void openFakeChest03(ChestProperties chestProperties)
    {
        ChestPropertiesItemsChoosen itemChoosen = new ChestPropertiesItemsChoosen();
        // This chest uses two slots: heal spells in slot 0 and a footman in slot 1.
        itemChoosen.addUnitAndCardAmount(BaseModel<SpellModel>.getByTID(TID.TID_SPELL_HEAL, 1), 3);
        chestProperties.cardsChoosen[0] = itemChoosen;
        chestProperties.fixDust = chestProperties.model.MagicDust;

        ChestPropertiesItemsChoosen itemChoosen1 = new ChestPropertiesItemsChoosen();
        itemChoosen1.addUnitAndCardAmount(BaseModel<UnitModel>.getByTID(TID.TID_FOOTMAN, 1), 1);
        chestProperties.cardsChoosen[1] = itemChoosen1;
    }

    /// <summary>
    /// Open Quest chest
    /// </summary>
    public void openQuestChest(EQuality quality, LeaguesModel leagueModel)
    {        
        // Builds quest chest properties and hands them to the dialog instead of opening them here.
        // itemsQualities starts as four null slots, the candidate pools are computed now, and the
        // size comes from the league for the given quality. getBy is Quest, so a later openChest
        // on these properties skips the scripted path and the claim.
        ChestProperties chpro = new ChestProperties();
        chpro.itemsQualities = new ChestPropertiesItemsQualities[4];
        chpro.unitsCardsAndRemaining = calculateCardsAllPosiblesItems(leagueModel);
        chpro.chestSize = leagueModel.getChestSize(EvtaDor.Quality.Quality.@get(quality));
        chpro.getBy = EChestGetBy.Quest;
        chpro.chestQuestQuality = quality;
        chpro.model = ChestProbabilityModel.getChestProbability(chpro.chestSize, leagueModel.Name);

        GUIChestDialog dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(EDialogs.ChestDialog) as GUIChestDialog;
        // false here, unlike openChest(QualityChest), because the dialog receives the prepared
        // properties directly through createItemAndShowOpenChestScreen.
        dialog.openChestNextUpdateData(false);
        dialog.createItemAndShowOpenChestScreen(chpro);
        SingletonMono<GUIManager>.Instance.openDialog(EDialogs.ChestDialog);
    }

    /// <summary>
    /// Cancel open a chest state
    /// </summary>
    public void cancelOpenChest()
    {
        // Only notifies listeners; chest state and card counts are left as they are.
        if (onCancelChest != null)
        {
            onCancelChest();
        }
    }

    private void finishOpenChest(ChestProperties chestProperties)
    {
        // Collects everything the chest grants into one JSON object, so the server receives a
        // single AddCards command per chest.
        JSONNode jsonNode = new JSONClass();
        for (int i = 0; i < 4; ++i)
        {
            // Both the scripted and random paths allocate exactly four slots; empty ones stay null
            // and are skipped.
            if (chestProperties.cardsChoosen[i] == null)
                continue;

            int cardsLength = chestProperties.cardsChoosen[i].units.Count;
            for (int j = 0; j < cardsLength; j++)
            {
                // Net cards kept, for example numberCards 5 with cardsToDust 2 gives 3. Cards
                // turned to dust are not added, and a net count of 0 writes nothing for that card.
                int numberCardsChoosen = chestProperties.cardsChoosen[i].numberCards[j] - chestProperties.cardsChoosen[i].cardsToDust[j];
                if (numberCardsChoosen > 0)
                {
                    TID tid = chestProperties.cardsChoosen[i].units[j].getTID();
                    modifyCardsAmount(tid, numberCardsChoosen);
                    jsonNode[tid.ToStringAsInt()].AsInt = numberCardsChoosen;
                }
            }
            // Dust is added locally per slot even when totalDust is 0, which still raises
            // onCardChange for TID_MAGIC_DUST.
            modifyCardsAmount(TID.TID_MAGIC_DUST, chestProperties.cardsChoosen[i].totalDust);
            // A missing SimpleJSON key reads as 0, so the dust entry becomes a running total
            // across slots and fixDust.
            int magicDust = jsonNode[TID.TID_MAGIC_DUST.ToStringAsInt()].AsInt;
            jsonNode[TID.TID_MAGIC_DUST.ToStringAsInt()].AsInt = magicDust + chestProperties.cardsChoosen[i].totalDust;
        }

        modifyCardsAmount(TID.TID_MAGIC_DUST, chestProperties.fixDust);
        int dust = jsonNode[TID.TID_MAGIC_DUST.ToStringAsInt()].AsInt;
        jsonNode[TID.TID_MAGIC_DUST.ToStringAsInt()].AsInt = dust + chestProperties.fixDust;
        // Local counts are already updated before the command is sent; a failed send does not roll
        // them back.
        Client.sendCmd(CMD.AddCards, jsonNode.ToString());

        if (chestProperties.getBy == EChestGetBy.Quest)
        {
            LeaguesModel currentLeague = p.getLeagues().getCurrent();
            int gems = 0;
            p.getResourceManager().modifyCurrentValue(EResource.GEMS, gems);
            Client.sendCmd(CMD.AddResource, this, "0", "0", gems.ToString(), "0");
        }

        // Raised last, after counts and the server command, with the same properties object that
        // becomes _lastChestOpened.
        if (onOpenChest != null)
        {
            onOpenChest(chestProperties);
        }        
    }
    
    private void calculateChestItemsQualities(ChestProperties chestProperties, LeaguesModel leagueModel = null)
    {
        // Finds the first probability row whose League and ChestType both match; the loop
        // condition stops at the first match.
        ChestProbabilityModel chest = null;
        ChestProbabilityModel[] chests = ChestProbabilityModel.getAllExcelRows();
        for (int i = chests.Length, j = 0; chest == null && j < i; j++)
        {
            if (chests[j].League == leagueModel.Name && chests[j].ChestType == chestProperties.chestSize)
            {
                chest = chests[j];
            }
        }

        // With no matching row, itemsQualities is left as the caller set it and the candidate
        // pools are not rebuilt.
        if (chest == null)
        {
            return;
        }

        // uniqueElements is the number of distinct card types the chest may hold. The split step
        // spends one each time it opens a quality slot, and whatever is left goes to
        // calculateChestItemsQualitiesAssingUniqueElements.
        int uniqueElements = chest.UniqueElements;
        // Pools must exist before the split, because each quality's weight depends on its pool
        // size.
        calculateAllUnitsAndRemainingCards(chestProperties, leagueModel);
        calculateChestItemsQualitiesSplitCards(chestProperties, chest, ref uniqueElements);
        calculateChestItemsQualitiesAssingUniqueElements(chestProperties, chest, uniqueElements);
        calculateChestItemsQualitiesSecurityChecking(chestProperties);
    }

    private void calculateChestItemsQualitiesGuaranteeCards(ChestProperties chestProperties, ChestProbabilityModel chest, ref int uniqueElements)
    {
        if (chest.GuaranteeCommon > 0)
        {
            ChestPropertiesItemsQualities itemQuality = new ChestPropertiesItemsQualities(EQuality.Common, 1, chest.GuaranteeCommon);
            chestProperties.itemsQualities[0] = itemQuality;
            uniqueElements--;
        }

        if (chest.GuaranteeRare > 0)
        {
            ChestPropertiesItemsQualities itemQuality = new ChestPropertiesItemsQualities(EQuality.Rare, 1, chest.GuaranteeRare);
            chestProperties.itemsQualities[1] = itemQuality;
            uniqueElements--;
        }

        if (chest.GuaranteeEpic > 0)
        {
            ChestPropertiesItemsQualities itemQuality = new ChestPropertiesItemsQualities(EQuality.Epic, 1, chest.GuaranteeEpic);
            chestProperties.itemsQualities[2] = itemQuality;
            uniqueElements--;
        }
    }

    private void calculateChestItemsQualitiesSplitCards(ChestProperties chestProperties, ChestProbabilityModel chest, ref int uniqueElements)
    {
        // Splits chest.Cards cards across qualities by weight, where a weight is RarityFactor ×
        // pool size × chest factor. Caps are ceilings of each share. For example, weights 6, 3, 1,
        // 0 with 10 cards give caps 6, 3, 1, 0. An empty pool weighs 0 and is never chosen while
        // the total stays positive.
        int maxCards = chest.Cards;
        float selectedCommonCard, itemValue;
        float commonProbability = getProbabilityFor(EQuality.Common.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Common.ToString()].Count, chest.ChestCommonFactor);
        float rareProbability = getProbabilityFor(EQuality.Rare.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Rare.ToString()].Count, chest.ChestRareFactor);
        float epicProbability = getProbabilityFor(EQuality.Epic.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Epic.ToString()].Count, chest.ChestEpicFactor);
        float legendaryProbability = getProbabilityFor(EQuality.Legendary.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Legendary.ToString()].Count, chest.ChestLegendaryFactor);
        float totalPercentage = commonProbability + rareProbability + epicProbability + legendaryProbability;
        int countLimitCommon = Mathf.CeilToInt(maxCards * commonProbability / totalPercentage);
        int countLimitRare = Mathf.CeilToInt(maxCards * rareProbability / totalPercentage);
        int countLimitEpic = Mathf.CeilToInt(maxCards * epicProbability / totalPercentage);
        int countLimitLegendary = Mathf.CeilToInt(maxCards * legendaryProbability / totalPercentage);

        for (int i = 0; i < maxCards; i++)
        {
            // Random.value is in [0, 1], so itemValue spans 0 to totalPercentage; for example 0.75
            // × 10 = 7.5 passes the common test (≤ 6) and falls into rare (≤ 9).
            selectedCommonCard = UnityEngine.Random.value;
            itemValue = selectedCommonCard * totalPercentage;
            // Branches are tested in order, so a value on a shared boundary goes to the earlier
            // quality.
            if (itemValue >= 0 && itemValue <= commonProbability)
            {
                calculateChestItemsQualitiesSplitCardsAux(chestProperties, chest, ref uniqueElements, EQuality.Common, ref i, ref commonProbability, ref countLimitCommon, ref totalPercentage);
            }
            else if (itemValue >= commonProbability && itemValue <= rareProbability + commonProbability)
            {
                calculateChestItemsQualitiesSplitCardsAux(chestProperties, chest, ref uniqueElements, EQuality.Rare, ref i, ref rareProbability, ref countLimitRare, ref totalPercentage);
            }
            else if (itemValue >= rareProbability && itemValue <= epicProbability + rareProbability + commonProbability)
            {
                calculateChestItemsQualitiesSplitCardsAux(chestProperties, chest, ref uniqueElements, EQuality.Epic, ref i, ref epicProbability, ref countLimitEpic, ref totalPercentage);
            }
            else if (itemValue >= epicProbability && itemValue <= legendaryProbability + epicProbability + rareProbability + commonProbability)
            {
                calculateChestItemsQualitiesSplitCardsAux(chestProperties, chest, ref uniqueElements, EQuality.Legendary, ref i, ref legendaryProbability, ref countLimitLegendary, ref totalPercentage);
            }
        }
    }

    /// <summary>
    /// Adds one card to the slot at index (int)quality, so Common through Legendary map to slots
    /// 0–3. The first card of a quality opens the slot only while unique elements remain; later
    /// cards just raise numberCards. probability and totalPercentage are passed by ref so that
    /// zeroing a capped quality changes the caller's later draws.
    /// </summary>
    private void calculateChestItemsQualitiesSplitCardsAux(ChestProperties chestProperties, ChestProbabilityModel chest, ref int uniqueElements, EQuality quality, ref int i, ref float probability, ref int cap, ref float totalPercentage)
    {
        if (chestProperties.itemsQualities[(int)quality] == null)
        {
            if (uniqueElements > 0)
            {
                ChestPropertiesItemsQualities itemQuality = new ChestPropertiesItemsQualities(quality, 1, 1);
                chestProperties.itemsQualities[(int)quality] = itemQuality;
                uniqueElements--;
            }
        }
        else
        {
            chestProperties.itemsQualities[(int)quality].numberCards++;
        }

        // Once a slot reaches its cap, its weight is removed from the total. For example, with cap
        // 3 the third card stops further draws of that quality.
        if (chestProperties.itemsQualities[(int)quality] != null && chestProperties.itemsQualities[(int)quality].numberCards >= cap)
        {
            totalPercentage -= probability;
            probability = 0;
        }
    }
    
    /// <summary>
    /// Spends leftover unique elements by adding extra card types to slots that can hold them. Each
    /// loop pass consumes one element, whether or not a type is added.
    /// </summary>
    private void calculateChestItemsQualitiesAssingUniqueElements(ChestProperties chestProperties, ChestProbabilityModel chest, int uniqueElements)
    {
        // Iteration guard: after 10000 passes the method throws instead of looping on.
        int times = 10000;
        if(uniqueElements <= 0)
        {
            return;
        }		

		// Same weights as the split step, recomputed because the split zeroed its own local
		// copies.
		float commonProbability = getProbabilityFor(EQuality.Common.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Common.ToString()].Count, chest.ChestCommonFactor);
		float rareProbability = getProbabilityFor(EQuality.Rare.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Rare.ToString()].Count, chest.ChestRareFactor);
		float epicProbability = getProbabilityFor(EQuality.Epic.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Epic.ToString()].Count, chest.ChestEpicFactor);
		float legendaryProbability = getProbabilityFor(EQuality.Legendary.ToString(), chestProperties.unitsCardsAndRemaining[EQuality.Legendary.ToString()].Count, chest.ChestLegendaryFactor);		
		float totalPercentage = commonProbability + rareProbability + epicProbability + legendaryProbability;

		for(int i = 0; i < uniqueElements; i++)
		{
			float itemValue = UnityEngine.Random.value * totalPercentage;
            if (times-- < 0) throw new System.Exception("FIXME, infinite loop");

            if (itemValue >= 0 && itemValue <= commonProbability)
			{
                ChestPropertiesItemsQualities itemQualities = chestProperties.itemsQualities[0];
                // A slot can take another type only if it has more cards than types. For example,
                // numberCards 4 with numberTypeCards 1 passes (4 ≥ 2); otherwise the quality's
                // weight is removed so later passes skip it.
                if (itemQualities != null && itemQualities.numberCards >= itemQualities.numberTypeCards+1)
                {
                    itemQualities.numberTypeCards++;
                }
				else
				{
					totalPercentage -= commonProbability;
					commonProbability = 0;
				}
			}
            else if (itemValue >= commonProbability && itemValue <= rareProbability + commonProbability)
            {
                ChestPropertiesItemsQualities itemQualities = chestProperties.itemsQualities[1];
                if (itemQualities != null && itemQualities.numberCards >= itemQualities.numberTypeCards + 1)
                {
                    itemQualities.numberTypeCards++;
                }
                else
                {
                    totalPercentage -= rareProbability;
                    rareProbability = 0;
                }
            }
            else if (itemValue >= rareProbability + commonProbability && itemValue <= epicProbability + rareProbability + commonProbability)
            {
                ChestPropertiesItemsQualities itemQualities = chestProperties.itemsQualities[2];
                if (itemQualities != null && itemQualities.numberCards >= itemQualities.numberTypeCards + 1)
                {
                    itemQualities.numberTypeCards++;
                }
                else
                {
                    totalPercentage -= epicProbability;
                    epicProbability = 0;
                }
            }
            else if (itemValue >= epicProbability + rareProbability + commonProbability && itemValue <= legendaryProbability + epicProbability + rareProbability + commonProbability)
            {
                ChestPropertiesItemsQualities itemQualities = chestProperties.itemsQualities[3];
                if (itemQualities != null && itemQualities.numberCards >= itemQualities.numberTypeCards + 1)
                {
                    itemQualities.numberTypeCards++;
                }
                else
                {
                    totalPercentage -= legendaryProbability;
                    legendaryProbability = 0;
                }
            }
        }
    }

    /// <summary>
    /// Walks from legendary (3) down to common (0) and clamps each slot's type count to its pool
    /// size. The excess types move to the next lower slot, which is checked on the following pass,
    /// so the overflow can cascade. For example, epic types 3 with an epic pool of 1 gives
    /// difference −2: epic drops to 1 and rare gains 2.
    /// </summary>
    public void calculateChestItemsQualitiesSecurityChecking(ChestProperties chestProperties)
    {
        ChestPropertiesItemsQualities itemQuality;
        int totalPosibleCards, difference;
        for (int i = 3; i >= 0; i--)
        {
            itemQuality = chestProperties.itemsQualities[i];
            if(itemQuality != null)
            {
                totalPosibleCards = chestProperties.unitsCardsAndRemaining[((EQuality)i).ToString()].Count;
                difference = totalPosibleCards - itemQuality.numberTypeCards;
                if (difference < 0)
                {
                    chestProperties.itemsQualities[i].numberTypeCards += difference;
                    // At common, or when the lower slot is null, the excess types are simply
                    // dropped after the clamp.
                    if (i == 0 || chestProperties.itemsQualities[i - 1] == null)
                    {
                        continue;
                    }
                    chestProperties.itemsQualities[i - 1].numberTypeCards += -difference;
                    // Only an empty pool clamps types to 0; that slot's cards then move down, for
                    // example legendary with an empty pool hands all its cards to epic.
                    if (chestProperties.itemsQualities[i].numberTypeCards <= 0)
                    {
                        chestProperties.itemsQualities[i - 1].numberCards += chestProperties.itemsQualities[i].numberCards;
                        chestProperties.itemsQualities[i].numberCards = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the concrete cards for each quality slot, scales each chosen card's percentage by
    /// its slot's totalPercentage, then spreads the slot's card count over the chosen cards.
    /// </summary>
    private void calculateCardsInsideBox(ChestProperties chestProperties, LeaguesModel leagueModel)
    {
        calculateCardsInsideBoxGetTypeCards(chestProperties, leagueModel);

        ChestPropertiesItemsChoosen chestPropertiesItemsChoosen;
        for (int i = 0; i < chestProperties.itemsQualities.Length; i++)
        {
            if (chestProperties.itemsQualities[i] == null)
            {
                continue;
            }

            chestPropertiesItemsChoosen = chestProperties.cardsChoosen[i];
            if (chestPropertiesItemsChoosen == null || chestPropertiesItemsChoosen.units == null || chestPropertiesItemsChoosen.units.Count <= 0)
            {
                continue;
            }

            for (int j = chestPropertiesItemsChoosen.units.Count - 1; j >= 0; j--)
            {
                chestPropertiesItemsChoosen.percentage[j] /= chestPropertiesItemsChoosen.totalPercentage;
            }
        }

        calculateCardsInsideBoxSplitNumberCards(chestProperties);
    }

    /// <summary>
    /// Resets cardsChoosen, then picks numberTypeCards distinct cards per slot from that quality's
    /// pool. Picked entries are removed from chestProperties.unitsCardsAndRemaining itself, which
    /// prevents duplicates and changes the pools for any later reader. It relies on numberTypeCards
    /// being no larger than the pool, which the security check enforces.
    /// </summary>
    private void calculateCardsInsideBoxGetTypeCards(ChestProperties chestProperties, LeaguesModel leagueModel)
    {
        chestProperties.cardsChoosen = new ChestPropertiesItemsChoosen[4];

        List<ChestPropertiesCardsAndRemaining> unitCardsAndRemainingPerQuality;
        int probabilityNumberCards;
        float probability;

        for (int i = 0; i < chestProperties.itemsQualities.Length; i++)
        {
            if (chestProperties.itemsQualities[i] == null)
            {
                continue;
            }
            unitCardsAndRemainingPerQuality = chestProperties.unitsCardsAndRemaining[((EQuality)i).ToString()];
            if (unitCardsAndRemainingPerQuality.Count <= 0)
            {
                continue;
            }
            
            // Sorts by probability, highest first, so the entries tied at the top form a prefix.
            unitCardsAndRemainingPerQuality.Sort(sortByRemaining);

            for (int j = 0; j < chestProperties.itemsQualities[i].numberTypeCards; j++)
            {
                // Random.Range with int bounds excludes the maximum. With probabilities [2, 2, 1]
                // the prefix length is 2, so index 0 or 1 is picked with equal chance; a weight-1
                // card is drawn only after all weight-2 cards are gone.
                probabilityNumberCards = UnityEngine.Random.Range(0, getMaxIndexToChooseWinner(unitCardsAndRemainingPerQuality));
                probability = unitCardsAndRemainingPerQuality[probabilityNumberCards].probability;
                if (chestProperties.cardsChoosen[i] == null)
                {
                    chestProperties.cardsChoosen[i] = new ChestPropertiesItemsChoosen();
                }                
                chestProperties.cardsChoosen[i].addUnitAndPercentage(unitCardsAndRemainingPerQuality[probabilityNumberCards].commonModel, probability);
                unitCardsAndRemainingPerQuality.RemoveAt(probabilityNumberCards);
            }
        }
    }

    /// <summary>
    /// Returns the length of the leading run of equal probabilities in a sorted, non-empty list.
    /// [2, 2, 2] gives 3 and [2, 1] gives 1; an empty list throws on element 0.
    /// </summary>
    private int getMaxIndexToChooseWinner(List<ChestPropertiesCardsAndRemaining> unitCardsAndRemainingPerQuality)
    {
        int index = 0;
        float currentProb = unitCardsAndRemainingPerQuality[0].probability;
        for (int i = 1; i < unitCardsAndRemainingPerQuality.Count; i++)
        {
            if (currentProb == unitCardsAndRemainingPerQuality[i].probability)
            {
                index++;
            }
            else
            {
                return index + 1;
            }
        }
        return index + 1;
    }

    /// <summary>
    /// Descending comparison for List.Sort; equal probabilities compare as 0, and Sort does not
    /// preserve their order.
    /// </summary>
    private int sortByRemaining(ChestPropertiesCardsAndRemaining el1, ChestPropertiesCardsAndRemaining el2)
    {
        if (el1.probability > el2.probability)
        {
            return -1;
        }
        if (el1.probability < el2.probability)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// A slot with one card gets the slot's whole numberCards. Otherwise numberTypeCards cards are
    /// first subtracted from the slot's count, and the rest are dealt one at a time to a uniformly
    /// random chosen card. For example, 7 cards over 3 types deals 4 at random. This subtraction
    /// mutates itemsQualities as well.
    /// </summary>
    private void calculateCardsInsideBoxSplitNumberCards(ChestProperties chestProperties)
    {
        int cardsLength;
        for (int i = 0; i < 4; i++)
        {
            if (chestProperties.itemsQualities[i] == null)
            {
                continue;
            }

            cardsLength = chestProperties.cardsChoosen[i].units.Count;
            if (cardsLength == 1)
            {
                chestProperties.cardsChoosen[i].numberCards[0] += chestProperties.itemsQualities[i].numberCards;
            }
            else
            {
                chestProperties.itemsQualities[i].numberCards -= chestProperties.itemsQualities[i].numberTypeCards;
                int numberCards = chestProperties.itemsQualities[i].numberCards;
                
                int indexCards;
                int activableCards = chestProperties.cardsChoosen[i].units.Count;
                for (int j = 0; j < numberCards; j++)
                {
                    indexCards = UnityEngine.Random.Range(0, activableCards);
                    chestProperties.cardsChoosen[i].numberCards[indexCards]++;
                }
            }
        }
    }

    private void calculateAllUnitsAndRemainingCards(ChestProperties chestProperties, LeaguesModel leagueModel)
    {
        chestProperties.unitsCardsAndRemaining = calculateCardsAllPosiblesItems(leagueModel);
    }

    /// <summary>
    /// Builds one candidate list per quality, keyed by quality name, from every spell row and then
    /// every unit row. A card is left out when its research, or for troops, cards and spells the
    /// research of its soldier gear, is unavailable, or when Init yields null. Each entry gets
    /// weight 2 if copies remain to be collected and 1 otherwise, and changePriorityIfCanResearch
    /// then resets cards that are ready to upgrade to 1.
    /// </summary>
    public Dictionary<string, List<ChestPropertiesCardsAndRemaining>> calculateCardsAllPosiblesItems(LeaguesModel leagueModel)
    {
        Dictionary<string, List<ChestPropertiesCardsAndRemaining>> unitsCardsAndRemaining = new Dictionary<string, List<ChestPropertiesCardsAndRemaining>>();
        unitsCardsAndRemaining.Add(EQuality.Common.ToString(), new List<ChestPropertiesCardsAndRemaining>());
        unitsCardsAndRemaining.Add(EQuality.Rare.ToString(), new List<ChestPropertiesCardsAndRemaining>());
        unitsCardsAndRemaining.Add(EQuality.Epic.ToString(), new List<ChestPropertiesCardsAndRemaining>());
        unitsCardsAndRemaining.Add(EQuality.Legendary.ToString(), new List<ChestPropertiesCardsAndRemaining>());

        HashSet<TID> usedInLastBattles = getTIDUsedInLastBattles();

        // At 1.0 this multiplier makes usedInLastBattles have no effect on the weight.
        float IncentiveToGetPreferedCards = 1.0f;

        ICommonModel commonModel;
        ICommonModel[] unitModels = UnitModel.getAllExcelRows();
        ICommonModel[] spellModels = SpellModel.getAllExcelRows();
        List<ICommonModel> allCards = new List<ICommonModel>(unitModels.Length + spellModels.Length);
        allCards.AddRange(spellModels);
        allCards.AddRange(unitModels);
        ChestPropertiesCardsAndRemaining cardAndRemaining = null;
        for (int i = 0; i < allCards.Count; ++i)
        {
            commonModel = allCards[i];
            
            if (!_researchInfo.isResearchAvailable((TID)Singleton<TroopsAndGearsManager>.Instance.getTIDSlodierGear((int)commonModel.getTID())) &&
                (commonModel.getType() == TRType.TROOP || commonModel.getType() == TRType.CARD || commonModel.getType() == TRType.SPELL))
            {
                continue;
            }

            if (!_researchInfo.isResearchAvailable(commonModel.getTID()))
            {
                continue;
            }
            else
            {
                ChestPropertiesCardsAndRemaining.Init(ref cardAndRemaining, getTierLimit(commonModel, p), commonModel, leagueModel);
                if (cardAndRemaining == null)
                {
                    continue;
                }

                // Remaining = total cards for the card minus cards owned minus cards already spent
                // on levels. For example, 50 − 10 − 20 = 20.
                cardAndRemaining.remainingCards = cardAndRemaining.totalCards - getCurrentCards(cardAndRemaining.commonModel.getTID());
                cardAndRemaining.remainingCards -= getCardsSpent(cardAndRemaining.commonModel.getTID());
                // 1 + 20 = 21, clamped to 2 below; remaining 0 gives 1, and a negative remaining
                // such as −5 gives max(1, −4) = 1.
                cardAndRemaining.probability = Mathf.Max(1f, 1f + cardAndRemaining.remainingCards * (cardAndRemaining.usedInLastBattles ? IncentiveToGetPreferedCards : 1f));
                if (cardAndRemaining.probability > 1f)
                {
                    cardAndRemaining.probability = 2f;
                }
            }

            // getRarity must return one of the four quality names; any other string makes the
            // dictionary indexer throw KeyNotFoundException.
            unitsCardsAndRemaining[commonModel.getRarity()].Add(cardAndRemaining);
        }

        changePriorityIfCanResearch(ref unitsCardsAndRemaining);

        return unitsCardsAndRemaining;
    }

    /// <summary>
    /// Changes the priority if can research.
    /// </summary>
    /// <param name="cardsByQuality">Cards by quality.</param>
    private void changePriorityIfCanResearch(ref Dictionary<string, List<ChestPropertiesCardsAndRemaining>> cardsByQuality)
    {
        // Sets weight 1 on every pooled card that canUpgrade approves, putting it level with cards
        // that have nothing left to collect. Only entry fields change, so enumerating the
        // dictionary is not disturbed.
        List<ChestPropertiesCardsAndRemaining> cards;
        foreach(KeyValuePair<string, List<ChestPropertiesCardsAndRemaining>> pair in cardsByQuality)
        {
            cards = pair.Value;
            for(int i = cards.Count - 1; i >= 0; --i)
            {
                if (canUpgrade(cards[i].commonModel, _researchInfo))
                {
                    cards[i].probability = 1;
                }
            }
        }
    }

    /// <summary>
    /// Can the troop be upgraded?
    /// </summary>
    /// <returns><c>true</c>, if upgrade was caned, <c>false</c> otherwise.</returns>
    /// <param name="commonModel">Common model.</param>
    /// <param name="researchInfo">Research info.</param>
    private bool canUpgrade(ICommonModel commonModel, ResearchInfo researchInfo)
    {
        // Treats a card under research as already one level higher. Level 0 compares owned cards
        // against level 1's requirement, the last level needs int.MaxValue and so is never
        // upgradable, and any other level needs the next level's requirement. For example, level 2
        // with 30 owned and level 3 requiring 20 returns true.
        int currentLevel = researchInfo.getLevel(commonModel.getTID());

        if(_researchInfo.getResearchingTID() == commonModel.getTID())
        {
            currentLevel++;
        }
        
        int currentCards = getCurrentCards(commonModel.getTID());
        int requiredCards = 0;

        if(currentLevel <= 0)
        {
            requiredCards = commonModel.getCMLevel(1).getCardsReq();
        }
        else if (currentLevel != commonModel.getLastLevel().getLevel())
        {
            requiredCards = commonModel.getCMLevel(currentLevel + 1).getCardsReq();
        }
        else
        {
            requiredCards = int.MaxValue;
        }

        return currentCards >= requiredCards;
    }

    private HashSet<TID> getTIDUsedInLastBattles()
    {
        HashSet<TID> tidUsed = new HashSet<TID>();
        // Collects each distinct card id used in the last 3 battles reported by the replay system.
        List<ICommonModel> cardsUsed = p.getReplaySys().getElementsUsedInLastBattles(3);
        for(int i = cardsUsed.Count - 1; i >= 0; --i)
        {
            tidUsed.Add(cardsUsed[i].getTID());
        }
        return tidUsed;
    }

    /// <summary>
    /// Calculates the dust.
    /// </summary>
    /// <param name="chestProperties">Chest properties.</param>
    private void calculateDust(ChestProperties chestProperties, LeaguesModel leagueModel, int fixDust = 0)
    {
        // Sets fixDust, then for each chosen card turns copies beyond its cap into dust at the
        // quality's MagicDustRefund rate. For example, owning 18, drawing 5 with a cap of 20 sends
        // 3 to dust, and with a refund of 10 adds 30 to the slot's totalDust. It runs before
        // finishOpenChest grants the cards, so owned counts are still the pre-chest values.
        chestProperties.fixDust = fixDust;
        int totalDust = 0;
        int number, maxCards, currentCards;
        ChestPropertiesItemsChoosen itemChosen;
        CardQualityModel qualityModel;
        for (int i = 0; i < 4; i++)
        {
            if (chestProperties.cardsChoosen[i] == null)
                continue;

            // Slot index i is cast back to EQuality to find the refund and cap settings for that
            // quality.
            qualityModel = CardQualityModel.FindByName(((EQuality)i).ToString());

            itemChosen = chestProperties.cardsChoosen[i];
            for (int j = itemChosen.units.Count - 1; j >= 0; j--)
            {
                number = itemChosen.numberCards[j];
                maxCards = calculateMaxAllowCards(itemChosen.units[j], qualityModel);
                currentCards = getCurrentCards(itemChosen.units[j]);
                if (currentCards + number > maxCards)
                {
                    int cardsToDust = currentCards + number - maxCards;
                    // Adds onto the slot's existing totalDust; cardsToDust is what finishOpenChest
                    // subtracts from the granted count.
                    itemChosen.totalDust += (cardsToDust * qualityModel.MagicDustRefund);
                    itemChosen.cardsToDust[j] = cardsToDust;
                }
            }

            totalDust += itemChosen.totalDust;
        }

        totalDust += fixDust;
    }

    /// <summary>
    /// Gets the max allow cards.
    /// </summary>
    /// <returns>The max allow cards.</returns>
    /// <param name="commonModel">Common model.</param>
    public int getMaxAllowCards(ICommonModel commonModel)
    {
        // Looks up the quality settings by the card's rarity name, then applies the same cap rule
        // used when computing chest dust.
        CardQualityModel qualityModel = CardQualityModel.FindByName(commonModel.getRarity());
        return calculateMaxAllowCards(commonModel, qualityModel);
    }

    /// <summary>
    /// Gets the max allow cards calculated with quality
    /// </summary>
    /// <returns>The max allow cards.</returns>
    /// <param name="commonModel">Common model.</param>
    /// <param name="qualityModel">Quality model.</param>
    private int calculateMaxAllowCards(ICommonModel commonModel, CardQualityModel qualityModel)
    {
        // Effective level = research level, plus 1 if under research, plus CardMaxCapTierAbove. If
        // the last level is at most the effective level + 1, the cap is CardMaxCapFinal. Otherwise
        // the cap is the requirement of the level after it, or of level 0's entry when the
        // effective level is 0. For example, level 1 with tier above 1 gives 2; with last level 5
        // the cap is level 3's requirement. Level 3 gives 4, and 5 ≤ 5 gives the final cap.
        int maxAllowCard = 0;
        int currentLevel = _researchInfo.getLevel(commonModel.getTID());

        if (_researchInfo.getResearchingTID() == commonModel.getTID())
        {
            currentLevel++;
        }
        currentLevel += qualityModel.CardMaxCapTierAbove;

        bool noNextLevel = commonModel.getLastLevel().getLevel() <= currentLevel + 1;
        if(noNextLevel)
        {
            maxAllowCard = qualityModel.CardMaxCapFinal;
        }
        else
        {            
            commonModel = commonModel.getCMLevel(currentLevel);
            if (currentLevel == 0)
            {
                maxAllowCard = commonModel.getCardsReq();
            }
            else
            {
                maxAllowCard = commonModel.getNextLevel().getCardsReq();
            }
        }

        return maxAllowCard;
    }

    
    public float getProbabilityFor(string quality, int maxTypesOfCard, float chestQualityFactor)
    {
        CardQualityModel cardQualityModel = CardQualityModel.FindByName(quality);
        // Weight is the product of the three factors, for example 2 × 5 × 0.5 = 5; a quality with
        // no candidate cards always weighs 0.
        return cardQualityModel.RarityFactor * maxTypesOfCard * chestQualityFactor;
    }

    /// <summary>
    /// Add new cards to the player user
    /// </summary>
    public void addCards(ICommonModel model, int numberCardsToAdd)
    {
        addCards(model.getTID(), numberCardsToAdd);
    }

    /// <summary>
    /// Add new cards to the player user
    /// </summary>
    /// <param name="tid">Troop id</param>
    /// <param name="numberCardsToAdd">Number cards to add.</param>
	public void addCards(TID tid, int numberCardsToAdd)
    {
        // Zero or negative amounts do nothing. Otherwise the local count is raised first and then
        // a single-entry AddCards command is sent.
        if (numberCardsToAdd > 0)
        {
            JSONNode jsonNode = JSONNode.Parse("{}");
            modifyCardsAmount(tid, numberCardsToAdd);
            jsonNode[tid.ToStringAsInt()].AsInt = numberCardsToAdd;
            Client.sendCmd(CMD.AddCards, jsonNode.ToString());
        }
    }

    /// <summary>
    /// Remove cards to the user
    /// </summary>
    public void removeCards(ICommonModel model, int numberCardsToAdd)
    {
        removeCards(model.getTID(), numberCardsToAdd);
    }

    /// <summary>
    /// Remove cards to the player user
    /// </summary>
    /// <param name="tid">ScriptableObject.</param>
    /// <param name="numberCardsToRemove">Number cards to remove.</param>
    public void removeCards(TID tid, int numberCardsToRemove)
    {
        // The count is subtracted locally, but the command carries the positive number removed.
        // Nothing stops the local total from going below zero.
        if (numberCardsToRemove > 0)
        {
            JSONNode jsonNode = new JSONClass();
            modifyCardsAmount(tid, -numberCardsToRemove);
            jsonNode[tid.ToStringAsInt()].AsInt = numberCardsToRemove;
            Client.sendCmd(CMD.RemoveCards, jsonNode.ToString());
        }
    }
    
    /// <summary>
    /// Sets the cards amount.
    /// </summary>
    /// <param name="tid">Tid.</param>
    /// <param name="numberCards">Number cards.</param>
    public void setCardsAmount(TID tid, int numberCards)
    {
        // Replaces the count outright and reports the stored value through onCardChange.
        _cardsAmounts[tid] = numberCards;
        if (onCardChange != null)
        {
            onCardChange(tid, _cardsAmounts[tid]);
        }
    }

    /// <summary>
    /// Modify the Amount the player have from an specific card.
    /// </summary>
    /// <param name="tid">Tid.</param>
    /// <param name="numberCards">Number cards.</param>
    public void modifyCardsAmount(TID tid, int numberCards)
    {
        // Adds a signed delta, so a negative value removes cards; an unknown card starts at the
        // delta itself. The event always carries the new total.
        if (_cardsAmounts.ContainsKey(tid))
        {
            _cardsAmounts[tid] += numberCards;
        }
        else
        {
            _cardsAmounts.Add(tid, numberCards);
        }

        if (onCardChange != null)
        {
            onCardChange(tid, _cardsAmounts[tid]);
        }
    }

    /// <summary>
    /// Gets the current cards.
    /// </summary>
    /// <returns>The current cards.</returns>
    /// <param name="model">Kind of unit/spell</param>
    public int getCurrentCards(ICommonModel model)
    {
        return getCurrentCards(model.getTID());
    }

    /// <summary>
    /// How many cards from the kind tid the user have.
    /// </summary>
    /// <returns>The current cards.</returns>
    public int getCurrentCards(TID tid)
    {
        // TryGetValue leaves 0 for unknown cards, so missing entries read as owning none.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt cards = 0;
        _cardsAmounts.TryGetValue(tid, out cards);
        return cards;
    }

    /// <summary>
    /// All cards the user have.
    /// </summary>
    /// <returns>The all current cards.</returns>
    public Dictionary<TID, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> getAllCurrentCards()
    {
        // Returns the live dictionary itself, so callers that edit it change counts without
        // raising onCardChange.
        return _cardsAmounts;
    }

    /// <summary>
    /// Gets the cards spent in dust.
    /// </summary>
    /// <returns>The cards spent.</returns>
    /// <param name="model">Model.</param>
    public int getCardsSpent(TID tid)
    {
        // Spell ids and unit ids resolve to their own model tables; any other id, such as magic
        // dust, counts as 0 spent.
        if (tid.isSpellTid())
        {
            return getCardsSpent(SpellModel.getByTID(tid));
        }
        else if(tid.isUnit())
        {
            return getCardsSpent(UnitModel.getByTID(tid));
        }

        return 0;
    }

/// <summary>
/// Sums the card requirements of levels 1 up to the current level, counting a level under research
/// as reached. For example, level 3 with requirements 2, 4 and 10 gives 16; level 0 gives 0.
/// </summary>
public int getCardsSpent(ICommonModel model)
    {
        int currentLevel = _researchInfo.getLevel(model.getTID());
        if (_researchInfo.getResearchingTID() == model.getTID())
        {
            currentLevel++;
        }
        int totalCardsSpent = 0;
        for (int i = currentLevel; i > 0; --i)
        {
            totalCardsSpent += model.getCMLevel(i).getCardsReq();
        }
        return totalCardsSpent;
    }
    
    /// <summary>
    /// Gets the last chest opened.
    /// </summary>
    /// <returns>The last chest opened.</returns>
    public ChestProperties getLastChestOpened()
    {
        // Null until a chest has been prepared or opened.
        return _lastChestOpened;
    }
}
