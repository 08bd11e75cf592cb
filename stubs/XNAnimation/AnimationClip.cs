// Stand-in for the XNAnimation library: an animation clip, keyframes per skeleton bone, written
// from the game's calls.
using System;
using Microsoft.Xna.Framework;

namespace XNAnimation
{
    public class AnimationClip
    {
        internal string Name;

        internal TimeSpan Duration;

        /// <summary>Keyframes of each bone, indexed by skeleton bone and sorted by time; empty
        /// for a bone that keeps its bind pose.</summary>
        internal Keyframe[][] Channels;
    }

    internal struct Keyframe
    {
        public TimeSpan Time;
        public Vector3 Scale;
        public Quaternion Orientation;
        public Vector3 Translation;
    }
}
