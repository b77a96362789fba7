// Stand-in for the console's avatar renderer and animations, which do not exist here: it draws
// nothing. Descriptions pick a random body type, and animations only keep time (each clip has a
// fixed length) and hold identity bone transforms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male
    }

    public class AvatarDescription
    {
        static Random random = new Random();

        public AvatarBodyType BodyType { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            AvatarDescription description = new AvatarDescription();
            description.BodyType = random.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male;
            return description;
        }
    }

    public struct AvatarExpression
    {
    }

    public class AvatarRenderer
    {
        // bones in an avatar skeleton
        public const int BoneCount = 71;

        public Matrix World;
        public Matrix View;
        public Matrix Projection;

        public AvatarRenderer(AvatarDescription description)
        {
        }

        // there is nothing to load
        public bool IsLoaded
        {
            get { return true; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Celebrate,
        Clap,
        Wave,
        MaleIdleCheckHand,
        MaleIdleLookAround,
        MaleIdleShiftWeight,
        MaleIdleStretch,
        MaleLaugh,
        MaleSurprised,
        MaleAngry,
        MaleCry,
        MaleConfused,
        FemaleIdleCheckNails,
        FemaleIdleFixShoe,
        FemaleIdleLookAround,
        FemaleIdleShiftWeight,
        FemaleLaugh,
        FemaleShocked,
        FemaleAngry,
        FemaleCry,
        FemaleConfused
    }

    public class AvatarAnimation
    {
        // every clip lasts this long
        static readonly TimeSpan ClipLength = TimeSpan.FromSeconds(3);

        ReadOnlyCollection<Matrix> boneTransforms;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            boneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        public TimeSpan Length
        {
            get { return ClipLength; }
        }

        public TimeSpan CurrentPosition { get; set; }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        // moves the clip on; a looping clip wraps round, otherwise it stops at its end
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsedAnimationTime;
            if (position >= Length)
            {
                if (loop)
                    position = TimeSpan.FromTicks(position.Ticks % Length.Ticks);
                else
                    position = Length;
            }
            CurrentPosition = position;
        }
    }
}
