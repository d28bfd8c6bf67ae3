/*
 * Equality comparer for TID keys that compares with == and hashes by casting the value to int, so
 * equal values always give equal hashes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cocos2D;
using Prot2D.Game;
using Prot2D.Loading;
using SimpleJSON;
using Random = UnityEngine.Random;


public struct TIDComparer : IEqualityComparer<TID>
{
	public bool Equals( TID x, TID y )
	{
		return x == y;
	}

	public int GetHashCode( TID obj )
	{
		return (int) obj;
	}
}
