/*
 * Reverses a list in place by swapping mirrored pairs; an odd count leaves the middle item where
 * it is.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static void ReverseNoHeapAlloc<T>(this List<T> list)
    {
        int c = list.Count;
        for (int i = 0; i < c / 2; i++)
        { 
            T temp = list[i];

            list[i] = list[c - i - 1];
            list[c - i - 1] = temp;
        }
    }
}
