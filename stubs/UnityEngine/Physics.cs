// Stand-in for the Unity engine's physics, kept plain: boxes along the world axes, trigger
// messages, raycasts, bodies that move by their velocity and wheels that drive, brake and steer.
// No gravity and no collisions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public Vector3 centerOfMass;
        public float mass = 1f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>The box along the world axes.</summary>
        internal (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                // The size is neither scaled nor rotated by the transform, unlike Unity, whose box
                // turns and scales with its object.
                Vector3 c = transform.TransformPoint(center);
                return (c - size * 0.5f, c + size * 0.5f);
            }
        }

        internal bool Contains(Vector3 p)
        {
            var (min, max) = Bounds;
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
    }

    public class WheelCollider : Collider
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            // No suspension or spin here, whereas Unity's pose also moves the wheel along its
            // spring and turns it as it rolls.
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>Distance between the axles that the steering model assumes.</summary>
        private const float WheelBase = 2.5f;
        private static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            // Trigger boxes are skipped, whereas Unity reports them by default. As in Unity, a box
            // that holds the origin is not hit.
            foreach (BoxCollider box in Boxes().Where(b => !b.isTrigger && !b.Contains(origin)))
            {
                float near = 0f, far = maxDistance;
                var (min, max) = box.Bounds;
                if (Slab(origin.x, d.x, min.x, max.x, ref near, ref far)
                    && Slab(origin.y, d.y, min.y, max.y, ref near, ref far)
                    && Slab(origin.z, d.z, min.z, max.z, ref near, ref far))
                {
                    hits.Add(new RaycastHit { point = origin + d * near, distance = near, transform = box.transform });
                }
            }
            return hits.ToArray();
        }

        private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        private static List<BoxCollider> Boxes() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.enabled).ToList();

        /// <summary>One fixed step: bodies move, then trigger messages go out.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic).ToList())
            {
                WheelCollider[] wheels = body.GetComponentsInChildren<WheelCollider>();
                if (wheels.Length > 0) Drive(body, wheels, dt);
                body.transform.position += body.velocity * dt;
            }

            List<BoxCollider> boxes = Boxes();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((a.isTrigger || b.isTrigger) && (ra != null || rb != null) && ra != rb && Overlap(a, b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in now) Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p))) Notify(pair, "OnTriggerExit");
            touching = now;
        }

        private static void Drive(Rigidbody body, WheelCollider[] wheels, float dt)
        {
            Transform t = body.transform;
            // Summed motor torque over mass is taken as the acceleration, whereas Unity's wheels
            // also work through wheel radius and tyre friction.
            float v = Vector3.Dot(body.velocity, t.forward) + wheels.Sum(w => w.motorTorque) / body.mass * dt;
            float brake = wheels.Sum(w => w.brakeTorque) / body.mass * dt;
            v = Math.Abs(v) <= brake ? 0f : v - Math.Sign(v) * brake;
            WheelCollider[] front = wheels.Where(w => Vector3.Dot(w.transform.position - t.position, t.forward) > 0f).ToArray();
            float steer = front.Length > 0 ? front.Average(w => w.steerAngle) : 0f;
            t.rotation = Quaternion.Euler(0f, steer * v * dt / WheelBase, 0f) * t.rotation;
            body.velocity = t.forward * v;
        }

        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            var (aMin, aMax) = a.Bounds;
            var (bMin, bMax) = b.Bounds;
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        private static void Notify((BoxCollider a, BoxCollider b) pair, string message)
        {
            Tell(pair.a, pair.b, message);
            Tell(pair.b, pair.a, message);
        }

        private static void Tell(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets.Where(g => g.activeInHierarchy))
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, message, other);
            }
        }
    }
}
