// Stand-in for the engine's Transform: parent and children, local and world placement. The scripts
// only turn about the vertical axis, so a yaw (degrees) is all the rotation that it keeps.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// World placement combines only the parents' yaw and scale; the x and z of localEulerAngles
    /// are stored but play no part in position, TransformDirection or LookAt, unlike Unity.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Vector3 euler;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>Keeps the world position, scale and yaw when worldPositionStays is true, as the
        /// engine does; otherwise keeps the local ones.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            float worldYaw = yaw;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (!worldPositionStays)
                return;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            euler.y = worldYaw - (newParent == null ? 0 : newParent.yaw);
            position = worldPosition;
        }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 localEulerAngles { get { return euler; } set { euler = value; } }

        internal float yaw { get { return euler.y + (parentTransform == null ? 0 : parentTransform.yaw); } }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                    return localScale;
                Vector3 s = parentTransform.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return localPosition;
                Vector3 s = parentTransform.lossyScale;
                Vector3 scaled = new Vector3(s.x * localPosition.x, s.y * localPosition.y, s.z * localPosition.z);
                return parentTransform.position + Rotate(scaled, parentTransform.yaw);
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 local = Rotate(value - parentTransform.position, -parentTransform.yaw);
                localPosition = new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
            }
        }

        /// <summary>Turns about the vertical axis to face the point.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.x == 0 && d.z == 0)
                return;
            // Only the yaw is set and the object stays level, while Unity also tilts it toward a
            // higher or lower point.
            euler.y = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg - (parentTransform == null ? 0 : parentTransform.yaw);
        }

        public Vector3 TransformDirection(Vector3 direction) { return Rotate(direction, yaw); }

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
            return new Vector3(v.x * cos + v.z * sin, v.y, -v.x * sin + v.z * cos);
        }

        internal void CopyPlacementTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
            other.euler = euler;
        }

        internal override void DestroyNow(bool notify)
        {
            destroyedSelf = true;
        }
    }

    public class RectTransform : Transform { }
}
