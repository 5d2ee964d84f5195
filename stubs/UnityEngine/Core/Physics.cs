// Stand-in for Unity's physics queries and camera (not the real engine): box raycasts against enabled colliders, Camera.main, screen rays; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public struct Ray {
        public Vector3 origin { get; set; }
        Vector3 dir;
        public Vector3 direction { get => dir; set => dir = value.normalized; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

        public Vector3 GetPoint(float distance) { return origin + dir * distance; }
        public override string ToString() { return $"Origin: {origin}, Dir: {dir}"; }
    }

    public struct RaycastHit {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    [Serializable]
    public struct LayerMask {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        // Names given to the user layers 8..31 (set by examples or tests as a project's tag manager would).
        internal static readonly string[] names = new string[32];

        [UnityEngine.SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName) {
            for (int i = 0; i < 32; i++) {
                string n = i < builtIn.Length ? builtIn[i] : names[i];
                if (!string.IsNullOrEmpty(n) && n == layerName) return i;
            }
            return -1;
        }

        public static string LayerToName(int layer) { return layer < 0 || layer > 31 ? "" : layer < builtIn.Length ? builtIn[layer] : names[layer] ?? ""; }

        public static int GetMask(params string[] layerNames) {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }

        // Host side: names a user layer (8..31).
        public static void StandInNameLayer(int layer, string layerName) { names[layer] = layerName; }
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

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

    public class Rigidbody : Component {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }

    public class Collision {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;

        public Collision(Collider collider) { this.collider = collider; }
    }

    public static class Physics {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        }

        // Hits on the boxes of the enabled colliders of active objects on the mask's layers, nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits.ToArray();
            foreach (var go in GameObject.all.ToArray()) {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var collider in go.GetComponents<Collider>()) {
                    if (collider.enabled && HitBox(collider, origin, dir, out RaycastHit hit) && hit.distance <= maxDistance) hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool HitBox(Collider collider, Vector3 origin, Vector3 dir, out RaycastHit hit) {
            hit = default;
            Transform t = collider.transform;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + dir) - o;
            Vector3 min = collider.BoxCenter - collider.BoxSize / 2f, max = collider.BoxCenter + collider.BoxSize / 2f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-8f) {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; axis = i; }
                exit = Math.Min(exit, t2);
                if (enter > exit) return false;
            }
            if (exit < 0) return false;
            float along = Math.Max(enter, 0f);
            Vector3 local = o + d * along;
            Vector3 localNormal = Vector3.zero;
            if (axis >= 0 && enter >= 0) localNormal[axis] = d[axis] > 0 ? -1 : 1;
            else localNormal = -d;
            hit.point = t.TransformPoint(local);
            hit.normal = (t.rotation * localNormal).normalized;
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
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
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
