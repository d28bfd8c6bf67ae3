/*
 * Shows a TimePlanner's remaining time in a TextMeshPro label, with optional text before and
 * after. trackPlanner hooks the refresh onto the planner's onTimeChanged, shows the object and
 * draws once straight away; unTrackPlanner unhooks it, hides the object and disables the
 * component. Awake starts it hidden.
 */
using UnityEngine;

using TMPro;


public class TimePlanGUI : MonoBehaviour {

    public struct TextWrapper  {
        public string preText;
        public string postText;

        public TextWrapper(string preText, string postText = null) {
            // Null parts become empty strings, so getText never concatenates null.
            this.preText = preText != null ? preText : string.Empty;
            this.postText = postText != null ? postText : string.Empty;
        }

        public string getText(TimePlanner timePlanner) {
            return preText + TimeUtils.getTimeString(timePlanner.remainingTotalTimeSec, false, 2) + postText;
        }

    }

    private TextWrapper textWrapper;

    TextMeshProUGUI timeText;

    TimePlanner timePlanner;

    void Awake() {
        Transform t = transform;
        timeText = t.Search("TimeText").GetComponent<TextMeshProUGUI>();
        t.setVisibleRecursive(false);
    }

    public void setTextWraper(TextWrapper textWrapper) {
        this.textWrapper = textWrapper;
    }

    public void trackPlanner( TimePlanner timePlanner) {
        this.timePlanner = timePlanner;

        // Plain assignment replaces any other onTimeChanged handler already set on that planner.
        this.timePlanner.onTimeChanged = updateGUI;

        transform.setVisibleRecursive( true );

        enabled = true;

        updateGUI(timePlanner.remainingTotalTimeSec);
    }

    public void unTrackPlanner() {
        if (timePlanner != null) timePlanner.onTimeChanged -= updateGUI;
        timePlanner = null;

        transform.setVisibleRecursive( false );

        enabled = false;
    }

    /// <summary>
    /// Ignores its argument and rereads the planner's remaining time.
    /// </summary>
    void updateGUI( double t ) {
        timeText.text = textWrapper.getText(timePlanner);
    }
}
