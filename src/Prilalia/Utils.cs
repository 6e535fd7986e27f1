/*
 * Static helpers that convert between Unix seconds and DateTime, build a GameObject's hierarchy
 * path, and project a point onto a line segment.
 */
using System;
using UnityEngine;

namespace Prilalia
{
    public static class Utils
    {
        public static long GetTimestamp()
        {
            // Whole seconds since the Unix epoch, in UTC.
            return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        }

        public static DateTime DateFromTimestamp(long timestamp)
        {
            // Returns UTC clock time with DateTimeKind.Unspecified.
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).DateTime;
        }

        public static string GetGameObjectPath(GameObject obj)
        {
            string path = "/" + obj.name;
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                // Builds the path from leaf to root: child "B" under root "A" gives "/A/B".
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
            Vector3 relativePoint = point - lineStart;
            Vector3 line = lineEnd - lineStart;
            float length = line.magnitude;
            Vector3 direction = line;
            // For a segment shorter than this, direction stays unnormalized, and the clamp below
            // keeps the result at about lineStart.
            if (length > 1E-06f)
            {
                direction /= length;
            }

            float distanceAlong = Vector3.Dot(direction, relativePoint);
            // Clamping keeps the result on the segment. With ends (0,0,0) and (10,0,0), point
            // (4,3,0) projects to (4,0,0) at distance 3, while point (-2,1,0) clamps to lineStart.
            distanceAlong = Mathf.Clamp(distanceAlong, 0f, length);
            return lineStart + (direction * distanceAlong);
        }
    }
}
