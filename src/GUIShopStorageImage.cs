/*
 * Shows the full-capacity picture of a resource building on a shop entry. The sprite name joins
 * the resource, the building kind and the FULL capacity name, e.g. GOLD as a collector gives
 * "gold_mine_full". The image size and local position are then picked per resource and kind.
 */
using UnityEngine;

public class GUIShopStorageImage : MonoBehaviour
{
    public void hide() {
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }

    public void updateImage(EResource res, bool isCollector) {

        GetComponent<UnityEngine.UI.Image>().enabled = true;
        string spriteName = res.ToString().ToLower();
        // Gold collectors use "mine", other collectors use "collector", and anything not a
        // collector uses "storage".
        spriteName = spriteName + "_" + (isCollector ? (res == EResource.GOLD ? "mine" : "collector") : "storage") ;
        spriteName = spriteName + "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();
        
        Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(spriteName, "textures/buildings");
        GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        Vector3 position = Vector3.zero;
        Vector2 size;

        // Collectors start from the small size, which stone collectors enlarge to 90 by 75.
        // Resources other than food, gold and stones keep a zero position.
        if (isCollector)
        {
            size = new Vector2(61.9f, 51.56f);
            if (res == EResource.FOOD) {
                position = new Vector3(-66.8f, -54.2f, 0.0f);
            }
            else if (res == EResource.GOLD)
            {
                position = new Vector3(-62f, -46f, 0.0f);
            }
            else if (res == EResource.STONES)
            {
                position = new Vector3(-70.6f, -47.3f, 0.0f);
                size = new Vector2(90f, 75f);
            }
           
        }
        else {
            // All storages share one size, and stones sit higher at 44.2 than the rest at 17.5.
            size = new Vector2(186.0f, 155.0f);
            if (res == EResource.STONES)
            {
                position = new Vector3(0.0f, 44.2f, 0.0f);
            }
            else {
                position = new Vector3(0.0f, 17.5f, 0.0f);
            }
            
        }
        transform.GetComponent<RectTransform>().sizeDelta = size;
        transform.localPosition = position;
        
    }
}
