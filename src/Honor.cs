/*
 * Holds the player's honor points and a bit set of collected gem packs, read from the game state's
 * "pi" object under "h" and "hc". Collecting a pack sets its bit locally, then sends CollectHonor
 * with the honor index. HonorModel converts between gem and honor indices, so both collect methods
 * set the same bit and send the same index.
 */
using UnityEngine;
using SimpleJSON;
using Prot2D.Game;
using EvtaDor;
public class Honor {
	private short gemsCollectables;
	private int points;

	public Honor(){}

	public Honor(JSONNode gameState) {
		var pi = gameState["pi"];
		this.points = pi["h"].AsInt;
		this.gemsCollectables = (short)pi["hc"].AsInt;
	}
	
	public void setHonor(int points, short gemsCollectables) {
		this.points = points;
		this.gemsCollectables = gemsCollectables;
	}
	
	public int getPoints() {
		return this.points;
	}
	
	/// <summary>
	/// Unlocked once points reach the model's threshold, equal included.
	/// </summary>
	public bool isUnlock(HonorModel honorModel) {
		return this.points >= honorModel.Points;
	}
	
	/// <summary>
	/// True when the pack's bit is set; for example, index 3 gives mask 8, so a value of 8 in
	/// gemsCollectables means collected.
	/// </summary>
	public bool isGemsPackCollected(int gemsIndx) {
		short mask = gemsIndxToMask(gemsIndx);
		return (this.gemsCollectables & mask) == mask;
	}
	
	public bool isGemsPackCollectedHonorIndx(int honorIndx) {
		int gemsIndx = HonorModel.honorToGemsIndx(honorIndx);
		return this.isGemsPackCollected(gemsIndx);
	}
	
	public void collectGemsPackAtGemsIndx(int gemsIndx) {
		short mask = this.gemsIndxToMask(gemsIndx);
		this.gemsCollectables |= mask;
		this.collectHonor(HonorModel.gemsToHonorIndx(gemsIndx));
	}
	
	public void collectGemsPackAtHonorIndx(int honorIndx) {
		int gemsIndx = HonorModel.honorToGemsIndx(honorIndx);
		short mask = this.gemsIndxToMask(gemsIndx);
		this.gemsCollectables |= mask;
		this.collectHonor(honorIndx);
	}
	
	/// <summary>
	/// Indices 0–15 each map to their own bit of the short.
	/// </summary>
	private short gemsIndxToMask(int gemsIndx) {
		return (short)(1 << gemsIndx);
	}
	
	private void collectHonor(int honorIndx) {
		Client.sendCmd(CMD.CollectHonor, this, new string[] { honorIndx.ToString() });
	}
	
	public short getCollectables() {
		return this.gemsCollectables;
	}
}
