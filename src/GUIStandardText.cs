/*
 * Caches the TextMeshProUGUI found under the "Text" child on Awake, and setText writes to it only
 * if one was found.
 */
using UnityEngine;
using TMPro;

public class GUIStandardText : MonoBehaviour 
{
	public TextMeshProUGUI _text;

	public GUIStandardText() 
	{}
	
	void Awake()
	{
		_text = transform.Find("Text").GetComponentInChildren<TextMeshProUGUI>();
	}

	public void setText(string text)
	{
		if (_text != null)
		{
			_text.text = text;
		}
	}
}
