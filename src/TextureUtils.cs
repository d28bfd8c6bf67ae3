/*
 * Copies textures pixel by pixel into new point-filtered, clamped textures, with one variant
 * recolouring pure green, and paints a fraction of a texture with a solid colour. Source textures
 * must be CPU-readable for GetPixel.
 */
using UnityEngine;

public static class TextureUtils
{
	
	public static Texture2D copy(Texture2D texture2D)
	{
		Texture2D result = new Texture2D(texture2D.width, texture2D.height);
		result.filterMode = FilterMode.Point ;
		result.wrapMode = TextureWrapMode.Clamp ;
		for (int i = 0; i < result.height; ++i) 
		{
			for(int j = 0; j < result.width; ++j) 
			{
				result.SetPixel( j, i, texture2D.GetPixel(j,i) );
			}
		}
        result.name = texture2D.name;
        result.Apply ();
		return result;
	}

	public enum FillMode{
		BottomToTop,
		TopToBottom,
		LeftToRight,
		RightToLeft
	}
	
	public static void fillTexture(Texture2D texture2D, FillMode mode, Color c, float fillAmount)
	{
		int i = 0;
		int height = texture2D.height;
		int width = texture2D.width;
		// Rows from y = 0, the bottom row, up to fillHeight get c. fillHeight is truncated, so 0.5
		// of 15 rows fills 7. Apply is not called here, so the caller must call it to upload the
		// change.
		int fillHeight = (int)(fillAmount * height);
		switch(mode)
		{
		case FillMode.BottomToTop:
		{
			for (; i < height; ++i) {
				bool fillUp = i<fillHeight;
				for(var j = 0; j < width; ++j) 
				{
					texture2D.SetPixel( j, i, fillUp?c:texture2D.GetPixel(j,i) );	
				}
			}
			break;
		}
		}
	}

    public static Texture2D CopyTexture2D(Texture2D copiedTexture)
    {
        Texture2D t = new Texture2D(copiedTexture.width, copiedTexture.height);
        t.filterMode = FilterMode.Point;
        t.wrapMode = TextureWrapMode.Clamp;
        for (int i = 0; i < t.height; ++i)
        {
            for (int j = 0; j < t.width; ++j)
            {
                // Unity's Color equality allows only a tiny tolerance, so only opaque pure green
                // becomes red.
                if (copiedTexture.GetPixel(j, i) == Color.green)
                {
                    t.SetPixel(j, i, Color.red);
                }
                else
                {
                    t.SetPixel(j, i, copiedTexture.GetPixel(j, i));
                }
            }
        }
        t.Apply();
        return t;
    }
}
