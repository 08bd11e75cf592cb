// Stand-in for the XNAnimation library: plays an animation clip on a skeleton and gives the bone
// poses for drawing, written from the game's calls.
using System;
using Microsoft.Xna.Framework;

namespace XNAnimation.Controllers
{
    /// <summary>
    /// Plays one clip on a skeleton: StartClip resets time to zero, Update adds elapsed time
    /// (wrapping when looping, otherwise stopping at the end), and both rebuild the pose. Each
    /// bone's local transform is sampled from its keyframes or taken from the bind pose, then
    /// chained onto its parent's pose (the root onto the matrix given to Update). Parents must come
    /// before children in the array, since each bone reads its parent's pose from this same pass.
    /// </summary>
    public class AnimationController
    {
        private SkinnedModelBone[] skeleton;
        private AnimationClip clip;
        private TimeSpan time;
        private Matrix parent = Matrix.Identity;
        private Matrix[] localPose;
        private Matrix[] absolutePose;
        private Matrix[] skinnedPose;

        public AnimationController(SkinnedModelBone[] skeletonBones)
        {
            skeleton = skeletonBones;
            localPose = new Matrix[skeleton.Length];
            absolutePose = new Matrix[skeleton.Length];
            skinnedPose = new Matrix[skeleton.Length];
            UpdatePose();
        }

        /// <summary>How translations are blended between keyframes. Orientation and scale are
        /// always blended linearly.</summary>
        public InterpolationMode TranslationInterpolation { get; set; } = InterpolationMode.Linear;

        /// <summary>When true the clip starts over at its end instead of stopping.</summary>
        public bool LoopEnabled { get; set; }

        /// <summary>True from StartClip until a clip that does not loop reaches its end.</summary>
        public bool IsPlaying { get; private set; }

        /// <summary>Per bone: inverse bind pose times the animated model-space pose.</summary>
        public Matrix[] SkinnedBoneTransforms
        {
            get { return skinnedPose; }
        }

        /// <summary>The bone's animated transform in model space (times the parent matrix).</summary>
        public Matrix GetBoneAbsoluteTransform(int bone)
        {
            return absolutePose[bone];
        }

        public void StartClip(AnimationClip animationClip)
        {
            clip = animationClip;
            time = TimeSpan.Zero;
            IsPlaying = true;
            UpdatePose();
        }

        public void Update(TimeSpan elapsedTime, Matrix parentBone)
        {
            parent = parentBone;
            if (clip != null && IsPlaying)
            {
                time += elapsedTime;
                if (time >= clip.Duration)
                {
                    if (LoopEnabled && clip.Duration > TimeSpan.Zero)
                    {
                        time = TimeSpan.FromTicks(time.Ticks % clip.Duration.Ticks);
                    }
                    else
                    {
                        time = clip.Duration;
                        IsPlaying = false;
                    }
                }
            }
            UpdatePose();
        }

        private void UpdatePose()
        {
            for (int i = 0; i < skeleton.Length; i++)
            {
                if (clip != null && i < clip.Channels.Length && clip.Channels[i].Length > 0)
                    localPose[i] = Sample(clip.Channels[i]);
                else
                    localPose[i] = skeleton[i].BindPose;

                int p = skeleton[i].ParentIndex;
                absolutePose[i] = localPose[i] * (p < 0 ? parent : absolutePose[p]);
                skinnedPose[i] = skeleton[i].InverseBindPose * absolutePose[i];
            }
        }

        private Matrix Sample(Keyframe[] keys)
        {
            int i = 0;
            while (i < keys.Length - 1 && keys[i + 1].Time <= time)
                i++;
            int last = keys.Length - 1;
            Keyframe a = keys[i];
            Keyframe b = keys[Math.Min(i + 1, last)];

            float amount = 0f;
            if (b.Time > a.Time)
                amount = MathHelper.Clamp((float)((time - a.Time).Ticks / (double)(b.Time - a.Time).Ticks), 0f, 1f);

            Vector3 translation;
            switch (TranslationInterpolation)
            {
                case InterpolationMode.None:
                    translation = a.Translation;
                    break;
                case InterpolationMode.Cubic:
                    translation = Vector3.CatmullRom(keys[Math.Max(i - 1, 0)].Translation, a.Translation,
                        b.Translation, keys[Math.Min(i + 2, last)].Translation, amount);
                    break;
                default:
                    translation = Vector3.Lerp(a.Translation, b.Translation, amount);
                    break;
            }

            return Matrix.CreateScale(Vector3.Lerp(a.Scale, b.Scale, amount)) *
                Matrix.CreateFromQuaternion(Quaternion.Slerp(a.Orientation, b.Orientation, amount)) *
                Matrix.CreateTranslation(translation);
        }
    }
}
