/*
 * Single-method contract called to handle a shortage of resources; it takes no arguments.
 */
using UnityEngine;

public interface INotEnoughtResourcesBehaviour
{
	void notEnoughtResources ();
}
