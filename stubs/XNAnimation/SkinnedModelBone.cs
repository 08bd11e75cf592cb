// Stand-in for the XNAnimation library: one bone of a skinned model's skeleton, written from the
// game's calls.
using Microsoft.Xna.Framework;

namespace XNAnimation
{
    public class SkinnedModelBone
    {
        internal string Name;

        /// <summary>Index of the parent bone, or -1 for the root.</summary>
        internal int ParentIndex;

        /// <summary>Rest transform relative to the parent bone.</summary>
        internal Matrix BindPose;

        /// <summary>Inverse of the bone's rest transform in model space.</summary>
        internal Matrix InverseBindPose;
    }
}
