/*
 * The other half of the partial ChestCardSystem: how far the player may collect the cards of a unit or spell from
 * chests. The tier of a card is its level. The limit is the level the card has (one more while it is being
 * researched) plus the CardMaxCapTierAbove levels of its quality, and no further than the card's last level; the same
 * cap that calculateMaxAllowCards puts on the cards held.
 */
public partial class ChestCardSystem
{
    private int getTierLimit(ICommonModel commonModel, Player player)
    {
        ResearchInfo researchInfo = player.getResearchInfo();
        int tier = researchInfo.getLevel(commonModel.getTID());
        if (researchInfo.getResearchingTID() == commonModel.getTID())
        {
            tier++;
        }

        int lastTier = commonModel.getLastLevel().getLevel();
        CardQualityModel qualityModel = CardQualityModel.FindByName(commonModel.getRarity());
        if (qualityModel == null || tier + qualityModel.CardMaxCapTierAbove > lastTier)
        {
            return lastTier;
        }

        return tier + qualityModel.CardMaxCapTierAbove;
    }
}
