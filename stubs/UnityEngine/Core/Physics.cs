// Stand-in for Unity's physics queries and camera (not the real engine): box raycasts against enabled colliders, Camera.main, screen rays; no simulation.
using System;
using System.Linq;

namespace UnityEngine {
    public struct Ray {
        public Vector3 origin { get; set; }
        Vector3 dir;
        public Vector3 direction { get => dir; set => dir = value.normalized; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

        public override string ToString() { return $"Origin: {origin}, Dir: {dir}"; }
    }

    public struct RaycastHit {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    [Serializable]
    public struct LayerMask {
        [UnityEngine.SerializeField] int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The collider's box in its transform's space.
        internal virtual Vector3 BoxCenter => Vector3.zero;
        internal virtual Vector3 BoxSize => Vector3.one;
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 BoxCenter => center;
        internal override Vector3 BoxSize => size;
    }

    public class Collision {
        public Collider collider { get; }

        public Collision(Collider collider) { this.collider = collider; }
    }

    public static class Physics {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest hit on the boxes of the enabled colliders of active objects on the mask's layers.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            bool found = false;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            foreach (var go in GameObject.all.ToArray()) {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var collider in go.GetComponents<Collider>()) {
                    if (collider.enabled && HitBox(collider, origin, dir, out RaycastHit hit) && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance)) {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }

        static bool HitBox(Collider collider, Vector3 origin, Vector3 dir, out RaycastHit hit) {
            hit = default;
            Transform t = collider.transform;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + dir) - o;
            Vector3 min = collider.BoxCenter - collider.BoxSize / 2f, max = collider.BoxCenter + collider.BoxSize / 2f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-8f) {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                enter = Math.Max(enter, t1);
                exit = Math.Min(exit, t2);
                if (enter > exit) return false;
            }
            if (enter < 0) return false; // a ray starting inside a collider does not hit it
            hit.point = t.TransformPoint(o + d * Math.Max(enter, 0f));
            hit.distance = Vector3.Distance(origin, hit.point);
            hit.collider = collider;
            return true;
        }
    }

    public class Camera : Behaviour {
        public float fieldOfView { get; set; } = 60f;
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;

        // The enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main {
            get {
                var cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        // A ray from the camera's position through the screen point (pixels, origin bottom left); the screen centre looks along forward.
        public Ray ScreenPointToRay(Vector3 position) {
            float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float sx = (2f * position.x / pixelWidth - 1f) * tan * pixelWidth / pixelHeight;
            float sy = (2f * position.y / pixelHeight - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(sx, sy, 1f));
        }
    }
}
