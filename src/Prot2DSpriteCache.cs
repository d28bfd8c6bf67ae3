/*
 * Each getter passes the sprite name and one fixed texture folder to the inherited
 * spriteFrameByName, so callers pick the folder by choosing the method instead of writing a path.
 */
using UnityEngine;

public class Prot2DSpriteCache : SpriteCache<Prot2DSpriteCache> {


	public Sprite getGUISprite(string namesprite) {
		return spriteFrameByName(namesprite,"textures/gui");
	}

	// reload drops the sprite kept under that name first, so it is read again from Resources.
	public Sprite getGUISprite(string namesprite, bool reload) {
		if (reload) {
			unloadSprite(namesprite);
		}
		return getGUISprite(namesprite);
	}

	public Sprite getPVESprite(string namesprite) {
		return spriteFrameByName(namesprite,"textures/pve");
	}

	public Sprite getBigMapSprite(string namesprite) {
		return spriteFrameByName(namesprite,"textures/bigmap");
	}

	public Sprite getBuildingSprite(string namesprite) {
		return  spriteFrameByName(namesprite,"textures/buildings");
	}

	public Sprite getUnitSprite(string namesprite) {
		return  spriteFrameByName(namesprite, "textures/upc");
	}

}
