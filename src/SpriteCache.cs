/*
 * The sprites the game draws, by folder and name, and the sprite infos (animations of an atlas, see
 * SpriteInfo) by atlas name. A sprite not loaded yet is loaded from Resources on first use and kept.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SpriteCache<T> where T : SpriteCache<T>, new()
{
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = new T();
			}
			return instance;
		}
	}

	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
	private Dictionary<string, SpriteInfo> spriteInfos = new Dictionary<string, SpriteInfo>();

	// Reads the sprite infos that each TextAsset holds, one after another.
	public void loadSpriteInfos(params Object[] textAssets) {
		for (int i = 0; i < textAssets.Length; i++) {
			TextAsset ta = textAssets[i] as TextAsset;
			if (ta == null || ta.bytes == null) {
				continue;
			}
			MemoryStream stream = new MemoryStream(ta.bytes);
			while (stream.Position < stream.Length) {
				SpriteInfo info = new SpriteInfo();
				info.desSerialize(stream);
				spriteInfos[info.name] = info;
			}
		}
	}

	// The info of an atlas that is not shipped is blank: no animations.
	public SpriteInfo spriteInfo(string name) {
		SpriteInfo info;
		if (!spriteInfos.TryGetValue(name ?? string.Empty, out info)) {
			info = new SpriteInfo();
			info.name = name;
			spriteInfos[name ?? string.Empty] = info;
		}
		return info;
	}

	// Keeps the sprites of an atlas under its folder; replace says whether one already kept gives way.
	public void loadSprites(Sprite[] atlas, string folder, bool replace) {
		for (int i = 0; i < atlas.Length; i++) {
			string key = folder + "/" + atlas[i].name;
			if (replace || !sprites.ContainsKey(key)) {
				sprites[key] = atlas[i];
			}
		}
	}

	public Sprite spriteFrameByName(string name, string folder) {
		return spriteByName(name, folder);
	}

	public Sprite spriteByName(string name, string folder) {
		string key = folder + "/" + name;
		Sprite sprite;
		if (!sprites.TryGetValue(key, out sprite) || sprite == null) {
			sprite = Resources.Load<Sprite>(key);
			if (sprite != null) {
				sprite.name = name;
			}
			sprites[key] = sprite;
		}
		return sprite;
	}

	public void unloadSprite(string name) {
		List<string> keys = new List<string>(sprites.Keys);
		for (int i = 0; i < keys.Count; i++) {
			if (keys[i].EndsWith("/" + name)) {
				sprites.Remove(keys[i]);
			}
		}
	}
}
