/*
 * Builds three lookup tables once, in the static constructor: 100 animation offsets on an ellipse
 * within half a tile, 100 idle delays spread over 0 to 0.7 seconds, and 8 step values. The getters
 * reduce a unit id or index modulo the table length, so any id maps to a fixed entry. The offsets
 * and step values are shuffled with seed 0, so their order repeats every run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitVariation
{
	private const int VARIATION_LEN = 100;


	#region animation offset

	public struct Variation {
		public Vector3 animOffset;
	}

	private static readonly Variation[] varList;


	public static Vector3 animOffset(int unitId)
	{
		if (unitId < 0) {
			unitId = -unitId;
		}
		return varList[unitId%VARIATION_LEN].animOffset;
	}
	#endregion

	#region wait animation offset
	public const float MAX_WAIT_TIME = 0.7f;
	public const float MIN_WAIT_TIME = 0.0f;

	public static float[] waitOffsetList;

	public static float waitOffset(int unitId, bool captain)
	{
		if (captain) {
			// キャプテンは待機演出をずらさない
			return 0f;
		}

		if (unitId < 0) {
			unitId = -unitId;
		}
		return waitOffsetList[unitId%VARIATION_LEN];
	}

	public const int TPS_SEQ_LEN = 8;
	public static int[] TPSseq;

	public static int getTPSseq(int seqIdx) {
		seqIdx %= TPS_SEQ_LEN;
		return TPSseq[seqIdx];
	}

	#endregion

	static UnitVariation()
	{
		varList = new Variation[VARIATION_LEN];
		waitOffsetList = new float[VARIATION_LEN];

		float e = 360 / (float)(VARIATION_LEN);
		for (int i = 0; i < VARIATION_LEN; i++) {
			// 57.295 is roughly degrees per radian, so step i sits at 3.6 × i degrees converted to
			// radians.
			float r = e * i / 57.295f;
			varList[i] = new Variation();
			float cx = UnityEngine.Random.Range (0.05f, 0.8f);
			float cy = UnityEngine.Random.Range (0.05f, 0.8f);
			varList [i].animOffset = new Vector3 (Mathf.Cos(r)*Constants.BATTLE_MAP_GRID_SPACE.tileSizeX / 2f * cx, Mathf.Sin(r)*Constants.BATTLE_MAP_GRID_SPACE.tileSizeY / 2f * cy,0f);
		}


		// いい感じに間を取っていくリストを作る
		List<float> tempOffsetList = new List<float>(VARIATION_LEN);
		for (int i = 0; i < VARIATION_LEN; i++) {
			tempOffsetList.Add(Mathf.Lerp(MIN_WAIT_TIME, MAX_WAIT_TIME, i / (float)VARIATION_LEN));
		}
		int select_type = 0;
		int j = 0;
		// Takes the front, back and middle entries in turn, so neighbours differ widely: 0, then
		// 0.693, then 0.35.
		while (tempOffsetList.Count > 0) {
			int remove_idx = 0;
			if (select_type == 0) {
				remove_idx = 0;
			} else if (select_type == 1) {
				remove_idx = tempOffsetList.Count - 1;
			} else if (select_type == 2) {
				remove_idx = tempOffsetList.Count/2;
			}
			waitOffsetList[j++] = tempOffsetList[remove_idx];
			tempOffsetList.RemoveAt(remove_idx);
			select_type = (select_type + 1) % 3;
		}

		// シードを作る
		TPSseq = new int[TPS_SEQ_LEN];
		for (int i = 0; i < TPS_SEQ_LEN; i++) {
			// Gives the values -4 to 3.
			TPSseq[i] = i - (TPS_SEQ_LEN/2);
		}

		Shuffle(varList, new System.Random (0));
		Shuffle(TPSseq, new System.Random (0));
	}


	// Knuth shuffle
	public static void Shuffle<T> (T[] list,System.Random rg)
	{
		// Each pass swaps a random slot below i into position i-1, fixing the tail.
		for (var i=list.Length; i>1; i--) {
			var r = rg.Next(i);
			var tmp = list[r];
			list[r] = list[i-1];
			list[i-1] = tmp;
		}
	}



}
