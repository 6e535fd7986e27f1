using System;
using UnityEngine;

namespace Prilalia
{
    public static class Utils
    {
        public static long GetTimestamp()
        {
            // Whole seconds since the Unix epoch, taken from UTC.
            return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        }

        public static DateTime DateFromTimestamp(long timestamp)
        {
            // The result carries UTC clock time with Kind Unspecified. For example, 86400 gives
            // midnight one day after the epoch.
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).DateTime;
        }

        public static string GetGameObjectPath(GameObject obj)
        {
            // Builds the path from the leaf upward, giving "/Root/Child/Leaf".
            string path = "/" + obj.name;
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                path = "/" + obj.name + path;
            }
            
            return path;
        }

        // General math functions
        public static float DistancePointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            return Vector3.Magnitude(ProjectPointLine(point, lineStart, lineEnd) - point);
        }

        public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            Vector3 rhs = point - lineStart;
            Vector3 vector2 = lineEnd - lineStart;
            float magnitude = vector2.magnitude;
            Vector3 lhs = vector2;
            // Guards division for a near-zero-length line, whose result then stays at lineStart.
            if (magnitude > 1E-06f)
            {
                lhs /= magnitude;
            }

            float num2 = Vector3.Dot(lhs, rhs);
            // The clamp keeps the result on the segment. With start (0,0,0), end (2,0,0) and point
            // (5,1,0), the projection is (2,0,0) and the distance is √10 ≈ 3.16.
            num2 = Mathf.Clamp(num2, 0f, magnitude);
            return lineStart + (lhs * num2);
        }
    }
}
