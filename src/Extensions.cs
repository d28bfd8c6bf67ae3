/*
 * Transform helpers used as extensions: find a descendant by name at any depth (the prefabs'
 * "Sprite", "GUI", ... children sit at different depths) and show or hide a whole tree.
 */
using UnityEngine;

public static class Extensions
{
	// The first descendant (depth first, self excluded) named name, or null.
	public static Transform Search(this Transform target, string name) {
		for (int i = 0, size = target.childCount; i < size; i++) {
			Transform child = target.GetChild(i);
			if (child.name == name) {
				return child;
			}
			Transform found = child.Search(name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// The T component of the descendant named name, or null.
	public static T Search<T>(this Transform target, string name) where T : Component {
		Transform found = target.Search(name);
		return found != null ? found.GetComponent<T>() : null;
	}

	public static void setVisibleRecursive(this Transform target, bool visible) {
		SwapVisibilityHelper.setVisibleRecursive(target, visible);
	}
}
