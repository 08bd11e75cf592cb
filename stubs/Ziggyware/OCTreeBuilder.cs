// Stand-in for Ziggyware's octree builder, written from the game's call:
// new OCTreeBuilder(150, 15, true, 0.00015f, 0.05f).Build(model). It reads every ModelMeshPart's
// triangles from its vertex and index buffers (positions moved by the mesh's absolute bone
// transform) and sorts them into an octree. The game calls Build on a background thread; in
// MonoGame DesktopGL GetData is then run on the game thread, so the game loop must keep running.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ziggyware
{
    public class OCTreeBuilder
    {
        int maxTrianglesPerNode;
        int maxDepth;
        bool skipSmallTriangles;
        float minTriangleArea;
        float boundsPadding;

        /// <param name="maxTrianglesPerNode">A node with more triangles than this is split in eight.</param>
        /// <param name="maxDepth">Nodes this deep are not split further.</param>
        /// <param name="skipSmallTriangles">Leave out triangles with an area below minTriangleArea.</param>
        /// <param name="minTriangleArea">Smallest triangle area kept when skipSmallTriangles is set.</param>
        /// <param name="boundsPadding">Each node's box is grown by this fraction of its size.</param>
        public OCTreeBuilder(int maxTrianglesPerNode, int maxDepth, bool skipSmallTriangles, float minTriangleArea, float boundsPadding)
        {
            this.maxTrianglesPerNode = Math.Max(1, maxTrianglesPerNode);
            this.maxDepth = maxDepth;
            this.skipSmallTriangles = skipSmallTriangles;
            this.minTriangleArea = minTriangleArea;
            this.boundsPadding = boundsPadding;
        }

        public OCTree Build(Model model)
        {
            List<Vector3> corners = new List<Vector3>();
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix world = bones[mesh.ParentBone.Index];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    ReadPart(part, world, corners);
                }
            }
            if (corners.Count == 0)
            {
                return new OCTree();
            }

            Vector3[] vertices = corners.ToArray();
            List<int> all = new List<int>();
            for (int i = 0; i < vertices.Length / 3; i++)
            {
                all.Add(i);
            }
            OCTreeNode root = new OCTreeNode();
            root.Bounds = Pad(BoundingBox.CreateFromPoints(vertices));
            root.Triangles = all;
            Split(root, vertices, 0);
            return new OCTree(vertices, root);
        }

        void ReadPart(ModelMeshPart part, Matrix world, List<Vector3> corners)
        {
            if (part.PrimitiveCount <= 0 || part.VertexBuffer == null || part.IndexBuffer == null)
            {
                return;
            }
            VertexDeclaration declaration = part.VertexBuffer.VertexDeclaration;
            int stride = declaration.VertexStride;
            int offset = -1;
            foreach (VertexElement element in declaration.GetVertexElements())
            {
                if (element.VertexElementUsage == VertexElementUsage.Position && element.UsageIndex == 0
                    && (element.VertexElementFormat == VertexElementFormat.Vector3 || element.VertexElementFormat == VertexElementFormat.Vector4))
                {
                    offset = element.Offset;
                }
            }
            if (offset < 0)
            {
                return;
            }

            byte[] bytes = new byte[part.NumVertices * stride];
            part.VertexBuffer.GetData(part.VertexOffset * stride, bytes, 0, bytes.Length);
            Vector3[] positions = new Vector3[part.NumVertices];
            for (int i = 0; i < positions.Length; i++)
            {
                int at = i * stride + offset;
                Vector3 p = new Vector3(BitConverter.ToSingle(bytes, at), BitConverter.ToSingle(bytes, at + 4), BitConverter.ToSingle(bytes, at + 8));
                positions[i] = Vector3.Transform(p, world);
            }

            int count = part.PrimitiveCount * 3;
            int[] indices = new int[count];
            if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                ushort[] shorts = new ushort[count];
                part.IndexBuffer.GetData(part.StartIndex * 2, shorts, 0, count);
                for (int i = 0; i < count; i++)
                {
                    indices[i] = shorts[i];
                }
            }
            else
            {
                part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, count);
            }

            for (int i = 0; i < count; i += 3)
            {
                if (indices[i] >= positions.Length || indices[i + 1] >= positions.Length || indices[i + 2] >= positions.Length)
                {
                    continue;
                }
                Vector3 a = positions[indices[i]];
                Vector3 b = positions[indices[i + 1]];
                Vector3 c = positions[indices[i + 2]];
                float area = Vector3.Cross(b - a, c - a).Length() * 0.5f;
                if (area == 0f || (skipSmallTriangles && area < minTriangleArea))
                {
                    continue;
                }
                corners.Add(a);
                corners.Add(b);
                corners.Add(c);
            }
        }

        void Split(OCTreeNode node, Vector3[] vertices, int depth)
        {
            if (node.Triangles.Count <= maxTrianglesPerNode || depth >= maxDepth)
            {
                return;
            }
            Vector3 min = node.Bounds.Min;
            Vector3 mid = (node.Bounds.Min + node.Bounds.Max) * 0.5f;
            Vector3 max = node.Bounds.Max;
            OCTreeNode[] children = new OCTreeNode[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 lo = new Vector3((i & 1) == 0 ? min.X : mid.X, (i & 2) == 0 ? min.Y : mid.Y, (i & 4) == 0 ? min.Z : mid.Z);
                Vector3 hi = new Vector3((i & 1) == 0 ? mid.X : max.X, (i & 2) == 0 ? mid.Y : max.Y, (i & 4) == 0 ? mid.Z : max.Z);
                OCTreeNode child = new OCTreeNode();
                child.Bounds = Pad(new BoundingBox(lo, hi));
                foreach (int tri in node.Triangles)
                {
                    BoundingBox box = BoundingBox.CreateFromPoints(new Vector3[] { vertices[tri * 3], vertices[tri * 3 + 1], vertices[tri * 3 + 2] });
                    if (child.Bounds.Intersects(box))
                    {
                        child.Triangles.Add(tri);
                    }
                }
                // A split that leaves every triangle in one child gains nothing.
                if (child.Triangles.Count == node.Triangles.Count)
                {
                    return;
                }
                children[i] = child;
            }
            node.Children = children;
            node.Triangles = new List<int>();
            foreach (OCTreeNode child in children)
            {
                Split(child, vertices, depth + 1);
            }
        }

        BoundingBox Pad(BoundingBox box)
        {
            Vector3 size = box.Max - box.Min;
            Vector3 pad = new Vector3(Math.Max(size.X, Math.Max(size.Y, size.Z)) * boundsPadding + 0.01f);
            return new BoundingBox(box.Min - pad, box.Max + pad);
        }
    }
}
