// Part of the headless stand-in for the Unity engine: rays, box colliders and the raycast that finds them (no rotation).
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A box around its object's position, scaled with it.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active box ahead of the ray, for a ray along z (as a camera's is).
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = float.PositiveInfinity;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Vector3 scale = box.transform.lossyScale;
                Vector3 centre = box.transform.position + Vector3.Scale(box.center, scale);
                Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
                float distance = (centre.z - half.z - ray.origin.z) / ray.direction.z;
                if (System.Math.Abs(ray.origin.x - centre.x) <= System.Math.Abs(half.x) && System.Math.Abs(ray.origin.y - centre.y) <= System.Math.Abs(half.y) && distance >= 0f && distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.collider = box;
                    hitInfo.point = ray.origin + ray.direction * distance;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
