/*
 * Draws one skinned model at a given position and facing, but skips it when a 70-unit sphere
 * around that position lies wholly outside the camera frustum. Each mesh effect receives the
 * bone-relative world matrix, the camera's view and projection, and the controller's skinned bone
 * poses. The controller should therefore be updated before drawing. Lighting fades with camera
 * distance: nearby models get a cool point light, and distant ones a flat emissive tint.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using XNAnimation;

namespace NightOfDoom2.Graphics
{
    class AnimatedModel
    {
        public SkinnedModel skinnedModel;

        /// <summary>
        /// Indexed by each mesh's parent bone index, so it must hold an entry for every such bone
        /// before Draw runs.
        /// </summary>
        public Matrix[] absoluteBoneTransforms;

        public BoundingSphere Sphere = new BoundingSphere(Vector3.Zero, 70.0f);

        public void Draw(Vector3 Position, Vector3 Forward, Camera Cam, XNAnimation.Controllers.AnimationController animationController)
        {
            Sphere.Center = Position;
            if (Cam.Frustum.Contains(Sphere) != ContainmentType.Disjoint)
            {
                Matrix World = Matrix.CreateWorld(Position, Forward, Vector3.Up);

                XNAnimation.Effects.SkinnedModelBasicEffect Effect;
                foreach (ModelMesh mesh in skinnedModel.Model.Meshes)
                {
                    foreach (var Temp in mesh.Effects)
                    {
                        // The cast throws if a mesh uses any other effect type, so every mesh of
                        // the model must use the skinned basic effect.
                        Effect = (XNAnimation.Effects.SkinnedModelBasicEffect)Temp;

                        Effect.World = absoluteBoneTransforms[mesh.ParentBone.Index] * World;
                        Effect.View = Cam.GetViewMatrix();
                        Effect.Projection = Cam.projection;
                        Effect.Bones = animationController.SkinnedBoneTransforms;
                        Effect.AmbientLightColor = new Vector3(0.8f);
                        Effect.LightEnabled = true;

                        Vector3 dist = Position - Cam.CameraPosition;

                        float blend;
                        // 50000 is a squared distance, about 224 units. Example: a model 100 units
                        // from the camera gives 10000 and blend 0.8, so the point light is (0.32,
                        // 0.32, 0.48) and the emissive is (0.04, 0.04, 0.06). At the threshold the
                        // point light reaches zero and the emissive reaches its full (0.2, 0.2,
                        // 0.3).
                        if(dist.LengthSquared() < 50000f)
                        {
                            Effect.EnabledLights = XNAnimation.Effects.EnabledLights.One;
                            Effect.AmbientLightColor = new Vector3(0.8f);
                            blend = (50000f - (Position - Cam.CameraPosition).LengthSquared()) / 50000f;
                            Effect.PointLights[0].Color = new Vector3(0.4f, 0.4f, 0.6f) * blend;
                            Effect.PointLights[0].Position = new Vector3(100f);
                            Effect.Material.EmissiveColor = new Vector3(0.2f, 0.2f, 0.3f) * (1f-blend);
                        }
                        else
                        {
                            Effect.EnabledLights = XNAnimation.Effects.EnabledLights.One;
                            Effect.PointLights[0].Color = Vector3.Zero;
                            Effect.PointLights[0].Position = new Vector3(100f);
                            Effect.Material.EmissiveColor = new Vector3(0.2f, 0.2f, 0.3f);
                        }
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
