/*
 * A Unity component that stores an integer id and a 2D position, checks ids for a match, and
 * passes telegrams to a handler that subclasses can override; by default that handler returns
 * false.
 */
using UnityEngine;

public class BaseGameEntity : MonoBehaviour
{
	protected int id;
	
	//Entity position
	public Vector2 position;
	
	// Use this for initialization
	protected virtual void Awake () {
		
	}
	
	public void init(int id)
	{
		setID(id);
	}
	
	public virtual bool handleMessage(Telegram telegram)
	{return false;}
	
	public void setID(int val)
	{id =val;}
	
	public int getID()
	{
		return id;
	}
	
	public bool isMyID(int idOther)
	{
		return id == idOther;	
	}
	
	public Vector2 getPos()
	{
		return position;
	}
	
	public void setPos(Vector2 nPos)
	{
		position = nPos;
		CSTransform.setPosition(transform, position);
	}
	
	/// <summary>
	/// Unlike the Vector2 overload, this overload writes transform.position directly and does not
	/// go through CSTransform.
	/// </summary>
	public void setPos(float x, float y)
	{
		position.Set(x, y);
		transform.position = position;
	}
	
	public virtual void onGUI()
	{
		
	}
	
	public virtual void render()
	{
		
	}
}
