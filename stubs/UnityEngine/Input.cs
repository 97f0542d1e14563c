// A plain stand-in for the Unity engine, not Unity: the input, time and platform that the host
// sets for each frame and that MagicPaint reads.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        Android,
    }

    public static class Application
    {
        // Set by the host; the editor takes the mouse path, a touch platform such as Android the
        // touch path.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
    }

    public static class Time
    {
        public static float time { get; internal set; }

        // The fixed length of one frame of Frame.Run.
        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static bool s_WasHeld;

        // Set by the host for each frame: the pointer, whether the left button is held, and the
        // touches on the screen.
        public static Vector3 mousePosition { get; set; }
        public static bool mouseHeld { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseHeld && !s_WasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mouseHeld && s_WasHeld;
        }

        // Forgets all input, as at the start of a scene.
        public static void ResetInputAxes()
        {
            mouseHeld = s_WasHeld = false;
            touches = new Touch[0];
        }

        internal static void NextFrame()
        {
            s_WasHeld = mouseHeld;
        }
    }
}
