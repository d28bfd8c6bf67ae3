/*
 * Draws an animated beam sprite from a point above the owner toward a target, and briefly widens
 * it when the parent reports phase 2. Init resolves the owner, starts a looping frame animation
 * and applies the phase-1 color. UpdateEffectArgs tracks changes of target and phase. UpdateEffect
 * repositions the beam: only when the regulator allows while idle, and every frame during a shot
 * pulse. Pausing resets the phase, and resuming forces an immediate reposition.
 */
using Cocos2D;


using UnityEngine;

public class VisualBeamffectComponent : SXVisualEffectComponent {
    public const int ID = 2;

    private const float TransitionToShotUpTime = 0.1f;
    private const float TransitionToShotDownTime = 0.1f;
    private const float AdditiveSize = 2f;

    /// <summary>
    /// Seconds left in the current shot transition, counted down by Time.deltaTime.
    /// </summary>
    private float shootElapsed;
    private Shooting shootState;
    private BattleMapGameEntity target;
    private int phase;
    private Regulator regulator;
    private Vector2 from;

    public override int Id {
        get {
            return ID;
        }
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        regulator = new Regulator(100, Regulator.RegulatorType.REGULATOR_TIME, true);
        int ownerID = (int)Parent.Args[EffKey.owner_id];
        BattleMapGameEntity owner = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(ownerID);
        from = owner.getBlockingCenter();
        from.y += 0.85f;
        loadAnimation();
        phase = 1;
        spRen.color = ColorExtensions.getManaChargePhaseColor(phase);
        // The maximum sorting order draws the beam in front of everything else in its layer.
        setSortingOrder(short.MaxValue);
        State = EState.Running;
    }

    public override void ResetNEffectComponent() {
        base.ResetNEffectComponent();
        CCActionManager.Instance.RemoveAllActionsFromTarget(spRen);
        shootState = Shooting.Off;
        target = null;
        phase = 0;
        regulator = null;
        from = new Vector2();
    }

    private void loadAnimation() {
        Prot2DSpriteCache spriteCache = SpriteCache<Prot2DSpriteCache>.Instance;
        SpriteInfo spinf = spriteCache.spriteInfo("units_projectiles_carts");
        SpriteInfo.AnimationInfo @base = spinf.animationsDic["beam"];
        string[] animationNames = @base.animFrameNames;
        Sprite[] frames = new Sprite[animationNames.Length];
        for (int i = 0; i < animationNames.Length; i++) {
            frames[i] = spriteCache.spriteFrameByName(animationNames[i], spinf.virtualName);
        }
        SpriteAnimation recordAnimation = new SpriteAnimation(frames, true, .30f, 60, -1);
        CCAnimate animationAction = new CCAnimate(recordAnimation);
        CCRepeatForever repeatAction = new CCRepeatForever(animationAction);
        CCActionManager.Instance.AddAction(repeatAction, spRen, false);
    }

    public override EState UpdateEffect() {
        if(shootState == Shooting.Off) {
            if(regulator.isReady()) {
                // While idle, the beam is drawn at scale factor 1.
                setPos(from, target.getAnimSys().getCenter(), 1);
            }
        } else {
            bool timeup = false;
            shootElapsed -= Time.deltaTime;
            // Clamping at zero makes the last frame of each ramp use its exact end value.
            if(shootElapsed < 0) {
                shootElapsed = 0;
                timeup = true;
            }
            // progress rises from 0 to 1 on the up ramp and falls from 1 to 0 on the down ramp, so
            // the factor goes 1 to 3 and back. For example, 0.05 s left on the up ramp gives
            // progress 0.5 and a factor of 2.
            float progress = 0;
            if(shootState == Shooting.TransitionToShotUp) {
                progress = shootElapsed / TransitionToShotUpTime;
                progress = 1 - progress;
            } else if(shootState == Shooting.TransitionToShotDown) {
                progress = shootElapsed / TransitionToShotDownTime;
            }
            setPos(from, target.getAnimSys().getCenter(), 1 + (progress * AdditiveSize));
            if(timeup) {
                // The up ramp hands over to the down ramp. When the down ramp ends, phase and
                // color return to 1, so one phase-2 report gives a single 0.2-second pulse.
                if(shootState == Shooting.TransitionToShotUp) {
                    shootState = Shooting.TransitionToShotDown;
                    shootElapsed = TransitionToShotDownTime;
                } else {
                    phase = 1;
                    shootState = Shooting.Off;
                    spRen.color = ColorExtensions.getManaChargePhaseColor(phase);
                }
            }
        }
        return State;
    }

    public override void UpdateEffectArgs(EffectArgs args) {
        base.UpdateEffectArgs(args);
        int targetID = (int)Parent.Args[EffKey.target_id];
        var currTarget = target;
        // The entity is looked up only when there is no target yet or its ID differs. A changed
        // target cancels any pulse in progress through Reset.
        target = (target == null || target.getID() != targetID) ?
            (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(targetID) :
            target;
        if (currTarget != target) {
            Reset();
        }
        int loaded = (int)Parent.Args[EffKey.phase];
        // A pulse starts only when the phase changes to 2 while idle. A phase-2 report during a
        // pulse does not start a new one.
        if(phase != loaded) {
            phase = loaded;
            if(phase == 2) {
                if(shootState == Shooting.Off) {
                    spRen.color = Color.red;
                    shootState = Shooting.TransitionToShotUp;
                    shootElapsed = TransitionToShotUpTime;
                }
            }
        }
    }

    public override void PauseEffect(bool pause) {
        base.PauseEffect(pause);
        if(pause) {
            CCActionManager.Instance.PauseTarget(spRen);
            trans.position = new Vector2(-1000, -1000);
            Reset();
        } else {
            CCActionManager.Instance.ResumeTarget(spRen);
            // Marking the regulator ready lets the next idle update reposition the beam at once.
            regulator.setReady();
        }
    }

    private void Reset() {
        phase = 1;
        shootState = Shooting.Off;
        spRen.color = ColorExtensions.getManaChargePhaseColor(phase);
    }

    public enum Shooting {
        Off,
        TransitionToShotUp,
        TransitionToShotDown
    }

    public static VisualBeamffectComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if (!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var gObj = new GameObject();
            gObj.AddComponent<SpriteRenderer>();
            effectComponent = gObj.AddComponent<VisualBeamffectComponent>();
        }
        return (VisualBeamffectComponent)effectComponent;
    }
}
