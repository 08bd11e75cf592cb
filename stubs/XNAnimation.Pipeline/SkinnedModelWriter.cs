// Stand-in for the XNAnimation pipeline extension: writes a SkinnedModelContent for the runtime's
// XNAnimation.SkinnedModelReader, written from the game's content file.
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace XNAnimation.Pipeline
{
    [ContentTypeWriter]
    public class SkinnedModelWriter : ContentTypeWriter<SkinnedModelContent>
    {
        protected override void Write(ContentWriter output, SkinnedModelContent value)
        {
            output.WriteObject(value.Model);
            // Each mesh part's material once more, so that the reader gets a fixup for the part
            // that runs after the model's own (which only then sets the part's effect).
            foreach (ModelMeshContent mesh in value.Model.Meshes)
            {
                foreach (ModelMeshPartContent part in mesh.MeshParts)
                    output.WriteSharedResource(part.Material);
            }

            output.Write(value.Bones.Count);
            foreach (SkinnedBoneContent bone in value.Bones)
            {
                output.Write(bone.Name ?? "");
                output.Write(bone.ParentIndex);
                output.Write(bone.BindPose);
                output.Write(bone.InverseBindPose);
            }

            output.Write(value.Clips.Count);
            foreach (AnimationClipContent clip in value.Clips)
            {
                output.Write(clip.Name ?? "");
                output.Write(clip.Duration.Ticks);
                foreach (var channel in clip.Channels)
                {
                    output.Write(channel.Count);
                    foreach (AnimationKeyframe key in channel)
                    {
                        output.Write(key.Time.Ticks);
                        output.Write(key.Transform);
                    }
                }
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "XNAnimation.SkinnedModelReader, XNAnimation";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "XNAnimation.SkinnedModel, XNAnimation";
        }
    }
}
