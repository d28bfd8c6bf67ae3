/*
 * Declares a MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;
using Prot2D.Replay;


public class GUIBattleLogSpellUsed : MonoBehaviour
{
        void Start()
        {
        }

        void Update()
        {

        }
    }
