/*
 * Fades an Image's alpha between 0 and 1 over a set time, optionally starting in Awake;
 * startFading sets the range, and Update interpolates each frame while keeping the image's own
 * RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFade : MonoBehaviour
{
    public enum FADE
    {
        FADE_IN,
        FADE_OUT
    }

    public bool _fadeOnStart;
    public FADE _fadeTypeOnStart;
    public float _fadeTimeOnStart;

    Color _color;
    public Image _image;

    private float _currentAlpha;

    private float _alphaStart, _alphaEnd;
    private float _currentTime, _totalTime;
    private bool _fading;

    void Awake(){
        if (_image == null) {
            // Falls back to the first Image on this object or its children.
            _image = GetComponentInChildren<Image>();
        }
        if (_fadeOnStart) {
            startFading(_fadeTimeOnStart,_fadeTypeOnStart);
        }
    }

    #region Public methods

    public void startFading(float totalTime, FADE fade){
    	_totalTime = totalTime;
        _currentTime = 0;

        if (fade == FADE.FADE_IN ) {
            _alphaStart = 0;
            _alphaEnd = 1;
        }
        else {
            _alphaStart = 1;
            _alphaEnd = 0;
        }

        _fading = true;
        // Captured once, so Update changes only the alpha.
        _color = _image.color;
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Update function.
    /// Changes the alpha color.
    /// </summary>
    void  Update (){
    	if(!_fading){
    		return;
    	}

        _currentTime += Time.deltaTime;
        // Lerp clamps the ratio, so alpha holds at the end value after totalTime; example:
        // totalTime 2 with 1 s elapsed gives 0.5. A zero totalTime jumps straight to the end.
        _currentAlpha = Mathf.Lerp(_alphaStart, _alphaEnd, _currentTime / _totalTime);
		
		_image.color = new Color(_color.r, _color.g, _color.b, _currentAlpha);

    }
    #endregion
}
