/*
 * Tutorial text element that caches its TextMeshPro label and activates its GameObject in init;
 * setText needs init to have run first.
 */
using UnityEngine;

public class TutorialGUIText : TutorialGUI {

    TMPro.TextMeshProUGUI _text;

    public override void init()
    {
        base.init();
        _text = GetComponent<TMPro.TextMeshProUGUI>();
        gameObject.SetActive(true);
    }

    public override void setText(string text)
    {
        _text.text = text;
    }
}
