/*
 * Shows an extra overlay on a building info panel. updateImage picks the sprite name, position and
 * size from the model's TID. Only the mana charge tower has values; any other TID gets an empty
 * name, a zero position and a zero size.
 */
using UnityEngine;

public class GUIInfoAditionalImage : MonoBehaviour {


    public void hide() {
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }

    public void updateImage(ICommonModel model)
    {

        GetComponent<UnityEngine.UI.Image>().enabled = true;

        string nameSprite = getSpriteName(model);

        Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(nameSprite, "textures/buildings");

        // The sprite must be set before getNewSize, because the tower branch calls SetNativeSize
        // on this same image and measures whichever sprite it holds.
        GetComponent<UnityEngine.UI.Image>().sprite = sprite;
     
        Vector3 pos = getLocalPosition(model);

        Vector2 newSize = getNewSize(model);

        (transform as RectTransform).anchoredPosition = pos;
        (transform as RectTransform).sizeDelta = newSize;

    }

    private string getSpriteName(ICommonModel model) {

        TID tid = model.getTID();
        switch (tid) {

           case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return "mana_charge_crystal";
        }

        return string.Empty;

    }

    public Vector3 getLocalPosition(ICommonModel model) {

        TID tid = model.getTID();
        switch (tid) {

            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return getLocalPositionManaChargeTower(model.getLevel());
        }

        return Vector3.zero;
    }


    private Vector3 getLocalPositionManaChargeTower(int level)
    {
        // The level is ignored, so every tower level uses this one offset.
        return new Vector3(59f, -168F, 0);

    }

    public Vector2 getNewSize(ICommonModel model) {

        TID tid = model.getTID();
        switch (tid){

            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return getNewSizeManaChargeTower(model.getLevel());
        }
        return (Vector2)Vector3.zero;

    }

    private Vector2 getNewSizeManaChargeTower(int level) {

        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();

        image.SetNativeSize();

        // Native size tripled, so a 40 by 60 sprite becomes 120 by 180.
        return image.rectTransform.sizeDelta * 3;
    } 
}
