/*
 * Draws the full-storage overlay on a resource building's info panel. updateImage builds a sprite
 * name from the resource and from whether the building is a collector. If no such sprite exists,
 * the image hides itself. Otherwise the image is sized to three times the sprite's native size and
 * placed at an offset chosen by resource and level. Levels without their own case use each table's
 * default.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIInfoStorageImage : MonoBehaviour {

	public void updateImage(TID tid, EResource res, bool isCollector, int level) {

        GetComponent<UnityEngine.UI.Image>().enabled = true;

        // Traced examples: GOLD as a collector gives "gold_mine_full", FOOD as a collector gives
        // "food_collector_full", and STONES as a storage gives "stones_storage_full". The last
        // part is always the FULL capacity name.
        string nameSprite = res.ToString().ToLower();
        //Storage OR Collector
        nameSprite += "_" + (isCollector ? ((res == EResource.GOLD) ? "mine" : "collector") : "storage");
        //LEVELS BAR
        nameSprite += "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();

        Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(nameSprite, "textures/buildings");

        // A missing sprite disables the image and leaves its earlier position and size unchanged.
        if (sprite == null) {
            GetComponent<UnityEngine.UI.Image>().enabled = false;
            return;
        }

        GetComponent<UnityEngine.UI.Image>().enabled = true;

        GetComponent<UnityEngine.UI.Image>().sprite = sprite;

        Vector3 pos = Vector3.zero;
        // SetNativeSize must follow the sprite assignment. The tripled size is kept in anchor and
        // applied again at the end, together with the position.
        GetComponent<UnityEngine.UI.Image>().SetNativeSize();
        (transform as RectTransform).sizeDelta *= 3;
        Vector2 anchor = (transform as RectTransform).sizeDelta;

        // A collector of any resource other than gold, food, stones or coins keeps the zero
        // position set above.
        if (isCollector) {

            if (res == EResource.GOLD) {

                // Level 1 and the default share one offset, so only levels 11 and 12 move the gold
                // collector overlay.
                switch (level) {
                    case 1:
                        pos = new Vector3(34f, 80f, 0);
                        break;
                    case 11:
                    case 12:
                        pos = new Vector3(44.6f, 83.9f, 0);
                        break;
                    default:
                        pos = new Vector3(34f, 80f, 0);
                        break;
                }
            }
            else if (res == EResource.FOOD) {

                // Food collectors have their own offsets for level 1, level 4 and levels 11 to 12;
                // every other level uses the default.
                switch (level) {
                    case 1:
                        pos = new Vector3(36.7f, 63.4f, 0);
                        break;
                    case 4:
                        pos = new Vector3(36.7f, 68f, 0);
                        break;
                    case 11:
                    case 12:
                        pos = new Vector3(42f, 89f, 0);
                        break;
                    default:
                        pos = new Vector3(34, 68, 0);
                        break;
                }

            }
            else if (res == EResource.STONES) {

                // Stone collector offsets cover levels 1 and 2 together, level 3 alone, and levels
                // 4 and 5 together; level 6 and above use the default.
                switch (level) {
                    case 1:
                    case 2:
                        pos = new Vector3(20f, 63, 0);
                        break;
                    case 3:
                        pos = new Vector3(26, 73, 0);
                        break;
                    case 4:
                    case 5:
                        pos = new Vector3(38, 83, 0);
                        break;
                    default:
                        pos = new Vector3(34, 68, 0);
                        break;
                }

            }
            else if (res == EResource.COINS) {

                // Coin collectors have offsets for level 1, level 2 and levels 6 to 7; levels 3 to
                // 5 and 8 upward use the default.
                switch (level) {
                    case 1:
                        pos = new Vector3(54f, 67, 0);
                        break;
                    case 2:
                        pos = new Vector3(70f, 82, 0);
                        break;
                    case 6:
                    case 7:
                        pos = new Vector3(101f, 107, 0);
                        break;
                    default:
                        pos = new Vector3(84, 96, 0);
                        break;
                }

            }

        }
        else {

            // Stone storage level 2 and the default share one offset, so only level 1 differs.
            if (res == EResource.STONES) {

                switch (level) {
                    case 1:
                        pos = new Vector3(82.2f, 176.5f, 0);
                        break;
                    case 2:
                        pos = new Vector3(87.7f, 204.5f, 0);
                        break;
                    default:
                        pos = new Vector3(87.7f, 204.5f, 0);
                        break;
                }

            }
            else if (res == EResource.GOLD) {

                // Gold storage has a case for each level up to 8. Levels 5 and 6 share an offset,
                // and levels above 8 reuse the level 8 offset.
                switch (level) {
                    case 1:
                        pos = new Vector3(80f, 98f, 0);
                        break;
                    case 2:
                        pos = new Vector3(80, 112, 0);
                        break;
                    case 3:
                        pos = new Vector3(80, 123, 0);
                        break;
                    case 4:
                        pos = new Vector3(100, 190, 0);
                        break;
                    case 5:
                        pos = new Vector3(100, 194, 0);
                        break;
                    case 6:
                        pos = new Vector3(100, 194, 0);
                        break;
                    case 7:
                        pos = new Vector3(104, 205, 0);
                        break;
                    case 8:
                        pos = new Vector3(101, 218, 0);
                        break;
                    default:
                        pos = new Vector3(101, 218, 0);
                        break;
                }

            }
            else {

                // Storage of any other resource matches the gold table for levels 1 to 6 but
                // differs at levels 7 and 8. Its default also differs from its own level 8 offset.
                switch (level) {
                    case 1:
                        pos = new Vector3(80, 98, 0);
                        break;
                    case 2:
                        pos = new Vector3(80, 112, 0);
                        break;
                    case 3:
                        pos = new Vector3(80, 123, 0);
                        break;
                    case 4:
                        pos = new Vector3(100, 190, 0);
                        break;
                    case 5:
                        pos = new Vector3(100, 194, 0);
                        break;
                    case 6:
                        pos = new Vector3(100, 194, 0);
                        break;
                    case 7:
                        pos = new Vector3(104, 212, 0);
                        break;
                    case 8:
                        pos = new Vector3(101, 220, 0);
                        break;
                    default:
                        pos = new Vector3(101, 218, 0);
                        break;
                }

            }

        }

        (transform as RectTransform).anchoredPosition = pos;
        (transform as RectTransform).sizeDelta = anchor;

    }


}
