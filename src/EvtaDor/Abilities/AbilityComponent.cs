/*
 * Base for one step of a grouped ability: it holds the model and the owning group and starts
 * Inactive, and Activate marks it Running unless a subclass overrides that. Subclasses reach the
 * owning unit through Parent.Parent.Owner.
 */
using UnityEngine;

namespace EvtaDor.Abilities {
  public abstract class AbilityComponent {
    private AbilityBase parent;
    protected AbilityModel model;

    public AbilityBase.EState State;


    public AbilityComponent(AbilityModel model, AbilityBase parent) {
      this.model = model;
      this.parent = parent;
      State =  AbilityBase.EState.Inactive;
      
    }

    public AbilityBase Parent {
      get { return parent; }
    }

    public AbilityModel Model {
      get { return model; }
    }

    public virtual void Activate() {
      State = AbilityBase.EState.Running;
    }

    public abstract AbilityBase.EState UpdateAbility();

    public virtual void ResetAbilityComponent() {
      model = null;
      State = AbilityBase.EState.Inactive;
      
    }

  }
}
