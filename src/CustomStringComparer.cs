/*
 * Equality rules for string keys under which two strings are equal when they match with every '-'
 * skipped. The hash also ignores dashes, so keys that compare equal hash alike.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class CustomStringComparer : IEqualityComparer<String>
{
	public CustomStringComparer(){}
	
	
	
	
	public bool Equals(String x, String y)
	{
		int xIndex =0;
		int yIndex=0;
		// Example: "a-b" against "ab" skips the dash and returns true. An empty string equals
		// only strings made of dashes, and a null argument throws.
		while (true) {
			if (xIndex < x.Length && x[xIndex] == '-'){
				xIndex++;
				continue;
			}
			
			if (yIndex < y.Length && y[yIndex] == '-'){
				yIndex++;
				continue;
			}
			
			if (xIndex >= x.Length || yIndex >= y.Length){
				return xIndex >= x.Length && yIndex >= y.Length;
			}
			
			if (x[xIndex] != y[yIndex]){
				return false;
			}
			
			if (xIndex == x.Length-1 && yIndex == y.Length-1){
				return true;
			}
			
			xIndex++;
			yIndex++;
		}
	}
	
	public int GetHashCode(String obj)
	{
		int hash = 0;
	
		for (int i =0;  i<obj.Length; i++){
			if (obj[i]!='-'){
				hash+=obj[i];
			}
		}
		return hash;
	}
}
