/*
 * Creating an instance builds a JSON payload about the upcoming scout battle and sends it as a
 * StartScout command straight away. prepareAnalitics puts the main player's details under "a", the
 * other player's under "d", and battle figures under "bi". getAnaliticsPlayerInfo builds both
 * player blocks from the same fields. The town hall level is the one field it finds in two
 * different ways, depending on which side the player is on. The instance keeps no state.
 */
using UnityEngine;
using Prot2D.Game;
using Prot2D;
using SimpleJSON;

public class BigMapScoutAnalytics
{
        /// <summary>
        /// The send happens inside the constructor, so calling new is itself the send.
        /// </summary>
        public BigMapScoutAnalytics(int bountyLevel, BattleController battleCtrl)
        {
            JSONNode prepareData = prepareAnalitics(bountyLevel, battleCtrl);

            Client.sendCmd(CMD.StartScout,
                new[]{
		    prepareData.ToString()
		});

        }

        private JSONNode prepareAnalitics(int bountyLevel, BattleController battleCtrl)
        {
            JSONNode obj = new JSONClass();
            JSONNode info = new JSONClass();

            obj["a"] = getAnaliticsPlayerInfo(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            obj["d"] = getAnaliticsPlayerInfo(Singleton<DataPersistent>.Instance.getOtherPlayer(), false);
		
            // The same node object is stored under "bi", so fields written to info on the
            // following lines still show up in the payload.
            obj["bi"] = info;

            // Rewards use the total reward type, while crowns use the maximum that could be won or
            // lost, all as strings.
            info["g"] = (JSONNode) battleCtrl.getBattleInfo().getReward(EResource.GOLD, BattleInfo.ETypeReward.total).ToString();
            info["f"] = (JSONNode) battleCtrl.getBattleInfo().getReward(EResource.FOOD, BattleInfo.ETypeReward.total).ToString();
            info["s"] = (JSONNode) battleCtrl.getBattleInfo().getReward(EResource.STONES, BattleInfo.ETypeReward.total).ToString();
            info["bl"] = (JSONNode) bountyLevel.ToString();
            info["crg"] = (JSONNode) battleCtrl.getBattleInfo().getAtkWinCrownsMax().ToString();
            info["crl"] = (JSONNode) battleCtrl.getBattleInfo().getAtkLoseCrownsMax().ToString();

            return obj;
        }



        private JSONNode getAnaliticsPlayerInfo(Player p, bool atk)
        {
            JSONNode planner = new JSONClass();
            planner["pid"] = (JSONNode)p.getPlayerInfo().getPlayerID();
            planner["pn"] = (JSONNode)p.getPlayerInfo().getPlayerName();
            planner["cr"] = (JSONNode)p.getPlayerInfo().getCrowns().ToString();
            planner["t"] = (JSONNode)p.getPlayerInfo().getTID().ToStringAsInt();
            planner["l"] = (JSONNode)p.getPlayerInfo().getPlayerLevel().ToString();
            planner["x"] = (JSONNode)p.getPlayerInfo().getMapCell().x.ToString();
            planner["y"] = (JSONNode)p.getPlayerInfo().getMapCell().y.ToString();

            // For the attacker the level comes from the local BuildingManager's main base. For the
            // defender it comes from the town hall on the battle map, or 0 when that map has none.
            int thLevel;
            if (atk)
            {
                thLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
            }
            else
            {
                Building building = SingletonMono<BattleMap>.Instance.getBuildingByType<Building>(TID.TID_BUILDING_TOWN_HALL);
			
                if (building != null)
                {
                    thLevel = building.buildingModel.Level;
                }
                else
                {
                    thLevel = 0;
                }
            }

            // thLevel is used as an index into Utils.stringsFrom0ToXXX, so it must fall inside
            // that table. A missing defender town hall gives 0, which picks the first entry.
            planner["tl"] = (JSONNode) Utils.stringsFrom0ToXXX[thLevel];
            return planner;
        }
}
