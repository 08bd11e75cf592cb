// Stand-in for the XNAnimation pipeline extension: turns an imported skinned scene into a
// SkinnedModelContent (skeleton, clips, model drawn with SkinnedEffect), written from the game's
// content file.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace XNAnimation.Pipeline
{
    [ContentProcessor(DisplayName = "Skinned Model (XNAnimation stand-in)")]
    public class SkinnedModelProcessor : ContentProcessor<NodeContent, SkinnedModelContent>
    {
        public override SkinnedModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            if (skeleton == null)
                throw new InvalidContentException("Skinned model has no skeleton.", input.Identity);

            // Bake the transforms of the non-skeleton nodes into their geometry, so that the
            // meshes are in the same space as the skeleton's bind pose.
            FlattenTransforms(input, skeleton);

            SkinnedModelContent result = new SkinnedModelContent();
            IList<BoneContent> bones = MeshHelper.FlattenSkeleton(skeleton);
            Dictionary<string, int> boneIndices = new Dictionary<string, int>();
            // Poses are kept in the space of the scene root, like the flattened meshes (drawing
            // applies the root's own transform through the mesh's parent bone).
            Matrix toRoot = Matrix.Invert(input.AbsoluteTransform);
            Matrix aboveSkeleton = (skeleton.Parent != null ? skeleton.Parent.AbsoluteTransform : Matrix.Identity) * toRoot;
            for (int i = 0; i < bones.Count; i++)
            {
                SkinnedBoneContent bone = new SkinnedBoneContent();
                bone.Name = bones[i].Name;
                bone.ParentIndex = i == 0 ? -1 : bones.IndexOf((BoneContent)bones[i].Parent);
                bone.BindPose = i == 0 ? bones[i].Transform * aboveSkeleton : bones[i].Transform;
                bone.InverseBindPose = Matrix.Invert(bones[i].AbsoluteTransform * toRoot);
                result.Bones.Add(bone);
                boneIndices[bone.Name] = i;
            }

            // The importer puts the clips on the skeleton's root bone.
            foreach (KeyValuePair<string, AnimationContent> pair in skeleton.Animations)
            {
                AnimationClipContent clip = new AnimationClipContent();
                clip.Name = pair.Key;
                clip.Duration = pair.Value.Duration;
                clip.Channels = new List<AnimationKeyframe>[bones.Count];
                for (int i = 0; i < bones.Count; i++)
                    clip.Channels[i] = new List<AnimationKeyframe>();
                foreach (KeyValuePair<string, AnimationChannel> channel in pair.Value.Channels)
                {
                    int bone;
                    if (!boneIndices.TryGetValue(channel.Key, out bone))
                    {
                        context.Logger.Log(LogLevel.Warning, "Animation channel '" + channel.Key + "' is not a skeleton bone; ignored.");
                        continue;
                    }
                    foreach (AnimationKeyframe key in channel.Value)
                    {
                        Matrix transform = bone == 0 ? key.Transform * aboveSkeleton : key.Transform;
                        clip.Channels[bone].Add(new AnimationKeyframe(key.Time, transform));
                    }
                    clip.Channels[bone].Sort((a, b) => a.Time.CompareTo(b.Time));
                }
                result.Clips.Add(clip);
            }

            ModelProcessor modelProcessor = new ModelProcessor();
            modelProcessor.DefaultEffect = MaterialProcessorDefaultEffect.SkinnedEffect;
            // Textures as TextureProcessor builds them by default, so that a texture also built
            // on its own is built with the same settings.
            modelProcessor.ColorKeyColor = Color.Magenta;
            modelProcessor.GenerateMipmaps = false;
            modelProcessor.TextureFormat = TextureProcessorOutputFormat.Color;
            result.Model = modelProcessor.Process(input, context);
            return result;
        }

        private static void FlattenTransforms(NodeContent node, BoneContent skeleton)
        {
            foreach (NodeContent child in node.Children)
            {
                if (child == skeleton)
                    continue;
                MeshHelper.TransformScene(child, child.Transform);
                child.Transform = Matrix.Identity;
                FlattenTransforms(child, skeleton);
            }
        }
    }
}
