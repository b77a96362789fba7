using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace LinkPop.AvatarAnimationBlendingSample
{
    // Plays avatar clips one after another. A clip started with Play is blended in from the
    // pose of the clip playing, so the avatar doesn't jump between animations.
    public class AvatarBlendedAnimation
    {
        // how long a new clip takes to blend in
        static readonly TimeSpan blendTime = TimeSpan.FromSeconds(0.25);

        AvatarAnimation currentAnimation;
        // the clip being blended in, null when there is no blend
        AvatarAnimation targetAnimation;
        TimeSpan blendElapsed;

        Matrix[] bones;
        ReadOnlyCollection<Matrix> boneTransforms;

        bool finishedAnimation = false;

        public AvatarBlendedAnimation(AvatarAnimation animation)
        {
            currentAnimation = animation;
            bones = new Matrix[animation.BoneTransforms.Count];
            animation.BoneTransforms.CopyTo(bones, 0);
            boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        // the face of the newest clip shows straight away
        public AvatarExpression Expression
        {
            get { return (targetAnimation ?? currentAnimation).Expression; }
        }

        // true once a clip that isn't looping has played to its end
        public bool FinishedAnimation
        {
            get { return finishedAnimation; }
        }

        // blends into animation; a blend already under way ends at the clip it was heading for
        public void Play(AvatarAnimation animation)
        {
            if (targetAnimation != null)
            {
                currentAnimation = targetAnimation;
            }
            targetAnimation = animation;
            blendElapsed = TimeSpan.Zero;
            finishedAnimation = false;
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            currentAnimation.Update(elapsedAnimationTime, loop);

            if (targetAnimation != null)
            {
                targetAnimation.Update(elapsedAnimationTime, loop);
                blendElapsed += elapsedAnimationTime;
                if (blendElapsed >= blendTime)
                {
                    currentAnimation = targetAnimation;
                    targetAnimation = null;
                }
            }

            if (targetAnimation == null)
            {
                currentAnimation.BoneTransforms.CopyTo(bones, 0);

                if (!loop && currentAnimation.CurrentPosition >= currentAnimation.Length)
                {
                    finishedAnimation = true;
                }
            }
            else
            {
                float amount = (float)(blendElapsed.TotalSeconds / blendTime.TotalSeconds);
                for (int i = 0; i < bones.Length; i++)
                {
                    bones[i] = blendBone(currentAnimation.BoneTransforms[i], targetAnimation.BoneTransforms[i], amount);
                }
            }
        }

        // turns, moves and scales a bone part of the way from one pose to the other
        static Matrix blendBone(Matrix from, Matrix to, float amount)
        {
            Vector3 fromScale, toScale, fromTranslation, toTranslation;
            Quaternion fromRotation, toRotation;
            from.Decompose(out fromScale, out fromRotation, out fromTranslation);
            to.Decompose(out toScale, out toRotation, out toTranslation);

            return Matrix.CreateScale(Vector3.Lerp(fromScale, toScale, amount)) *
                Matrix.CreateFromQuaternion(Quaternion.Slerp(fromRotation, toRotation, amount)) *
                Matrix.CreateTranslation(Vector3.Lerp(fromTranslation, toTranslation, amount));
        }
    }
}
