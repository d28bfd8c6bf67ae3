/*
 * Static registry for the effect, audio and particle services. Callers fetch them through the
 * getters, which return null until a provider call sets them.
 */
using EvtaDor.Effects;

public class Locator
{
	private static IEffectSys effectMService;
	private static ISFX audioMService;
	private static ISFX partSysMService;
	private static NullEffectM nullService;

	public static void initialize()
	{
		nullService = new NullEffectM();
	}

	public static IEffectSys getEffectSys() { return effectMService; }

	public static ISFX getAudioSys() { return audioMService; }

	public static ISFX getPartSys() { return partSysMService; }

	public static void provideEffectsM(IEffectSys serviceProv)
	{
		if (serviceProv == null)
		{
			effectMService = nullService;
		}
		else
		{
			effectMService = serviceProv;
		}
	}

	public static void provideAudioM(ISFX serviceProv)
	{
		if (serviceProv == null)
		{
			// Unlike the effect service, a null audio or particle service throws instead of
			// falling back.
			throw new System.NotImplementedException("Null AudioService not implemented");
		}
		else
		{
			audioMService = serviceProv;
		}
	}

	public static void providePartSys(ISFX serviceProv)
	{
		if (serviceProv == null)
		{
			throw new System.NotImplementedException("Null PartSysService not implemented");
		}
		else
		{
			partSysMService = serviceProv;
		}
	}
}
