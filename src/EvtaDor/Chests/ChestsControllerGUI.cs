/*
 * Drives the chest panel for the main player's single chest controller, with one slot per visible
 * chest quality. refreshFields reads every quality chest, lights as many of its icons as the
 * chest's value, and shows either its claim button or its progress bar. It also turns on the
 * cooldown countdown when a chest that allows one is inactive. Change events from the controller
 * and the main-player load event both call refreshFields again, and claim opens the chest for a
 * slot. While the component is enabled, Update rewrites the countdown text whenever the regulator
 * allows.
 */
using System.Linq;
namespace EvtaDor.Chests
{
    using UnityEngine;
    using UnityEngine.UI;
    using Cocos2D;

    public class ChestsControllerGUI : MonoBehaviour
    {
        public UnityEngine.UI.Image[] stars;
        public UnityEngine.UI.Image[] lowQChests;
        public UnityEngine.UI.Image[] medQChests;
        public GameObject[] claimBtns;
        /// <summary>
        /// Scale each claim button had at Start, restored before its pulse animation is added
        /// again.
        /// </summary>
        UnityEngine.Vector2[] claimBtnsScales;

        public TMPro.TextMeshProUGUI coldDownTimeText;
        public UnityEngine.UI.Image[] bgBarImage;
        public GameObject[] starsGroupGo;

        protected int coldDown = 0;
        protected ChestsController chestsController;
        /// <summary>
        /// Slot whose claim button is pulsing, or -1 after a claim; the battle-map closing handler
        /// stops that slot's animation.
        /// </summary>
        protected int claimEnabledIdx;  //to remove any possible actions, just in case destroying the gameObject

        protected Regulator regulator;

        public void Start()
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += HandleOnBattleMapStartClosing;
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += HandleOnPlayerWasLoaded;

            // Gates the countdown text in Update; the text is rebuilt only when this reports
            // ready.
            regulator = new Regulator(1000, Regulator.RegulatorType.REGULATOR_TIME);

            claimBtnsScales = new UnityEngine.Vector2[claimBtns.Length];
            for (var i = 0; i < claimBtns.Length; i++)
            {
                claimBtnsScales[i] = claimBtns[i].transform.localScale;
            }
        }

        private void OnDestroy()
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing -= HandleOnBattleMapStartClosing;
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= HandleOnPlayerWasLoaded;
            if (chestsController != null)
            {
                chestsController.OnChestQualityStatusChanged -= HandleOnChestQualityStatusChanged;
            }
        }

        private void HandleOnPlayerWasLoaded(Player p, bool mainP)
        {
            if (mainP)
            {
                refreshFields();
            }
        }

        private void HandleOnBattleMapStartClosing(GameScene curScene)
        {
            if (claimEnabledIdx != -1)
            {
                Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(claimBtns[claimEnabledIdx].transform);
            }
        }

        /// <summary>
        /// It only works if the Chest Sequence data has visible qualities from 0 to 2
        /// </summary>
        public void refreshFields()
        {
            // Starts disabled; only an inactive chest that allows a cooldown turns Update back on
            // below.
            enabled = false;
            // Index i of this table is quality i, so only the first three quality chests have
            // icons to light.
            UnityEngine.UI.Image[][] qualityChestItems = new UnityEngine.UI.Image[3][];
            qualityChestItems[0] = this.stars;
            qualityChestItems[1] = this.lowQChests;
            qualityChestItems[2] = this.medQChests;

            chestsController = Singleton<DataPersistent>.Instance.getMainPlayer().getSingleChestController();
            var qualityChests = chestsController.getQualityChests();
            bool hasRunorSomething = false;
            for (int i = 0; i < qualityChests.Length; i++)
            {
                QualityChest qualityChest = qualityChests[i];
                int qItemIdx = i;
                int qVisualValue = qualityChest.getValue();

                for (int j = 0; j < qualityChestItems[qItemIdx].Length; j++)
                {
                    // Lights the first value icons, e.g. a value of 2 on three stars shows two and
                    // hides the third.
                    qualityChestItems[qItemIdx][j].enabled = (j < qVisualValue);
                }

                bool readyToClaim = qualityChest.isReady();
                bool qualityIsInactive = qualityChest.isInactive();

                setObjects(readyToClaim, qItemIdx, qualityIsInactive);

                hasRunorSomething = hasRunorSomething || readyToClaim;

                if (qualityChest.allowsColdDownCT())
                {
                    bool state = qualityChest.isInactive();
                    if (state)
                    {
                        enabled = true;
                        hasRunorSomething = true;
                        coldDown = qualityChest.getColdDownCT();
                    }

                    coldDownTimeText.gameObject.SetActive(state);
                    // Each chest that allows a cooldown overwrites enabled, so the last such chest
                    // decides whether the countdown runs.
                    enabled = state;
                }
            }

            if (hasRunorSomething)
            {
                // Removing before adding keeps a single handler however many times the panel
                // refreshes.
                chestsController.OnChestQualityStatusChanged -= HandleOnChestQualityStatusChanged;
                chestsController.OnChestQualityStatusChanged += HandleOnChestQualityStatusChanged;
            }
        }

        public void setObjects(bool isReady, int index, bool isInactive)
        {
            claimBtns[index].SetActive(isReady);
            if (bgBarImage[index] != null)
            {
                bgBarImage[index].gameObject.SetActive(!isReady);
            }
            if (starsGroupGo[index] != null)
            {
                // Stars show only for a chest that is neither claimable nor inactive.
                starsGroupGo[index].SetActive(!isReady && !isInactive);
            }

            if (isReady)
            {
                claimEnabledIdx = index;
                // Restoring the stored scale first means each new pulse action starts from the
                // button's original scale.
                claimBtns[index].transform.localScale = claimBtnsScales[index];
                Singleton<CCActionManager>.Instance.AddAction(ActionAnimLibrary.questGUIBtnScaleForever(), claimBtns[index].transform, false);
            }
        }

        public void claim(int idx)
        {
            // Stops the pulse before opening. The slot index is cast to the chest quality, so
            // button order must follow that enum.
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(claimBtns[idx].transform);

            chestsController.open((ChestSequenceQuality)idx);
            claimEnabledIdx = -1;
        }

        public void dispose()
        {
            // Detaches from the controller and stops the countdown; refreshFields must have run
            // first so the controller is set.
            chestsController.OnChestQualityStatusChanged -= HandleOnChestQualityStatusChanged;
            enabled = false;
        }

        private void HandleOnChestQualityStatusChanged(QualityChest chestMem)
        {
            refreshFields();
        }

        private void Update()
        {
            if (regulator.isReady())
            {
                int remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(coldDown);
                coldDownTimeText.text = TimeUtils.getTimeString(remainingTime, false, TIME_CALC_TYPE.TCT_MAX_UNIT);
            }
        }

        public void clickInInfo()
        {
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ChestInfoDialog, null);
        }
    }
}
