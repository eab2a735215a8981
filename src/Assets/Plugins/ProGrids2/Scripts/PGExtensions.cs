using UnityEngine;

namespace ProGrids2
{
    /// <summary>
    /// Extension helpers on Unity types: transform arrays, vector components and camera visibility.
    /// </summary>
    public static class PGExtensions
    {
        /**
         *	Returns true if a specific transform is included in Transform[].
         */
        public static bool Contains(this Transform[] t_arr, Transform t)
        {
            // Linear scan using Unity's == operator; an empty array returns false.
            for(int i = 0; i < t_arr.Length; i++)
                if(t_arr[i] == t)
                    return true;
            return false;
        }

        /**
         *	Sums a Vector3.
         */
        public static float Sum(this Vector3 v)
        {
            return v[0] + v[1] + v[2];
        }

        /**
         *	Returns true if a point lies within the camera's viewport and in front of it.
         */
        public static bool InFrustum(this Camera cam, Vector3 point)
        {
            Vector3 p = cam.WorldToViewportPoint(point);
            // Viewport x and y lie in 0..1 inside the view, and z is the distance along it, so a
            // negative z means behind the camera.
            return p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f && p.z >= 0f;
        }
    }
}
