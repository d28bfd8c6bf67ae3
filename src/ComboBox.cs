/*
 * A drop-down list for the immediate-mode debug windows (GUIDebugSaveMapWin). Show draws a button
 * with the selected entry; pressing it opens the list under the button, and choosing an entry
 * closes the list, makes that entry the selected one and shows it on the button (the button is
 * drawn in the default button style). Only one combo box
 * is open at a time: pressing another one closes the one that was open. Show returns the selected
 * index every frame.
 */
using UnityEngine;

public class ComboBox
{
	// The combo box whose list is open (by its control id), shared by every combo box.
	private static int _openControlID = -1;
	private static bool _closeOpenList;

	private Rect _rect;
	private GUIContent _buttonContent;
	private GUIContent[] _listContent;
	private string _boxStyle;
	private GUIStyle _listStyle;

	private bool _listOpen;
	private int _selectedItemIndex;

	public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle)
	{
		_rect = rect;
		_buttonContent = buttonContent;
		_listContent = listContent;
		_boxStyle = boxStyle;
		_listStyle = listStyle;
	}

	//---------------------------------------------------------------------
	public int SelectedItemIndex
	{
		get { return _selectedItemIndex; }
		set { _selectedItemIndex = value; }
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Shows on the button the entry that SelectedItemIndex names (after it was set from code).
	/// </summary>
	public void forceToUpdate()
	{
		if (_listContent != null && _selectedItemIndex >= 0 && _selectedItemIndex < _listContent.Length)
		{
			_buttonContent = _listContent[_selectedItemIndex];
		}
	}

	//---------------------------------------------------------------------
	public int Show()
	{
		int controlID = GUIUtility.GetControlID(_rect.GetHashCode(), FocusType.Passive);

		if (_closeOpenList && _openControlID != controlID)
		{
			_listOpen = false;
		}

		bool releaseClosesList = false;
		if (Event.current.GetTypeForControl(controlID) == EventType.MouseUp && _listOpen)
		{
			releaseClosesList = true;
		}

		string buttonText = _buttonContent != null ? _buttonContent.text : string.Empty;
		if (GUI.Button(_rect, buttonText))
		{
			if (_openControlID != -1 && _openControlID != controlID)
			{
				// another combo box was open: it closes the next time it is shown
				_closeOpenList = true;
			}
			_openControlID = controlID;
			_listOpen = true;
			releaseClosesList = false;
		}
		else if (_openControlID == controlID)
		{
			_closeOpenList = false;
		}

		if (_listOpen && _listContent != null && _listContent.Length > 0)
		{
			Rect listRect = new Rect(_rect.x, _rect.y + _rect.height, _rect.width, _rect.height * _listContent.Length);
			GUI.Box(listRect, string.Empty, _boxStyle);

			string[] texts = new string[_listContent.Length];
			for (int i = 0; i < _listContent.Length; i++)
			{
				texts[i] = _listContent[i].text;
			}

			int newSelected = GUI.SelectionGrid(listRect, _selectedItemIndex, texts, 1, _listStyle);
			if (newSelected != _selectedItemIndex)
			{
				_selectedItemIndex = newSelected;
				_buttonContent = _listContent[_selectedItemIndex];
				releaseClosesList = true;
			}
		}

		if (releaseClosesList)
		{
			_listOpen = false;
			if (_openControlID == controlID)
			{
				_openControlID = -1;
			}
		}

		return _selectedItemIndex;
	}
}
