/*
 * Builds the descriptions of short-lived floating elements that appear over a point: a mana bottle
 * icon and a "+N" text label. The combined helper places the two side by side around the given
 * point.
 */
using EvtaDor.Messages;
using UnityEngine;

public class EffectLibrary
{
    public EffectLibrary()
    {
    }

    public static FloatingElementInfo createFloatingElementInfoImage(float x, float y)
    {
        FloatingElementInfo manaElement = new FloatingElementInfo();
        manaElement.type = FloatingElementType.IMAGE;

        // The icon sprite is looked up in the shared GUI sprite cache on every call; the image is
        // nudged 0.01 above the requested y.
        Sprite s = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
        manaElement.sprite = s;
        manaElement.posX = x;
        manaElement.posY = y + 0.01f;

        manaElement.lifeTime = 2.0f;
        manaElement.scale = 0.75f;
        return manaElement;
    }

    public static FloatingElementInfo createFloatingElementInfoText(float x, float y, int manaStolen, UnityEngine.Color c)
    {
        FloatingElementInfo manaText = new FloatingElementInfo();

        Utils.sharedSB.Length = 0;
        // The shared StringBuilder is cleared and reused; the number text comes from
        // Utils.stringsFrom0ToXXX indexed by manaStolen, so manaStolen must be a valid index into
        // that table.
        manaText.text = Utils.sharedSB.Append('+').Append(Utils.stringsFrom0ToXXX[manaStolen]).ToString();
        manaText.posX = x;
        manaText.posY = y;
        manaText.lifeTime = 2.0f;
        manaText.fontSize = 50;
        manaText.color = c;
        manaText.scale = 0.007f;
        return manaText;
    }

    public static FloatingElementInfo[] createFloatingElementInfoImageAndText(float x, float y, int manaAmount, Color c)
    {
        // The text goes 0.3 left and the icon 0.3 right of x; for (0, 0) the text lands at (-0.3,
        // 0.6) and the icon at (0.3, 0.62).
        return new FloatingElementInfo[]
        {
            createFloatingElementInfoText(x - 0.3f, y + 0.6f, manaAmount, c),
            createFloatingElementInfoImage(x + 0.3f, y + 0.61f),
    };
    }//createFloatingElementInfoImageAndText
}
