/*
 * Draws the frame's textured quads (particles, lasers, waypoint markers). RenderBillboard queues a
 * quad: centred on a position, width wide and height long along an axis, turned about that axis to
 * face the camera, with an alpha. Draw builds each queued quad for one camera and draws them
 * alpha-blended, one batch per texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Graphics
{
    /// <summary>
    /// One queued billboard; Active marks a slot taken until ClearQuadList frees it.
    /// </summary>
    class Quad
    {
        public bool Active;
        public int TextureID;
        public Vector3 Position;
        public Vector3 Axis;
        public float Width;
        public float Height;
        public float Alpha;
    }

    class Quadmanger
    {
        /// <summary>
        /// Vertices holds six corners per quad, so a whole pool of 2000 quads fits into one
        /// texture's batch.
        /// </summary>
        private static int MAXQUADS = 2000;
        public static Texture2D[] TextureList = new Texture2D[5];
        public static Quad[] QuadList = new Quad[MAXQUADS];
        static BasicEffect Effect;
        static VertexPositionColorTexture[] Vertices = new VertexPositionColorTexture[MAXQUADS * 6];

        public static void LoadContentQuad(int TextureID, ContentManager Content, GraphicsDevice Device, string Filename)
        {
            TextureList[TextureID] = Content.Load<Texture2D>(Filename);
            if (Effect == null)
            {
                // The effect and the Quad entries are created only on the first load, so
                // RenderBillboard and Draw need at least one LoadContentQuad call first.
                Effect = new BasicEffect(Device);
                Effect.TextureEnabled = true;
                Effect.VertexColorEnabled = true;
                for (int e = 0; e < MAXQUADS; e++)
                    QuadList[e] = new Quad();
            }
        }

        public static void RenderBillboard(int TextureID, Vector3 Position, Vector3 Axis, float Width, float Height, float Alpha)
        {
            // Takes the first free slot; when all 2000 are taken the quad is dropped without
            // notice.
            for (int e = 0; e < MAXQUADS; e++)
            {
                if (QuadList[e].Active == false)
                {
                    QuadList[e].TextureID = TextureID;
                    QuadList[e].Position = Position;
                    // Draw scales the axis by half the height, so it is stored at unit length.
                    QuadList[e].Axis = Vector3.Normalize(Axis);
                    QuadList[e].Width = Width;
                    QuadList[e].Height = Height;
                    QuadList[e].Alpha = Alpha;
                    QuadList[e].Active = true;
                    return;
                }
            }
        }

        public static void ClearQuadList()
        {
            // Draw never frees slots, so the same queue can be drawn for several cameras before
            // this is called.
            for (int e = 0; e < MAXQUADS; e++)
                QuadList[e].Active = false;
        }

        public static void Draw(Camera Cam, GraphicsDevice Device, GameTime Time)
        {
            Device.BlendState = BlendState.AlphaBlend;
            // Quads are depth-tested against the models but write no depth, so overlapping
            // translucent quads do not hide one another.
            Device.DepthStencilState = DepthStencilState.DepthRead;
            // The winding flips with the side of the quad the camera is on, so neither face is
            // culled.
            Device.RasterizerState = RasterizerState.CullNone;
            Effect.View = Cam.GetViewMatrix();
            Effect.Projection = Cam.projection;
            for (int t = 0; t < TextureList.Length; t++)
            {
                int count = 0;
                for (int e = 0; e < MAXQUADS; e++)
                {
                    Quad quad = QuadList[e];
                    if (!quad.Active || quad.TextureID != t)
                        continue;
                    // The side of the quad is across the axis and across the line to the camera.
                    Vector3 side = Vector3.Cross(quad.Axis, Cam.CameraPosition - quad.Position);
                    // When the camera lies on the axis line the cross product is about zero; the
                    // camera's right vector is used instead. For axis (0,1,0) with the camera 10
                    // units along +X, the side is (0,0,-10), normalised to (0,0,-1).
                    side = side.LengthSquared() > 0.0001f ? Vector3.Normalize(side) : Cam.CameraRight;
                    side *= quad.Width / 2;
                    Vector3 along = quad.Axis * (quad.Height / 2);
                    // Scaling every channel by alpha suits premultiplied AlphaBlend; alpha 0.5
                    // halves both the colour and its opacity.
                    Color colour = Color.White * quad.Alpha;
                    // Two triangles share the -side-along and +side+along corners; texture v is 1
                    // at the -along end and 0 at the +along end.
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position - side - along, colour, new Vector2(0, 1));
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position - side + along, colour, new Vector2(0, 0));
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position + side + along, colour, new Vector2(1, 0));
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position - side - along, colour, new Vector2(0, 1));
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position + side + along, colour, new Vector2(1, 0));
                    Vertices[count++] = new VertexPositionColorTexture(quad.Position + side - along, colour, new Vector2(1, 1));
                }
                if (count == 0)
                    continue;
                Effect.Texture = TextureList[t];
                Effect.CurrentTechnique.Passes[0].Apply();
                // Six vertices per quad give two triangles; three quads make 18 vertices and 6
                // triangles.
                Device.DrawUserPrimitives(PrimitiveType.TriangleList, Vertices, 0, count / 3);
            }
        }
    }
}
