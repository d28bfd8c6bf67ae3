/*
 * Shows one daily quest register and keeps it current. Init stores the register, subscribes to
 * change events on both the register and its daily quest set, and draws; any such event redraws
 * through Refresh. While a new quest is pending (NextInCt above zero), only the centre countdown
 * shows and Update rewrites it each frame. Otherwise the quest's class, icon, description,
 * progress, rewards and a claim or skip button are shown. Claim and Skip go through the register,
 * with a confirmation dialog where needed. Close removes the listeners and subscriptions that Init
 * added.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;
using Cocos2D;

public class QuestRegisterView : MonoBehaviour
{
    #region fields
    public TextMeshProUGUI QuestClassText;
    public TextMeshProUGUI QuestDescriptionText;
    public TextMeshProUGUI QuestAmountText;

    public TextMeshProUGUI CrownsAmountText;
    public TextMeshProUGUI GoldAmountText;
    public TextMeshProUGUI StonesAmountText;

    public TextMeshProUGUI NextInAmountText;

    public Image IconImage;
    public Image ImageFiller;
    public Image BackgroundImage;

    public Button ClaimButton;
    public Button SkipButton;

    public GameObject GoldReward;
    public GameObject StonesReward;

    public GameObject Left;
    public GameObject Right;
    public GameObject Center;

    public GameObject RightTopClaim;
    public GameObject RightTopDoing;

    private QuestRegister _questRegister;
    #endregion

    #region Init
    public void Init(QuestRegister questRegister)
    {
        _questRegister = questRegister;
        _questRegister.PropertyChanged += QuestRegister_PropertyChanged;
        // The set's events also redraw this row, since the skip button depends on its SkipCt.
        _questRegister.DailyQuests.PropertyChanged += QuestRegister_PropertyChanged;
        Refresh();
    }
    #endregion

    private void QuestRegister_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        QuestRegisterData questRegisterData = _questRegister.Data;

        // NextInCt above zero means the slot is waiting for its next quest: the centre countdown
        // replaces the left and right halves.
        Center.SetActive(questRegisterData.NextInCt > 0);
        Left.SetActive(questRegisterData.NextInCt == 0);
        Right.SetActive(questRegisterData.NextInCt == 0);
        
        // Enabled only while waiting, so Update, which Unity calls only on enabled components,
        // runs the countdown just then.
        enabled = questRegisterData.NextInCt > 0;

        string className = null;
        string questCategory = null;

        if (questRegisterData.NextInCt == 0)
        {
            // Class 0, 1 and 2 map to common, rare and epic with their colours; any other value
            // leaves the name null and the colour unchanged.
            switch (questRegisterData.Class)
            {
                case 0:
                    className = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_COMMON);
                    QuestClassText.color = Color.yellow;
                    break;
                case 1:
                    className = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_RARE);
                    QuestClassText.color = Color.cyan;
                    break;
                case 2:
                    className = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_EPIC);
                    QuestClassText.color = Color.magenta;
                    break;
                default:
                    break;
            }

            QuestClassText.text = className + " " + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_QUEST);

            QuestModel _questModel = BaseModel<QuestModel>.getByTID(questRegisterData.QuestTID, 1);

            // A quest with its own icon uses it; otherwise the icon and the subject word come from
            // the unit, spell or building named in the register data.
            if (!String.IsNullOrEmpty(_questModel.IconExportName))
            {
                string iconExportName = _questModel.IconExportName;
                IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(iconExportName);
            }
            else
            {
                switch (_questModel.TID)
                {
                    case TID.TID_QUEST_DEPLOY_TROOPS:
                    case TID.TID_QUEST_DEPLOY_BEASTS:
                    case TID.TID_QUEST_DEPLOY_HEROES:
                        // For these quest kinds, Data names the unit model the quest counts.
                        UnitModel unitModel = BaseModel<UnitModel>.FindByName(questRegisterData.Data, 1);
                        string iconUnitExportName = unitModel.IconExportName;
                        questCategory = unitModel.CharacterNameTID;

                        IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(iconUnitExportName);
                        break;
                    case TID.TID_QUEST_DEPLOY_SPELLS:
                        SpellModel spellModel = BaseModel<SpellModel>.FindByName(questRegisterData.Data, 1);
                        string iconSpellExportName = spellModel.IconExportName;
                        questCategory = spellModel.SpellNameTID;

                        IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(iconSpellExportName);
                        break;
                    case TID.TID_QUEST_DESTROY_BUILDINGS:
                        BuildingModel buildingModel = BaseModel<BuildingModel>.FindByName(questRegisterData.Data, 1);
                        string iconBuildingExportName = buildingModel.ExportName;
                        questCategory = buildingModel.BuildingNameTID;

                        IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite(iconBuildingExportName);
                        break;
                    default:
                        break;
                }
            }

            // Quests with no subject get an empty string, so the <subject> placeholder is still
            // replaced.
            string categoryName = null;
            if (questCategory != null)
            {
                categoryName = TextModel.findByNameAndReplaceLbs(questCategory);
            }
            else
            {
                categoryName = string.Empty;
            }

            string descriptionText = _questModel.QuestDescription;

            string description = TextModel.findByNameAndReplaceLbs
            (
                descriptionText,
                new KeyValuePair<string, string>("<count>", questRegisterData.DataMaxCount.ToString()),
                new KeyValuePair<string, string>("<subject>", categoryName)
            );

            QuestDescriptionText.text = description;
            QuestAmountText.text = questRegisterData.DataCurrentCount + "/" + questRegisterData.DataMaxCount;
            // Float division, e.g. 3 of 5 gives 0.6.
            ImageFiller.fillAmount = questRegisterData.DataCurrentCount / (float)questRegisterData.DataMaxCount;

            CrownsAmountText.text = questRegisterData.CrownsAmount.ToString();

            // Any reward other than "gold" is shown in the stones slot.
            bool hasGoldReward = (questRegisterData.ResourceRweward == "gold");

            GoldReward.SetActive(hasGoldReward);
            if (hasGoldReward)
            {
                GoldAmountText.text = questRegisterData.ResourceAmount.ToString();
            }

            StonesReward.SetActive(!hasGoldReward);
            if (!hasGoldReward)
            {
                StonesAmountText.text = questRegisterData.ResourceAmount.ToString();
            }

            // Claim shows only for a completed quest not yet claimed; otherwise the doing state
            // shows, and possibly skip.
            bool showClaim = questRegisterData.Completed && !questRegisterData.Claimed;
            RightTopClaim.SetActive(showClaim);
            RightTopDoing.SetActive(!showClaim);

            if (showClaim)
            {
                ClaimButton.onClick.RemoveAllListeners();
                ClaimButton.onClick.AddListener(Claim);
            }
            else
            {
                SkipButton.onClick.RemoveAllListeners();
                // Skip is offered only once the set's skip cooldown is complete, and its listener
                // is added only when the button is visible.
                SkipButton.gameObject.SetActive(SingletonMono<GlobalTimePlanner>.Instance.isComplete(_questRegister.DailyQuests.SkipCt));

                if (SkipButton.gameObject.activeSelf)
                {
                    SkipButton.onClick.AddListener(Skip);
                }
            }
        }

        BackgroundImage.color = Color.white;
        // A quest not yet seen and not yet at its target starts at 40% brightness with full alpha,
        // then tints back to white over an action duration of 1.
        if (!_questRegister.Data.Seen && (_questRegister.Data.DataCurrentCount != _questRegister.Data.DataMaxCount))
        {
            Color startColor = Color.white * 0.4f;
            startColor.a = 1;
            BackgroundImage.color = startColor;


            CCActionInterval tintTo = new CCTintTo(1, Color.white);
            Singleton<CCActionManager>.Instance.AddAction(tintTo, BackgroundImage, false);
        }

        // Runs after the Seen check above, so that check sees the state from before this redraw.
        _questRegister.SeeQuest();
    }

    private void Claim()
    {
        // The reward name is upper-cased and parsed to the resource enum, so storage space can be
        // checked for its amount.
        EResource resource = ParseUtils.parseEnum<EResource>(_questRegister.Data.ResourceRweward.ToUpper(), string.Empty);
        if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(resource, _questRegister.Data.ResourceAmount))
        {
            _questRegister.ClaimQuest();
        }
        else
        {
            GUIConfirmationDialogInfo confirmation = new GUIConfirmationDialogInfo();

            confirmation.headerText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE_HEADER;
            confirmation.mainText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE;
            // Without enough free storage the player is asked first; accepting claims anyway.
            confirmation.acceptMethod = _questRegister.ClaimQuest;
            confirmation.oneButton = false;

            SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(confirmation);
        }
    }


    public void Skip()
    {
        GUIConfirmationDialogInfo confirm = new GUIConfirmationDialogInfo();
        confirm.headerText = TID.TID_SKIP_QUEST_HEADER;
        confirm.mainText = TID.TID_SKIP_QUEST_CONFIRMATION;
        confirm.acceptMethod = _questRegister.SkipQuest;
        confirm.oneButton = false;

        // The cooldown hours global fills the <count> placeholder of the skip confirmation text.
        var dailyQuestReset = BaseModel<GlobalsModel>.FindByName("DAILY_QUEST_COOL_DOWN_HOURS").NumberValue;
        confirm.mainTextParameters = new List<KeyValuePair<string, string>>(1);
        confirm.mainTextParameters.Add(new KeyValuePair<string, string>("<count>", dailyQuestReset.ToString()));

        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(confirm);
    }

    private void Update()
    {
        // Runs only while enabled, that is while the slot waits, and shows the time left until
        // NextInCt.
        int remainingTime = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_questRegister.Data.NextInCt);
        NextInAmountText.text = TimeUtils.getTimeString(remainingTime, false, TIME_CALC_TYPE.TCT_MAX_UNIT_MAX_2);
    }

    public void Close()
    {
        // Clears button listeners and removes both subscriptions from Init, so a closed row no
        // longer redraws; disabling stops the countdown.
        ClaimButton.onClick.RemoveAllListeners();
        SkipButton.onClick.RemoveAllListeners();

        _questRegister.PropertyChanged -= QuestRegister_PropertyChanged;
        _questRegister.DailyQuests.PropertyChanged -= QuestRegister_PropertyChanged;

        enabled = false;
    }
}
