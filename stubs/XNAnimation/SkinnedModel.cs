// Stand-in for the XNAnimation library: a skinned model (MonoGame model, skeleton and animation
// clips) as loaded by Content.Load<SkinnedModel>, written from the game's calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace XNAnimation
{
    public class SkinnedModel
    {
        /// <summary>The drawable model; every mesh effect is a SkinnedModelBasicEffect.</summary>
        public Model Model { get; internal set; }

        /// <summary>Skeleton bones in flattened order: a parent always comes before its children.</summary>
        public SkinnedModelBone[] SkeletonBones { get; internal set; }

        /// <summary>Animation clips by name.</summary>
        public SortedList<string, AnimationClip> AnimationClips { get; internal set; }
    }
}
