/*
 * Builds a list of effect key/value updates. Each call to pair appends one entry and returns the
 * same object, so calls can be chained. Entries keep their insertion order, and a key can appear
 * more than once.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectArgsPair
{
    public List<KeyValuePair<EffKey,float>> keyPairs;

    public EffectArgsPair(int capacity)
    {
        keyPairs = new List<KeyValuePair<EffKey, float>>(capacity);
    }

    public EffectArgsPair() : this(1){}

    public EffectArgsPair(EffKey key, float value) : this(1)
    {
        pair(key, value);
    }

    public EffectArgsPair pair(EffKey key, float value)
    {
        keyPairs.Add(new KeyValuePair<EffKey, float>(key, value));
        return this;
    }
}
