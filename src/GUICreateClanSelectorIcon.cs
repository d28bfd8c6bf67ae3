/*
 * Icon carousel with the same five-child layout as the colour selector, but it sets ClanFlagModel
 * icon sprites; the middle child shows the current index.
 */
using UnityEngine.UI;

public class GUICreateClanSelectorIcon : GUICreateClanSelector 
{
	private int createdElements = 5;

	public override void initElements(int initialIndex = 1, bool disableButtons = false)
	{
		base.initElements(initialIndex, disableButtons);
		_totalElements = ClanFlagModel.getAllIcons ().Count;

		for(int i= 0; i < createdElements; i++)
		{
			int currentElement = (_currentIndex - 2 + i)%_totalElements;
			currentElement = currentElement <= 0 ? _totalElements + currentElement : currentElement;

			_listObjects.GetChild(i).GetComponent<Image>().sprite = ClanFlagModel.getIconUI(currentElement);
		}
    }

    public override void newIndex(bool left)
    {
        int currentElement = 0;

        // The child about to wrap gets the new edge icon: two steps back for the right arrow's
        // last child, or two ahead for the left arrow's first child. With 8 icons and index 8, the
        // second case gives (8 + 2) % 8 = 2.
        if (left)
        {
            currentElement = (_currentIndex - 2) % _totalElements;
            currentElement = currentElement <= 0 ? _totalElements + currentElement : currentElement;

            _listObjects.GetChild(createdElements - 1).GetComponent<Image>().sprite = ClanFlagModel.getIconUI(currentElement);
        }
        else
        {
            currentElement = (_currentIndex + 2) % _totalElements;
            currentElement = currentElement == 0 ? _totalElements : currentElement;

            _listObjects.GetChild(0).GetComponent<Image>().sprite = ClanFlagModel.getIconUI(currentElement);
        }

        base.newIndex(left);
    }
}
