/*
 * Runs one effect instance built from up to five components, one per chosen effect model. Init
 * stores the models and arguments, parents the object under the owning system, and creates
 * components through the system's EffectMaster, choosing among sound models by the shared discard
 * selection. Each UpdateEffect ticks the running components, returns finished ones to the pool,
 * and marks the effect Completed once none are left. ResetEffect empties every slot and moves the
 * object under the system's Inactive transform.
 */
using EvtaDor.Effects;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class SXEffect : MonoBehaviour
{
	private const int ComponentArraySize = 5;

	/// <summary>
	/// Slots are never compacted. A removed component leaves null, so the Index each component got
	/// in AddComponent stays valid; at most five components fit per Init.
	/// </summary>
	protected SXEffectComponent[] _components;

	protected int nextComponentIndx;

	protected int id;

	protected EffectModel[] models;

	public EffectArgs Args;

	protected bool paused;

	public EState State;

	public int ID
	{
		get
		{
			return this.id;
		}
	}

	public bool Paused
	{
		get
		{
			return this.paused;
		}
	}

	public string EffectName
	{
		get
		{
			return this.models[0].Name;
		}
	}

	public EffectModel ModelZero
	{
		get
		{
			return this.models[0];
		}
	}

	public SXEffectSystem Parent
	{
		get;
		set;
	}

	public int EffectTag
	{
		get;
		set;
	}

	protected static SoundEffectDiscard SoudEffectDiscard;

	static SXEffect()
	{
		SXEffect.SoudEffectDiscard = new SoundEffectDiscard();
	}

	private void Awake()
	{
		this._components = new SXEffectComponent[ComponentArraySize];
	}

	public bool Init(int id, EffectModel[] models, EffectArgs args, bool paused)
	{
		this.models = models;
		this.id = id;
		this.nextComponentIndx = 0;
		this.Args = args;
		this.paused = paused;
		this.State = EState.Running;
		base.transform.SetParent(this.Parent.transform);
		// SetComponents returns -1 only when a model that must be created alone fails, so a
		// multi-model effect with some failed components still counts as created.
		bool created = this.SetComponents() == 1;
		if (created && paused)
		{
			this.PauseEffect(true);
		}
		return created;
	}

	public EState UpdateEffect()
	{
		int index = this.nextComponentIndx;
		bool anyActive = false;
		// Walks slots from the last filled one down to zero. A slot keeps the effect alive unless
		// its component reports Completed, so paused components count as active, and an effect
		// with no filled slots completes on its first update.
		while (index-- > 0)
		{
			if (this._components[index] != null)
			{
				EState state = this._components[index].State;
				if (state == EState.Running)
				{
					state = this._components[index].UpdateEffect();
				}
				if (state == EState.Completed)
				{
					this.RemoveComponent(index);
				}
				else
				{
					anyActive = true;
				}
			}
		}
		if (!anyActive)
		{
			this.State = EState.Completed;
		}
		return this.State;
	}

	public void PauseEffect(bool pause)
	{
		// A completed effect keeps its state, but the paused flag below is still recorded.
		if (this.State != EState.Completed)
		{
			this.State = ((!pause) ? EState.Running : EState.Paused);
			for (int i = 0; i < this.nextComponentIndx; i++)
			{
				if (this._components[i] != null)
				{
					this._components[i].PauseEffect(pause);
				}
			}
		}
		this.paused = pause;
	}

	public void UpdateEffectArgs(EffectArgs args)
	{
		if (this.Args == null)
		{
			this.Args = args;
		}
		else
		{
			// Existing arguments are overwritten key by key and other keys are kept, while the
			// components below receive only the new args, not the merged set.
			foreach (EffKey key in args.Keys)
			{
				this.Args[key] = args[key];
			}
		}
		for (int i = 0; i < this.nextComponentIndx; i++)
		{
			if (this._components[i] != null)
			{
				this._components[i].UpdateEffectArgs(args);
			}
		}
	}

	private int SetComponents()
	{
		int modelCount = this.models.Length;
		SXEffectComponent component = null;
		if (modelCount == 1)
		{
			if (!this.createEffectSimple(this.models[0], this, out component))
			{
				return -1;
			}
			this.AddComponent(component);
		}
		else
		{
			int discardedCount = SXEffect.SoudEffectDiscard.discardCount(this.models);
			if (modelCount - discardedCount == 1)
			{
				int index = SXEffect.SoudEffectDiscard.SWFSelList[0];
				if (!this.createEffectSimple(this.models[index], this, out component))
				{
					return -1;
				}
				this.AddComponent(component);
			}
			else
			{
				int swfIndex = 0;
				int selIndex = 0;
				bool allSelected = false;
				for (int i = 0; i < modelCount; i++)
				{
					bool create = false;
					// A first selection entry of -1 means no sound selection applies, and every
					// model is created.
					if (SXEffect.SoudEffectDiscard.SWFSelList[0] == -1)
					{
						create = true;
					}
					else
					{
						// swfIndex walks SWFList, which must list sound model indices in ascending
						// order. A sound model is created only when its position equals the next
						// SWFSelList entry, until SWFPlayCount picks are made; a count of 0 stops
						// after one pick. Example: four models, SWFList [1,2], SWFSelList [1],
						// count 0 creates models 0, 2 and 3.
						if (swfIndex < SXEffect.SoudEffectDiscard.SWFCount && SXEffect.SoudEffectDiscard.SWFList[swfIndex] == i)
						{
							if (!allSelected && swfIndex == SXEffect.SoudEffectDiscard.SWFSelList[selIndex])
							{
								create = true;
								if (this.models[0].SWFPlayCount == 0 || this.models[0].SWFPlayCount == ++selIndex)
								{
									allSelected = true;
								}
							}
							swfIndex++;
						}
						else
						{
							create = true;
						}
					}
					if (create && this.createEffectSimple(this.models[i], this, out component))
					{
						this.AddComponent(component);
					}
				}
			}
		}
		return 1;
	}

	private bool createEffectSimple(EffectModel effectModel, SXEffect parent, out SXEffectComponent outEffect)
	{
		bool created = false;
		outEffect = null;
		switch (effectModel.Type)
		{
		case "SWF":
			created = this.Parent.EffectMaster.createSoundEffect(effectModel, parent, out outEffect);
			break;
		case "Effect":
			created = this.Parent.EffectMaster.createAnimationEffect(effectModel, parent, out outEffect);
			break;
		case "ParticleEmitter":
			created = this.Parent.EffectMaster.createParticleffect(effectModel, parent, out outEffect);
			break;
		}
		if (!created)
		{
			Debug.LogError(string.Concat(new string[]
			{
				"Effect type not specified for effect: ",
				effectModel.Name,
				", Parent: ",
				parent.ModelZero.Name,
				" Specified wrong type: ",
				effectModel.Type,
				". Has to be SWF, Animation or ParticleEmitter"
			}));
		}
		return created;
	}

	internal void AddComponent(SXEffectComponent component)
	{
		component.Index = this.nextComponentIndx;
		this._components[this.nextComponentIndx++] = component;
	}

	internal bool RemoveComponent(int index)
	{
		bool exists = this._components[index] != null;
		if (exists)
		{
			// The component is reset before it goes to the pool. The slot is nulled, so removing
			// the same index again returns false.
			this._components[index].ResetNEffectComponent();
			SXEffectComponentPool.Push(this._components[index]);
			this._components[index] = null;
		}
		return exists;
	}

	internal SXEffectComponent GetComponent(int index)
	{
		return this._components[index];
	}

	public void ResetEffect()
	{
		for (int i = 0; i < this.nextComponentIndx; i++)
		{
			this.RemoveComponent(i);
		}
		base.transform.SetParent(this.Parent.Inactive);
	}
}
