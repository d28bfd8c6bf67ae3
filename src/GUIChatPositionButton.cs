/*
 * Shows a text label on a chat button and sets its width, looking up the RectTransform lazily so
 * either method can be called first.
 */
using UnityEngine;

public class GUIChatPositionButton : MonoBehaviour
{
	private string _text;
	private RectTransform _rectTr;

	public void updateData(GUIChatFullMessage parent, string text)
	{
		_text = text;
		transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = _text;
		if(_rectTr == null)
		{
			_rectTr = this.GetComponent<RectTransform>();
		}
	}

	public void setWidth(float width)
	{
		if(_rectTr == null)
		{
			_rectTr = this.GetComponent<RectTransform>();
		}
		// Only the width changes; the current height is kept.
		_rectTr.sizeDelta = new Vector2(width, _rectTr.sizeDelta.y);
	}
}
