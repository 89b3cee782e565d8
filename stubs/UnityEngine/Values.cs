// Stand-in for the Unity engine (not the engine): the value types and math that the framework calls.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            xMin = x;
            yMin = y;
            xMax = x + width;
            yMax = y + height;
        }

        /// <summary>
        /// These four are read-only here, while Unity's Rect lets each be set and also offers x, y,
        /// width and height.
        /// </summary>
        public float xMin { get; }
        public float xMax { get; }
        public float yMin { get; }
        public float yMax { get; }
    }

    public static class Mathf
    {
        /// <summary>
        /// As in Unity, t is clamped to 0..1.
        /// </summary>
        public static float Lerp(float a, float b, float t)
        {
            t = t < 0 ? 0 : (t > 1 ? 1 : t);
            return a + (b - a) * t;
        }
    }
}
