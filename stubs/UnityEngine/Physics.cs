// Stand-in for Unity's physics raycast (Physics, Ray, RaycastHit, Collider, CapsuleCollider), plain top-down: a plain replacement so the game's scripts run outside the engine.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;

        public Ray(Vector3 origin)
        {
            this.origin = origin;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
    }

    public static class Physics
    {
        // Hits the live, enabled collider whose centre lies within radius * lossyScale.x of the
        // ray's point in the XZ plane; the highest one first.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Collider best = null;
            float bestY = float.NegativeInfinity;
            foreach (Component c in Host.LiveComponents)
            {
                if (c is Collider col && col.enabled && col.go.activeInHierarchy && !col.go.IsAsset)
                {
                    Vector3 p = col.transform.position;
                    float dx = p.x - ray.origin.x;
                    float dz = p.z - ray.origin.z;
                    float r = col.radius * col.transform.lossyScale.x;
                    if (dx * dx + dz * dz <= r * r && p.y > bestY)
                    {
                        best = col;
                        bestY = p.y;
                    }
                }
            }
            if (best == null)
            {
                return false;
            }
            hit = new RaycastHit { collider = best };
            return true;
        }
    }
}
