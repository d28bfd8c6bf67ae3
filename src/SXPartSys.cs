/*
 * The particle system service of the effect system: switching effects (or ambience) off hides
 * the particle components running of that kind; particles follow the game clock, so a new speed
 * needs nothing here.
 */
public class SXPartSys : SXBase
{
	protected override void set(bool on, BaseType astype)
	{
		for (int i = 0; i < runningComponents.Count; i++)
		{
			EffectModel model = runningComponents[i].Parent.ModelZero;
			if ((astype == BaseType.Ambient) == model.Ambient)
			{
				runningComponents[i].gameObject.SetActive(on);
			}
		}
	}

	protected override void setSpeed(byte newSpeed, BaseType astype)
	{
	}
}
