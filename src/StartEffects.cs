/*
 * Starts the effect system for a test scene. Awake loads CSV data, sounds and textures, then wraps
 * the SXEffectSystem on the object named "EvtaDorEM" in a LoggedEffectSys and registers it with
 * Locator. After that, Locator.getEffectSys returns the logged wrapper, and Start plays the heal
 * predeploy effect one second later.
 */
using UnityEngine;

using EvtaDor.Effects;

public class StartEffects : MonoBehaviour {
    void Awake () {
        new AssetLoaderHelper().loadCSV();
        new AssetLoaderHelper().loadSounds();
        new AssetLoaderHelper().loadTextures();
        // GameObject.Find returns null when no object has that name, and the GetComponent call
        // then throws.
        SXEffectSystem sxem = GameObject.Find("EvtaDorEM").GetComponent<SXEffectSystem>();
        LoggedEffectSys lem = new LoggedEffectSys(sxem);

        // Locator is initialized before the effect system is provided to it.
        Locator.initialize();
        Locator.provideEffectsM(lem);
        
    }

    // Use this for initialization
    void Start () {
        // Invoke finds the method by name, so this string must match play3 exactly.
        Invoke("play3", 1f);
    }

    void stop () {
    }

    void play () {
        Locator.getEffectSys().playEffect("Village", null);
    }

    void play2 () {
        Locator.getEffectSys().playEffect("Battle", null);
    }

    void play3 () {
        Locator.getEffectSys().playEffect(
            "Heal predeploy", 
            new EffectArgs() {
                { EffKey.origin_x, 0f },
                { EffKey.origin_y, 0f },
                { EffKey.radius, 10f },
                { EffKey.duration, 6f }
            }
        );
    }
}
