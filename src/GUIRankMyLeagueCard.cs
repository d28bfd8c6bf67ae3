/*
 * Shows a model's UI sprite in one of two image slots: hero models use the hero image, all others
 * the plain image, and only the slot in use stays active.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRankMyLeagueCard : MonoBehaviour
{
    private Image _image;

    private Image _heroImage;

    private Image _bg;

    public void init()
    {
        _image = this.transform.Find("Image").GetComponent<Image>();
        _heroImage = this.transform.Find("HeroImage").GetComponent<Image>();
        _bg = this.GetComponent<Image>();
    }

    public void updateData(ICommonModel model)
    {
        if(model.getTID().isHero())
        {
            // The activeSelf checks skip SetActive calls when the slot is already in the right
            // state.
            if(!_heroImage.gameObject.activeSelf)
            {
                _heroImage.gameObject.SetActive(true);
            }
            if(_image.gameObject.activeSelf)
            {
                _image.gameObject.SetActive(false);
            }
            _heroImage.sprite = model.getUISprite();
            // Returning here keeps the hero path from also assigning the plain image below.
            return;
        } else {
            if(_heroImage.gameObject.activeSelf)
            {
                _heroImage.gameObject.SetActive(false);
            }
            if(!_image.gameObject.activeSelf)
            {
                _image.gameObject.SetActive(true);
            }
        }
        _image.sprite = model.getUISprite();
    }
}
