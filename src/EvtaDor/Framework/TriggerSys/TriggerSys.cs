/*
 * Matches game events against registered triggers and fires a response when they pass. TriggerSys
 * holds a list of Trigger objects and hands each event to every one of them. Each Trigger combines
 * its TriggerCondition checks with AND or OR, also evaluates a chained child trigger, and calls
 * its TriggerResponse.fire with the event value when the combination passes. After a trigger
 * fires, it is removed if it is single-shot; otherwise its condition values are reset to zero. A
 * TriggerCondition matches an event by action bits, an optional comma-separated list of accepted
 * action-data strings, and an optional inclusive level range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using EvtaDor.Framework.TriggerSys;

namespace EvtaDor.Framework.TriggerSys {
    /// <summary>
    /// A node that evaluates its own conditions plus an optional child chain. The child is
    /// evaluated with this trigger's connector, not its own, and only this trigger's response is
    /// fired.
    /// </summary>
    public class Trigger {
        public Connector connector;
        public IList<TriggerCondition> conditions;
        public Trigger child = null;
        public TriggerResponse triggerResponse;
        /// <summary>
        /// The field defaults to false, but the constructor defaults isSingleShot to true. Triggers
        /// built through it are therefore single-shot unless told otherwise.
        /// </summary>
        public bool singleShoot = false;
        public float reloadTime;

        /// <summary>
        /// Taken from AdminID.getNextValidID at construction. TriggerSys finds triggers by this
        /// value when removing them.
        /// </summary>
        public int id;
        /// <summary>
        /// A cached null check of child that is kept in step only by setChild. Assigning the public
        /// child field directly leaves it stale.
        /// </summary>
        public bool hasChild = false;

        public Trigger(Connector connector, TriggerResponse triggerResponse, TriggerCondition condition, bool isSingleShot = true) {
            id = AdminID.getNextValidID();

            // Starts with exactly the given condition; addCondition appends more.
            conditions = new List<TriggerCondition>(1) {condition };
            this.connector = connector;
            this.triggerResponse = triggerResponse;
            this.singleShoot = isSingleShot;
        }

        public void setChild(Trigger childTrig) {
            child = childTrig;
            hasChild = (child != null);
        }

        public int getId() {
            return id;
        }

        public void addCondition(TriggerCondition condition) {
            conditions.Add(condition);
        }

        /// <summary>
        /// Returns true, and fires the response with value, when the connector's rule passes. A
        /// connector other than AND or OR leaves response false, so nothing fires.
        /// </summary>
        public bool trigger(int action, string entityName, int actionDataLvl, int
                            value) {
            bool response = false;
            switch(connector) {
                case Connector.AND: response = and(action, entityName, actionDataLvl, value); break;
                case Connector.OR: response = or(action, entityName, actionDataLvl, value); break;
            }

            if (response) triggerResponse.fire(value);

            return response;
        }

        /// <summary>
        /// Checks the child chain first. Own conditions run only when there is no child or the
        /// child passed, and the first failing condition returns false. With no child and no
        /// conditions the result is true. Example: if the child passes and the conditions give
        /// [true, false], this returns false at index 1.
        /// </summary>
        private bool and(int action, string entityName, int actionDataLvl, int value) {
            bool childRes = hasChild && child.and(action, entityName, actionDataLvl, value); //Si no tiene hijo, dejo pasar el and para evitar el loop innecesario

            if (!hasChild || childRes)
            {
                int len = conditions.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (!conditions[i].trigger(action, entityName, actionDataLvl, value))
                        return false;
                }
            }

            // Reached when every own condition passed or the loop was skipped. If a child exists
            // and failed, the loop was skipped and this returns false.
            return !hasChild || childRes;
        }

        /// <summary>
        /// Returns true as soon as the child chain or any own condition passes, and later
        /// conditions are not evaluated. With no child and no conditions it returns false.
        /// </summary>
        private bool or(int action, string entityName, int actionDataLvl, int value) {
            bool childRes = hasChild && child.or(action, entityName, actionDataLvl, value);
            if (childRes) return true;
            else {
                int len = conditions.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (conditions[i].trigger(action, entityName, actionDataLvl, value))
                        return true;
                }
            }

            return false;
        }

        public bool isSingleShoot() {
            return singleShoot;
        }

        /// <summary>
        /// Sets each own condition's value to 0. The child's conditions and every progress flag are
        /// left unchanged.
        /// </summary>
        public void reset() {
            int len = conditions.Count;
            for (int i = 0; i < len; ++i)
                conditions[i].reset();
        }

        /// <summary>
        /// Prints the id, then one line per condition in the form "action value/completeValue".
        /// </summary>
        public override string ToString() {
            StringBuilder s = new StringBuilder();
            s.AppendLine("Trigger: "+id);
            for(int i = 0; i < conditions.Count ; i++) 
                s.AppendLine("- "+conditions[i]).ToString();
            s.AppendLine("---------------------");
            return s.ToString();
        }
    }

    /// <summary>
    /// One matchable event pattern. condition holds TAction bits. value and completeValue track
    /// progress but are not read by trigger.
    /// </summary>
    public class TriggerCondition {
        private int condition;
        private int value;
        private int completeValue;

        public const string NO_ACTION_DATA = "";

        /// <summary>
        /// Split from a comma-separated string. An empty source still yields one empty element,
        /// which is why actionDataEmpty is kept separately.
        /// </summary>
        private string[] actionData;

        /// <summary>
        /// Inclusive level bounds; -1 in both bounds means any level is accepted.
        /// </summary>
        private int actionFromDataLvl;

        private int actionToDataLvl;

        private bool actionDataEmpty;

        /// <summary>
        /// Set by setValue only when the stored value actually changes; reset does not touch it.
        /// </summary>
        private bool progressChanged = false;

        /// <summary>
        /// Parses the action name. actionData must be non-null, because Split is called on it
        /// before the empty check. All fields are assigned first, then a parsed action of 0 throws
        /// UnityException.
        /// </summary>
        public TriggerCondition(int completeValue, string actionStr, string actionData, int actionFromDataLvl, int actionToDataLvl, int initialValue) {
            condition = actionStr2Int(actionStr);
            this.actionData = actionData.Split(',');
            this.actionFromDataLvl = actionFromDataLvl;
            this.actionToDataLvl = actionToDataLvl;
            this.completeValue = completeValue;
            actionDataEmpty = string.IsNullOrEmpty(actionData);
            this.value = initialValue;

            if (condition == 0) {
                throw new UnityException("Wrong trigger action: " + actionStr);
            }
        }

        public TriggerCondition(int completeValue, TAction action) : this(completeValue, action, NO_ACTION_DATA, -1, -1, 0) {
        }

        /// <summary>
        /// Does the same setup from an enum value, with no zero check.
        /// </summary>
        public TriggerCondition(int completeValue, TAction action, string actionData, int actionFromDataLvl, int actionToDataLvl, int initialValue) {
            condition = (int)action;
            this.actionData = actionData.Split(',');
            this.actionFromDataLvl = actionFromDataLvl;
            this.actionToDataLvl = actionToDataLvl;
            this.completeValue = completeValue;
            actionDataEmpty = string.IsNullOrEmpty(actionData);
            this.value = initialValue;
        }

        /// <summary>
        /// Performs an exact, case-sensitive match against each accepted string.
        /// </summary>
        private bool containsAD(string actionDataOther) {
            int len = actionData.Length;
            for (int i = 0; i < len; i++)
                if (actionData[i].Equals(actionDataOther)) return true;

            return false;
        }

        /// <summary>
        /// Matches when condition contains every bit of maskCondition, the level is in range, and
        /// the action data is accepted. Example: with bounds 2..5, actionDataLvl 5 passes and 6
        /// fails. A mask of 0 passes the bit test for any condition.
        /// </summary>
        public bool trigger(int maskCondition, string actionDataOther, int actionDataLvl, int valueOther) {
            bool checkLevels = ((condition & maskCondition) == maskCondition) && ((actionFromDataLvl == -1 && actionToDataLvl == -1) ||
                (actionFromDataLvl <= actionDataLvl && actionDataLvl <= actionToDataLvl));

            bool checkActionData = actionDataEmpty || containsAD(actionDataOther);

            if (checkLevels && checkActionData) {
                // Returns true only when condition equals one of the listed TAction members. Any
                // other value, including a combination of bits, falls through to false even after
                // the checks passed.
                TAction cond = (TAction)condition;
                switch (cond) {
                    case TAction.ach_upgrade:
                    case TAction.ach_remove:
                    case TAction.ach_join_clan:
                    case TAction.ach_research:
                    case TAction.ach_finish_quest:
                    case TAction.ach_finish_daily_quest:
                        {
                            return true;
                        }
                    case TAction.ach_collect_gold:
                        {
                            return true;
                        }
                    case TAction.ach_battle_pvp_stars:
                    case TAction.ach_battle_pve_stars:
                        {
                            return true;
                        }
                    case TAction.ach_finish_bandit_campaign:
                    case TAction.ach_open_star_chest:
                    case TAction.ach_daily_quest:
                        {
                            return true;
                        }
                }
            }
            return false;
        }

        public void reset() {
            value = 0;
        }

        /// <summary>
        /// Example: with value 3, setValue(3) clears progressChanged and setValue(4) sets it.
        /// </summary>
        public void setValue(int v) {
            progressChanged = !(value == v);
            this.value = v;
        }

        public int getValue() {
            return value;
        }

        public bool hasProgressed() {
            return progressChanged;
        }

        public void setHasProgressed(bool hasP) {
            this.progressChanged = hasP;
        }

        public TAction getCondition() {
            return (TAction)condition;
        }

        public string[] getActionData() {
            return actionData;
        }

        /// <summary>
        /// Maps a name to an int through ParseUtils.parseEnum, falling back to TAction.none for
        /// unrecognised names.
        /// </summary>
        public static int actionStr2Int(string contidionStr) {
            return (int)ParseUtils.parseEnum<TAction>(contidionStr, TAction.none);
        }

        public int getCompleteValue() {
            return completeValue;
        }

        public override string ToString() {
            return ((TAction)condition).ToString() +" "+ value+"/"+completeValue;
        }
    }

    /// <summary>
    /// The action run when a Trigger passes; it receives the event value.
    /// </summary>
    public abstract class TriggerResponse {
        public abstract void fire(int value);
    }

    /// <summary>
    /// A response that does nothing, for triggers whose firing needs no action.
    /// </summary>
    public class EmptyTR : TriggerResponse {
        public override void fire(int value) {

        }
    }

    /// <summary>
    /// The registry that is walked on every event.
    /// </summary>
    public class TriggerSys {
        public IList<Trigger> triggers;

        public TriggerSys() {
            triggers = new List<Trigger>(4);
        }

        /// <summary>
        /// Returns the id so the trigger can later be removed with removeTrigger(int).
        /// </summary>
        public int addTrigger(Trigger tr) {

            if (tr != null) {
                triggers.Add(tr);
            }
            return tr.getId();
        }

        /// <summary>
        /// Scans from the end, so with duplicate ids only the last match is removed.
        /// </summary>
        public void removeTrigger(int id) {
            int len = triggers.Count;
            for (int i = len - 1; i >= 0; i--)
                if (triggers[i].getId() == id) {
                    triggers.RemoveAt(i);
                    return;
                }
        }

        /// <summary>
        /// Matches by id rather than by reference, and reports whether an entry was removed.
        /// </summary>
        public bool removeTrigger(Trigger t) {
            if (t != null) {
                int len = triggers.Count;
                for (int i = len - 1; i >= 0; i--)
                    if (triggers[i].getId() == t.getId()) {
                        triggers.RemoveAt(i);
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Unknown names are dispatched with TAction.none's value.
        /// </summary>
        public void trigger(string condition, string actionData, int actionDataLvl, int value) {
            int cond = TriggerCondition.actionStr2Int(condition);
            trigger(cond, actionData, actionDataLvl, value);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries that are still unvisited. The
        /// response has already fired inside Trigger.trigger before the removal or reset.
        /// </summary>
        public void trigger(int action, string actionData, int actionDataLvl, int value) {
            int i = triggers.Count;
            while (i-- > 0) {
                if (triggers[i].trigger(action, actionData, actionDataLvl, value)) {
                    if (triggers[i].isSingleShoot()) {
                        triggers.RemoveAt(i);
                    }
                    else {
                        // Repeatable triggers get their condition values set back to 0 and count
                        // again.
                        triggers[i].reset();
                    }
                }
            }
        }

        private bool existSingleTriggerContidion(Trigger t) {
            int len = triggers.Count;
            for(int i = 0; i < len; i++) {
                IList<TriggerCondition> conds = triggers[i].conditions;
                IList<TriggerCondition> otherConds = t.conditions;
                if (otherConds.Count == conds.Count) {
                    for (int k = 0; k < conds.Count; k++) {
                        if (otherConds[k].getCondition() == conds[k].getCondition()) {
                            string[] actionData = otherConds[k].getActionData();
                            string[] actionData2 = conds[k].getActionData();
                            if (actionData.Length == actionData2.Length) {
                                bool found = true;
                                for(int j =0 ; j < actionData.Length ; j++)
                                    if(actionData[j] != actionData2[j]) {
                                        found = false;
                                        break;
                                    }
                                if (found) {
                                    Debug.LogError("Trigger repeated!. Trigger list already contains a trigger of the same single condition and action data: "+conds[k].getCondition()+" - "+conds[k].getActionData());
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

		public void printCurrentTriggers() {
			StringBuilder s = new StringBuilder ();
			int len = triggers.Count;
			while (len-- > 0) {
				Trigger t = triggers[len];
				string tStr = t.ToString();
				s.AppendLine(tStr);
			}
		}

		/// <summary>
		/// Drops all triggers; the list itself stays usable afterwards.
		/// </summary>
		public virtual void dispose() {
			triggers.Clear ();
		}
    }
}
