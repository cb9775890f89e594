// Stand-in for the Unity engine (UnityEngine): rectangles, colours and random points.
namespace UnityEngine
{
    public struct Rect
    {
        public float xMin, yMin, xMax, yMax;

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) =>
            new Rect { xMin = xmin, yMin = ymin, xMax = xmax, yMax = ymax };

        public float width => xMax - xMin;
        public float height => yMax - yMin;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // A point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                    v = new Vector3(Next(), Next(), Next());
                while (v.x * v.x + v.y * v.y + v.z * v.z > 1);
                return v;
            }
        }

        static float Next() => (float)(random.NextDouble() * 2 - 1);
    }
}
