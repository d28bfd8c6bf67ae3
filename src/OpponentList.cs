/*
 * Builds the list of opponent IDs to exclude from the next search. A 20-slot ring buffer records
 * IDs passed to addOppId. asArray merges up to five defenders from the player's latest PvP attack
 * replays with the newest buffered IDs, for at most 20 in all. After a failed search the buffer is
 * wiped and replays are skipped.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class OpponentList {

        #region Data
        /// <summary>
        /// Ring buffer of seen IDs; string.Empty marks an unused slot.
        /// </summary>
        string[] oppIdsSeen;
        Player p;
        /// <summary>
        /// The slot the next ID is written to, so the newest entry sits just before it.
        /// </summary>
        int nextFreeOpp;
        bool failFindingOponent;
        #endregion

        #region Constructors
        public OpponentList(Player p) {
            setPlayer(p);
            oppIdsSeen = new string[20];
            clear();
        }
        #endregion

        public void setPlayer(Player p) {
            this.p = p;
        }

        /// <summary>
        /// This list is static, so every instance shares and overwrites the same scratch list,
        /// which is rebuilt on each call.
        /// </summary>
        static List<string> dynamicOppSeen = new List<string>(20);
        /// <summary>
        /// return how many opponents are from Latest Attack
        /// </summary>
        /// <returns></returns>
        private int UpdateOppSeenList() {
            dynamicOppSeen.Clear();
            int count = 0;
            if (!failFindingOponent) {
                Prot2D.Replay.ReplaySys replaySys = p.getReplaySys();
                List<Prot2D.Replay.IShortReplayLog> attacks = replaySys.getAttackReplaysLog();
                // Sorting ascending means walking from the end yields the most recent replays
                // first. Non-PvP targets are skipped without using up one of the five.
                attacks.Sort(new Prot2D.Replay.AscendingOrderComparerReplayLog());
                int addedAttacks = 5;
                for (int i = attacks.Count - 1; i >= 0 && addedAttacks > 0; i--) {
                    Prot2D.Replay.IShortReplayLog attack = attacks[i];
                    if(attack.getDefenderNodeTID().isPVP()) {
                        dynamicOppSeen.Add(attack.getDefenderID());
                        addedAttacks--;
                        count++;
                    }
                }
            }

            // This is the room left out of 20; with three replay IDs, up to 17 buffered IDs
            // follow.
            int addedNormalOpp = 20 - dynamicOppSeen.Count;
            int normalOppAdded = 0;
            for (int i = 0; i < addedNormalOpp; i++) {
                // Buffered IDs are read newest first, wrapping backwards. With nextFreeOpp at 2
                // the slots visited are 1, 0, 19, 18 and so on, stopping at the first empty slot.
                int index = nextFreeOpp - 1 - i;
                while(index < 0) {
                    index += oppIdsSeen.Length;
                }
                if(oppIdsSeen[index] == string.Empty) {
                    break;
                }
                dynamicOppSeen.Add(oppIdsSeen[index]);
            }
            return count;
        }

        public JSONArray asArray() {
            UpdateOppSeenList();
            JSONArray jsonArr = new JSONArray();
            for (int i = 0; i < dynamicOppSeen.Count; i++) {
                jsonArr.Add(dynamicOppSeen[i]);
            }
            return jsonArr;
        }

        public void addOppId(string oppId) {
            oppIdsSeen[getNextFree()] = oppId;
        }

        private int getNextFree() {
            int ret = nextFreeOpp;
            // Returns the current slot and advances, wrapping after the last slot so the oldest ID
            // gets overwritten.
            nextFreeOpp = (nextFreeOpp += 1) % oppIdsSeen.Length;
            return ret;
        }

        public void failToFindOpponent() {
            failFindingOponent = true;
            clear();
        }

        private void clear() {
            for (int i = 0; i < oppIdsSeen.Length; i++) {
                oppIdsSeen[i] = string.Empty;
            }
            nextFreeOpp = 0;
        }

        public void dispose() {

        }

        public void printStatus() {
            int lastAttackIndex = UpdateOppSeenList();
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < dynamicOppSeen.Count; i++) {
                if (i < lastAttackIndex) {
                    // The first count entries came from replays and are marked with (R).
                    builder.AppendLine(dynamicOppSeen[i] + " (R)");
                }
                else {
                    builder.AppendLine(dynamicOppSeen[i]);
                }

            }
            Debug.Log(builder.ToString());
        }
    }
