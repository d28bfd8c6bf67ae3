/// <summary>
/// Owns one batch updater each for animation, steering, sensor memory and targeting, all created
/// together in the constructor. Components reach a list through the getters in order to register.
/// update(dt) advances all four once per call in a fixed order: animation, steering, senses, then
/// targeting. clear empties every list in one step.
/// </summary>
public class BattleBatchUpdate : Singleton<BattleBatchUpdate>
{
    private AnimationBBU animBBU;
    private SensorMemoryBBU sensorMemoryBBU;
    private TargetingBBU targetingBBU;
    private SteeringBehaviorBBU steeringBehBBU;

    public BattleBatchUpdate()
    {
        this.animBBU = new AnimationBBU();
        this.sensorMemoryBBU = new SensorMemoryBBU();
        this.targetingBBU = new TargetingBBU();
        this.steeringBehBBU = new SteeringBehaviorBBU();
    }

    public void update(float dt)
    {
        this.animBBU.update(dt);
        this.steeringBehBBU.update(dt);
        this.sensorMemoryBBU.update(dt);
        this.targetingBBU.update(dt);
    }

    public SensorMemoryBBU getSensorMemoryBBU()
    {
        return this.sensorMemoryBBU;
    }

    public AnimationBBU getAnimationBBU()
    {
        return this.animBBU;
    }

    public TargetingBBU getTargetingBBU()
    {
        return this.targetingBBU;
    }

    public SteeringBehaviorBBU getSteeringBehBBU()
    {
        return this.steeringBehBBU;
    }

    public void clear()
    {
        this.sensorMemoryBBU.clear();
        this.targetingBBU.clear();
        this.animBBU.clear();
        this.steeringBehBBU.clear();
    }
}
