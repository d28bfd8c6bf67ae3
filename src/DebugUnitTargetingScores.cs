/*
 * Collects named float scores per Unit in a dictionary of dictionaries. clearScores empties
 * everything, and addScores inserts or overwrites one score. Awake destroys the component's own
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugUnitTargetingScores : SingletonMono<DebugUnitTargetingScores>
{
    IDictionary<Unit, Dictionary<string, float>> scores = new Dictionary<Unit, Dictionary<string, float>>();

    public DebugUnitTargetingScores ()
    {
    }

    public override void Awake()
    {
        Destroy(gameObject);
    }

    public void clearScores()
    {
        scores.Clear();
    }

    /// <summary>
    /// Writing the same unit and name twice keeps only the latest score.
    /// </summary>
    public void addScores( Unit u, string scoreName, float score )
    {
        if (scores.ContainsKey(u)) {
            if (scores[u].ContainsKey( scoreName )) {
                scores[u][scoreName] = score;
            }
            else {
                scores[u].Add( scoreName, score );
            }
        }
        else {
            Dictionary<string, float> d = new Dictionary<string, float> { { scoreName, score } };
            scores.Add( u, d );
        }
    }
}
