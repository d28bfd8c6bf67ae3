/*
 * The brain of a unit: the root goal. arbitrate asks every goal evaluator how desirable its goal
 * is and lets the most desirable one set its goal (an evaluator added later wins a tie, so the
 * end of the battle, evaluated last, overrides the others); the addGoal... methods put that goal
 * in place unless it is already running. process runs the current goal; when it completes or
 * fails the brain arbitrates again on its next step. A brain that is not active keeps processing
 * its goal but does not arbitrate (the hidden unit that predicts paths).
 */
using System.Collections.Generic;

public class GoalThink : GoalComposite
{
    public List<GoalEvaluator> GoalEvaluators;

    private bool arbitrating;

    public GoalThink(Unit owner) : base(owner, GoalType.goal_think)
    {
        GoalEvaluators = new List<GoalEvaluator>(8);
        arbitrating = true;
    }

    public void setActive(bool active)
    {
        arbitrating = active;
    }

    public bool isArbitrating()
    {
        return arbitrating;
    }

    //------------------------------------------------------------------------
    public override void activate()
    {
        arbitrate();
        status = GoalResults.active;
    }

    public override GoalResults process()
    {
        activateIfInactive();
        GoalResults subStatus = processSubgoals();
        if ((subStatus == GoalResults.completed || subStatus == GoalResults.failed) && arbitrating)
        {
            status = GoalResults.inactive;
        }
        return status;
    }

    public override void terminate()
    {
        removeAllSubgoals();
    }

    // The most desirable evaluator sets its goal.
    public void arbitrate()
    {
        if (!arbitrating || keepCurrentGoal())
        {
            return;
        }
        float best = 0f;
        GoalEvaluator mostDesirable = null;
        for (int i = 0; i < GoalEvaluators.Count; i++)
        {
            float desirability = GoalEvaluators[i].calculateDesirability(owner);
            if (desirability > 0f && desirability >= best)
            {
                best = desirability;
                mostDesirable = GoalEvaluators[i];
            }
        }
        if (mostDesirable != null)
        {
            mostDesirable.setGoal(owner);
        }
    }

    // A unit under a spell follows it until the spell is over; a builder keeps to its work.
    private bool keepCurrentGoal()
    {
        if (subGoal == null || subGoal.isComplete() || subGoal.hasFailed())
        {
            return false;
        }
        GoalType type = subGoal.getType();
        if (type == GoalType.goal_work_on_entity)
        {
            return true;
        }
        bool spellGoal = type == GoalType.goal_affected_by_spell || type == GoalType.goal_affected_by_move_to_area_spell
            || type == GoalType.goal_affected_by_attack_building_spell;
        if (!spellGoal || owner.getSpellSys() == null || !owner.getSpellSys().isSpellPressent())
        {
            return false;
        }
        BattleManager battle = owner.battleMap.getAttackManager();
        return battle == null || !battle.getBattleController().isBattleEnded();
    }

    // Is a goal of this kind running?
    public bool isPresent(GoalType type)
    {
        return subGoal != null && subGoal.getType() == type && !subGoal.isComplete() && !subGoal.hasFailed();
    }

    public Goal getCurrentGoal()
    {
        return subGoal;
    }

    private void setGoal(Goal goal)
    {
        removeAllSubgoals();
        addSubgoal(goal);
    }

    //------------------------------------------------------------------------
    //  goals the evaluators set
    //------------------------------------------------------------------------
    public void addGoalDetectBuilding()
    {
        if (!isPresent(GoalType.goal_detect_building))
        {
            setGoal(new GoalBuildingDetection(owner));
        }
    }

    public void addGoalBuildingLineDet()
    {
        if (!isPresent(GoalType.goal_detect_building_line))
        {
            setGoal(new GoalBuildingDetectionLine(owner));
        }
    }

    public void addGoalAttackTarget()
    {
        if (!isPresent(GoalType.goal_attack_target))
        {
            GoalAttackTarget goal = PoolSystem.GAttackTargetPool.newObject();
            goal.init(owner);
            setGoal(goal);
        }
    }

    public void addGoalEndBattle()
    {
        if (!isPresent(GoalType.goal_end_battle))
        {
            setGoal(new GoalEndBattle(owner));
        }
    }

    // Builders go to their work. Camp troops of the village live at their camp while they wait:
    // they walk to it, then stroll and rest inside it. Others stand still for the time given.
    public void addGoalWait(float seconds)
    {
        if (owner.isWorker())
        {
            if (!isPresent(GoalType.goal_work_on_entity))
            {
                addGoalWorkOnEntity();
            }
            return;
        }
        if (!owner.readyForBattle && !owner.hasAttackRole() && owner.getBuildingAssociated() is ArmyCamp
            && owner.hasBuildingAssociated())
        {
            if (owner.getUnitHolderAssociated().isAtBuilding(owner) || owner.isArrivedAtBuilding())
            {
                if (!isPresent(GoalType.goal_move_inside_army_camp))
                {
                    setGoal(new GoalMoveInsideArmyCamp(owner));
                }
            }
            else if (!isPresent(GoalType.goal_move_to_army_camp))
            {
                setGoal(new GoalMoveToArmyCamp(owner));
            }
            return;
        }
        if (!isPresent(GoalType.goal_wait))
        {
            setGoal(PoolSystem.GoalWaitPool.newObject().init(owner, seconds));
        }
    }

    public void addGoalWaitStatic(float seconds)
    {
        if (!isPresent(GoalType.goal_wait_static))
        {
            setGoal(new GoalWaitStatic().init(owner, seconds));
        }
    }

    public void addGoalImInObstructedArea()
    {
        if (!isPresent(GoalType.goal_im_obstructed))
        {
            setGoal(new GoalImObstructed(owner));
        }
    }

    // Follows the spell the unit is under: walk to the area of a move-to-area spell, attack the
    // building of an attack-building spell.
    public void addGoalAffectedByTrigger()
    {
        Spell spell = owner.getSpellSys().getCurSpell();
        if (spell is MoveToAreaSpell)
        {
            if (!isPresent(GoalType.goal_affected_by_move_to_area_spell))
            {
                setGoal(new GoalAffectedByMoveToAreaSpell(owner, spell));
            }
        }
        else if (!isPresent(GoalType.goal_affected_by_spell))
        {
            setGoal(new GoalAffectedBySpell(owner));
        }
    }

    public void addGoalWaitForBuilding()
    {
        if (!isPresent(GoalType.wait_for_building))
        {
            setGoal(new GoalWaitBuilding(owner));
        }
    }

    // A builder walks to the entity it works on (or home when it has none).
    public void addGoalWorkOnEntity()
    {
        setGoal(new GoalWorkOnEntity(owner, owner.getWorkEntity()));
    }

    public void addEditModeGoal()
    {
        if (!isPresent(GoalType.goal_wait_edit_map_mode))
        {
            setGoal(new GoalEditMapMode(owner));
        }
    }

    // Battle maps hold no items to pick up: the unit waits a moment and thinks again.
    public void addGoalGetItem(ObjectEnumerations itemType)
    {
        if (!isPresent(GoalType.goal_wait))
        {
            setGoal(PoolSystem.GoalWaitPool.newObject().init(owner, 1f));
        }
    }
}
