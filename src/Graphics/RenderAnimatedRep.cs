/*
 * Wraps one animation controller and picks clips by index into AnimatedModelManager.ModelList,
 * where each entry's first clip is one animation. Init builds the controller from that model's
 * skeleton and stores the index as the base Offset. StartAnimation plays animation numbers
 * relative to that base. Update advances the controller and falls back to the base animation
 * whenever a clip stops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using XNAnimation;
using XNAnimation.Controllers;
using XNAnimation.Effects;

namespace NightOfDoom2.Graphics
{
    class RenderAnimatedRep
    {
        public Vector3 Position = Vector3.Zero;
        public Matrix Rotation = Matrix.Identity;
        public Vector3 Forward = Vector3.Zero;

        public AnimationController animationController;
        public int activeAnimationClipIndex;

        public int ModelID;
        public int PlayerNumber = -1;
        public bool Active;
        public int CurrentAnimation;
        public int Offset;

        public void Init(int Modelid)
        {
            animationController = new AnimationController(AnimatedModelManager.ModelList[Modelid].skinnedModel.SkeletonBones);
            animationController.TranslationInterpolation = InterpolationMode.Cubic;
            animationController.StartClip(AnimatedModelManager.ModelList[Modelid].skinnedModel.AnimationClips.Values[activeAnimationClipIndex]);
            ModelID = Modelid;
            CurrentAnimation = Modelid;
            Offset = Modelid;
            PlayerNumber = -1;
        }

        public void StartAnimation(int Animation)
        {
            if (PlayerNumber != -1)
            {
                // Once a player number is set, the base becomes 40 instead of the model index.
                // Init resets PlayerNumber to -1, so this applies only if a number is assigned
                // later.
                Offset = 40;
            }
            Animation += Offset;
            activeAnimationClipIndex = 0;
            animationController.StartClip(AnimatedModelManager.ModelList[Animation].skinnedModel.AnimationClips.Values[activeAnimationClipIndex]);
            // Only absolute indices 4, 9, 14, 19 and 24 loop. Example: with Offset 9, Animation 0
            // plays index 9 and loops, while Animation 2 plays index 11 once.
            switch (Animation)
            {
                case 4:
                    animationController.LoopEnabled = true;
                    break;
                case 9:
                    animationController.LoopEnabled = true;
                    break;
                case 14:
                    animationController.LoopEnabled = true;
                    break;
                case 19:
                    animationController.LoopEnabled = true;
                    break;
                case 24:
                    animationController.LoopEnabled = true;
                    break;
                default:
                    animationController.LoopEnabled = false;
                    break;
            }
            CurrentAnimation = Animation;
        }

        public void Update(GameTime Time)
        {
            // Doubling the elapsed ticks plays clips at twice speed. When a one-shot clip ends,
            // the base animation restarts, and it loops for the bases listed above.
            animationController.Update(TimeSpan.FromTicks(Time.ElapsedGameTime.Ticks * 2), Matrix.Identity);
            if (!animationController.IsPlaying)
            {
                StartAnimation(0);
            }
        }
    }
}
