/*
 * Effect parameters as float values keyed by EffKey, with no members added.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectArgs : Dictionary<EffKey, float>
{
}
