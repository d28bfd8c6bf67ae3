/*
 * Drives a pulsing hero-ability button that belongs to an attack item button. Init copies the
 * parent's icon and colour, starts looping colour and scale animations, and removes the Button
 * component in replay mode. Each frame, Update sets the HP bar from the hero's hit points. Once
 * the hero dies or the ability has been applied, by a click or during replay, Update shrinks the
 * layout width until the object destroys itself. OnDestroy stops the four animations started in
 * Init.
 */
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;
using TMPro;
using UnityEngine.EventSystems;

namespace Daldevo.CompactVersion
{
    public class AttackItemAbilityButton : MonoBehaviour
    {
        private AttackItemButton parent;

        private Unit hero;
        public const int kZoomActionTag = 2093678593;

        public Image HpBarAmountImage;
        public Image IconImage;
        public Image BgImage;
        public TextMeshProUGUI AmountText;
        public Button button;
        public UnitItem unitItem;

        private bool destroying;

        //useful to wait a short time to allow items to precess their events
        private int wait2Frames;

        // Use this for initialization
        public void Init(AttackItemButton parent)
        {
            this.parent = parent;

            // The parent's atkItem is cast to UnitItem, so Init expects a unit item.
            this.unitItem = (UnitItem)parent.atkItem;

            hero = unitItem.Hero;

            AmountText.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_USE);
            IconImage.sprite = parent.foreGroundUnitImage.sprite;
            BgImage.color = parent.whiteImg.color;
            HpBarAmountImage.fillAmount = 1;

            // Darkened pulse colours multiply every channel by 0.65, alpha included, so alpha is
            // reset to 1. For example, white (1,1,1,1) becomes (0.65,0.65,0.65,1).
            Color lowColor = BgImage.color;
            lowColor *= 0.65f;
            lowColor.a = 1f;

            Color lowColorIcon = IconImage.color;
            lowColorIcon *= 0.65f;
            lowColorIcon.a = 1f;

            Color lowColorHpBar = HpBarAmountImage.color;
            lowColorHpBar *= 0.65f;
            lowColorHpBar.a = 1f;

            // Each action pulses between the colour read before the action starts and its darkened
            // copy.
            CCAction actionBg = ActionAnimLibrary.selectLightDarkColorAction(BgImage.color, lowColor);
            CCAction actionIcon = ActionAnimLibrary.selectLightDarkColorAction(IconImage.color, lowColorIcon);
            CCAction actionHpBar = ActionAnimLibrary.selectLightDarkColorAction(HpBarAmountImage.color, lowColorHpBar);
            CCAction action = ActionAnimLibrary.selectScaleUpDownActionForEver(1f);

            Singleton<CCActionManager>.Instance.AddAction(actionBg, BgImage, false);
            Singleton<CCActionManager>.Instance.AddAction(actionIcon, IconImage, false);
            Singleton<CCActionManager>.Instance.AddAction(actionHpBar, HpBarAmountImage, false);
            Singleton<CCActionManager>.Instance.AddAction(action, transform, false);

            wait2Frames = 2;

            //in the case we are in replay mode, we dont want the button to be interactable
            if (SingletonMono<SceneManager>.Instance.isReplay())
            {
                // Only the Button component is removed, so the visuals stay; onClick cannot fire,
                // but Update still reacts to abilityAplied through abilityReplay.
                Destroy(button);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (hero.isDead())
            {
                destroying = true;
            }
            else
            {
                int currentHP = hero.getHitPoints();
                int maxHP = hero.getTotalHitPoints();
                // The float cast avoids integer division; for example, 30 of 120 HP gives a fill
                // of 0.25.
                float ratioHP = currentHP / (float)maxHP;
                HpBarAmountImage.fillAmount = ratioHP;

                // abilityReplay sets destroying, so this branch runs at most once.
                if (!destroying && unitItem.abilityAplied)
                {
                    abilityReplay();
                }
            }

            if (destroying)
            {
                LayoutElement layout = GetComponent<LayoutElement>();
                // The width shrinks by 500 units per second. From a preferred width of 100 it
                // reaches 0 after about 0.2 seconds, and the object is then destroyed. The object
                // needs a LayoutElement component.
                layout.preferredWidth -= 500 * Time.deltaTime;
                if (layout.preferredWidth <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(BgImage);
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(IconImage);
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(HpBarAmountImage);
            Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(transform);
        }

        //called when the btn unit is selected
        public void onClick()
        {
            unitItem.ApplyAbility();

            //this is to hide the use button
            transform.GetChild(0).gameObject.SetActive(false);

            // Hiding the child and disabling the button stop a second use while the shrink plays.
            button.interactable = false;
            destroying = true;
        }

        private void abilityReplay()
        {
            // Reaches the same visual end state as onClick but does not apply the ability, which
            // is already flagged as applied.
            transform.GetChild(0).gameObject.SetActive(false);

            destroying = true;
        }
    }
}
