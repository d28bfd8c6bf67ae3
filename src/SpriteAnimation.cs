/*
 * A frame-by-frame sprite animation: its frames (key frames that may carry callbacks, such as the
 * action frame of an attack where the hit is dealt), whether it loops, and its pace. A frame
 * lasts 1 / (fps * speed) seconds, so the units' animations (fps 60, speed 0.2) run at 12 frames
 * a second. clone gives a copy that shares the sprites but has no callbacks of its own, so each
 * owner hooks its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimation
{
    public class KeyFrame
    {
        public Sprite sprite;
        public IList<System.Action> events;

        public KeyFrame(Sprite sprite)
        {
            this.sprite = sprite;
        }
    }

    public KeyFrame[] keyFrames;

    private bool looping;
    private float speed;
    private short fps;
    private short actionFrame;

    public SpriteAnimation(Sprite[] frames, bool looping, float speed, short fps, short actionFrame)
    {
        int n = frames != null ? frames.Length : 0;
        keyFrames = new KeyFrame[n];
        for (int i = 0; i < n; i++)
        {
            keyFrames[i] = new KeyFrame(frames[i]);
        }
        this.looping = looping;
        this.speed = speed;
        this.fps = fps;
        this.actionFrame = actionFrame;
    }

    private SpriteAnimation(SpriteAnimation other)
    {
        keyFrames = new KeyFrame[other.keyFrames.Length];
        for (int i = 0; i < keyFrames.Length; i++)
        {
            keyFrames[i] = new KeyFrame(other.keyFrames[i].sprite);
        }
        looping = other.looping;
        speed = other.speed;
        fps = other.fps;
        actionFrame = other.actionFrame;
    }

    public SpriteAnimation clone()
    {
        return new SpriteAnimation(this);
    }

    //------------------------------------------------------------------------
    public int getNumFrames()
    {
        return keyFrames.Length;
    }

    public Sprite getFrame(int indx)
    {
        return keyFrames[indx].sprite;
    }

    public bool isLooping()
    {
        return looping;
    }

    public void setLooping(bool looping)
    {
        this.looping = looping;
    }

    public short getFps()
    {
        return fps;
    }

    public short getActionFrame()
    {
        return actionFrame;
    }

    public float getSpeed()
    {
        return speed;
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
    }

    // Seconds one frame is shown.
    public float getFrameDuration()
    {
        float framesPerSec = fps * speed;
        return framesPerSec > 0f ? 1f / framesPerSec : float.MaxValue;
    }

    // Seconds of one run through all the frames.
    public float getDuration()
    {
        return keyFrames.Length * getFrameDuration();
    }

    // Seconds from the start until the given frame is shown.
    public float getDurationUntil(short frame)
    {
        return Mathf.Clamp(frame, 0, keyFrames.Length) * getFrameDuration();
    }

    // The frame shown elapsed seconds after the start (the last one once a non-looping run ends).
    public int getFrameIndexAt(float elapsed)
    {
        int n = keyFrames.Length;
        if (n == 0)
        {
            return 0;
        }
        int frame = (int)(elapsed / getFrameDuration());
        if (frame < 0)
        {
            frame = 0;
        }
        if (looping)
        {
            return frame % n;
        }
        return frame < n ? frame : n - 1;
    }

    // Runs the callbacks of a frame.
    public void fireEvents(int frame)
    {
        if (frame < 0 || frame >= keyFrames.Length)
        {
            return;
        }
        IList<System.Action> events = keyFrames[frame].events;
        if (events == null)
        {
            return;
        }
        for (int i = 0; i < events.Count; i++)
        {
            events[i]();
        }
    }
}
