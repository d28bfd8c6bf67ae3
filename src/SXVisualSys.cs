/*
 * The visual (sprite) service of the effect system: switching effects (or ambience) off hides
 * the visual components running of that kind; sprite animations follow the game clock, so a new
 * speed needs nothing here.
 */
public class SXVisualSys : SXBase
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
