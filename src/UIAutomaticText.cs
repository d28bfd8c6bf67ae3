/*
 * At play start, sets a TextMeshProUGUI on this object to the localized string for _autoText, then
 * removes this component; setTID only matters before Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAutomaticText : MonoBehaviour
{
    public TID _autoText;
    bool _autoDestroy = true;
    
    void Start()
    {
        if (!Application.isPlaying)
            return;

        var textMeshProPro = GetComponent<TMPro.TextMeshProUGUI>();
        if (_autoText != TID.NONE && textMeshProPro != null)
        {
            string format = TextModel.findByNameAndReplaceLbs(_autoText, new KeyValuePair<string, string>[] { });
            textMeshProPro.text = format;
        }

        // _autoDestroy is private and only initialised true, so this always runs.
        if (_autoDestroy)
        {
            Destroy(this);
        }
    }

    public void setTID(TID tid) {
        _autoText = tid;
    }
}
