// Stand-in for Ziggyware's collision octree, written from the game's calls: new OCTree() (empty),
// GetIntersectingPolygon(ref Ray, out OCTreeIntersection) for the nearest triangle a ray hits, and
// MoveSphere(ref BoundingSphere, ref Vector3, float) to move a sphere with collide-and-slide.
// Triangles are two-sided. Trees with triangles are made by OCTreeBuilder.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ziggyware
{
    public enum OCTreeIntersectionType
    {
        None,
        Inside
    }

    public struct OCTreeIntersection
    {
        public OCTreeIntersectionType IntersectType;
        public float DistanceSquared;
        public Vector3 IntersectionPoint;
    }

    internal class OCTreeNode
    {
        public BoundingBox Bounds;
        public List<int> Triangles = new List<int>();
        public OCTreeNode[] Children;
    }

    public class OCTree
    {
        const int MaxSlides = 5;
        const float Skin = 0.005f;
        const float TouchDistance = 0.02f;

        // Three corners per triangle.
        Vector3[] vertices = new Vector3[0];
        OCTreeNode root;
        int[] stamps = new int[0];
        int stamp;
        List<int> candidates = new List<int>();

        public OCTree()
        {
        }

        internal OCTree(Vector3[] triangleVertices, OCTreeNode rootNode)
        {
            vertices = triangleVertices;
            root = rootNode;
            stamps = new int[vertices.Length / 3];
        }

        /// <summary>
        /// Finds the nearest triangle hit by the ray. The direction need not be normalised;
        /// DistanceSquared is measured in world units from the ray's position.
        /// </summary>
        public void GetIntersectingPolygon(ref Ray ray, out OCTreeIntersection result)
        {
            result.IntersectType = OCTreeIntersectionType.None;
            result.DistanceSquared = float.MaxValue;
            result.IntersectionPoint = Vector3.Zero;
            if (root == null || ray.Direction.LengthSquared() == 0f)
            {
                return;
            }
            float best = float.MaxValue;
            RayNode(root, ref ray, ref best);
            if (best < float.MaxValue)
            {
                result.IntersectType = OCTreeIntersectionType.Inside;
                result.IntersectionPoint = ray.Position + ray.Direction * best;
                result.DistanceSquared = (ray.Direction * best).LengthSquared();
            }
        }

        void RayNode(OCTreeNode node, ref Ray ray, ref float best)
        {
            float? boxHit = ray.Intersects(node.Bounds);
            if (boxHit == null || boxHit.Value > best)
            {
                return;
            }
            if (node.Children != null)
            {
                for (int i = 0; i < node.Children.Length; i++)
                {
                    RayNode(node.Children[i], ref ray, ref best);
                }
                return;
            }
            for (int i = 0; i < node.Triangles.Count; i++)
            {
                int t = node.Triangles[i] * 3;
                float hit;
                if (RayTriangle(ref ray, vertices[t], vertices[t + 1], vertices[t + 2], out hit) && hit < best)
                {
                    best = hit;
                }
            }
        }

        // Moller-Trumbore, both faces; hit is in units of the ray's direction.
        static bool RayTriangle(ref Ray ray, Vector3 a, Vector3 b, Vector3 c, out float hit)
        {
            hit = 0f;
            Vector3 e1 = b - a;
            Vector3 e2 = c - a;
            Vector3 p = Vector3.Cross(ray.Direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f)
            {
                return false;
            }
            float inv = 1f / det;
            Vector3 s = ray.Position - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(ray.Direction, q) * inv;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            hit = Vector3.Dot(e2, q) * inv;
            return hit >= 0f;
        }

        /// <summary>
        /// Moves the sphere by the velocity, stopping at triangles in the way and sliding along
        /// them. A sphere that starts inside geometry is first pushed out by at most maxPushOut.
        /// On return velocity holds the original velocity less the parts pointing into the
        /// triangles that were hit.
        /// </summary>
        public void MoveSphere(ref BoundingSphere sphere, ref Vector3 velocity, float maxPushOut)
        {
            if (root == null)
            {
                sphere.Center += velocity;
                return;
            }
            float r = sphere.Radius;
            Vector3 pos = sphere.Center;
            Gather(pos, velocity.Length() + r + maxPushOut + 1f);

            PushOut(ref pos, r, maxPushOut);

            Vector3 move = velocity;
            Vector3 result = velocity;
            for (int slide = 0; slide < MaxSlides; slide++)
            {
                if (move.LengthSquared() < 1e-10f)
                {
                    move = Vector3.Zero;
                    break;
                }
                float t;
                Vector3 contact;
                Vector3 normal;
                if (!Sweep(pos, r, move, out t, out contact, out normal))
                {
                    pos += move;
                    move = Vector3.Zero;
                    break;
                }
                // Stop at the contact and keep a small gap, without creeping away while resting.
                pos += move * t;
                Vector3 away = pos - contact;
                float gap = away.Length();
                if (gap > 1e-6f)
                {
                    normal = away / gap;
                }
                pos = contact + normal * Math.Max(gap, r + Skin);

                Vector3 rest = move * (1f - t);
                move = rest - normal * Math.Min(0f, Vector3.Dot(rest, normal));
                result -= normal * Math.Min(0f, Vector3.Dot(result, normal));
            }
            sphere.Center = pos;
            velocity = result;
        }

        void Gather(Vector3 center, float reach)
        {
            candidates.Clear();
            stamp++;
            Vector3 extent = new Vector3(reach);
            BoundingBox box = new BoundingBox(center - extent, center + extent);
            GatherNode(root, ref box);
        }

        void GatherNode(OCTreeNode node, ref BoundingBox box)
        {
            if (!node.Bounds.Intersects(box))
            {
                return;
            }
            if (node.Children != null)
            {
                for (int i = 0; i < node.Children.Length; i++)
                {
                    GatherNode(node.Children[i], ref box);
                }
                return;
            }
            for (int i = 0; i < node.Triangles.Count; i++)
            {
                int tri = node.Triangles[i];
                if (stamps[tri] != stamp)
                {
                    stamps[tri] = stamp;
                    candidates.Add(tri);
                }
            }
        }

        void PushOut(ref Vector3 pos, float r, float maxPushOut)
        {
            float left = maxPushOut;
            for (int i = 0; i < candidates.Count && left > 0f; i++)
            {
                int t = candidates[i] * 3;
                Vector3 a = vertices[t];
                Vector3 b = vertices[t + 1];
                Vector3 c = vertices[t + 2];
                Vector3 away = pos - ClosestPoint(pos, a, b, c);
                float d = away.Length();
                if (d >= r)
                {
                    continue;
                }
                Vector3 dir;
                if (d > 1e-6f)
                {
                    dir = away / d;
                }
                else
                {
                    dir = Vector3.Normalize(Vector3.Cross(b - a, c - a));
                }
                float push = Math.Min(r - d + Skin, left);
                pos += dir * push;
                left -= push;
            }
        }

        // Earliest contact of the sphere moving from pos by move (t in 0..1) with a candidate.
        bool Sweep(Vector3 pos, float r, Vector3 move, out float bestT, out Vector3 bestContact, out Vector3 bestNormal)
        {
            bestT = float.MaxValue;
            bestContact = Vector3.Zero;
            bestNormal = Vector3.Up;
            for (int i = 0; i < candidates.Count; i++)
            {
                int tri = candidates[i] * 3;
                Vector3 a = vertices[tri];
                Vector3 b = vertices[tri + 1];
                Vector3 c = vertices[tri + 2];
                Vector3 n = Vector3.Cross(b - a, c - a);
                if (n.LengthSquared() < 1e-20f)
                {
                    continue;
                }
                n.Normalize();
                if (Vector3.Dot(n, pos - a) < 0f)
                {
                    n = -n;
                }

                // Touching or already inside: block only motion towards the triangle.
                Vector3 closest = ClosestPoint(pos, a, b, c);
                Vector3 away = pos - closest;
                float awayLength = away.Length();
                if (awayLength < r + TouchDistance)
                {
                    // Motion along the surface (left over after sliding) is allowed.
                    Vector3 push = awayLength > 1e-6f ? away / awayLength : n;
                    if (Vector3.Dot(move, push) < -1e-4f * move.Length())
                    {
                        bestT = 0f;
                        bestContact = closest;
                        bestNormal = push;
                    }
                    continue;
                }

                // Face: the sphere's leading point meets the plane inside the triangle.
                float t;
                float dist = Vector3.Dot(n, pos - a);
                float towards = Vector3.Dot(n, move);
                if (dist >= r && towards < 0f)
                {
                    t = (dist - r) / -towards;
                    if (t <= 1f && t < bestT)
                    {
                        Vector3 onPlane = pos - n * r + move * t;
                        if (InTriangle(onPlane, a, b, c, n))
                        {
                            bestT = t;
                            bestContact = onPlane;
                            bestNormal = n;
                            continue;
                        }
                    }
                }

                // Edges and corners.
                SweepEdge(pos, r, move, a, b, ref bestT, ref bestContact, ref bestNormal);
                SweepEdge(pos, r, move, b, c, ref bestT, ref bestContact, ref bestNormal);
                SweepEdge(pos, r, move, c, a, ref bestT, ref bestContact, ref bestNormal);
                SweepPoint(pos, r, move, a, ref bestT, ref bestContact, ref bestNormal);
                SweepPoint(pos, r, move, b, ref bestT, ref bestContact, ref bestNormal);
                SweepPoint(pos, r, move, c, ref bestT, ref bestContact, ref bestNormal);
            }
            return bestT <= 1f;
        }

        static void SweepPoint(Vector3 pos, float r, Vector3 move, Vector3 p, ref float bestT, ref Vector3 bestContact, ref Vector3 bestNormal)
        {
            Vector3 rel = pos - p;
            float t;
            if (LowestRoot(move.LengthSquared(), 2f * Vector3.Dot(move, rel), rel.LengthSquared() - r * r, Math.Min(bestT, 1f), out t))
            {
                bestT = t;
                bestContact = p;
                bestNormal = Vector3.Normalize(pos + move * t - p);
            }
        }

        static void SweepEdge(Vector3 pos, float r, Vector3 move, Vector3 p1, Vector3 p2, ref float bestT, ref Vector3 bestContact, ref Vector3 bestNormal)
        {
            Vector3 edge = p2 - p1;
            Vector3 toStart = p1 - pos;
            float edgeSq = edge.LengthSquared();
            float edgeMove = Vector3.Dot(edge, move);
            float edgeStart = Vector3.Dot(edge, toStart);
            float qa = edgeSq * -move.LengthSquared() + edgeMove * edgeMove;
            float qb = edgeSq * 2f * Vector3.Dot(move, toStart) - 2f * edgeMove * edgeStart;
            float qc = edgeSq * (r * r - toStart.LengthSquared()) + edgeStart * edgeStart;
            float t;
            if (LowestRoot(qa, qb, qc, Math.Min(bestT, 1f), out t))
            {
                float f = (edgeMove * t - edgeStart) / edgeSq;
                if (f >= 0f && f <= 1f)
                {
                    bestT = t;
                    bestContact = p1 + edge * f;
                    bestNormal = Vector3.Normalize(pos + move * t - bestContact);
                }
            }
        }

        // Smallest root of a t^2 + b t + c = 0 in [0, max).
        static bool LowestRoot(float a, float b, float c, float max, out float root)
        {
            root = 0f;
            if (Math.Abs(a) < 1e-12f)
            {
                return false;
            }
            float det = b * b - 4f * a * c;
            if (det < 0f)
            {
                return false;
            }
            float sq = (float)Math.Sqrt(det);
            float r1 = (-b - sq) / (2f * a);
            float r2 = (-b + sq) / (2f * a);
            if (r1 > r2)
            {
                float swap = r1;
                r1 = r2;
                r2 = swap;
            }
            if (r1 >= 0f && r1 < max)
            {
                root = r1;
                return true;
            }
            return false;
        }

        static bool InTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 n)
        {
            float s1 = Vector3.Dot(Vector3.Cross(b - a, p - a), n);
            float s2 = Vector3.Dot(Vector3.Cross(c - b, p - b), n);
            float s3 = Vector3.Dot(Vector3.Cross(a - c, p - c), n);
            return (s1 >= 0f && s2 >= 0f && s3 >= 0f) || (s1 <= 0f && s2 <= 0f && s3 <= 0f);
        }

        // Closest point on triangle abc to p (Ericson, Real-Time Collision Detection).
        static Vector3 ClosestPoint(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f)
            {
                return a;
            }
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3)
            {
                return b;
            }
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f)
            {
                return a + ab * (d1 / (d1 - d3));
            }
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6)
            {
                return c;
            }
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f)
            {
                return a + ac * (d2 / (d2 - d6));
            }
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f)
            {
                return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            }
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}
