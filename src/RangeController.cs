/*
 * Scales two child sprites, "MinRange" and "MaxRange", into rings that show how far an entity
 * reaches in tiles. init turns the ranges into scales. A ring without a positive range is
 * destroyed and its field set to null, so every later setter checks for null before it touches a
 * ring. The component stays disabled, because nothing here runs per frame.
 */
using UnityEngine;
using Cocos2D;

public class RangeController : MonoBehaviour {
    #region private vars
    
    bool didDoAwake;

    float offsetx = 0f; //Para ignorar los bordes del Sprite
    float offsety = 0f;
    #endregion

    #region public vars
    public SpriteRenderer maxRangeSpRend;
    public SpriteRenderer minRangeSpRend;
    #endregion
    
    #region methods
    void Awake() {
        if (didDoAwake)
            return;
        useGUILayout = false;
        enabled = false;
        minRangeSpRend = transform.Find("MinRange").GetComponent<SpriteRenderer>();
        maxRangeSpRend = transform.Find("MaxRange").GetComponent<SpriteRenderer>();
        minRangeSpRend.enabled = false;
        maxRangeSpRend.enabled = false;
        didDoAwake = true;
    }

    /// <summary>
    /// Ranges are counted from the entity's edge, so half its width, by integer division, is added:
    /// width 3 with maxRange 5 gives 6. Even widths also trim the scale offsets slightly. init may
    /// run before Unity calls Awake, so Awake is called by hand to find the child sprites first.
    /// </summary>
    public bool init(int eWidth, int eHeight, int maxRange, int minRange = 0) {
        maxRange += eWidth / 2;

        if (eWidth % 2 == 0) {
            offsetx -= 0.1375f;
            offsety -= 0.081875f;
        }

        if(!didDoAwake)
            Awake();

        if (minRange > 0) {
            minRange += eWidth / 2;
            setRange(minRange, minRangeSpRend.transform);
        } else {
            // A ring without a positive range is destroyed at once rather than hidden, and show
            // and the other setters then skip it.
            DestroyImmediate(minRangeSpRend.gameObject);
            minRangeSpRend = null;
        }

        if (maxRange > 0) {
            setRange(maxRange, maxRangeSpRend.transform);
        } else {
            DestroyImmediate(maxRangeSpRend.gameObject);
            maxRangeSpRend = null;
        }
        return true;
    }

    public void setRange(int range, Transform rangeT) {
        // Each range step adds one tile plus the gap between tiles, and one more tile covers the
        // centre. For example, range 2 gives 3 tile widths plus 2 gaps, adjusted by the offset.
        CSTransform.setScale(rangeT, (TileUtils.scale1TileX + TileUtils.distX) * range + TileUtils.scale1TileX + offsetx, (TileUtils.scale1TileY + TileUtils.distY) * range + TileUtils.scale1TileY + offsety);
    }

    public void show(bool show) {
        if(minRangeSpRend!= null)
            minRangeSpRend.enabled = show;
        if (maxRangeSpRend != null)
            maxRangeSpRend.enabled = show;
    }

    public void setColor(Color c) {
        if (minRangeSpRend != null)
            CSSpriteRenderer.setColor(minRangeSpRend, c);
        if (maxRangeSpRend != null)
            CSSpriteRenderer.setColor(maxRangeSpRend, c);
    }

    public void setColor(float r, float g, float b, float alpha = 1) {
        if (minRangeSpRend != null)
            CSSpriteRenderer.setColor(minRangeSpRend, r, g, b, alpha);
        if (maxRangeSpRend != null)
            CSSpriteRenderer.setColor(maxRangeSpRend, r, g, b, alpha);
    }

    public void setLayer(string layer) {
        if (minRangeSpRend != null)
            minRangeSpRend.sortingLayerName = layer;
        if (maxRangeSpRend != null)
            maxRangeSpRend.sortingLayerName = layer;
    }

    public void setSorteringOrder(int order) {
        if (minRangeSpRend != null)
            minRangeSpRend.sortingOrder = order;
        if (maxRangeSpRend != null)
            maxRangeSpRend.sortingOrder = order;
    }

    public void setRotationAngle(float angleD) {
        if (minRangeSpRend != null)
            CSTransform.setRotationZ(minRangeSpRend.transform, angleD);
        if (maxRangeSpRend != null)
            CSTransform.setRotationZ(maxRangeSpRend.transform, angleD);
    }

    public SpriteRenderer getMaxSpriteRenderer() {
        return maxRangeSpRend;
    }

    public SpriteRenderer getMinSpriteRenderer() {
        return minRangeSpRend;
    }

    #endregion
}
