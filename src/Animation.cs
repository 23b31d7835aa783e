using System.Collections.Generic;
using OpenTK;

/// <summary>
/// A skeletal animation clip as AnimationLoader reads it: the bone tree, one root position per
/// frame and one rotation per bone and frame.
/// </summary>
public sealed class Animation
{
    public readonly int Id;
    public Dictionary<int, AnimationBone> Bones = new Dictionary<int, AnimationBone>();
    public Quaternion[,] BoneRotations;
    public float[,] RootPositions;

    public Animation(int id)
    {
        this.Id = id;
    }

    public int GetFrameCount()
    {
        return this.BoneRotations.GetLength(1);
    }

    public sealed class AnimationBone
    {
        public readonly int Index;
        public readonly int FrameCount;
        public AnimationBone Parent;
        public Matrix4 BindMatrix;

        public AnimationBone(int index, int frameCount)
        {
            this.Index = index;
            this.FrameCount = frameCount;
        }
    }
}
