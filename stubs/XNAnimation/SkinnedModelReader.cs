// Stand-in for the XNAnimation library: reads a SkinnedModel from an .xnb written by
// XNAnimation.Pipeline's SkinnedModelWriter, written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation.Effects;

namespace XNAnimation
{
    public class SkinnedModelReader : ContentTypeReader<SkinnedModel>
    {
        protected override SkinnedModel Read(ContentReader input, SkinnedModel existingInstance)
        {
            SkinnedModel skinnedModel = new SkinnedModel();
            skinnedModel.Model = input.ReadObject<Model>();
            ReadSkinnedModelBasicEffects(input, skinnedModel.Model);

            int boneCount = input.ReadInt32();
            skinnedModel.SkeletonBones = new SkinnedModelBone[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                SkinnedModelBone bone = new SkinnedModelBone();
                bone.Name = input.ReadString();
                bone.ParentIndex = input.ReadInt32();
                bone.BindPose = input.ReadMatrix();
                bone.InverseBindPose = input.ReadMatrix();
                skinnedModel.SkeletonBones[i] = bone;
            }

            int clipCount = input.ReadInt32();
            skinnedModel.AnimationClips = new SortedList<string, AnimationClip>();
            for (int c = 0; c < clipCount; c++)
            {
                AnimationClip clip = new AnimationClip();
                clip.Name = input.ReadString();
                clip.Duration = TimeSpan.FromTicks(input.ReadInt64());
                clip.Channels = new Keyframe[boneCount][];
                for (int i = 0; i < boneCount; i++)
                {
                    clip.Channels[i] = new Keyframe[input.ReadInt32()];
                    for (int k = 0; k < clip.Channels[i].Length; k++)
                    {
                        Keyframe key = new Keyframe();
                        key.Time = TimeSpan.FromTicks(input.ReadInt64());
                        input.ReadMatrix().Decompose(out key.Scale, out key.Orientation, out key.Translation);
                        clip.Channels[i][k] = key;
                    }
                }
                skinnedModel.AnimationClips.Add(clip.Name, clip);
            }
            return skinnedModel;
        }

        // The model's effects are shared resources, set on the mesh parts only after the whole
        // asset is read. The writer repeats each part's effect; its fixup, which runs after the
        // model's own, replaces the part's SkinnedEffect by a SkinnedModelBasicEffect copied from
        // it. Parts that shared an effect share the new one.
        private static void ReadSkinnedModelBasicEffects(ContentReader input, Model model)
        {
            Dictionary<Effect, SkinnedModelBasicEffect> replaced = new Dictionary<Effect, SkinnedModelBasicEffect>();
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    ModelMeshPart meshPart = part;
                    input.ReadSharedResource<Effect>(delegate(Effect source)
                    {
                        SkinnedModelBasicEffect effect;
                        if (!replaced.TryGetValue(source, out effect))
                        {
                            if (!(source is SkinnedEffect))
                                throw new ContentLoadException("Skinned model mesh part has no SkinnedEffect.");
                            effect = new SkinnedModelBasicEffect((SkinnedEffect)source);
                            replaced.Add(source, effect);
                        }
                        meshPart.Effect = effect;
                    });
                }
            }
        }
    }
}
