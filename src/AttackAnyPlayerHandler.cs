/*
 * Turns an exception raised while preparing an attack into a prompt for the player. When the
 * player accepts, it clears the matching flag on the shared PreAttackRequisites and invokes the
 * callback so the caller can retry. No army gets a plain red message. Removing the shield, an
 * untrained army and uncharged mana each get a two-button confirmation, and missing resources get
 * a one-button gem purchase. Accept is wired to one of the private methods below and cancel is
 * left null, so declining just ends the flow.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Because this is a struct, a delegate bound to one of its instance methods boxes a copy of the
/// struct taken when the delegate is created, so fields must be set before binding.
/// </summary>
public struct AttackAnyPlayerHandler {

        #region Data
        PreAttackRequisites preReq;
        System.Action continueFlowCallback;
        /// <summary>
        /// Holds the shortfall from the showing of the purchase dialog until the player accepts it;
        /// getGems and buyResources both read it.
        /// </summary>
        EvtaDor.Exceptions.NotEnoughtResourceException notEnoughtResEx;
        #endregion

        #region Constructors
        public AttackAnyPlayerHandler(PreAttackRequisites preReq, System.Action continueFlow) {
            continueFlowCallback = continueFlow;
            this.preReq = preReq;
            this.notEnoughtResEx = null;
        }
        #endregion

        public void handleException(EvtaDor.Exceptions.EvtaDorException ex) {
            if (ex is EvtaDor.Exceptions.NoArmyException) {
                BothGUIManager.Instance.showMessage(ex.Message, Color.red);
            }
            else if (ex is EvtaDor.Exceptions.MyShieldException) {
                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                info.headerText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE_HEADER;

                // el remove shield +1
                int removeShieldCount = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getRemoveShieldCount() + 1;
                // The hour cost grows with every shield already removed: with a global value of 4
                // and two earlier removals, hours is 4 * 3 = 12, which is 43200 seconds.
                int hours = BaseModel<GlobalsModel>.FindByName("REMOVE_SHIELD_HOUR", 1).NumberValue * removeShieldCount;
                int hoursInSec = hours * 3600;
                int shieldRemainingTimeSec = GlobalTimePlanner.Instance.remainingTimeSec(DataPersistent.Instance.getMainPlayer().getPlayerInfo().getShieldCT());
                // If the cost exceeds what the shield has left, the remove-all text is used; 43200
                // s against 36000 s remaining picks it.
                if (hoursInSec > shieldRemainingTimeSec) {
                    info.mainText = TID.TID_TEXT_REMOVE_SHIELD_ALL;
                }
                else {
                    info.mainText = TID.TID_TEXT_REMOVE_SHIELD_H;
                }

                // hours indexes a prebuilt table of number strings, so it has to stay inside that
                // table's range.
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<count>", Utils.stringsFrom0ToXXX[hours]));

                info.oneButton = false;
                info.acceptMethod = acceptRemoveShield;
                info.cancelMethod = null;
                BothGUIManager.Instance.showConfirmationDialog(info);
            }
            else if (ex is EvtaDor.Exceptions.ArmyNotFullyTrainedException || ex is EvtaDor.Exceptions.ManaNotFullyChargedException || ex is EvtaDor.Exceptions.ArmyAndManaNotFullyTrainedException) {
                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();

                info.headerText = TID.TID_CONFIRMATION_GO_TO_ATTACK_HEADER;
                // The message text comes from the exception itself, while the accept behaviour
                // below depends on which of the three types it is.
                info.mainText = ex.TIDMsg;
                info.oneButton = false;
                info.cancelMethod = null;

                #region Accept Behaviours
                if (ex is EvtaDor.Exceptions.ArmyNotFullyTrainedException) {
                    info.acceptMethod = acceptNotFullyArmyTrained;
                }
                else if (ex is EvtaDor.Exceptions.ManaNotFullyChargedException) {
                    info.acceptMethod = acceptNotFullyManaCharged;
                }
                else if (ex is EvtaDor.Exceptions.ArmyAndManaNotFullyTrainedException) {
                    info.acceptMethod = acceptNotFullyArmyAndManaTrained;
                }
                #endregion
                BothGUIManager.Instance.showConfirmationDialog(info);
            }
            else if (ex is EvtaDor.Exceptions.NotEnoughtResourceException) {
                // This is assigned before buyResources and getGems are bound below, so the struct
                // copies those delegates capture carry the exception.
                notEnoughtResEx = (EvtaDor.Exceptions.NotEnoughtResourceException)ex;

                GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
                info.oneButton = true;

                info.headerText = TID.TID_BUY_MISSING_RESOURCE_HEADER;
                info.headerParameters.Add(new KeyValuePair<string, string>("<resource>", notEnoughtResEx.res.ToString()));

                info.mainText = TID.TID_BUY_MISSING_RESOURCE;
                info.mainTextParameters.Add(new KeyValuePair<string, string>("<resource>", notEnoughtResEx.res.ToString()));

                info.acceptMethod = buyResources;
                info.buttonAmountMethod = getGems;
                info.cancelMethod = null;
                BothGUIManager.Instance.showConfirmationDialog(info);
            }
        }

        private int getGems() {
            return notEnoughtResEx.equivalentInGems;
        }

        private void acceptNotFullyArmyAndManaTrained() {
            preReq.setFlag(PreAttackRequisites.Key.FullArmy, false);
            preReq.setFlag(PreAttackRequisites.Key.FullMana, false);
            continueFlow();
        }
        private void acceptNotFullyArmyTrained() {
            preReq.setFlag(PreAttackRequisites.Key.FullArmy, false);
            continueFlow();
        }
        private void acceptNotFullyManaCharged() {
            preReq.setFlag(PreAttackRequisites.Key.FullMana, false);
            continueFlow();
        }
        private void acceptRemoveShield() {
            preReq.setFlag(PreAttackRequisites.Key.Shield, false);
            continueFlow();
        }
        private void buyResources() {
            Player player = DataPersistent.Instance.getMainPlayer();

            // Gems are charged first. If that throws, the player is sent to the shop when in the
            // village or shown a red message elsewhere, and the method returns without resuming
            // the flow.
            try {
                player.getResourceManager().modifyCurrentValueThrowException(EResource.GEMS, - notEnoughtResEx.equivalentInGems);
            }
            catch {
                if (SceneManager.Instance.isVillage()) {
                    GUIManager.Instance.openDialog(GUIManager.EDialogs.EnterShopDialog, null, null);
                }
                else {
                    BothGUIManager.Instance.showMessage(TID.TID_TEXT_NOT_ENOUGHT_GEMS, Color.red);
                }
                return;
            }

            // This tops the resource up to exactly the required amount: needing 1000 with 700 on
            // hand adds 300.
            int resourceNeeded = notEnoughtResEx.resAmount - player.getResourceManager().getCurrentValue(notEnoughtResEx.res);
            player.getResourceManager().modifyCurrentValue(notEnoughtResEx.res, resourceNeeded, null);

            TID resourceString = ResourceManager.EResourceToTID(notEnoughtResEx.res);
            // The purchase is reported with the resource's TID as an integer plus the amount
            // added, and then the attack flow resumes.
            Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BuyResources, this, ((int)resourceString).ToString(), resourceNeeded.ToString());
            continueFlow();
        }

        private void continueFlow() {
            continueFlowCallback.Invoke();
        }
    }
