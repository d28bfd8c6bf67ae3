/*
 * Shows the under-attack countdown tied to a task of the start-game flow. `init` shows the dialog
 * at once if the task is already running and its timer has not completed, or else subscribes so
 * that `onTaskStarted` shows it when the task begins. While the dialog is enabled, `updateTime`
 * repeatedly writes the remaining time of that timer. Disabling the component stops the updates,
 * and retrying reloads the application.
 */
#region

using Cocos2D;
using TMPro;
using Prot2D.Loading;
using UnityEngine;

#endregion

public class GUIUnderAttackDialog : GUIElement
{
    #region init methods

    public override void init()
    {
        base.init();
        SingletonMono<BothGUIManager>.Instance.addGUIElement(this);
        _remainingTime = transform.Find("Contents/RemainingText").GetComponent<TextMeshProUGUI>();
        var header = transform.Find("Headers/Text").GetComponent<TextMeshProUGUI>();
        header.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNDER_ATTACK_DIALOG_HEADER);
        _startGameFlow = GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>();
        // If the flow has no such task, nothing is subscribed or shown. Task states other than not
        // started and doing are also ignored.
        Task task = _startGameFlow.GetTaskById(TaskID.UnderAttackTask);
        if (task != null)
        {
            if (task.state == Task.State.NotStarted)
            {
                _startGameFlow.OnTaskStarted += onTaskStarted;
            }
            else if (task.state == Task.State.Doing)
            {
                // A timer that has already completed leaves the dialog hidden.
                if (!SingletonMono<GlobalTimePlanner>.Instance.isComplete(_startGameFlow.underAttackCt))
                    show();
            }
        }
    }

    private void onTaskStarted(Task task)
    {
        // The event fires for every task, so other task ids are ignored.
        if (task.id == TaskID.UnderAttackTask)
        {
            if (!SingletonMono<GlobalTimePlanner>.Instance.isComplete(_startGameFlow.underAttackCt))
            {
                // The action manager update is scheduled only on this late-start path, not when
                // `init` shows the dialog.
                Singleton<CCActionManager>.Instance.scheduleUpdate();
                show();
            }
        }
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
    }

    #endregion

    #region display methods

    protected void updateData()
    {
        // Calls `updateTime` immediately and then repeatedly. The method is found by its string
        // name, so renaming it silently stops the countdown.
        InvokeRepeating("updateTime", 0, 0.016f);
    }

    private void updateTime()
    {
        var time = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_startGameFlow.underAttackCt);
        _remainingTime.text = TimeUtils.getTimeString(time);
    }

    /// <summary>
    /// Cancels the repeating update whenever the component or its object is disabled, so a later
    /// `show` starts a single fresh one.
    /// </summary>
    private void OnDisable()
    {
        CancelInvoke("updateTime");
    }

    #endregion

    #region Click methods

    public void clickInRetry()
    {
        SingletonMono<GameApplication>.Instance.doReload();
    }

    #endregion

    private void OnDestroy()
    {
        // Removes the subscription made in `init` so the flow keeps no handler of a destroyed
        // dialog.
        if (_startGameFlow != null)
            _startGameFlow.OnTaskStarted -= onTaskStarted;
    }

    private TextMeshProUGUI _remainingTime;
    private StartGameFlow _startGameFlow;
}
