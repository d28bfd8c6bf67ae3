/*
 * Selecting the building (when it is not pre-creating) calls show, which tracks the building's
 * TimePlanner; deselecting calls hide. Tracking hooks the planner's change callback to updateGUI,
 * which redraws the text through the TextWrapper. A null planner destroys the HUD object instead.
 */
using System;
using TMPro;
using UnityEngine;

public class BHUDTimePlan : BHUD
{
	public BHUDTimePlan()
	{
	}

	private void Awake()
	{
		Transform transforms = base.transform;
		this.timeText = transforms.Search("TimeText").GetComponent<TextMeshProUGUI>();
		// Starts fully hidden; only trackPlanner makes it visible again.
		transforms.setVisibleRecursive(false);
	}

	public override void init()
	{
		base.init();
		this.hide();
		this.setPositionInMiddleTop();
	}

	protected override void registerAllListeners()
	{
		base.registerAllListeners();
		this._bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(this.selectedListener), 1);
	}

    private bool selectedListener(bool selected) {
        // A selection that arrives while the building is still pre-creating hides the HUD instead
        // of showing it.
        if (selected && !this._bmEntity.getController().isPreCreating())
        {
            this.show();
        }
        else
        {
            this.hide();
        }
        return true;
    }
    public void setTextWraper(TextWrapper textWrapper)
    {
        this.textWrapper = textWrapper;

    }

    public void trackPlanner(TimePlanner timePlanner)
    {
        if (timePlanner != null)
        {
            this.timePlanner = timePlanner;
            // Assignment replaces any callback already set on this planner rather than adding to
            // it.
            this.timePlanner.onTimeChanged = new TimePlanner.TimeChanged(this.updateGUI);
            base.transform.setVisibleRecursive(true);
            base.enabled = true;
            // Draws once immediately, so the text is filled before the first change; updateGUI
            // ignores its argument and rereads the planner.
            this.updateGUI(this.timePlanner.remainingTotalTimeSec);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public void unTrackPlanner()
    {
        if (this.timePlanner != null)
        {
            this.timePlanner.onTimeChanged -= new TimePlanner.TimeChanged(this.updateGUI);
        }
        this.timePlanner = null;
        base.transform.setVisibleRecursive(false);
        base.enabled = false;
    }
    private void updateGUI(double t)
    {
        // The wrapper must be set through setTextWraper before the first update, or the text falls
        // back to the default struct.
        this.timeText.text = this.textWrapper.getText(timePlanner);
    }

	public override void show()
	{
		// Assumes _bmEntity is a Building; any other type gives null here.
		Building building = this._bmEntity as Building;
		this.trackPlanner(building.getTimePlanner());
		base.show();
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		// A fresh delegate for the same method and target compares equal, so this removes the one
		// added earlier.
		this._bmEntity.getListenersInterface().removeSelectedListener(new BuildingControllerListeners.SelectedListener(this.selectedListener));
	}

    TextWrapper textWrapper;
    TextMeshProUGUI timeText;
    TimePlanner timePlanner;

    public struct TextWrapper
    {
        public string preText;
        public string postText;
        public TextWrapper(string preText, string postText = null) {
            // Null arguments become empty strings, so getText never joins a null piece.
            this.preText = preText != null ? preText : string.Empty;
            this.postText = postText != null ? postText : string.Empty;
        }

        public string getText(TimePlanner timePlanner) {
            return this.preText + TimeUtils.getTimeString(timePlanner.remainingTotalTimeSec, false, 2) + this.postText;       
        }

    }

}
