// Stand-in for Unity's 2D physics (engine): Collider2D (Box, Circle, Edge), Rigidbody2D and trigger enter/exit by bounds overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public Bounds bounds
        {
            get
            {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (Vector3 p in Outline())
                {
                    minX = Math.Min(minX, p.x);
                    minY = Math.Min(minY, p.y);
                    maxX = Math.Max(maxX, p.x);
                    maxY = Math.Max(maxY, p.y);
                }
                return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, transform.position.z), new Vector3(maxX - minX, maxY - minY, 0));
            }
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // World points whose box is the collider's bounds.
        internal virtual IEnumerable<Vector3> Outline()
        {
            yield return transform.TransformPoint(offset);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override IEnumerable<Vector3> Outline()
        {
            for (int i = 0; i < 4; i++)
            {
                yield return transform.TransformPoint(offset + new Vector2((i & 1) == 0 ? -size.x / 2 : size.x / 2, i < 2 ? -size.y / 2 : size.y / 2));
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override IEnumerable<Vector3> Outline()
        {
            Vector3 c = transform.TransformPoint(offset), s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            yield return c - new Vector3(r, r, 0);
            yield return c + new Vector3(r, r, 0);
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override IEnumerable<Vector3> Outline()
        {
            foreach (Vector2 p in points)
            {
                yield return transform.TransformPoint(offset + p);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1;
        [NonSerialized] Vector2 force;

        public void AddForce(Vector2 force) => this.force += force;

        // Puts the body at rest: no velocity and no force left waiting for the next step (AddForce wakes it).
        public void Sleep()
        {
            velocity = Vector2.zero;
            force = Vector2.zero;
        }

        internal void Move(float dt)
        {
            // No gravity is applied: only AddForce and drag change velocity, unlike Unity, where a
            // dynamic body also falls by its gravity scale every step.
            velocity += force * (dt / mass);
            force = Vector2.zero;
            velocity *= 1 / (1 + dt * drag);
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Reset()
        {
            colliders.Clear();
            touching.Clear();
        }

        static bool Live(Collider2D c) => c && c.enabled && c.gameObject.activeInHierarchy;

        // One fixed step: bodies move, then trigger pairs that began or stopped overlapping are told on both sides.
        // A pair whose collider was disabled, deactivated or destroyed is dropped without a message.
        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            foreach (Rigidbody2D body in BodiesOf())
            {
                body.Move(dt);
            }
            var live = colliders.FindAll(Live);
            var boxes = live.ConvertAll(c => c.bounds);
            var bodies = live.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var events = new List<(Collider2D, Collider2D, string)>();
            var exits = new List<(Collider2D, Collider2D, string)>();
            foreach (var pair in touching.Keys)
            {
                // Unity, with its default callbacks-on-disable setting, does send OnTriggerExit2D
                // when a collider is disabled or destroyed.
                if (Live(pair.Item1) && Live(pair.Item2))
                {
                    now[pair] = false;
                }
            }
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j])
                    {
                        continue;
                    }
                    Bounds a = boxes[i], b = boxes[j];
                    // Any overlap of bounding boxes counts, with no trigger flag checked and no
                    // contact resolution; Unity tests the real shapes, sends trigger messages only
                    // when one of the colliders is a trigger, and otherwise makes the bodies
                    // collide.
                    if (a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y)
                    {
                        var key = (live[i], live[j]);
                        if (!now.ContainsKey(key))
                        {
                            events.Add((live[i], live[j], "OnTriggerEnter2D"));
                        }
                        now[key] = true;
                    }
                }
            }
            touching = new Dictionary<(Collider2D, Collider2D), bool>();
            foreach (var pair in now)
            {
                if (pair.Value)
                {
                    touching[pair.Key] = true;
                }
                else
                {
                    exits.Add((pair.Key.Item1, pair.Key.Item2, "OnTriggerExit2D"));
                }
            }
            exits.AddRange(events);
            foreach (var (a, b, message) in exits)
            {
                Tell(a, b, message);
                Tell(b, a, message);
            }
        }

        static IEnumerable<Rigidbody2D> BodiesOf()
        {
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (g.activeInHierarchy)
                {
                    Rigidbody2D body = g.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        yield return body;
                    }
                }
            }
        }

        static void Tell(Collider2D self, Collider2D other, string message)
        {
            foreach (Component c in self.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b && b && self.gameObject.activeInHierarchy)
                {
                    Engine.Send(b, message, other);
                }
            }
        }
    }
}
