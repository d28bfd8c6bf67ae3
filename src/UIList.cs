/*
 * Lays out its own children as a row or column, optionally wrapped into lines of _numPerColumns,
 * and can size its RectTransform to fit them. Reposition measures one element with calculateSize.
 * It then places each child from a start point given by firstPosition and advances with
 * nextPosition, or jumps to the next line with changeRowPosition. Alignment depends on _positions,
 * and line direction on _columsToBot.
 */
using UnityEngine;


public class UIList : MonoBehaviour {

	public enum ElementsOrientation{ Horizontal,Vertical,};
	public enum ElementsPositions{ TO_RIGHT,TO_LEFT, CENTERED };
	public enum ElementsOrder{ None, Alphabetical };
	/// <summary>
	/// Elements per line. A value of 1 never wraps, so every child goes on a single line.
	/// </summary>
	public int _numPerColumns = 1;
	public bool _columsToBot = true;
	public ElementsOrientation _orientation;
	public ElementsPositions _positions;
	public float _spaceBetween;
	public ElementsOrder _order;
	[Header ("Offsets")]
	public Vector2 _initialOffset;
	public Vector2 _endOffset;


	private Vector2 _sizeObject;
	private int _numElements;
	private int _indexElements;
	private bool _setFirstPos = false;

	/// <summary>
	/// Sizes the object to the span of its children's local positions plus one element size and
	/// both offsets. X or Y replace the span on that axis. Example: X = 500 with 100-wide elements
	/// gives 100 + 500 − 100 = 500 before offsets. The element size comes from the first child's
	/// sizeDelta.
	/// </summary>
	public void resize(float X = 0,float Y = 0)
	{
		if(transform.childCount <= 0)
			return;

		float posMaxX = float.MinValue;
		float posMaxY = float.MinValue;
		float posMinX = float.MaxValue;
		float posMinY = float.MaxValue;
		Vector3 posObject;

		foreach(Transform obj in transform)
		{
			posObject = obj.localPosition;
			if(posObject.y < posMinY)
				posMinY = posObject.y;
			if(posObject.y > posMaxY)
				posMaxY = posObject.y;
			
			if(posObject.x < posMinX)
				posMinX = posObject.x;
			if(posObject.x > posMaxX)
				posMaxX = posObject.x;
		}



		Vector3 sizeElement = posObject =(Vector3) transform.GetChild(0).GetComponent<RectTransform>().sizeDelta;

		if(X != 0)
		{
			posMinX = sizeElement.x;
			posMaxX = X;
		}

		if(Y != 0)
		{
			posMinY = sizeElement.y;
			posMaxY = Y;
		}

		GetComponent<RectTransform>().sizeDelta =  _initialOffset + new Vector2(sizeElement.x +posMaxX-posMinX, sizeElement.y + posMaxY - posMinY ) + _endOffset;


	}

	public void Reposition(bool setFirstPos=true)
	{
		// Zeroes its own size before measuring, then places every child in sibling order.
		GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);
		calculateSize();
		_setFirstPos = setFirstPos;
		Vector2 actualPos;
		actualPos = _setFirstPos ? firstPosition(transform.childCount) : _initialOffset;
		
		Transform childAux;
		
		_numElements = transform.childCount;
		_indexElements = 0;
		for(int i=0;i<_numElements;i++)
		{			
			childAux = transform.GetChild(i);	
			childAux.localPosition = actualPos;
			_indexElements++;

			// After every full line the position jumps to the start of the next line instead of
			// stepping along the current one.
			if(_numPerColumns>1 && _indexElements%_numPerColumns == 0)
			{
				actualPos = changeRowPosition(actualPos);
			}
			else
			{
				actualPos = nextPosition(actualPos);
			}
		}
	}
	
	/// <summary>
	/// Start point on the main axis. CENTERED shifts back by half the line's span: 3 elements 100
	/// wide with 10 spacing give −110, so they sit at −110, 0 and 110. With wrapping, the span
	/// counts one line at most.
	/// </summary>
	private Vector2 firstPosition(int numElements)
	{
		Vector2 pos = Vector2.zero;
		//Proportional displacement in the height 
		if(_orientation == ElementsOrientation.Horizontal)
		{
			if(_positions == ElementsPositions.TO_RIGHT)
				pos+= (Vector2.right*(_sizeObject.x*0.5f));
			else if(_positions == ElementsPositions.TO_LEFT)
				pos-= Vector2.right*(_sizeObject.x*0.5f);
			else if(_positions == ElementsPositions.CENTERED)
			{
				if(numElements >1)
				{
					if(_numPerColumns > 1)
					{
						numElements = Mathf.Min(numElements,_numPerColumns);
					}
					pos-= Vector2.right*(0.5f*(numElements-1)*(_sizeObject.x+_spaceBetween));
				}
			}		
		}
		
		//Proportional displacement in the width 
		else
		{ 
			// Vertical lists run downward for TO_RIGHT and CENTERED, so the start moves up to
			// centre them, and upward for TO_LEFT.
			if(_positions == ElementsPositions.TO_RIGHT)
				pos-= Vector2.up*(_sizeObject.y*0.5f);
			else if(_positions == ElementsPositions.TO_LEFT)
				pos+= Vector2.up*(_sizeObject.y*0.5f);
			else if(_positions == ElementsPositions.CENTERED)
				pos+= Vector2.up*(0.5f*((_numPerColumns > 1 ? Mathf.Min(numElements,_numPerColumns) : numElements)-1)*(_sizeObject.y+_spaceBetween));
		}
		return _initialOffset+pos;
	}
	
	private Vector2 nextPosition(Vector2 position)
	{	
		if(_orientation == ElementsOrientation.Horizontal)
		{
			if(_positions == ElementsPositions.TO_RIGHT)
				position+=Vector2.right*(_sizeObject.x + _spaceBetween);
			else if(_positions == ElementsPositions.TO_LEFT)
				position-=Vector2.right*(_sizeObject.x + _spaceBetween);
			else if(_positions == ElementsPositions.CENTERED)
				position+= (Vector2.right*(_sizeObject.x + _spaceBetween));
		}
		//Proportional displacement in the width 
		else
		{ 
			if(_positions == ElementsPositions.TO_RIGHT)
				position-=Vector2.up*(_sizeObject.y + _spaceBetween);
			else if(_positions == ElementsPositions.TO_LEFT)
				position+=Vector2.up*(_sizeObject.y + _spaceBetween);
			else if(_positions == ElementsPositions.CENTERED)
				position-= (Vector2.up*(_sizeObject.y + _spaceBetween));
		}
		return position;
	}	

	public Vector2 changeRowPosition(Vector2 position)
	{
		// Counts the elements not yet placed in completed lines, capped to one line, so a short
		// last line is centred on its own count. Example: 7 elements, 3 per line, after 6 placed
		// gives 1.
		int auxNumElements = _numElements-(_indexElements/_numPerColumns)*_numPerColumns;
		auxNumElements = Mathf.Min(auxNumElements,_numPerColumns);
		position = _setFirstPos ? firstPosition(auxNumElements) : _initialOffset;

		if(_orientation == ElementsOrientation.Horizontal)
		{
			// Each completed line moves the start one element size plus spacing across the main
			// axis, downward when _columsToBot is set.
			Vector2 aux = (Vector2.up*(_sizeObject.y + _spaceBetween)*(_indexElements/_numPerColumns));
			if(_columsToBot)
				position -= aux;
			else
				position += aux;
		}
		else
		{
			Vector2 aux = Vector2.right*(_sizeObject.x + _spaceBetween)*(_indexElements/_numPerColumns);
			if(_columsToBot)
				position += aux;
			else
				position -= aux;
		}
		return position;
	}
	
	/// <summary>
	/// Measures the first child, using its RectTransform rect or its sprite rect divided by 100.
	/// With no children the previous size is kept.
	/// </summary>
	private void calculateSize(){
		if(transform.childCount <= 0)
			return;
		switch(_orientation)
		{
		case ElementsOrientation.Horizontal:
			RectTransform rectAux =  transform.GetChild(0).GetComponent<RectTransform>();
			if(rectAux != null)
			{
				_sizeObject.Set(rectAux.rect.width,rectAux.rect.height);
			}
			else 
			{
				_sizeObject.Set(transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.width/100,transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.height/100);
			}

			// Horizontal lists fall back to the largest width and height among all children when
			// the first size is infinite or NaN.
			if(float.IsInfinity(_sizeObject.x) || float.IsNaN(_sizeObject.x))
			{
				_sizeObject = Vector2.zero;

				foreach(Transform item in transform)
				{
					rectAux =  item.GetComponent<RectTransform>();
					if(rectAux != null)
					{
						_sizeObject.Set(Mathf.Max(rectAux.rect.width,_sizeObject.x),Mathf.Max(rectAux.rect.height,_sizeObject.y));
					}
					else
					{
						_sizeObject.Set(Mathf.Max(_sizeObject.x,item.GetComponent<SpriteRenderer>().sprite.rect.width/100),Mathf.Max(_sizeObject.y,item.GetComponent<SpriteRenderer>().sprite.rect.height/100));
					}
				}
			}
			break;
		case ElementsOrientation.Vertical:
			rectAux =  transform.GetChild(0).GetComponent<RectTransform>();
			if(rectAux != null)
			{
				_sizeObject.Set(rectAux.rect.width,rectAux.rect.height);
			}
			else 
			{
				_sizeObject.Set(transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.width/100,transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.height/100);
			}
			break;
		}
	}

	public void setNumPerColumns(int col)
	{
		_numPerColumns = col;
	}

	public void setSpaceBetweenElements(float spaceBetween)
	{
		_spaceBetween = spaceBetween;
	}
}
