// Stand-in for Xbox LIVE's service (Microsoft.Xna.Framework.GamerServices): avatars. No avatar
// renderer is rebuilt: it draws nothing, is loaded at once, and its animations only keep time.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        AvatarDescription()
        {
        }

        public AvatarDescription(AvatarDescription description)
        {
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }

    public enum AvatarAnimationPreset { Stand4, Celebrate }

    public struct AvatarExpression
    {
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription description)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public bool IsLoaded
        {
            // Always true here. XNA's AvatarRenderer loads the avatar asynchronously and reports
            // false until it is ready.
            get { return true; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AvatarAnimation
    {
        readonly Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            Length = preset == AvatarAnimationPreset.Celebrate ? TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(5);
        }

        public TimeSpan CurrentPosition { get; set; }
        public TimeSpan Length { get; private set; }
        public IList<Matrix> BoneTransforms
        {
            get { return bones; }
        }
        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        /// <summary>
        /// Moves the position on, wrapping when looping and stopping at Length otherwise.
        /// </summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            TimeSpan position = CurrentPosition + elapsed;
            if (position >= Length)
                position = loop ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            CurrentPosition = position;
        }
    }
}
