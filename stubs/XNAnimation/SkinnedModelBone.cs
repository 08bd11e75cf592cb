// Stand-in for the XNAnimation library: one bone of a skinned model's skeleton, written from the
// game's calls.
using Microsoft.Xna.Framework;

namespace XNAnimation
{
    public class SkinnedModelBone
    {
        public string Name { get; internal set; }

        /// <summary>Index of the parent bone, or -1 for the root.</summary>
        public int ParentIndex { get; internal set; }

        /// <summary>Rest transform relative to the parent bone.</summary>
        public Matrix BindPose { get; internal set; }

        /// <summary>Inverse of the bone's rest transform in model space.</summary>
        public Matrix InverseBindPose { get; internal set; }
    }
}
