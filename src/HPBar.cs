/*
 * Drives a unit's floating health bar: it subscribes to an entity's hit-point changes, scales the
 * fill transform to the HP fraction, and shows or fades the bar images. The byte fadeState tracks
 * visibility: 0 before first use or after finalize, 2 while a timed fade-out runs, 3 when shown
 * and 4 when hidden. Fades are Cocos2D actions registered on the images and on hitPointsTrans, so
 * a change of state cancels them there first. init must run before HP events arrive, and finalize
 * releases the subscription.
 */
using UnityEngine;
using TMPro;

public class HPBar : MonoBehaviour
{
    public Transform hitPointsTrans;
    public UnityEngine.UI.Image[] images;
    public string hpbarType;
    protected byte fadeState;
    private float valueF;
    private BattleMapGameEntity boundEntity;

    private void unbindEntity()
    {
        if (boundEntity != null)
            boundEntity.OnHitPointsChanged -= onHPChanged;
        boundEntity = null;
    }

    private void OnDestroy()
    {
        unbindEntity();
    }


    /// <summary>
    /// Only the x scale changes, so the fill shrinks horizontally; 30 of 120 HP gives 0.25. A max
    /// of 0 makes the float division give infinity or NaN instead of throwing.
    /// </summary>
    protected void setValue(int cur, int max)
    {
        valueF = cur / (float)max;
        hitPointsTrans.localScale = new Vector3(valueF, hitPointsTrans.localScale.y, 1f);
    }

    private void onHPChanged(int curValue, int maxValue)
    {
        setValue(curValue, maxValue);
        // The bar appears only while the entity is damaged but alive; both full HP and zero HP
        // hide it.
        if (curValue > 0 && curValue < maxValue)
        {
            show();
        }
        else
        {
            hide();
        }
    }

    public virtual void setLevel(int lvl)
    {
    }

    protected void reset(BattleMapGameEntity entity)
    {
        setValue(1, 1);
        // Player color ID 0 gets the green bar, and any other ID gets the red one.
        setColor(entity.getPlayer().getColorID() == 0 ? ColorExtensions.HPBarGreenColor : ColorExtensions.HPBarRedColor);
    }

    public virtual void init(BattleMapGameEntity entity)
    {
        // On a fresh bar (state 0), hide() snaps the images to alpha 0. The previous entity is
        // unbound before the new one is bound, so a reused bar never listens to two entities, or
        // to the same one twice.
        reset(entity);
        hide();
        unbindEntity();
        boundEntity = entity;
        entity.OnHitPointsChanged += onHPChanged;
    }

    public virtual void show()
    {
        if (valueF == 1f) // HP == 100 %
        { 
            // Running actions are cancelled here only when fadeState is 1, before deciding on a
            // fade-out.
            switch (fadeState)
            {
                case 1:
                    for (int i = 0; i < images.Length; ++i)
                    {
                        Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(images[i]);
                    }
                    Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(hitPointsTrans);
                    break;
            }
            if (fadeState != 4 && fadeState != 2) // if HPs full does not make sense to keep showing it.
                fadeOut();
        }
        else // HP < 100%
        {
            // A hidden or untouched bar snaps to full alpha. A bar in mid-fade has its fade
            // actions cancelled first, so they cannot keep lowering alpha after it is shown.
            if (fadeState == 0 || fadeState == 4)
            {
                showNow();
                fadeState = 3;
            }
            if (fadeState == 2)
            {
                for (int i = 0; i < images.Length; ++i)
                {
                    Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(images[i]);
                }
                Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(hitPointsTrans);
                showNow();
                fadeState = 3;
            }
        }
    }

    protected virtual void showNow()
    {
        for (int i = 0; i < images.Length; ++i)
        {
            UnityEngine.Color oldColor = images[i].color;
            oldColor.a = 1f;
            images[i].color = oldColor;
        }
    }

    protected virtual void hideNow()
    {
        for (int i = 0; i < images.Length; ++i)
        {
            UnityEngine.Color oldColor = images[i].color;
            oldColor.a = 0f;
            images[i].color = oldColor;
        }
    }

    protected virtual void fadeOut()
    {
        fadeState = 2;

        Cocos2D.CCCallFunc __complete = new Cocos2D.CCCallFunc(fadeOutComplete);
        Cocos2D.CCSequence __seq = new Cocos2D.CCSequence(new Cocos2D.CCDelayTime(3f), __complete);
        // The 3 s delay on hitPointsTrans matches the images' 1 s delay plus 2 s fade, so
        // fadeOutComplete marks the bar hidden (4) when the fade ends.
        Singleton<Cocos2D.CCActionManager>.Instance.AddAction(__seq, hitPointsTrans);

        for (int i = 0; i < images.Length; ++i)
        {
            Cocos2D.CCSequence sequence = new Cocos2D.CCSequence(new Cocos2D.CCDelayTime(1f), new Cocos2D.CCFadeOut(2f));
            Singleton<Cocos2D.CCActionManager>.Instance.AddAction(sequence, images[i]);
        }
    }

    private void fadeOutComplete()
    {
        fadeState = 4;
    }

    public virtual void hide()
    {
        // State 4, or any other value not listed, leaves the bar as it is.
        switch (fadeState)
        {
            case 0:
                hideNow();
                fadeState = 4;
                break;
            case 2:
                for (int i = 0; i < images.Length; ++i)
                {
                    Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(images[i]);
                }
                hideNow();
                fadeState = 4;
                Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget(hitPointsTrans);
                break;
            case 3:
                hideNow();
                fadeState = 4;
                break;
            default:
                break;
        }
    }

    public void setColor(Color c)
    {
        // Only images[1] is tinted, and it keeps its current alpha so a shown or faded bar stays
        // that way; the array needs at least two entries.
        c.a = images[1].color.a;
        images[1].color = c;
    }

    public void finalize()
    {
        unbindEntity();
        hide();
        // Resetting to 0 makes the next init's hide() snap the bar invisible again.
        fadeState = 0;
    }
}
