/*
 * Background-colour carousel with five children tinted from ClanFlagModel colours, with the middle
 * child showing the current index.
 */
using UnityEngine.UI;

public class GUICreateClanSelectorBgColor : GUICreateClanSelector 
{
	private int createdElements = 5;

	public override void initElements(int initialIndex = 1, bool disableButtons = false)
	{
		base.initElements(initialIndex, disableButtons);

        _totalElements = ClanFlagModel.getAllColors().Count;

		for(int i= 0; i < createdElements; i++)
		{
			// Wraps into 1..total: with 8 colours and index 1, the children get 7, 8, 1, 2 and 3.
			int currentElement = (_currentIndex - 2 + i)%_totalElements;
			currentElement = currentElement <= 0 ? _totalElements + currentElement : currentElement;

			_listObjects.GetChild(i).GetComponent<Image> ().color = ClanFlagModel.getColor(currentElement);
		}
	}

	public override void newIndex(bool left)
	{
		int currentElement = 0;
		
		// left is true for the right arrow. The last child, which finishMove will move to the
		// front, gets the colour two steps back.
		if(left)
		{
			currentElement = (_currentIndex - 2)%_totalElements;
			currentElement = currentElement <= 0 ? _totalElements + currentElement : currentElement;
			
			_listObjects.GetChild(createdElements - 1).GetComponent<Image>().color = ClanFlagModel.getColor(currentElement);
		}
		else
		{
			currentElement = (_currentIndex + 2)%_totalElements;
			currentElement = currentElement == 0 ? _totalElements : currentElement;

			_listObjects.GetChild(0).GetComponent<Image>().color = ClanFlagModel.getColor(currentElement);
		}

		base.newIndex(left);
	}
}
