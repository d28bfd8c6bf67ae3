/*
 * Hero variant of the health bar that stays visible and shows a level label. init skips the base
 * subscription and binds its own handler, which only updates the fill and hides the bar at zero
 * HP, and show() does nothing. Each visibility override also applies the same alpha or fade to
 * levelText.
 */
using UnityEngine;
using TMPro;


public class HeroHPBar : HPBar
{
    public TextMeshProUGUI levelText;
    public override void setLevel(int lvl)
    {
        // The level is an index into a lookup table of strings, so it must be within that table's
        // bounds.
        levelText.text = Utils.stringsFrom0ToXXX[lvl];
    }

    public override void init(BattleMapGameEntity entity)
    {
        reset(entity);
        showNow();
        // Removing before adding keeps repeated init calls on the same entity from registering the
        // handler twice.
        entity.OnHitPointsChanged -= onHPChanged;
        entity.OnHitPointsChanged += onHPChanged;
        setColor(ColorExtensions.getHpBarColorOfHero(0));
    }

    private void onHPChanged(int curValue, int maxValue)
    {
        setValue(curValue, maxValue);
        if (curValue <= 0)
        {
            hide();
        }
    }

    public override void show()
    {
        // Do nothing thank you!
    }

    protected override void fadeOut()
    {
        base.fadeOut();
        Cocos2D.CCSequence sequence = new Cocos2D.CCSequence(new Cocos2D.CCDelayTime(1f), new Cocos2D.CCFadeOut(2f));
        Singleton<Cocos2D.CCActionManager>.Instance.AddAction(sequence, levelText);
    }

    public override void hide()
    {
        // This is checked before base.hide() changes fadeState, because the base only cancels
        // actions on the images and on hitPointsTrans.
        if (fadeState == 2)
            Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(levelText);
        base.hide();
    }

    protected override void showNow()
    {
        base.showNow();
        Color oldColor = levelText.color;
        oldColor.a = 1f;
        levelText.color = oldColor;
    }

    protected override void hideNow()
    {
        base.hideNow();
        Color oldColor = levelText.color;
        oldColor.a = 0f;
        levelText.color = oldColor;
    }
}
