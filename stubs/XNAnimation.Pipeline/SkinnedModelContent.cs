// Stand-in for the XNAnimation pipeline extension: the build-time form of a skinned model
// (model, skeleton, clips), written from the game's content file.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace XNAnimation.Pipeline
{
    public class SkinnedModelContent
    {
        public ModelContent Model;
        public List<SkinnedBoneContent> Bones = new List<SkinnedBoneContent>();
        public List<AnimationClipContent> Clips = new List<AnimationClipContent>();
    }

    public class SkinnedBoneContent
    {
        public string Name;
        public int ParentIndex;
        public Matrix BindPose;
        public Matrix InverseBindPose;
    }

    public class AnimationClipContent
    {
        public string Name;
        public TimeSpan Duration;
        // Per skeleton bone: keyframes (time, transform relative to the parent bone), sorted by time.
        public List<AnimationKeyframe>[] Channels;
    }
}
