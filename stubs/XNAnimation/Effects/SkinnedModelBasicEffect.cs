// Stand-in for the XNAnimation library: the skinned model effect, handing the drawing to
// MonoGame's SkinnedEffect, written from the game's calls.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAnimation.Effects
{
    public enum EnabledLights
    {
        None,
        One
    }

    public class PointLight
    {
        public Vector3 Color;
        public Vector3 Position;
    }

    public class Material
    {
        public Vector3 EmissiveColor;
    }

    public class SkinnedModelBasicEffect : SkinnedEffect
    {
        private Matrix[] bones;

        public SkinnedModelBasicEffect(SkinnedEffect cloneSource)
            : base(cloneSource)
        {
            // SkinnedEffect's copy constructor leaves the texture out.
            Texture = cloneSource.Texture;
            Material.EmissiveColor = cloneSource.EmissiveColor;
            PointLights[0].Color = cloneSource.DirectionalLight0.DiffuseColor;
            PointLights[0].Position = -cloneSource.DirectionalLight0.Direction;
            DirectionalLight1.Enabled = false;
            DirectionalLight2.Enabled = false;
        }

        /// <summary>Skinned bone transforms, e.g. AnimationController.SkinnedBoneTransforms.</summary>
        public Matrix[] Bones
        {
            get { return bones; }
            set
            {
                bones = value;
                SetBoneTransforms(value);
            }
        }

        public bool LightEnabled { get; set; } = true;

        public EnabledLights EnabledLights { get; set; } = EnabledLights.One;

        /// <summary>One light, drawn as a directional light shining from its position toward the
        /// origin.</summary>
        public PointLight[] PointLights { get; } = new PointLight[] { new PointLight() };

        public Material Material { get; } = new Material();

        protected override void OnApply()
        {
            EmissiveColor = Material.EmissiveColor;
            DirectionalLight0.Enabled = LightEnabled && EnabledLights == EnabledLights.One;
            DirectionalLight0.DiffuseColor = PointLights[0].Color;
            DirectionalLight0.SpecularColor = Vector3.Zero;
            if (PointLights[0].Position != Vector3.Zero)
                DirectionalLight0.Direction = Vector3.Normalize(-PointLights[0].Position);
            base.OnApply();
        }
    }
}
