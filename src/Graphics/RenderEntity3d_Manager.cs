/*
 * Holds every static model that is loaded, with its bounding box, and the render requests of the
 * frame (RenderEntity3d records in a fixed list). Requests are added each frame and cleared by
 * ClearRenderList, except the level's permanent ones, which only ClearEntireRenderList drops.
 * Draw draws the active requests for one player's camera: ordinary requests only when they are
 * inside the camera's frustum, a player's third-person weapon everywhere but in that player's own
 * view and the first-person weapon only there, with fog unless the request turned it off. A
 * request for a model that is not loaded yet is passed over.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Graphics
{
    class Model3d
    {
        public Model model;
        public Matrix[] boneTransforms;
        public float Scale;
        /// <summary>
        /// The sphere around BoundingBox, for frustum culling.
        /// </summary>
        public BoundingSphere Sphere;
        /// <summary>
        /// The box of the model's vertices at its scale, unrotated.
        /// </summary>
        public BoundingBox BoundingBox;

        /// <summary>
        /// The box around the model's box corners turned and scaled by Rotation.
        /// </summary>
        public BoundingBox CalculateBoundingBox(Matrix Rotation)
        {
            Vector3[] corners = BoundingBox.GetCorners();
            Vector3.Transform(corners, ref Rotation, corners);
            return BoundingBox.CreateFromPoints(corners);
        }
    }

    class RenderEntity3d_Manager
    {
        private static int MAXRENDERMODELS = 1000;
        public static Model3d[] ModelList = new Model3d[200];
        public static RenderEntity3d[] RenderList = new RenderEntity3d[MAXRENDERMODELS];

        public static void Init(ContentManager Content)
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
                RenderList[e] = new RenderEntity3d();
        }

        public static void LoadModel(int index, ContentManager Content, string Filename, float scale)
        {
            Model3d entry = new Model3d();
            entry.model = Content.Load<Model>(Filename);
            entry.Scale = scale;
            entry.boneTransforms = new Matrix[entry.model.Bones.Count];
            entry.model.CopyAbsoluteBoneTransformsTo(entry.boneTransforms);

            // The box and the sphere come from the vertex positions of every mesh part.
            BoundingBox box = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
            foreach (ModelMesh mesh in entry.model.Meshes)
            {
                Matrix transform = entry.boneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(scale);
                foreach (BasicEffect effect in mesh.Effects)
                    effect.EnableDefaultLighting();
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    int stride = part.VertexBuffer.VertexDeclaration.VertexStride;
                    Vector3[] positions = new Vector3[part.NumVertices];
                    part.VertexBuffer.GetData(part.VertexOffset * stride, positions, 0, part.NumVertices, stride);
                    Vector3.Transform(positions, ref transform, positions);
                    box = BoundingBox.CreateMerged(box, BoundingBox.CreateFromPoints(positions));
                }
            }
            entry.BoundingBox = box;
            entry.Sphere = BoundingSphere.CreateFromBoundingBox(box);
            ModelList[index] = entry;

            NightOfDoom2.Menu.MenuCore.Loadingticker += 2;
        }

        static void Add(int ModelID, Vector3 Position, Matrix Rotation, bool Cullresistant, bool Pernament, bool fog, int IgnorePlayer, bool IgnoreToggle)
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                if (RenderList[e].Active == false)
                {
                    RenderList[e].ModelID = ModelID;
                    RenderList[e].Position = Position;
                    RenderList[e].Rotation = Rotation;
                    RenderList[e].Cullresistant = Cullresistant;
                    RenderList[e].Pernament = Pernament;
                    RenderList[e].fog = fog;
                    RenderList[e].IgnorePlayer = IgnorePlayer;
                    RenderList[e].IgnoreToggle = IgnoreToggle;
                    RenderList[e].Active = true;
                    return;
                }
            }
        }

        public static void RenderModel(int ModelID, Vector3 Position, Matrix Rotation)
        {
            Add(ModelID, Position, Rotation, false, false, true, -1, false);
        }

        public static void RenderLevelModel(int ModelID, Vector3 Position, Matrix Rotation)
        {
            Add(ModelID, Position, Rotation, false, true, true, -1, false);
        }

        public static void RenderCullresistModel(int ModelID, Vector3 Position, Matrix Rotation)
        {
            Add(ModelID, Position, Rotation, true, false, true, -1, false);
        }

        public static void RenderFoglessModel(int ModelID, Vector3 Position, Matrix Rotation)
        {
            Add(ModelID, Position, Rotation, true, false, false, -1, false);
        }

        /// <summary>
        /// IgnoreToggle true: drawn in every view but this player's own (the third-person weapon);
        /// false: drawn only in this player's view (the first-person weapon).
        /// </summary>
        public static void RenderCullresistPlayerModel(int ModelID, Vector3 Position, Matrix Rotation, int RenderID, bool IgnoreToggle)
        {
            Add(ModelID, Position, Rotation, true, false, true, RenderID, IgnoreToggle);
        }

        public static void ClearRenderList()
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
                if (!RenderList[e].Pernament)
                    RenderList[e].Active = false;
        }

        public static void ClearEntireRenderList()
        {
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                RenderList[e].Active = false;
            }
        }

        public static void Draw(GraphicsDevice Device, GameTime Time, Camera Cam, int player)
        {
            Device.DepthStencilState = DepthStencilState.Default;
            Device.BlendState = BlendState.Opaque;
            Device.RasterizerState = RasterizerState.CullCounterClockwise;
            for (int e = 0; e < MAXRENDERMODELS; e++)
            {
                RenderEntity3d request = RenderList[e];
                if (!request.Active || ModelList[request.ModelID] == null)
                    continue;
                if (request.IgnorePlayer != -1 && (request.IgnorePlayer == player) == request.IgnoreToggle)
                    continue;
                Model3d entry = ModelList[request.ModelID];
                Matrix World = request.Rotation * Matrix.CreateTranslation(request.Position);
                if (!request.Cullresistant && Cam.Frustum.Contains(entry.Sphere.Transform(World)) == ContainmentType.Disjoint)
                    continue;
                World = Matrix.CreateScale(entry.Scale) * World;
                foreach (ModelMesh mesh in entry.model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = entry.boneTransforms[mesh.ParentBone.Index] * World;
                        effect.View = Cam.GetViewMatrix();
                        effect.Projection = Cam.projection;
                        effect.FogEnabled = request.fog;
                        effect.FogColor = Vector3.Zero;
                        effect.FogStart = 100f;
                        effect.FogEnd = 1500f;
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
