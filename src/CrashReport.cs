using UnityEngine;

public class CrashReport : MonoBehaviour 
{
	void Awake( )
	{
		#if UNITY_IOS
		CrashReporting.Init( "YOUR_CRASH_REPORTING_APP_ID", Application.version + "v3" );
		#endif
	}
}
