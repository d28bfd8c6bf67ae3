/*
 * Watches one touch at a time and makes a GUITrainTab's buttons unclickable once the touch moves
 * farther than a world-space range from where it began. init must run before startDetection. The
 * coroutine runs on the trainTab, waits for a touch and records its start point, then checks the
 * distance each frame while the touch is held. On release it restarts through resetDetection,
 * which re-enables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUITrainTabTouchDetector {
	
	//--------------------
	// Variables
    private GUITrainTab _trainTab;
    private float _rangeDetection;
    private Camera _camera;
    private Vector3 _originalScreenPosition;
    private Vector3 _newClickPosition;
    private Coroutine _detectionCoroutine;
	
	//----------------------------
	// Public Methods
    public void init(GUITrainTab trainTab) {
        _trainTab = trainTab;
        _camera = Camera.main;
    }

    public void startDetection(float rangeDetection) {
        _rangeDetection = rangeDetection;
        // The coroutine is hosted by the trainTab because this class is not a MonoBehaviour.
        _detectionCoroutine = _trainTab.StartCoroutine(detectionCo(_rangeDetection));
        _trainTab.setClickableButton(true);
    }

    public void stopDetection() {
        if (_detectionCoroutine != null) {
            _trainTab.StopCoroutine(_detectionCoroutine);
            _detectionCoroutine = null;
        }
        _trainTab.setClickableButton(true);
    }

    public void resetDetection() {
        stopDetection();
        startDetection(_rangeDetection);
    }
	
	//----------------------------
	// Private Methods
    private IEnumerator detectionCo(float rangeDetection) {
        while (Input.touchCount <= 0) {
            yield return 0;
        }
        // Only the first touch counts, converted from screen to world space with the main camera.
        _originalScreenPosition = _camera.ScreenToWorldPoint(SingletonMono<TouchController>.Instance.getTouches()[0].position);
        while (Input.touchCount > 0) {
            if (_trainTab.isButtonsEnables() && hasToDisable()) {
                _trainTab.setClickableButton(false);
            }
            yield return 0;
        }
        // This starts a fresh detection with the same range, so each new touch is measured from
        // its own start.
        resetDetection();
    }

    public bool hasToDisable() {
        if (SingletonMono<TouchController>.Instance != null) {
            _newClickPosition = _camera.ScreenToWorldPoint(SingletonMono<TouchController>.Instance.getTouches()[0].position);
            // The range is in world units; with range 0.5, a move of 0.6 returns true.
            return Vector3.Distance(_newClickPosition, _originalScreenPosition) > _rangeDetection;
        } else {
            return false;
        }
    }

    /// <summary>
    /// This overload compares two given screen points instead of the stored start point.
    /// </summary>
    public bool hasToDisable(Vector2 screenPos1, Vector2 screenPos2) {
        return Vector3.Distance(_camera.ScreenToWorldPoint(screenPos1), _camera.ScreenToWorldPoint(screenPos2)) > _rangeDetection;
    }
}
