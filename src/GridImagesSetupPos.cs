/*
 * Lays out children named Grid00, Grid01 and so on in rows of three, each step one sprite wide or
 * high, then removes itself so the layout runs only once.
 */
using UnityEngine;

public class GridImagesSetupPos : MonoBehaviour {

	// Use this for initialization
	void Start () {

        for (int i = 0; i < transform.childCount; i++)
        {
            string strName = "Grid" + i.ToString("#00");
            Transform tr = transform.Find(strName);
            if (tr != null)
            {
                float width = tr.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
                float height = tr.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
                // Index 4 gives column 1 and row 1, so x is the width and y is the height of that
                // child's sprite; names with no matching child are skipped.
                float x = (i % 3) * width;
                float y = (i / 3) * height;
                CSTransform.setPosition(tr, x, y);
            }

        }


        Destroy(this);
    }
	

}
