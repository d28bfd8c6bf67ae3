/*
 * Base for effect systems that keep a list of running effect components and switch them on, off or
 * to a new speed by category. Subclasses apply each change in set and setSpeed. The public setters
 * pass the matching categories down and only then record the flag, so a toggle flips the last
 * recorded value.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SXBase : MonoBehaviour, ISFX
{
	protected byte speed;

	private bool SFXOn;

	private bool ambientOn;

	protected bool hasChilds;

	protected List<SXEffectComponent> runningComponents;

	public enum BaseType : byte
	{
		Ambient,
		Looping,
		OneShoot,
		Len
	}

	protected abstract void @set(bool on, SXBase.BaseType astype);

	protected abstract void setSpeed(byte newSpeed, SXBase.BaseType astype);

	protected virtual void Awake()
	{
		this.speed = 1;
		// Awake must run before AddComponent or RemoveComponent, since it creates the list; 10 is
		// only an initial capacity.
		this.runningComponents = new List<SXEffectComponent>(10);
	}

	public void AddComponent(SXEffectComponent comp)
	{
		this.runningComponents.Add(comp);
	}

	public void RemoveComponent(SXEffectComponent comp)
	{
		this.runningComponents.Remove(comp);
	}

	public void setSpeed(byte newSpeed)
	{
		this.setSpeed(newSpeed, SXBase.BaseType.Looping);
		this.setSpeed(newSpeed, SXBase.BaseType.OneShoot);
		this.speed = newSpeed;
	}

	public byte getSpeed()
	{
		return this.speed;
	}

	public virtual void setSFXOn(bool on)
	{
		this.@set(on, SXBase.BaseType.Looping);
		this.@set(on, SXBase.BaseType.OneShoot);
		this.SFXOn = on;
	}

	public virtual void setAmbientOn(bool on)
	{
		this.@set(on, SXBase.BaseType.Ambient);
		this.ambientOn = on;
	}

	public bool toggleAmbient()
	{
		this.setAmbientOn(!this.ambientOn);
		return this.ambientOn;
	}

	public bool toggleSFX()
	{
		this.setSFXOn(!this.SFXOn);
		return this.SFXOn;
	}

	public bool isSFXOn()
	{
		return this.SFXOn;
	}

	public bool isAmbientOn()
	{
		return this.ambientOn;
	}
}
