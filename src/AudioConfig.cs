/*
 * Keeps the audio service's music and sound-effect on/off switches in step with saved settings.
 * restore copies the stored "MusicVolume" and "SFXVolume" strings into the audio service from
 * Locator, and the save methods write the current switches back as "1" or "0". restore runs again
 * each time SaveSys raises its server-values event. Locator's audio service must be provided
 * before any of these run.
 */
using UnityEngine;

    public class AudioConfig : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        Singleton<SaveSys>.Instance.OnGetValuesFromServer += HandleOnGetValuesFromServerver;
    }

    void HandleOnGetValuesFromServerver()
    {
        restore();
    }


    public void restore()
    {
        // Reads only the local copies. A missing key yields "1", so both switches default to on.
        string musicVol = Singleton<SaveSys>.Instance.getString("MusicVolume", "1", SaveSys.Mode.Local);
        string sfxVol =  Singleton<SaveSys>.Instance.getString("SFXVolume", "1", SaveSys.Mode.Local);
        int outInt;
        // If parsing fails, outInt is left at 0 and the channel turns off. Only a stored value of
        // exactly 1 turns it on.
        int.TryParse(musicVol, out outInt);
        Locator.getAudioSys().setAmbientOn(outInt == 1);
        int.TryParse(sfxVol, out outInt);
        Locator.getAudioSys().setSFXOn(outInt == 1);
    }

    public void save()
    {
        bool sfx = Locator.getAudioSys().isSFXOn();
        bool am = Locator.getAudioSys().isAmbientOn();
        // Writes go to both local storage and the server, so a later server-values event brings
        // these values back into restore.
        Singleton<SaveSys>.Instance.setString("SFXVolume",sfx? "1" :"0", SaveSys.Mode.LocalAndServer);
        Singleton<SaveSys>.Instance.setString("MusicVolume", am? "1" : "0", SaveSys.Mode.LocalAndServer);
    }

    public void saveAmbient()
    {
        bool am = Locator.getAudioSys().isAmbientOn();
        Singleton<SaveSys>.Instance.setString("MusicVolume", am? "1" : "0", SaveSys.Mode.LocalAndServer);
    }

    public void saveSFX()
    {
        bool sfx = Locator.getAudioSys().isSFXOn();
        Singleton<SaveSys>.Instance.setString("SFXVolume",sfx? "1" :"0", SaveSys.Mode.LocalAndServer);
    }
}
