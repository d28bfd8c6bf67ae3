/*
 * A single, lazily created instance forwards audio clip loading and lookup to a
 * CacheData<AudioClip>. A clip added by file name, or in bulk by asset name, is later found under
 * that same name.
 */
using UnityEngine;

public class SoundCache
{
	private static SoundCache instance = null;
	private CacheData<AudioClip> data = new CacheData<AudioClip>();

	private SoundCache ()
	{

		data = new CacheData<AudioClip>();
	}

	public static SoundCache Instance {
		get {
			if (instance == null) {
				instance = new SoundCache ();
			}
			return instance;
		}
	}

	public void addAudioClipWithFile(string fileName) {

		data.addDataWithFile(fileName);

	}
	public void loadAudioClips(Object[] audioFiles) {		
		data.loadData(audioFiles);		
	}

	public AudioClip audioClipByFileName(string fileName) {
	
		return data.dataByFileName(fileName);
	}

}
