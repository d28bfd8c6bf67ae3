/*
 * Groups one ability component per model, each built through AbilityMaster, and drives them
 * together. Activate starts every component and marks the group Running if at least one stays
 * Running. UpdateAbility ticks only running components and reports Completed once none is left
 * running.
 */
using UnityEngine;

namespace EvtaDor.Abilities {
  public class AbilityBase {

    protected AbilityComponent[] abilities;
    protected AbilityModel[] models;
    public EState  State;
    public int EventId;
    public AbilityBase(int eventId, AbilityModel[] models) {
      abilities = new AbilityComponent[models.Length];
      EventId = eventId;
      this.models = models;
      State = EState.Inactive;
      CreateAbilities();
    }

    public AbilitySys Parent { get; set; }


    public AbilityModel ModelZero {
      get {
        return models[0];
      }
    }
    private void CreateAbilities() {

      for (int i = 0; i < models.Length; i++) {
        var ability = AbilityMaster.CreateAbility(models[i], this);
        AddComponent(i, ability);
      }

    }

    public void Activate() {
      bool activate = false;
      for (int i = 0; i < models.Length; i++) {
        abilities[i].Activate();
        // Components that finish or fail inside Activate leave the group state unchanged, so a
        // group whose components all complete at once stays Inactive.
        if (abilities[i].State == EState.Running) {
          activate = true;
        }

      }

      if (activate) {
        State = EState.Running;
      }
    }



    protected void AddComponent(int index, AbilityComponent component) {
      abilities[index] = component;
    }

    protected void RemoveComponent(AbilityComponent component) {

      component.ResetAbilityComponent();
    }

   


    public EState UpdateAbility() {
      bool anyRunning = false;

      for (int i = 0; i < abilities.Length; i++) {
        var state = abilities[i].State;
        if (state == EState.Running) {
          state = abilities[i].UpdateAbility();
          // A component returning Inactive still counts as running for this tick; on the next tick
          // its stored state is not Running and it is skipped.
          if (state != EState.Completed) {
            anyRunning = true;
          }
        }
      }
      if (!anyRunning) {
        State = EState.Completed;
      }

      return State;
    }

    public void ResetAbility() {
      for (int i = 0; i < abilities.Length; i++) {
        RemoveComponent(abilities[i]);
        abilities[i] = null;
      }
    }

    public enum EState {
      Inactive,
      Running,
      Completed
    }
  }
}
