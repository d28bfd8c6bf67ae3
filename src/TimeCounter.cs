/// <summary>
/// Shows a seconds count in its Text child through TimeUtils, reformatting only when the value
/// differs from the last one shown; init must run first.
/// </summary>
public class TimeCounter : UnityEngine.MonoBehaviour {
	private TMPro.TextMeshProUGUI _text;
	
	private float _time;
	
	public void init() {
		_text = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
	}

	/**
	 *  Update the time, time is in seconds
	 **/
	public void updateTime(float time) {
		if(_time != time) {
			_time = time;
			_text.text = TimeUtils.getTimeString((double)time, false, 2);
		}
	}
}
