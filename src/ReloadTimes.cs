/*
 * Measures repeated game loads. Each time StartGameFlow reports all tasks done, it records the
 * elapsed time, memory figures and GameObject count, then triggers another reload after a short
 * delay. After RELOAD_TIMES runs, it shows and logs the collected table.
 */
using System.Diagnostics;
using System.Text;
using UnityEngine;
using System.Collections;
using Prot2D.Loading;

public class ReloadTimes : MonoBehaviour
{
	Stopwatch stopwatch = new Stopwatch();
	/// <summary>
	/// The builder is static like the counters, so the table and run count carry over between
	/// instances, while each instance times with its own stopwatch.
	/// </summary>
	static StringBuilder sb = new StringBuilder();

	public static int RELOAD_TIMES = 3;
	public static int RELOAD_TIMES_COUNT = 0;
	public static float TIME_BETWEEN_RELOADS = 0.1f;

	void Awake()
	{
		if (RELOAD_TIMES > 0)
		{
			GameObject.Find("StartGameFlow").GetComponent<StartGameFlow>().OnTaskCountChanged += HandleOnTaskCountChanged;

			stopwatch.Start();

			Profiler.enableBinaryLog = true;
			Profiler.logFile = Application.persistentDataPath + "/profilerLog.txt";
			Profiler.enableBinaryLog = true;
			Profiler.enabled = true;
		}
	}

	void HandleOnTaskCountChanged(short tasksDoneCount, short tasksTodoCount)
	{
		if (tasksDoneCount >= tasksTodoCount)
		{
			stopwatch.Stop();
			if (RELOAD_TIMES_COUNT < RELOAD_TIMES) 
			{
				stopwatch.Stop();

				if (RELOAD_TIMES_COUNT == 0) 
				{
					sb.Length = 0;
					sb.AppendLine("Reload times:");
				}

				// The pre-increment numbers runs from 01, and dividing milliseconds by 1000.0
				// gives fractional seconds, so 2350 ms prints 2.35.
				sb.Append((++RELOAD_TIMES_COUNT).ToString("00") + ".  Seconds elapsed: \t" + stopwatch.ElapsedMilliseconds / 1000.0)
				.Append("\t" + Profiler.GetTotalAllocatedMemory() + "/" + Profiler.GetTotalReservedMemory() + "/" + Profiler.GetTotalUnusedReservedMemory() + "/" + Profiler.GetMonoHeapSize());
				
				var OBJECTOS = FindObjectsOfType(typeof(GameObject)) as GameObject[];
				var NofObj = OBJECTOS.Length; // the number of objects active in your scene.
				sb.Append("\t NofObj: " + NofObj);

				sb.AppendLine();

				waitThenCallFunc(TIME_BETWEEN_RELOADS, SingletonMono<GameApplication>.Instance.doReload);
			} else 
			{
				// With RELOAD_TIMES at 3, runs 01 to 03 are recorded and the fourth completed load
				// produces the report.
				SingletonMono<BothGUIManager>.Instance.showMessage(sb.ToString(), Color.white);
				UnityEngine.Debug.LogError(sb.ToString());
				sb.Length = 0;
			}
		}
	}

	public void waitThenCallFunc(float waitSec, System.Action callFunc)
	{
		// The wait runs as a coroutine on this component, so the call is lost if the component is
		// disabled or destroyed before the wait ends.
		StartCoroutine(waitThenCallFuncCo(waitSec, callFunc));
	}

	public IEnumerator waitThenCallFuncCo(float waitSec, System.Action callFunc)
	{
		yield return new WaitForSeconds(waitSec);
		callFunc();
	}
}
