using UnityEngine;
using EvtaDor.Effects;
using Cocos2D;

/// <summary>
/// Audio system that switches the running sound effect components on and off,
/// for ambient and one shot sounds, and saves the settings in the AudioConfig.
/// </summary>
public sealed class SXAudioSys : SXBase {
    public SWFShared SWFShared;

    // Use this for initialization
    protected override void Awake () {
        base.Awake ();
        SWFShared = new SWFShared();

        // CAN ONLY BE ONE AUDIO LISTENER
        this.gameObject.AddComponent <AudioListener>();
    }

    protected override void set(bool on, BaseType astype) {
        for(byte i= 0; i< runningComponents.Count; i++){
            EffectModel currEffModel = runningComponents [i].Parent.ModelZero;

            switch(astype) {
                case BaseType.Ambient:
                {
                    if(currEffModel.Ambient){
                        SXSoundEffectComponent sfcom = (SXSoundEffectComponent)runningComponents [i];
                        sfcom.On(on);
                    }
                } break;
                case BaseType.OneShoot:
                {
                    if(currEffModel.Ambient == false){
                        SXSoundEffectComponent sfcom = (SXSoundEffectComponent)runningComponents [i];
                        sfcom.On(on);
                    }
                } break;
            }
        }
    }

    protected override void setSpeed(byte newSpeed, BaseType astype) {
    }

    public override void setSFXOn(bool on) {
        base.setSFXOn (on);
        AudioConfig ac;
        if((ac = GetComponent<AudioConfig>()) != null){
            ac.saveSFX();
        }
    }

    public override void setAmbientOn(bool on) {
        base.setAmbientOn(on);
        AudioConfig ac;
        if((ac = GetComponent<AudioConfig>()) != null){
            ac.saveAmbient();
        }
    }
}
