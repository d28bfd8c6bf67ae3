/*
 * Switches an extra shop image on or off: updateImage enables the Image, then takes a building
 * sprite and local position from the model's TID, while hide only disables it. Only the doom tower
 * TID gets a sprite name and an offset of 127.75 up.
 */
using UnityEngine;

public class GUIShopAditionalImage : MonoBehaviour
{
    public void hide() {
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }

    public void updateImage(ICommonModel model) {

        GetComponent<UnityEngine.UI.Image>().enabled = true;
        string spriteName = getSpriteName(model);
        Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite(spriteName);
        GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        Vector3 position = getLocalPosition(model);
        transform.localPosition = position;

    }

    private string getSpriteName(ICommonModel model) {
        TID tID = model.getTID();
        if (tID != TID.TID_BUILDING_DOOM_TOWER)
        {

        }
        else {
            return "doom_tower_crystal";
        }

        // Any other TID ends with an empty sprite name here and a zero position below.
        return string.Empty;
    }

    public Vector3 getLocalPosition(ICommonModel model) {
        TID tID = model.getTID();
        if (tID != TID.TID_BUILDING_DOOM_TOWER)
        {

        }
        else
        {
            return getLocalPositionManaChargeTower(model.getLevel());
        }
        
        return Vector3.zero;
    }


    private Vector3 getLocalPositionManaChargeTower(int level) {
        return new Vector3(0.0f, 127.75f, 0.0f);
    }



}
