using UnityEngine;

/// <summary>
/// This script changes the current size of this object's <c>RectTransform</c>
/// depending on the child elements it has inside
/// </summary>
[ExecuteInEditMode]
public class UISize : MonoBehaviour {
	public bool _executeOnAwake = false;

	/// <summary>
	/// Check if you want to check all the childs for its positions
	/// i.e. childs inside childs inside childs....
	/// recomended only for few hierarchies
	/// </summary>
	public bool _deepCheck = false;
	private Vector3 _auxVector3;

	/// <summary>
	/// This vector add extra size oportunity to match the <see cref="RectTransform.sizeDelta"/> \n
	/// used to resize your <c>GUI</c>
	/// </summary>
	public Vector2 _addition = Vector3.zero;

	// Internal variables for the lefts and rights of the child
	private float minPosX  	=  float.MaxValue;
	private float maxPosX  	= -float.MaxValue;
	private float minPosY  	=  float.MaxValue;
	private float maxPosY  	= -float.MaxValue;


	private void Awake () {
		if (_executeOnAwake) {
			resize();
		}
	}


	/// <summary>
	/// Call this method when you want to check all the childrens
	/// (only one deep, you can change it by check <see cref="_deepCheck"/>)
	/// All the parameters set to zero will be ignored, only will work on the passed variables.
	/// </summary>
	public void resize(float sizeX = 0, float sizeY = 0) {
		checkChildSize(transform);

		if (minPosX > maxPosX) {
			minPosX = maxPosX = 0;
		}
		if (minPosY > maxPosY) {
			minPosY = maxPosY = 0;
		}

		Vector3 _parentPos = _auxVector3 = Vector3.zero;

		if (sizeX != 0) {
			minPosX = _parentPos.x;
			maxPosX = sizeX;
		}

		if (sizeY != 0) {
			minPosY = _parentPos.y;
			maxPosY = sizeY;
		}

		GetComponent<RectTransform>().sizeDelta = new Vector2(_parentPos.x + maxPosX - minPosX, _parentPos.y + maxPosY - minPosY);
		GetComponent<RectTransform>().sizeDelta += _addition;

		minPosX =  float.MaxValue;
		maxPosX = -float.MaxValue;
		minPosY =  float.MaxValue;
		maxPosY = -float.MaxValue;
	}

	//Utilites

	/// <summary>
	/// Utility method to check and save positions of childrens.
	/// This still being checked by the <c>UISize</c> when you call the <see cref="resize"/> method.
	/// </summary>
	public void checkChildSize(Transform parent) {
		foreach (Transform child in parent) {
			_auxVector3 = child.localPosition;

			//we use the rect position to save the limits
			//for the vertical
			if (_auxVector3.y < minPosY) {
				minPosY = _auxVector3.y;
			}
			if (_auxVector3.y > maxPosY) {
				maxPosY = _auxVector3.y;
			}
			//for the horizontal
			if (_auxVector3.x < minPosX) {
				minPosX = _auxVector3.x;
			}
			if (_auxVector3.x > maxPosX) {
				maxPosX = _auxVector3.x;
			}

			if (_deepCheck) {
				checkChildSize(child);
			}
		}
	}
}
