/*
 * Picks which SWF-type models of an effect to play. discardCount collects the indices of up to
 * five SWF models into SWFList. When there are more of them than the first model's SWFPlayCount (0
 * counts as 1), it fills SWFSelList in ascending order with positions taken from a rotating byte
 * counter and returns how many are left out. Otherwise it puts -1 in SWFSelList and returns 0, and
 * results stay in the public arrays until the next call.
 */
using UnityEngine;

public class SoundEffectDiscard
{
    public const int ONLY_PLAY_ONE_SWF = 0;
    private const int MAX_SWF_PER_EFFECT = 5;

    byte randSWF;

    public int[] SWFList;
    public int SWFCount;

    public int[] SWFSelList;
    public int SWFSelCount;

    public SoundEffectDiscard()
    {
        SWFList = new int[MAX_SWF_PER_EFFECT];
        SWFSelList = new int[MAX_SWF_PER_EFFECT];
        SWFCount = 0;
        SWFSelCount = 0;
        randSWF = 0;
    }

    public int discardCount(EffectModel[] effectModels)
    {
        SWFCount = 0;
        SWFSelCount = 0;

        for (int i = 0; i < effectModels.Length; i++)
        {
            if (effectModels[i].Type == "SWF")
            {
                // Stores the model's index in effectModels, not its position among the SWF models.
                SWFList[SWFCount++] = i;
                if (SWFCount == MAX_SWF_PER_EFFECT)
                    break;
            }
        }

        if (SWFCount > 1)
        {
            // With 4 SWF models and SWFPlayCount 2, randNum is 2, so two positions are chosen,
            // e.g. counter 6 and 7 give 2 and 3, and 2 is returned.
            int randNum = (effectModels[ONLY_PLAY_ONE_SWF].SWFPlayCount == 0) ? 1 : effectModels[ONLY_PLAY_ONE_SWF].SWFPlayCount;
            if (randNum < SWFCount)
            {
                int ret = randNum;
                while (randNum-- > 0)
                {
                    randSWF++;
                    int realProb = (randSWF % SWFCount);
                    int insSwfSelCount = SWFSelCount;
                    // Insertion step: larger entries shift one place right so SWFSelList stays
                    // ascending.
                    for (int i = 0; i < SWFSelCount; i++)
                    {
                        if (realProb < SWFSelList[i])
                        {
                            int j = SWFSelCount;
                            while (j-- > i)
                                SWFSelList[j + 1] = SWFSelList[j];
                            insSwfSelCount = i;
                            break;
                        }
                    }

                    SWFSelList[insSwfSelCount] = realProb;
                    SWFSelCount++;
                }

                // When the counter lands on a multiple of 5 it is reseeded with Random.Range(0,
                // 255), which gives 0..254.
                if (randSWF % MAX_SWF_PER_EFFECT == 0)
                    randSWF = (byte)Random.Range(0, 255);

                return (SWFCount - ret);
            }
        }

        // -1 marks that no selection was made and every SWF model is kept.
        SWFSelList[0] = -1;
        return 0;
    }
}
