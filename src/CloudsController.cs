using UnityEngine;
using UnityEngine.UI;

// Controls the fade of the transition overlay. It can be played instantly, faded in or faded out.
public class CloudsController : MonoBehaviour
{

    // on complete event passing a boolean value
    public delegate void CloudsComplete(bool open);

    //Possible states
    public enum State : byte
    {
        opened,
        opening,
        closing,
        closed
    };

    // it stores the current state of the object
    private State state;

    public CloudsController()
    {
    }

    public event CloudsController.CloudsComplete OnCloudsComplete;

    public float _timeToRemove;
    public float _limitX;
    public float _delay;

    private float _timeStamp;
    private Vector3 _startPosRight;
    private Vector3 _finalPosRight;
    private Vector3 _startPosLeft;
    private Vector3 _finalPosLeft;
    public Image blackImg;
    public Image iconImg;
    private float _initialAlpha;
    private float _finalAlpha;

    // Use this for initialization
    private void Awake()
    {
        this.enabled = false;
        state = CloudsController.State.closed;
    }

    // Update is called once per frame
    private void Update()
    {
        if (_timeStamp > _timeToRemove)
        {
            finishCloudMovement();
        }
        else
        {
            // update the timer
            _timeStamp += Mathf.Min(0.032f, Time.deltaTime);
            // update the alpha depending of the percentage
            updatePosition(_timeStamp / _timeToRemove);
        }
    }

    public void updatePosition(float acumTime)
    {
        bool fadeIn = _initialAlpha < _finalAlpha;
        float newblackImgAlpha = Mathf.Lerp(_initialAlpha, _finalAlpha, acumTime);
        float newIconImgAlpha;
        if (fadeIn)
        {
            newIconImgAlpha = Mathf.Lerp(0.0f, 0.9f, Mathf.Max(0.0f, acumTime - 0.3f));
        }
        else
        {
            //Lerp: Icon Alpha Faster Speed
            newIconImgAlpha = Mathf.Lerp(0.9f, 0.0f, acumTime * 2.5f);
        }

        Color color = this.blackImg.color;
        color.a = newblackImgAlpha;
        this.blackImg.color = color;

        color = this.iconImg.color;
        color.a = newIconImgAlpha;
        this.iconImg.color = color;
    }

    // finish the cloud movement and tell what state we are
    private void finishCloudMovement()
    {
        // end the movement
        updatePosition(1.0f);
        // disable this object to save some cicles
        this.enabled = false;

        // close the object depending of the case
        if (state == CloudsController.State.opening)
        {
            state = CloudsController.State.opened;
            this.gameObject.SetActive(false);
        }
        else if (state == CloudsController.State.closing)
        {
            state = CloudsController.State.closed;
        }

        // tell the event listener how end the process
        if (OnCloudsComplete != null)
            OnCloudsComplete(state == CloudsController.State.opened);
    }

    // fade out the overlay and restart the timer.
    public void openClouds()
    {
        _timeStamp = 0;
        this.enabled = true; // enable to get some update calls

        iconImg.gameObject.SetActive(true);
        blackImg.gameObject.SetActive(true);
        var color = iconImg.color;
        iconImg.color = color;

        color = blackImg.color;
        color.a = 1f;
        blackImg.color = color;
        _initialAlpha = 1f;
        _finalAlpha = 0f;

        state = CloudsController.State.opening;
        this.gameObject.SetActive(true);
    }

    // fade in the overlay and restart the timer.
    public void closeClouds()
    {
        _timeStamp = 0;
        this.enabled = true; // enable to get some update calls

        iconImg.gameObject.SetActive(true);
        blackImg.gameObject.SetActive(true);
        var color = iconImg.color;
        color.a = 0f;
        iconImg.color = color;

        color = blackImg.color;
        color.a = 0;
        blackImg.color = color;
        _initialAlpha = 0f;
        _finalAlpha = 1f;

        state = CloudsController.State.closing;
        this.gameObject.SetActive(true);
    }

    public void closeCloudsNow()
    {
        closeClouds();
        updatePosition(1); // close immediatly
    }

    public float getTravelTime()
    {
        return (_timeToRemove + 0.016f); // 0.016f = more or less one frame at 60 frames per second
    }
    
    public void setPlayInstantly(bool playInstantly)
    {
        _timeStamp = _timeToRemove;
        updatePosition(1);

        SwapVisibilityHelper.setVisibleRecursive(transform, !playInstantly);
    }

    public bool areOpen()
    {
        return state == CloudsController.State.opened;
    }

    public bool areOpening()
    {
        return state == CloudsController.State.opening;
    }

    public bool areClosed()
    {
        return state == CloudsController.State.closed;
    }

    public bool areClosing()
    {
        return state == CloudsController.State.closing;
    }

    private void OnDestroy()
    {
        OnCloudsComplete = null;
    }
    public CloudsController.State getCloudsState()
    {
        return state;
    }
}
