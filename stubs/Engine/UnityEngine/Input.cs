// Stand-in for the engine's UnityEngine.Input. There is no device: input comes from a queue of frames that the start
// program or a test fills with the enqueue* methods; the frame loop calls newFrame() at the start of each frame, which
// moves the next queued frame in (Down/Up flags hold for that one frame). A finger that did not end stays on the
// screen as Stationary in the following frames; the first finger also moves the mouse and its left button, as the
// engine does on touch devices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private enum Kind { MousePosition, MouseDown, MouseUp, Scroll, KeyDown, KeyUp, Touch }

        private struct Event
        {
            public Kind kind;
            public Vector2 position;
            public int button;
            public float amount;
            public KeyCode key;
            public Touch touch;
        }

        private static readonly Queue<List<Event>> s_Pending = new Queue<List<Event>>();

        private static Vector3 s_MousePosition;
        private static Vector2 s_MouseDelta;
        private static readonly bool[] s_MouseHeld = new bool[3];
        private static readonly bool[] s_MouseDown = new bool[3];
        private static readonly bool[] s_MouseUp = new bool[3];
        private static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        private static float s_Scroll;
        private static readonly List<Touch> s_Touches = new List<Touch>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        //--- reading (what the game calls)

        public static Vector3 mousePosition => s_MousePosition;

        public static int touchCount => s_Touches.Count;

        public static Touch[] touches => s_Touches.ToArray();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button) => validButton(button) && s_MouseHeld[button];
        public static bool GetMouseButtonDown(int button) => validButton(button) && s_MouseDown[button];
        public static bool GetMouseButtonUp(int button) => validButton(button) && s_MouseUp[button];

        private static bool validButton(int button)
        {
            if (button < 0 || button >= s_MouseHeld.Length) throw new ArgumentException("Invalid mouse button index.");
            return true;
        }

        public static bool GetKey(KeyCode key) => s_KeysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);

        public static bool anyKey => s_KeysHeld.Count > 0 || s_MouseHeld[0] || s_MouseHeld[1] || s_MouseHeld[2];
        public static bool anyKeyDown => s_KeysDown.Count > 0 || s_MouseDown[0] || s_MouseDown[1] || s_MouseDown[2];

        /// <summary>"Mouse ScrollWheel" (this frame's wheel turn), "Mouse X"/"Mouse Y" (this frame's mouse movement, 0.1 per pixel).</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return s_Scroll;
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        //--- the frame loop

        /// <summary>Called by the frame loop at the start of each frame: clears this-frame flags and applies the next queued frame.</summary>
        internal static void newFrame()
        {
            Array.Clear(s_MouseDown, 0, s_MouseDown.Length);
            Array.Clear(s_MouseUp, 0, s_MouseUp.Length);
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_Scroll = 0f;
            s_MouseDelta = Vector2.zero;

            // Fingers that ended last frame leave; the others stay, not moving.
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    s_Touches.RemoveAt(i);
                    continue;
                }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                t.deltaTime = Time.deltaTime;
                s_Touches[i] = t;
            }

            if (s_Pending.Count == 0) return;
            foreach (Event e in s_Pending.Dequeue()) apply(e);
        }

        private static void apply(Event e)
        {
            switch (e.kind)
            {
                case Kind.MousePosition:
                    moveMouse(e.position);
                    break;
                case Kind.MouseDown:
                    moveMouse(e.position);
                    s_MouseHeld[e.button] = true;
                    s_MouseDown[e.button] = true;
                    break;
                case Kind.MouseUp:
                    moveMouse(e.position);
                    s_MouseHeld[e.button] = false;
                    s_MouseUp[e.button] = true;
                    break;
                case Kind.Scroll:
                    s_Scroll += e.amount;
                    break;
                case Kind.KeyDown:
                    s_KeysHeld.Add(e.key);
                    s_KeysDown.Add(e.key);
                    break;
                case Kind.KeyUp:
                    s_KeysHeld.Remove(e.key);
                    s_KeysUp.Add(e.key);
                    break;
                case Kind.Touch:
                    applyTouch(e.touch);
                    break;
            }
        }

        private static void moveMouse(Vector2 position)
        {
            s_MouseDelta += new Vector2(position.x - s_MousePosition.x, position.y - s_MousePosition.y);
            s_MousePosition = new Vector3(position.x, position.y, 0f);
        }

        private static void applyTouch(Touch touch)
        {
            int index = -1;
            for (int i = 0; i < s_Touches.Count; i++) if (s_Touches[i].fingerId == touch.fingerId) { index = i; break; }

            if (index >= 0 && touch.deltaPosition == Vector2.zero && touch.phase != TouchPhase.Began)
                touch.deltaPosition = touch.position - s_Touches[index].position;
            if (touch.tapCount == 0) touch.tapCount = 1;
            touch.deltaTime = Time.deltaTime;
            if (touch.rawPosition == Vector2.zero) touch.rawPosition = touch.position;

            if (index >= 0) s_Touches[index] = touch;
            else if (multiTouchEnabled || s_Touches.Count == 0) s_Touches.Add(touch);
            else return;

            // The first finger drives the mouse, as on a touch device.
            if (simulateMouseWithTouches && s_Touches[0].fingerId == touch.fingerId)
            {
                moveMouse(touch.position);
                if (touch.phase == TouchPhase.Began) { s_MouseHeld[0] = true; s_MouseDown[0] = true; }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) { s_MouseHeld[0] = false; s_MouseUp[0] = true; }
            }
        }

        //--- filling the queue (the start program and the tests); each call adds frames after those already queued

        /// <summary>Frames still waiting in the queue.</summary>
        public static int pendingFrames => s_Pending.Count;

        private static void enqueue(params Event[] events) => s_Pending.Enqueue(new List<Event>(events));

        /// <summary>Adds frames in which nothing new happens (held buttons and fingers stay).</summary>
        public static void enqueueIdleFrames(int count)
        {
            for (int i = 0; i < count; i++) enqueue();
        }

        /// <summary>One frame with these fingers (each by fingerId, with its phase); a moved finger's delta is worked out if not given.</summary>
        public static void enqueueTouches(params Touch[] touches)
        {
            Event[] events = new Event[touches.Length];
            for (int i = 0; i < touches.Length; i++) events[i] = new Event { kind = Kind.Touch, touch = touches[i] };
            enqueue(events);
        }

        /// <summary>Two frames: the finger goes down at the position, then lifts there.</summary>
        public static void enqueueTap(Vector2 position, int fingerId = 0)
        {
            enqueueTouches(new Touch(fingerId, position, TouchPhase.Began));
            enqueueTouches(new Touch(fingerId, position, TouchPhase.Ended));
        }

        /// <summary>The finger goes down at from, moves in equal steps over moveFrames frames to to, then lifts there.</summary>
        public static void enqueueDrag(Vector2 from, Vector2 to, int moveFrames, int fingerId = 0)
        {
            enqueueTouches(new Touch(fingerId, from, TouchPhase.Began));
            for (int i = 1; i <= moveFrames; i++)
                enqueueTouches(new Touch(fingerId, Vector2.Lerp(from, to, (float)i / moveFrames), TouchPhase.Moved));
            enqueueTouches(new Touch(fingerId, to, TouchPhase.Ended));
        }

        public static void enqueueMousePosition(Vector2 position) =>
            enqueue(new Event { kind = Kind.MousePosition, position = position });

        public static void enqueueMouseButtonDown(int button, Vector2 position)
        {
            validButton(button);
            enqueue(new Event { kind = Kind.MouseDown, button = button, position = position });
        }

        public static void enqueueMouseButtonUp(int button, Vector2 position)
        {
            validButton(button);
            enqueue(new Event { kind = Kind.MouseUp, button = button, position = position });
        }

        /// <summary>Two frames: the button goes down at the position, then up there.</summary>
        public static void enqueueClick(Vector2 position, int button = 0)
        {
            enqueueMouseButtonDown(button, position);
            enqueueMouseButtonUp(button, position);
        }

        /// <summary>One frame in which the wheel turns by amount (positive: away from the user).</summary>
        public static void enqueueScroll(float amount) => enqueue(new Event { kind = Kind.Scroll, amount = amount });

        public static void enqueueKeyDown(KeyCode key) => enqueue(new Event { kind = Kind.KeyDown, key = key });
        public static void enqueueKeyUp(KeyCode key) => enqueue(new Event { kind = Kind.KeyUp, key = key });

        /// <summary>Two frames: the key goes down, then up.</summary>
        public static void enqueueKeyPress(KeyCode key)
        {
            enqueueKeyDown(key);
            enqueueKeyUp(key);
        }

        /// <summary>Empties the queue and lets go of every button, key and finger.</summary>
        public static void reset()
        {
            s_Pending.Clear();
            Array.Clear(s_MouseHeld, 0, s_MouseHeld.Length);
            Array.Clear(s_MouseDown, 0, s_MouseDown.Length);
            Array.Clear(s_MouseUp, 0, s_MouseUp.Length);
            s_KeysHeld.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_Scroll = 0f;
            s_MouseDelta = Vector2.zero;
            s_MousePosition = Vector3.zero;
            s_Touches.Clear();
        }
    }
}
