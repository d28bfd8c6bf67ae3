/*
 * Drives an orthographic camera from touch input: one finger pans, two fingers pinch-zoom around
 * their midpoint, and releasing a one-finger drag leaves a decaying inertia. The touch callbacks
 * only compute a target position (_finalPos) and the camera's orthographic size. Update then runs
 * any scripted transition (follow, timed zoom, zoom at a speed, timed move), decays inertia, eases
 * the transform toward _finalPos and pulls the size back into range while no finger is down. Pan
 * targets pass through checkLimits, which keeps the visible rectangle inside the CamLimit corners
 * for the current size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Daldevo.CompactVersion;

public class TouchCameraController : TouchDelegate
{
	/// <summary>
	/// Listeners receive the camera's orthographic size after every setFinalOrtographicSize call,
	/// whether or not the size changed.
	/// </summary>
	public delegate void OrtographicSizeChanged(float ortographic);

	private const string GRAPHIC_RAYCASTER_TAG = "GraphicRaycaster";

	private const float SMOOTH_MOV_PARAM = 0.5f;

	private Camera _camera;

	[Header("Sensibility")]
	public float _sensibilityMovement;

	public float _sensibilityZoom;

	[Header("Zoom Vars")]
	public float _minMinZoom;

	/// <summary>
	/// Largest orthographic size (widest view) allowed in normal zooming;
	/// setFinalOrtographicSizeBattleMap clamps to it from above.
	/// </summary>
	public float _minZoom;

	public float _minZoomVillage;

	public float _minZoomBigMap;

	/// <summary>
	/// Smallest orthographic size (closest view) allowed in normal zooming.
	/// </summary>
	public float _maxZoom;

	/// <summary>
	/// Multiplies both pinch distances, so it cancels out of the zoom ratio old/new.
	/// </summary>
	public float _zoomMod;

	/// <summary>
	/// Set to 0 in Awake; zoomStandard eases the size to at least _maxZoom plus this value and at
	/// most _minZoom minus three times it.
	/// </summary>
	public float _zoomReleaseDiference;

	public float _zoomReleaseSpeed;

	[Header("Inertia Vars")]
	public float _inertiaSpeed = 0.7f;

	public float _inertiaTime = 0.3f;

	private bool _moving;

	private bool _zoom;

	private bool _zoomEnabled = true;

	private float _orthographicSize;

	private int _inertiaIndex;

	private int _inertiaMax = 5;

	/// <summary>
	/// Ring buffer of the last _inertiaMax one-finger drag deltas; on release they are averaged
	/// into _inertiaVal.
	/// </summary>
	private Vector3[] _inertiaValues;

	private Vector3 _inertiaVal;

	/// <summary>
	/// Previous screen positions of the two fingers. A value in slot 1 marks a two-finger gesture,
	/// which is how the one-finger branch sees that a finger was lifted and restarts its baseline.
	/// </summary>
	private Vector3?[] oldTouchPositions = new Vector3?[2];

	private float _cameraAspect;

	/// <summary>
	/// Its two corners bound every pan target in checkBattleMapLimits and set _minMinZoom.
	/// </summary>
	private CamLimit cameraMovLimits;

	public Vector2 _cameraCenterOffset;

	private Vector2 _vectorZero;

	/// <summary>
	/// Cached last state so repeated calls skip the tag search.
	/// </summary>
	private bool _lastRaycasterState = true;

	/// <summary>
	/// Lerp factor used by move: 0.5 normally, 1 during a timed move so the transform lands exactly
	/// on each interpolated target.
	/// </summary>
	private float _smoothMov;

	/// <summary>
	/// When false, the next Update does nothing but set it; Awake leaves it false and map loading
	/// clears it.
	/// </summary>
	private bool _firstTick;

	private Vector3 oldTouchVector;

	private float oldTouchDistance;

	public float _springTimeToPush = 0.1f;

	/// <summary>
	/// Time a gesture began; together with _timeToDetectTouch it defines a window in which small
	/// movements count as a tap, not a drag.
	/// </summary>
	private float _timeTostartToMove;

	private float _timeToDetectTouch;

	[Header("Limits")]
	public float _timeToDetectTouchInVillage;

	public float _timeToDetectTouchInBattle;

	public float _distanceToDetechTouch;

	public float _distanceToDetechTouchInVillage;

	public float _distanceToDetechTouchInBattle;

	public float _distanceToSwipe;

	public float _distanceToSwipe2FingerInVillage;

	public float _distanceToSwipe2FingerInBattle;

	private float _distanceToSwipe2Finger;

	public float _distanceToZoomInVillage;

	public float _distanceToZoomInBattle;

	private float _distanceToZoom;

	/// <summary>
	/// After the detection window, the first one-finger frame only rebases the stored position
	/// instead of panning.
	/// </summary>
	private bool _first;

	[Header("Fix Zoom")]
	public float _fixMinZoom;

	/// <summary>
	/// Snapshot of position and size taken before a trial pinch step, so the step can be reverted
	/// when the gesture has not yet counted as movement.
	/// </summary>
	private Vector3 _tempPosition;

	private float _tempZoom;

	private Vector3 _finalPos;

	private Vector3 _vector3Zero;

	/// <summary>
	/// While this or _zoomingToZoom, _zoomingSpeed or _following is set, calculateMovAndZoom
	/// ignores touches.
	/// </summary>
	private bool _movingToPos;

	private float _timeStampMovement;

	private Vector3 _movementOrigin;

	private Vector3 _movementDestination;

	private float _movementTotalTime;

	private bool _zoomingToZoom;

	private float _timeStampZooming;

	private float _zoomOrigin;

	private float _zoomDestination;

	private float _zoomTotalTime;

	private bool _zoomingSpeed;

	private float _zoomSpeed;

	private bool _following;

	private Transform _followingElemnt;

	/// <summary>
	/// Guards a single subscription to the scene manager's loading event and gates the unsubscribe
	/// in OnDestroy.
	/// </summary>
	private bool battleMapListenersRegistered;

	[Header("TestingZoomInBigmap")]
	public bool _springEnableZoom;

	public float _springBeginMinSlowArea;

	public float _springDeadZoneMin;

	public float _springDeadZoneMax;

	public float _springBeginMaxSlowArea;

	public float _springMinModSpeed;

	private float _springZoomModSpeed = 1f;

	private float _springFirstZoom;

	private float[] _springLastZoom;

	private int _springLastZoomSize = 5;

	private int _invokeId;

	/// <summary>
	/// Set by transitionMoveToPosIn; while true checkBattleMapLimits returns positions unchanged,
	/// until finishTransitionMoveToPos clears it.
	/// </summary>
	private bool _ignoreLimits;

	/// <summary>
	/// Guards a single subscription to the GlobalAttackState object's events.
	/// </summary>
	private bool globalAttackregister;

	private bool _isEnable = true;

	public event OrtographicSizeChanged OnOrtographicSizeChanged;

	/// <summary>
	/// Order matters: the limits and the camera must be found before _minMinZoom and
	/// resetPositionAndZoom use them.
	/// </summary>
	private void Awake()
	{
		_smoothMov = 0.5f;
		_vector3Zero = Vector3.zero;
		cameraMovLimits = GameObject.Find("Limits").GetComponent<CamLimit>();
		_inertiaValues = new Vector3[_inertiaMax];
		for (int i = 0; i < _inertiaMax; i++)
		{
			_inertiaValues[i] = _vector3Zero;
		}
		_camera = GetComponent<Camera>();
		_cameraAspect = _camera.aspect;
		_minMinZoom = (cameraMovLimits._limitTopRight.x - cameraMovLimits._limitBotLeft.x) * 0.5f / _cameraAspect;
		_minZoom = _minZoomBigMap;
		if (_fixMinZoom != 0f)
		{
			_minZoom = _fixMinZoom;
		}
		_zoomReleaseDiference = 0f;
		resetPositionAndZoom();
		Camera.main.eventMask = ~Camera.main.cullingMask;
		releaseSpringZoom();
	}

	/// <summary>
	/// Switches the tap, swipe and zoom thresholds and the size cap to their village values.
	/// </summary>
	public override void init()
	{
		base.init();
		if (base.transform != null)
		{
			resetPositionAndZoom();
		}
		_timeToDetectTouch = _timeToDetectTouchInVillage;
		_distanceToZoom = _distanceToZoomInVillage;
		_distanceToSwipe2Finger = _distanceToSwipe2FingerInVillage;
		_distanceToDetechTouch = _distanceToDetechTouchInVillage;
		_minZoom = _minZoomVillage;
		if (!battleMapListenersRegistered)
		{
			battleMapListenersRegistered = true;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onMapSceneStartLoading;
		}
		if (_springEnableZoom)
		{
			initSpringZoom();
		}
	}

	/// <summary>
	/// While a global-attack drag is in progress, camera movement and zoom are off; end or cancel
	/// restores both, and other event types are ignored.
	/// </summary>
	private void HandleOnAGlobalAttackEvent(GlobalAttackState item, WLEventType eventType)
	{
		switch (eventType)
		{
		case WLEventType.BeginDrag:
			setZoomEnabled(false);
			disableCamera();
			break;
		case WLEventType.EndDrag:
		case WLEventType.CancelDrag:
			setZoomEnabled(true);
			enableCamera();
			break;
		}
	}

	/// <summary>
	/// On a new map the size cap becomes the full-width cap, the next frame is skipped, and any
	/// timed zoom stops, which also re-enables zooming.
	/// </summary>
	private void onMapSceneStartLoading(GameScene newScene)
	{
		_firstTick = false;
		_minMinZoom = (cameraMovLimits._limitTopRight.x - cameraMovLimits._limitBotLeft.x) * 0.5f / _cameraAspect;
		_minZoom = _minMinZoom;
		finishTransitionZoomingToZoom();
		if (newScene.isAttack() && !globalAttackregister)
		{
			globalAttackregister = true;
			GameObject.Find("GlobalAttackState").GetComponent<GlobalAttackState>().OnAGlobalAttackEvent += HandleOnAGlobalAttackEvent;
		}
	}

	/// <summary>
	/// All three touch callbacks forward to calculateMovAndZoom unless a building is being moved,
	/// in which case they return false.
	/// </summary>
	public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
		{
			return calculateMovAndZoom(touch, numberTouches);
		}
		return false;
	}

	public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
		{
			return calculateMovAndZoom(touch, numberTouches);
		}
		return false;
	}

	public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.MOVING_BUILDING)
		{
			return calculateMovAndZoom(touch, numberTouches);
		}
		return false;
	}

	/// <summary>
	/// Enables or disables the GraphicRaycaster on every object tagged "GraphicRaycaster"; tagged
	/// objects without one are skipped.
	/// </summary>
	public void setRayCasterObjectsActive(bool active)
	{
		if (active == _lastRaycasterState)
		{
			return;
		}
		_lastRaycasterState = active;
		GameObject[] raycasterObjects = GameObject.FindGameObjectsWithTag("GraphicRaycaster");
		if (raycasterObjects != null)
		{
			GraphicRaycaster graphicRaycaster;
			for (int i = 0; i < raycasterObjects.Length; i++)
			{
				graphicRaycaster = raycasterObjects[i].GetComponent<GraphicRaycaster>();
				if (graphicRaycaster != null)
				{
					graphicRaycaster.enabled = active;
				}
			}
		}
	}

	/// <summary>
	/// Turns the current touches into a new target position and size. It returns _moving only from
	/// the one-finger detection steps and false in every other case, including after a pan step.
	/// </summary>
	public bool calculateMovAndZoom(TouchData[] touch, int numberTouches)
	{
		if (!_isEnable)
		{
			return false;
		}
		if (_zoomingSpeed || _zoomingToZoom || _movingToPos || _following)
		{
			return false;
		}
		if (numberTouches == 0)
		{
			resetVars();
		}
		else if (numberTouches == 1)
		{
			// A new touch, no stored position, or a previous two-finger frame all restart the
			// one-finger gesture: inertia is cleared and the target rebases to the transform's
			// actual position.
			if (touch[0].phase == TouchData.TouchPhase.Began || !oldTouchPositions[0].HasValue || oldTouchPositions[1].HasValue)
			{
				int i = 0;
				while (i < _inertiaMax)
				{
					_inertiaValues[i] = _vector3Zero;
					i++;
				}
				oldTouchPositions[0] = (Vector3)touch[0].position;
				oldTouchPositions[1] = null;
				_inertiaVal = _vector3Zero;
				_timeTostartToMove = Time.timeSinceLevelLoad;
				_finalPos = (Vector3)CSTransform.getPosition(base.transform);
			}
			else if (touch[0].phase == TouchData.TouchPhase.Release)
			{
				if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
				{
					SingletonMono<TouchController>.Instance.returnToLastState();
				}
				if (_springEnableZoom)
				{
					releaseSpringZoom();
				}
				for (int i = 0; i < _inertiaMax; i++)
				{
					_inertiaVal += _inertiaValues[i];
					_inertiaValues[i] = _vector3Zero;
				}
				_inertiaVal /= _inertiaMax;
				resetVars();
			}
			else
			{
				Vector3 touchPosition = (Vector3)touch[0].position;
				// Pixels become world units: the view is 2 * size units tall over pixelHeight
				// pixels. Example: size 10, pixelHeight 1000, a 50-pixel drag gives 50 * 10 / 1000
				// * 2 = 1 unit. Old minus new moves the camera against the finger, so the map
				// follows it.
				Vector3 delta = (oldTouchPositions[0].Value - touchPosition) * _orthographicSize / _camera.pixelHeight * 2f;
				delta = base.transform.TransformDirection(delta.x, delta.y, 0f);
				bool shouldMove = false;
				if (!_moving)
				{
					// Inside the detection window, a step shorter than _distanceToDetechTouch is
					// treated as a possible tap. A longer one marks the gesture as moving but does
					// not pan this frame.
					if (Time.timeSinceLevelLoad - _timeTostartToMove < _timeToDetectTouch)
					{
						if (delta.magnitude < _distanceToDetechTouch)
						{
							return _moving;
						}
						oldTouchPositions[0] = touchPosition;
						_moving = true;
						return _moving;
					}
					if (!_first)
					{
						_first = true;
						oldTouchPositions[0] = touchPosition;
						return _moving;
					}
					shouldMove = delta.magnitude >= _sensibilityMovement;
				}
				else
				{
					shouldMove = delta.magnitude >= _sensibilityMovement;
				}
				if (shouldMove)
				{
					_moving = true;
					_finalPos = checkLimits(_finalPos + delta);
					SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.MOVING_CAMERA, true);
					oldTouchPositions[0] = touchPosition;
				}
				// The delta is buffered even when it was too short to apply; the index wraps after
				// _inertiaMax entries.
				_inertiaValues[_inertiaIndex++] = delta;
				if (_inertiaIndex == _inertiaMax)
				{
					_inertiaIndex = 0;
				}
			}
		}
		else if (numberTouches == 2)
		{
			// Both fingers lifted: return to the previous touch state unless a building is being
			// created. Unlike the one-finger release, no inertia is kept.
			if (touch[0].phase == TouchData.TouchPhase.Release && touch[1].phase == TouchData.TouchPhase.Release)
			{
				if (SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
				{
					SingletonMono<TouchController>.Instance.returnToLastState();
				}
				_inertiaVal = _vector3Zero;
				for (int i = 0; i < _inertiaMax; i++)
				{
					_inertiaValues[i] = _vector3Zero;
				}
				resetVars();
				if (_springEnableZoom)
				{
					releaseSpringZoom();
				}
			}
			else if (!oldTouchPositions[1].HasValue || touch[0].phase == TouchData.TouchPhase.Began || touch[1].phase == TouchData.TouchPhase.Began)
			{
				oldTouchPositions[0] = (Vector3)touch[0].position;
				oldTouchPositions[1] = (Vector3)touch[1].position;
				oldTouchVector = (oldTouchPositions[0] - oldTouchPositions[1]).Value;
				oldTouchDistance = oldTouchVector.magnitude * _zoomMod;
				_timeTostartToMove = Time.timeSinceLevelLoad;
				for (int i = 0; i < _inertiaMax; i++)
				{
					_inertiaValues[i] = _vector3Zero;
				}
				_inertiaVal = _vector3Zero;
				_timeTostartToMove = Time.timeSinceLevelLoad;
				_moving = false;
				beginSpringZoom();
			}
			else
			{
				Vector3 screenSize = new Vector3(_camera.pixelWidth, _camera.pixelHeight);
				Vector3[] touchPositions = new Vector3[2] { (Vector3)touch[0].position, (Vector3)touch[1].position };
				Vector3 touchVector = touchPositions[0] - touchPositions[1];
				float touchDistance = touchVector.magnitude * _zoomMod;
				_tempPosition = base.transform.position;
				_tempZoom = _camera.orthographicSize;
				// (sum of fingers - screen size) * size / height equals the midpoint's offset from
				// screen center in world units. The pinch adds the old offset and subtracts the
				// new one so the world point under the old midpoint ends under the new midpoint.
				Vector3? oldCenterOffset = (oldTouchPositions[0] + oldTouchPositions[1] - screenSize) * _camera.orthographicSize / screenSize.y;
				Vector3 centerOffset = base.transform.TransformDirection(oldCenterOffset.Value);
				Vector3 swipe = base.transform.TransformDirection(centerOffset.x, centerOffset.y, 0f);
				// Example: fingers spread from 200 to 400 pixels, ratio 0.5, size 10 becomes 10 -
				// 5 = 5 when the modifier is 1, so spreading zooms in.
				float zoomRatio = oldTouchDistance / touchDistance;
				float zoomDelta = _camera.orthographicSize - _camera.orthographicSize * zoomRatio;
				_finalPos += centerOffset;
				setFinalOrtographicSize(_camera.orthographicSize - zoomDelta * ((!_springEnableZoom) ? 1f : _springZoomModSpeed));
				centerOffset = (touchPositions[0] + touchPositions[1] - screenSize) * _camera.orthographicSize / screenSize.y;
				swipe -= centerOffset;
				_finalPos = checkLimits(_finalPos - centerOffset);
				// Until the gesture counts as moving, each trial step is reverted. A ratio change
				// within _distanceToZoom keeps waiting; a larger change inside the window, or any
				// step after it, only commits the baseline and sets _moving, so movement starts on
				// the next frame.
				if (!_moving)
				{
					if (Time.timeSinceLevelLoad - _timeTostartToMove < _timeToDetectTouch)
					{
						if (swipe.magnitude <= _distanceToSwipe2Finger && Mathf.Abs(1f - zoomRatio) <= _distanceToZoom)
						{
							_moving = false;
							_finalPos = _tempPosition;
							setFinalOrtographicSize(_tempZoom);
						}
						else if (Mathf.Abs(1f - zoomRatio) <= _distanceToZoom)
						{
							_moving = false;
							_finalPos = _tempPosition;
							setFinalOrtographicSize(_tempZoom);
						}
						else
						{
							oldTouchPositions[0] = touchPositions[0];
							oldTouchPositions[1] = touchPositions[1];
							oldTouchVector = touchVector;
							oldTouchDistance = touchDistance;
							_moving = true;
							_finalPos = _tempPosition;
							setFinalOrtographicSize(_tempZoom);
						}
					}
					else
					{
						oldTouchPositions[0] = touchPositions[0];
						oldTouchPositions[1] = touchPositions[1];
						oldTouchVector = touchVector;
						oldTouchDistance = touchDistance;
						_finalPos = _tempPosition;
						setFinalOrtographicSize(_tempZoom);
						_moving = true;
					}
				}
				if (_moving)
				{
					SingletonMono<TouchController>.Instance.setState(TouchController.TouchState.MOVING_CAMERA, true);
					oldTouchPositions[0] = touchPositions[0];
					oldTouchPositions[1] = touchPositions[1];
					oldTouchVector = touchVector;
					oldTouchDistance = touchDistance;
				}
				else
				{
					_finalPos = _tempPosition;
					// Restores the size directly, which skips the clamps and the size event.
					_camera.orthographicSize = _tempZoom;
				}
			}
		}
		else
		{
			// Three or more fingers drop the gesture.
			resetVars();
		}
		return false;
	}

	/// <summary>
	/// Scripted transitions write the target and size before inertia and move run, so move eases
	/// toward this frame's values; zoomStandard runs last.
	/// </summary>
	private void Update()
	{
		if (!_isEnable)
		{
			return;
		}
		if (!_firstTick)
		{
			_firstTick = true;
			return;
		}
		if (_following)
		{
			followingElement();
		}
		if (_zoomingSpeed)
		{
			zoomingSpeed();
		}
		if (_zoomingToZoom)
		{
			zoomingToZoom();
		}
		if (_movingToPos)
		{
			movingToPos();
		}
		inertia();
		move();
		zoomStandard();
	}

	/// <summary>
	/// Linear move from _movementOrigin over _movementTotalTime. Lerp clamps progress, so
	/// overshooting lands on the destination, and a zero duration finishes on the first frame.
	/// </summary>
	private void movingToPos()
	{
		_timeStampMovement += Time.deltaTime;
		float progress = _timeStampMovement / _movementTotalTime;
		_finalPos = Vector3.Lerp(_movementOrigin, _movementDestination, progress);
		if (progress >= 1f)
		{
			finishTransitionMoveToPos();
		}
	}

	/// <summary>
	/// Each step is capped at 0.016 s, so a slow frame cannot skip ahead. Example: 10 to 5 over 0.5
	/// s changes the size by 0.16 per frame and ends after about 31 frames. Forcing the size
	/// bypasses the range clamp.
	/// </summary>
	private void zoomingToZoom()
	{
		float deltaTime = Time.deltaTime;
		if (deltaTime > 0.016f)
		{
			deltaTime = 0.016f;
		}
		_timeStampZooming += deltaTime;
		float zoom = Mathf.Lerp(_zoomOrigin, _zoomDestination, _timeStampZooming / _zoomTotalTime);
		setFinalOrtographicSize(zoom, true);
		_finalPos = checkLimits(_finalPos);
		if (Mathf.Abs(zoom - _zoomDestination) <= 0.01f)
		{
			finishTransitionZoomingToZoom();
		}
	}

	/// <summary>
	/// Changes the size by _zoomSpeed units per second, forced past the range clamp, until
	/// _zoomTotalTime has elapsed.
	/// </summary>
	private void zoomingSpeed()
	{
		_timeStampZooming += Time.deltaTime;
		float zoom = getFinalOrtographicSize() + _zoomSpeed * Time.deltaTime;
		setFinalOrtographicSize(zoom, true);
		_finalPos = checkLimits(_finalPos);
		if (_timeStampZooming >= _zoomTotalTime)
		{
			finishTransitionZoomingSpeed();
		}
	}

	/// <summary>
	/// Once the initial transition has finished, the camera jumps onto the element's position,
	/// within limits, every frame.
	/// </summary>
	private void followingElement()
	{
		if (!_movingToPos)
		{
			moveCameraToPosition(_followingElemnt.position);
		}
	}

	/// <summary>
	/// With factor 0.5 the transform covers half the remaining distance each frame. It stops once
	/// within about 0.03 units, since sqrMagnitude is compared to 0.001.
	/// </summary>
	private void move()
	{
		if ((_finalPos - base.transform.position).sqrMagnitude >= 0.001f)
		{
			base.transform.position = Vector3.Lerp(base.transform.position, _finalPos, _smoothMov);
		}
	}

	/// <summary>
	/// Decay comes before applying. Example: inertia 0.5 applies 0.15, 0.045, 0.0135, then 0.00405,
	/// which drops below 0.01 and is zeroed, moving the target about 0.21 in total.
	/// </summary>
	private void inertia()
	{
		if (_inertiaVal.x != 0f || _inertiaVal.y != 0f)
		{
			_inertiaVal = Vector3.Lerp(_inertiaVal, _vector3Zero, _inertiaSpeed);
			_finalPos = checkLimits(_finalPos + _inertiaVal);
			if ((double)_inertiaVal.magnitude < 0.01)
			{
				_inertiaVal = _vector3Zero;
			}
		}
	}

	/// <summary>
	/// Only runs while zooming is enabled and the platform reports no touches. The call is not
	/// forced, so the range clamp also applies. With _zoomReleaseDiference at 0, a size outside the
	/// range therefore snaps to the bound in one frame.
	/// </summary>
	public void zoomStandard()
	{
		if (_zoomEnabled && Input.touchCount == 0)
		{
			if (_orthographicSize < _maxZoom + _zoomReleaseDiference)
			{
				float value = Mathf.Lerp(_orthographicSize, _maxZoom + _zoomReleaseDiference, 0.05f);
				setFinalOrtographicSize(value);
			}
			if (_orthographicSize > _minZoom - _zoomReleaseDiference * 3f)
			{
				float value = Mathf.Lerp(_orthographicSize, _minZoom - _zoomReleaseDiference * 3f, 0.05f);
				setFinalOrtographicSize(value);
			}
		}
	}

	/// <summary>
	/// Ends the current gesture: the target becomes the transform's position, so pending easing is
	/// dropped, and the cached size is refreshed.
	/// </summary>
	private void resetVars()
	{
		_moving = false;
		_finalPos = base.transform.position;
		if (oldTouchPositions[0].HasValue)
		{
			oldTouchPositions[0] = null;
		}
		if (oldTouchPositions[1].HasValue)
		{
			oldTouchPositions[1] = null;
		}
		_first = false;
		_orthographicSize = _camera.orthographicSize;
	}

	/// <summary>
	/// Also cancels a timed move in progress.
	/// </summary>
	public void stopFollow()
	{
		_following = false;
		_movingToPos = false;
		_followingElemnt = null;
	}

	/// <summary>
	/// A null element stops following. Otherwise the camera first moves to the element's current
	/// position over timeTransition, then followingElement tracks it.
	/// </summary>
	public void setFollow(Transform elemntToFollow, float timeTransition = 0.2f)
	{
		if (elemntToFollow != null)
		{
			_following = true;
			_followingElemnt = elemntToFollow;
			transitionMoveToPosIn(_followingElemnt.position, timeTransition);
		}
		else
		{
			stopFollow();
		}
	}

	/// <summary>
	/// Jumps at once; setting both transform and target keeps move from pulling the camera back.
	/// </summary>
	public void moveCameraToPosition(Vector3 position, bool ignoreLimits = false)
	{
		if (ignoreLimits)
		{
			base.transform.position = position;
			_finalPos = position;
			return;
		}
		base.transform.position = checkLimits(position);
		_finalPos = base.transform.position;
	}

	/// <summary>
	/// The move starts from the current target, not the transform's position. All parameters are
	/// stored at once, and a delay only postpones setting _movingToPos through GlobalTimePlanner.
	/// </summary>
	public void transitionMoveToPosIn(Vector3 finalPos, float time, float delay = 0f, bool ignoreLimits = false)
	{
		_ignoreLimits = ignoreLimits;
		_movementTotalTime = time;
		_movementDestination = finalPos;
		_movementOrigin = _finalPos;
		_timeStampMovement = 0f;
		_smoothMov = 1f;
		if (delay <= 0f)
		{
			_movingToPos = true;
		}
		else
		{
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(new Battle(moveToPosInDelayed)), 1f, 1f);
		}
	}

	private void moveToPosInDelayed()
	{
		_movingToPos = true;
	}

	/// <summary>
	/// Snaps to the final target and restores normal smoothing and limit checks.
	/// </summary>
	private void finishTransitionMoveToPos()
	{
		base.transform.position = _finalPos;
		_smoothMov = 0.5f;
		_movingToPos = false;
		_ignoreLimits = false;
	}

	/// <summary>
	/// Stops any speed zoom and disables normal zooming until finishTransitionZoomingToZoom, so
	/// touches and zoomStandard cannot change the size meanwhile.
	/// </summary>
	public void transitionZoomingToZoom(float finalZoom, float time, float delay = 0f)
	{
		_zoomingSpeed = false;
		setZoomEnabled(false);
		_zoomTotalTime = time;
		_zoomDestination = finalZoom;
		_zoomOrigin = getFinalOrtographicSize();
		_timeStampZooming = 0f;
		if (delay <= 0f)
		{
			_zoomingToZoom = true;
		}
		else
		{
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(new Battle(zoomingToZoomDelayed)), 1f, 1f);
		}
	}

	private void zoomingToZoomDelayed()
	{
		_zoomingToZoom = true;
	}

	public void finishTransitionZoomingToZoom()
	{
		_zoomingToZoom = false;
		setZoomEnabled(true);
	}

	/// <summary>
	/// Cancels a timed zoom and disables normal zooming until the speed zoom finishes.
	/// </summary>
	public void transitionZoomingSpeed(float speed, float time, float delay = 0f)
	{
		_zoomingToZoom = false;
		setZoomEnabled(false);
		_zoomOrigin = getFinalOrtographicSize();
		_zoomTotalTime = time;
		_zoomSpeed = speed;
		_timeStampZooming = 0f;
		if (delay <= 0f)
		{
			_zoomingSpeed = true;
		}
		else
		{
			SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), delay, new InvokeTimeFinish(new Battle(zoomingSpeedDelayed)), 1f, 1f);
		}
	}

	private void zoomingSpeedDelayed()
	{
		_zoomingSpeed = true;
	}

	private void finishTransitionZoomingSpeed()
	{
		_zoomingSpeed = false;
		setZoomEnabled(true);
	}

	public void setFinalPos(Vector3 finalPos)
	{
		_finalPos = checkLimits(finalPos);
	}

	public void adjustToLimits()
	{
		_finalPos = checkLimits(_finalPos);
	}

	private Vector3 checkLimits(Vector3 position)
	{
		return checkBattleMapLimits(position);
	}

	/// <summary>
	/// The half view is size * aspect wide and size tall. Example: limits -20..20 by -15..15, size
	/// 5 and aspect 2 keep x within -10..10 and y within -10..10. It uses the cached
	/// _orthographicSize and the aspect read in Awake.
	/// </summary>
	private Vector3 checkBattleMapLimits(Vector3 position)
	{
		if (_ignoreLimits)
		{
			return position;
		}
		float limit = cameraMovLimits._limitBotLeft.x + _orthographicSize * _cameraAspect;
		if (position.x < limit)
		{
			position.x = limit;
		}
		else
		{
			limit = cameraMovLimits._limitTopRight.x - _orthographicSize * _cameraAspect;
			if (position.x > limit)
			{
				position.x = limit;
			}
		}
		limit = cameraMovLimits._limitBotLeft.y + _orthographicSize;
		if (position.y <= limit)
		{
			position.y = limit;
		}
		else
		{
			limit = cameraMovLimits._limitTopRight.y - _orthographicSize;
			if (position.y >= limit)
			{
				position.y = limit;
			}
		}
		return position;
	}

	/// <summary>
	/// Centers the camera and syncs the cached size to the camera's current size.
	/// </summary>
	public void resetPositionAndZoom()
	{
		setCenterPos();
		setZoom(_camera.orthographicSize);
	}

	public void setCenterPos()
	{
		if (SingletonMono<SceneManager>.Instance.isVillage())
		{
			_finalPos = cameraMovLimits.getMapCenter();
		}
		else
		{
			_finalPos = cameraMovLimits.getMapCenter();
		}
		base.transform.position = _finalPos;
	}

	/// <summary>
	/// Adds the offset to the target on every call, so repeated calls add up.
	/// </summary>
	public void setCenterAux()
	{
		_finalPos += (Vector3)_cameraCenterOffset;
	}

	public float getMaxZoom()
	{
		return _maxZoom;
	}

	public float getMinZoom()
	{
		return _minZoom;
	}

	public float getFinalOrtographicSize()
	{
		return _camera.orthographicSize;
	}

	/// <summary>
	/// If zooming is enabled or forced, the size is range-clamped (unless forced) and then capped
	/// at _minMinZoom even when forced. The cached size and the event update on every call, even
	/// when zooming is disabled.
	/// </summary>
	public void setFinalOrtographicSize(float ortographic, bool force = false)
	{
		if (_springEnableZoom)
		{
			if (_springLastZoom == null)
			{
				initSpringZoom();
			}
			if (_springLastZoom[0] == 0f)
			{
				cleanZoomCache();
				addNewZoomCache();
			}
		}
		if (_zoomEnabled || force)
		{
			setFinalOrtographicSizeBattleMap(ortographic, force);
			if (_camera.orthographicSize > _minMinZoom)
			{
				_camera.orthographicSize = _minMinZoom;
			}
		}
		_orthographicSize = _camera.orthographicSize;
		if (this.OnOrtographicSizeChanged != null)
		{
			this.OnOrtographicSizeChanged(_orthographicSize);
		}
		if (_springEnableZoom)
		{
			addNewZoomCache();
			springCalculateSpringZoom();
		}
	}

	/// <summary>
	/// The upper clamp runs first and the lower second, so if _maxZoom exceeded _minZoom the lower
	/// bound would win.
	/// </summary>
	private void setFinalOrtographicSizeBattleMap(float ortographic, bool force = false)
	{
		_camera.orthographicSize = ortographic;
		if (!force && _camera.orthographicSize > _minZoom)
		{
			_camera.orthographicSize = _minZoom;
		}
		if (!force && _camera.orthographicSize < _maxZoom)
		{
			_camera.orthographicSize = _maxZoom;
		}
	}

	private void setFinalOrtographicSizeBigMap(float ortographic, bool force)
	{
		_camera.orthographicSize = ortographic;
		if (!force && _camera.orthographicSize > _minZoom)
		{
			_camera.orthographicSize = _minZoom;
		}
		if (!force && _camera.orthographicSize < _maxZoom)
		{
			_camera.orthographicSize = _maxZoom;
		}
	}

	/// <summary>
	/// Returns the transform's current position, not the eased-toward target.
	/// </summary>
	public Vector3 getFinishPos()
	{
		return base.transform.position;
	}

	/// <summary>
	/// Sets the size directly, skipping both clamps, the _minMinZoom cap and the size event.
	/// </summary>
	public void setZoom(float zoomValue)
	{
		GetComponent<Camera>().orthographicSize = zoomValue;
		_orthographicSize = zoomValue;
	}

	public void setZoomEnabled(bool enabled)
	{
		_zoomEnabled = enabled;
	}

	public void enableZoom()
	{
		setZoomEnabled(true);
	}

	public bool isFollowing()
	{
		return _following;
	}

	public Transform getFollowingElement()
	{
		return _followingElemnt;
	}

	/// <summary>
	/// Drops every size listener; the loading-event unsubscribe runs only when subscribed and the
	/// application is neither reloading nor quitting.
	/// </summary>
	private void OnDestroy()
	{
		this.OnOrtographicSizeChanged = null;
		if (!GameApplication.reLoading && !GameApplication.quitting && battleMapListenersRegistered)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= onMapSceneStartLoading;
		}
	}

	public bool isMovingToPos()
	{
		return _movingToPos;
	}

	/// <summary>
	/// Rectangle visible at a given size using the screen aspect. Example: size 5 on a 1920x1080
	/// screen gives 17.78 by 10 units, with zero depth.
	/// </summary>
	public static Bounds createBounds(Vector2 center, float ortographicZoom)
	{
		float aspect = Screen.width / (float)Screen.height;
		float height = ortographicZoom * 2f;
		Bounds result = new Bounds(center, new Vector3(height * aspect, height, 0f));
		return result;
	}

	/// <summary>
	/// The camera's z is dropped, because the center passes through a Vector2.
	/// </summary>
	public static Bounds createBounds(Camera cam, float ortographicZoom)
	{
		return createBounds(cam.transform.position, ortographicZoom);
	}

	public void initSpringZoom()
	{
		if (_springLastZoom == null)
		{
			_springLastZoom = new float[_springLastZoomSize];
		}
	}

	private void beginSpringZoom()
	{
		if (isSpringWorking())
		{
			_springFirstZoom = _orthographicSize;
		}
	}

	public void releaseSpringZoom()
	{
		if (isSpringWorking())
		{
		}
	}

	private void cleanZoomCache()
	{
		if (!isSpringWorking())
		{
			return;
		}
		for (int i = _springLastZoom.Length - 1; i >= 0; i--)
		{
			_springLastZoom[i] = 0f;
		}
	}

	private void addNewZoomCache()
	{
		if (isSpringWorking() && _orthographicSize != _springLastZoom[0])
		{
			for (int i = 0; i < _springLastZoomSize - 1; i++)
			{
				_springLastZoom[i + 1] = _springLastZoom[i];
			}
			_springLastZoom[0] = _orthographicSize;
		}
	}

	private bool isSpringWorking()
	{
		return false;
	}

	private bool isSpringZoomingUp(bool showDebug = false)
	{
		bool result = true;
		if (_springLastZoom[0] != _springLastZoom[1])
		{
			result = _springLastZoom[0] > _springLastZoom[1];
			if (showDebug)
			{
				SingletonMono<BothGUIManager>.Instance.showMessage("1 goingUp " + result, Color.gray);
			}
		}
		else
		{
			result = _springFirstZoom < _camera.orthographicSize;
			if (showDebug)
			{
				SingletonMono<BothGUIManager>.Instance.showMessage("2 goingUp " + result, Color.gray);
			}
		}
		return result;
	}

	/// <summary>
	/// The three bands split the size range at the slow-area and dead-zone edges; the outer bands
	/// include their edges.
	/// </summary>
	private bool isInZone1()
	{
		return _orthographicSize >= _springBeginMinSlowArea && _orthographicSize <= _springDeadZoneMin;
	}

	private bool isInZone2()
	{
		return _orthographicSize > _springDeadZoneMin && _orthographicSize < _springDeadZoneMax;
	}

	private bool isInZone3()
	{
		return _orthographicSize >= _springDeadZoneMax && _orthographicSize <= _springBeginMaxSlowArea;
	}

	/// <summary>
	/// When enabled, it slows pinch zoom inside the bands: zooming out through band 1 ramps the
	/// factor from 1 to _springMinModSpeed, zooming in through band 3 ramps it back, band 2 keeps
	/// the previous factor, and anywhere else it resets to 1.
	/// </summary>
	private void springCalculateSpringZoom()
	{
		if (!isSpringWorking())
		{
			return;
		}
		if (isInZone1() && isSpringZoomingUp())
		{
			float t = (_orthographicSize - _springBeginMinSlowArea) / (_springDeadZoneMin - _springBeginMinSlowArea);
			_springZoomModSpeed = Mathf.Lerp(1f, _springMinModSpeed, t);
		}
		else if (!isInZone2())
		{
			if (isInZone3() && !isSpringZoomingUp())
			{
				float t = (_orthographicSize - _springDeadZoneMax) / (_springBeginMaxSlowArea - _springDeadZoneMax);
				_springZoomModSpeed = Mathf.Lerp(_springMinModSpeed, 1f, t);
			}
			else
			{
				_springZoomModSpeed = 1f;
			}
		}
	}

	public float getSpringZoomModSpeed()
	{
		return _springZoomModSpeed;
	}

	public float getSpringBeginMinSlowArea()
	{
		return _springBeginMinSlowArea;
	}

	/// <summary>
	/// Blocks touch handling and all of Update, and drops the current gesture.
	/// </summary>
	public void disableCamera()
	{
		_isEnable = false;
		resetVars();
	}

	/// <summary>
	/// Only lifts the block; gesture state starts fresh with the next touch.
	/// </summary>
	public void enableCamera()
	{
		_isEnable = true;
	}

	public bool isEnable()
	{
		return _isEnable;
	}
}
