// Stand-in for Unity's Input (mouse, touches, keys), fed frame by frame by the host: a plain replacement so the game's scripts run outside the engine.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool down;
        static bool up;
        static KeyCode keyUp;
        static Touch[] touches = new Touch[0];
        static int mouseFrame;
        static int keyFrame;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButtonDown(int button) => button == 0 && down && Time.frameCount <= mouseFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && up && Time.frameCount <= mouseFrame;
        public static bool GetKeyUp(KeyCode key) => key == keyUp && Time.frameCount <= keyFrame;

        // State for the next frame: down/up last one frame, the position and touches stay until set again.
        public static void Set(Vector3 mouse, bool down, bool up, params Touch[] touches)
        {
            mousePosition = mouse;
            Input.down = down;
            Input.up = up;
            Input.touches = touches ?? new Touch[0];
            mouseFrame = Time.frameCount + 1;
        }

        public static void SetKeyUp(KeyCode key)
        {
            keyUp = key;
            keyFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            down = up = false;
            keyUp = KeyCode.None;
            touches = new Touch[0];
            mouseFrame = 0;
            keyFrame = 0;
        }
    }
}
