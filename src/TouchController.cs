/*
 * Reads up to _maxFingers touches each frame, or the left mouse button and scroll wheel when the
 * device reports no touch, and hands began, moved and released events to registered touch
 * delegates in priority order until one consumes the event. The same buffer, count and phase flags
 * are refilled in Update and passed to every delegate. A state value with one remembered previous
 * state tells handlers what the player is doing. Scene loading events pause input while a battle
 * map loads and rebuild the delegate list once it has loaded, and the wheel drives camera zoom
 * directly rather than producing a touch.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TouchController : SingletonMono<TouchController>
{
    /// <summary>
    /// Current interaction mode passed to every delegate; SIZE counts the modes.
    /// </summary>
    public enum TouchState
    {
        NONE = 0,
        GUI,
        GUI_IN_MAP,
        CREATING_BUILDING,
        MOVING_CAMERA,
        ZOOMING,
        MOVING_BUILDING,
        SIZE
    }

    /// <summary>
    /// Lower values are served first under addListener's ordering, so the debug GUI and GUI see
    /// touches before buildings, the camera and the map.
    /// </summary>
    public enum Priority
    {
        UNITY_DEBUG_GUI = -1,
        GUI,
        BUILDING,
        GRID,
        SPAWN,
        CAMERA,
        BUILDING_EDITOR,
        GRID_EDITOR,
        MAP
    }

    /// <summary>
    /// Capacity of the touch buffer; touches beyond this count in one frame are ignored.
    /// </summary>
    public int _maxFingers = 3;

    public TouchCameraController _cameraObject;

    public TouchController.TouchState _lastState;
    public TouchController.TouchState _state;

    /// <summary>
    /// Kept ordered by priority; dispatch stops at the first delegate that returns true.
    /// </summary>
    public List<TouchDelegate> _touchDelegates;

    [Header("Touches")]
    public TouchOnGUI _touchOnGUI;
    public TouchOnBattleMapEntity _touchOnBattleMapEntity;

    /// <summary>
    /// Filled only by the Update2 and getTouch2 path; the main path uses _touches.
    /// </summary>
    private List<TouchData> _inputs;

    private Vector3 _tempVector3;

    private int _numFingers = 0;
    private int _finger = 0;
    private bool _finishFor = false;

    /// <summary>
    /// Reused every frame; only the first _numTouch entries are current.
    /// </summary>
    private TouchData[] _touches;
    private int _numTouch;

    private bool mouseScrollWheelEnabled = true;

    public float _wheelSpeed;
    /// <summary>
    /// Seconds without wheel input after which a scroll counts as finished.
    /// </summary>
    public float _wheelReleaseDetection;
    private bool _wheeling = false;
    /// <summary>
    /// Direction of the most recent wheel tick: plus one for up, minus one for down.
    /// </summary>
    private float _zoomSimulation = 0f;
    private float _zoomSimulationTimer = 0f;

    /// <summary>
    /// Set while reading input and tell Update which phases to dispatch this frame.
    /// </summary>
    private bool existTouchBegan = false;
    private bool existTouchMove = false;
    private bool existTouchRelease = false;

    private double _lastGameTouchTS;

    /// <summary>
    /// Allocates the touch buffer and subscribes to scene loading so input can be paused during
    /// loads.
    /// </summary>
    private void Start()
    {
        _inputs = new List<TouchData>();
        Input.multiTouchEnabled = true;

        _touches = new TouchData[_maxFingers];
        for (int i = 0; i < _maxFingers; i++)
        {
            _touches[i] = new TouchData();
        }

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onSceneMapStartLoading;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onSceneMapSceneWasLoaded;
    }

    /// <summary>
    /// Empties the delegate list and reinitialises each child's TouchDelegate, then the camera if
    /// it is active, leaving the state at NONE.
    /// </summary>
    public void init()
    {
        if (_touchDelegates == null)
        {
            _touchDelegates = new List<TouchDelegate>();
        }
        else
        {
            _touchDelegates.Clear();
        }

        foreach (Transform child in transform)
        {
            child.GetComponent<TouchDelegate>().init();
        }

        if (_cameraObject != null && _cameraObject.gameObject.activeSelf)
        {
            _cameraObject.init();
        }

        _state = TouchController.TouchState.NONE;
    }

    /// <summary>
    /// Turning the component off stops Update, so no delegate receives touches while the new scene
    /// loads.
    /// </summary>
    public void onSceneMapStartLoading(GameScene newScene)
    {
        this.enabled = false;
        _state = TouchController.TouchState.NONE;
    }

    /// <summary>
    /// Rebuilds the delegates before input is switched back on.
    /// </summary>
    void onSceneMapSceneWasLoaded(GameScene gameScene)
    {
        init();
        this.enabled = true;
        _state = TouchController.TouchState.NONE;
    }

    /// <summary>
    /// Found by GameObject name on first use when not assigned in the inspector.
    /// </summary>
    public TouchOnBattleMapEntity getTouchOnBattleMapEntity()
    {
        if (_touchOnBattleMapEntity == null)
        {
            _touchOnBattleMapEntity = GameObject.Find("TouchOnBattleMapEntity").GetComponent<TouchOnBattleMapEntity>();
        }
        return _touchOnBattleMapEntity;
    }

    public TouchOnGUI getTouchOnGUI()
    {
        if (_touchOnGUI == null)
        {
            _touchOnGUI = GameObject.Find("TouchOnGUI").GetComponent<TouchOnGUI>();
        }
        return _touchOnGUI;
    }

    private Transform _dialogParent;

    private float _timeStampCheckGUIOpen;

    /// <summary>
    /// Gathers touches, falling back to the mouse only when the device reports none. With input,
    /// the last-touch time is stamped and each phase present is dispatched once, in began, moved,
    /// released order, with all current touches. Without input, camera dragging ends, a pending GUI
    /// click closes all dialogs, and in the village the pop-up check runs once half a second has
    /// built up while a pop-up is open, then the timer restarts.
    /// </summary>
    void Update()
    {
        // Flags and count start clear so nothing from the previous frame is dispatched again.
        existTouchBegan = existTouchMove = existTouchRelease = false;
        _numTouch = 0;

        _numFingers = getTouch();

        if (Input.touchCount == 0)
        {
            _numFingers = getMouse();
        }

        if (_numFingers > 0)
        {
            setLastGameTouchTS(SingletonMono<GlobalTimePlanner>.Instance.nowSec());

            if (existTouchBegan)
            {
                touchesBegan();
            }

            if (existTouchMove)
            {
                touchesMove();
            }

            if (existTouchRelease)
            {
                touchesRelease();
            }
        }
        else
        {
            if (getState() == TouchController.TouchState.MOVING_CAMERA)
            {
                setState(TouchController.TouchState.NONE);
            }

            if (_touchOnGUI != null && _touchOnGUI.isClickOnGUI())
            {
                _touchOnGUI.setClickOnGUI(false);
                SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
                SingletonMono<GUIManager>.Instance.setSomePopUpOpen(false);
            }

            if (SingletonMono<SceneManager>.Instance != null && SingletonMono<SceneManager>.Instance.isVillage())
            {
                _timeStampCheckGUIOpen += Time.deltaTime;

                if (_timeStampCheckGUIOpen >= 0.5f && SingletonMono<GUIManager>.Instance != null &&SingletonMono<GUIManager>.Instance.isSomePopUpOpen())
                {
                    SingletonMono<GUIManager>.Instance.checkSomePopUpOpen(null);
                    _timeStampCheckGUIOpen = 0;
                }
            }
        }
    }

    /// <summary>
    /// Copies Unity touches into the reusable buffer, converting phases, and records which phases
    /// appear. Example: two fingers, one Began and one Stationary, give _numTouch 2 with
    /// existTouchBegan and existTouchMove set.
    /// </summary>
    int getTouch()
    {
        _numTouch = 0;
        _finger = 0;

        int count = Input.touchCount;

        while (_finger < count && _numTouch < _maxFingers)
        {
            Touch t = Input.GetTouch(_finger);

            {
                _touches[_numTouch].buttonId = t.fingerId;
                _touches[_numTouch].position = t.position;
                _touches[_numTouch].phase = TouchData.fromPhaseUnityToPhase(t.phase);

                existTouchBegan |= _touches[_numTouch].phase == TouchData.TouchPhase.Began;
                existTouchMove |= _touches[_numTouch].phase == TouchData.TouchPhase.Moved;
                existTouchRelease |= _touches[_numTouch].phase == TouchData.TouchPhase.Release;

                _numTouch++;
            }
            _finger++;
        }

        return _numTouch;
    }

    /// <summary>
    /// Dispatch built on _inputs: each phase fires at most once per call, and only when getTouch2
    /// returns true.
    /// </summary>
    void Update2()
    {
        if (getTouch2())
        {
            _numFingers = _inputs.Count;
            _finishFor = false;
            for (int i = 0; i < _numFingers && !_finishFor; i++)
            {
                if (_inputs[i].phase == TouchData.TouchPhase.Began)
                {
                    touchesBegan();
                    _finishFor = true;
                }
            }
            _finishFor = false;
            for (int i = 0; i < _numFingers && !_finishFor; i++)
            {
                if (_inputs[i].phase == TouchData.TouchPhase.Moved)
                {
                    touchesMove();
                    _finishFor = true;
                }
            }
            _finishFor = false;
            for (int i = 0; i < _numFingers && !_finishFor; i++)
            {
                if (_inputs[i].phase == TouchData.TouchPhase.Release)
                {
                    touchesRelease();
                    _finishFor = true;
                }
            }
        }
    }

    bool getTouch2()
    {
        _inputs.Clear();

        if (Input.touchCount == 0)
            return false;

        _finger = 0;
        while (_finger < Input.touchCount)
        {
            if (_finger == 0)
            {
                if (Input.GetTouch(0).fingerId == 1)
                {
                    if (Input.GetTouch(_finger).fingerId == _finger)
                    {
                        _inputs.Add(new TouchData(Input.GetTouch(_finger)));
                    }
                }
            }
            _finger++;
        }

        if (Input.touchCount == _inputs.Count)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Stops at the first delegate that reports it handled the touch, so lower-priority delegates
    /// never see it; touchesMove and touchesRelease follow the same rule.
    /// </summary>
    void touchesBegan()
    {
        for (int i = 0; i < _touchDelegates.Count; i++)
        {
            if (_touchDelegates[i].onTouchBegan(_touches, _state, _numTouch) == true)
                return;
        }
    }

    void touchesMove()
    {
        for (int i = 0; i < _touchDelegates.Count; i++)
        {
            if (_touchDelegates[i].onTouchMoved(_touches, _state, _numTouch) == true)
                return;
        }
    }

    void touchesRelease()
    {
        for (int i = 0; i < _touchDelegates.Count; i++)
        {
            if (_touchDelegates[i].onTouchReleased(_touches, _state, _numTouch) == true)
                return;
        }
    }

    /// <summary>
    /// Ignores duplicates and inserts before the first delegate whose priority is not lower,
    /// keeping the list in ascending order with a newcomer placed ahead of equal priorities.
    /// Example: with GUI and CAMERA registered, GRID lands between them.
    /// </summary>
    public void addListener(TouchDelegate touchDelegate)
    {
        if (_touchDelegates == null)
        {
            _touchDelegates = new List<TouchDelegate>();
        }

        if (_touchDelegates.Contains(touchDelegate))
        {
            return;
        }

        if (_touchDelegates.Count > 0)
        {
            int i = 0;
            while (i < _touchDelegates.Count && touchDelegate.getPriority() > _touchDelegates[i].getPriority())
            {
                i++;
            }
            _touchDelegates.Insert(i, touchDelegate);
        }
        else
        {
            _touchDelegates.Add(touchDelegate);
        }
    }

    private int sortListenerByPriority(TouchDelegate t1, TouchDelegate t2)
    {
        return 0;
    }

    public double getLastGameTouchTS()
    {
        return _lastGameTouchTS;
    }

    public void setLastGameTouchTS(double lstGameTouch)
    {
        _lastGameTouchTS = lstGameTouch;
    }

    public TouchData[] getTouches()
    {
        return _touches;
    }

    public List<TouchData> getInputs()
    {
        return _inputs;
    }

    /// <summary>
    /// Repeating the current state changes nothing. Unless overrideLastState is false the previous
    /// state is remembered; switching to NONE also sets the remembered state to NONE, so
    /// returnToLastState cannot bring back an older mode afterwards.
    /// </summary>
    public void setState(TouchController.TouchState newState, bool overrideLastState = true)
    {
        if (newState == _state)
        {
            return;
        }

        if (overrideLastState)
        {
            _lastState = _state;
        }
        _state = newState;

        if (_state == TouchState.NONE)
        {
            _lastState = _state;
        }
    }

    public TouchController.TouchState getState()
    {
        return _state;
    }

    public TouchController.TouchState getLastState()
    {
        return _lastState;
    }

    /// <summary>
    /// Restores the remembered state without updating it.
    /// </summary>
    public void returnToLastState()
    {
        _state = _lastState;
    }

    /// <summary>
    /// Turns the left mouse button into a single touch with id 0, checking press, release and hold
    /// in that order, and returns 1. Wheel movement only zooms the camera and returns 0, so Update
    /// dispatches nothing for it.
    /// </summary>
    int getMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _touches[_numTouch++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Began);
            existTouchBegan = true;
            return 1;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _touches[_numTouch++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Release);
            existTouchRelease = true;
            // Releasing the button also clears the wheel tracking.
            _zoomSimulation = 0;
            _zoomSimulationTimer = 0;
            return 1;
        }
        else if (Input.GetMouseButton(0))
        {
            _touches[_numTouch++] = new TouchData(0, Input.mousePosition, TouchData.TouchPhase.Moved);
            existTouchMove = true;
            return 1;
        }
        else if (mouseScrollWheelEnabled)
        {
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // A zero timer marks the first tick of a new scroll.
                if (_zoomSimulationTimer == 0)
                {
                    wheelBegin();
                }

                wheelUpdate();
            }
            else if (_wheeling == true)
            {
                // Once the wheel has been still for longer than _wheelReleaseDetection, the
                // camera's spring zoom is released.
                if (Time.timeSinceLevelLoad - _zoomSimulationTimer > _wheelReleaseDetection)
                {
                    wheelRelease();
                }
            }
        }

        return 0;
    }

    private void wheelBegin()
    {
        _zoomSimulationTimer = Time.timeSinceLevelLoad;
        _wheeling = true;
    }

    /// <summary>
    /// Scrolling up shrinks the target orthographic size by _wheelSpeed times the camera's spring
    /// zoom factor, zooming in; scrolling down grows it by the same amount. The timer is then set
    /// to now, so the release check measures idle time from the last tick.
    /// </summary>
    private void wheelUpdate()
    {
        _zoomSimulationTimer = 0;
        _zoomSimulation = 0;

        float newSize;
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            newSize = _cameraObject.getFinalOrtographicSize() - _wheelSpeed * _cameraObject.getSpringZoomModSpeed();
            _cameraObject.adjustToLimits();
            _zoomSimulation += 1;
        }
        else
        {
            newSize = _cameraObject.getFinalOrtographicSize() + _wheelSpeed * _cameraObject.getSpringZoomModSpeed();
            _cameraObject.adjustToLimits();
            _zoomSimulation -= 1;
        }

        _cameraObject.setFinalOrtographicSize(newSize, false);
        _cameraObject.adjustToLimits();
        _zoomSimulationTimer = Time.timeSinceLevelLoad;
    }

    private void wheelRelease()
    {
        _wheeling = false;
        _zoomSimulationTimer = 0;
        _cameraObject.releaseSpringZoom();
    }

    public void setMouseScrollWheelEnabled(bool enabled)
    {
        mouseScrollWheelEnabled = enabled;
    }

    /// <summary>
    /// Counterpart of getMouse for the _inputs path, using button id -1 and stepping the main
    /// camera's target size by 5 per wheel tick.
    /// </summary>
    bool getMouse2()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Began));
            return true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Release));
            _zoomSimulation = 0;
            _zoomSimulationTimer = 0;
            return true;
        }
        else if (Input.GetMouseButton(0))
        {
            _inputs.Add(new TouchData(-1, Input.mousePosition, TouchData.TouchPhase.Moved));
            return true;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            TouchCameraController cameraController = Camera.main.GetComponent<TouchCameraController>();
            if (_zoomSimulationTimer == 0)
            {
                _zoomSimulationTimer = Time.timeSinceLevelLoad;
            }
            if (Time.timeSinceLevelLoad - _zoomSimulationTimer < 0.5f)
            {
                _zoomSimulationTimer = 0;
                _zoomSimulation = 0;
                float newSize;
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    newSize = cameraController.getFinalOrtographicSize() - 5;
                    _zoomSimulation += 1;
                }
                else
                {
                    newSize = cameraController.getFinalOrtographicSize() + 5;
                    _zoomSimulation -= 1;
                }
                cameraController.setFinalOrtographicSize(newSize, false);
            }
            else
            {
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    _zoomSimulation += 1;
                }
                else
                    _zoomSimulation -= 1;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Number of entries filled in the touch buffer this frame.
    /// </summary>
    public int getNumTouches()
    {
        return _numTouch;
    }

    public void setEnabled(bool e)
    {
        enabled = e;
    }
}
