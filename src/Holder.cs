using System.Collections.Generic;
using Fendavio.Data;

/// <summary>
/// The motions of one character stance or stage object, by motion type and number. Each motion is
/// an animation plus the effect frame set played with it.
/// </summary>
public sealed class Holder
{
    public readonly Dictionary<EnumMotionType, List<Motion>> Motions = new Dictionary<EnumMotionType, List<Motion>>();

    public int GetMotionCount(EnumMotionType type)
    {
        List<Motion> motions;
        return this.Motions.TryGetValue(type, out motions) ? motions.Count : 0;
    }

    /// <summary>
    /// False with a null animation when the type has no motion with that number.
    /// </summary>
    public bool TryGetAnimation(EnumMotionType type, int number, out Animation animation)
    {
        List<Motion> motions;
        if (this.Motions.TryGetValue(type, out motions) && number >= 0 && number < motions.Count)
        {
            animation = motions[number].Animation;
            return true;
        }
        animation = null;
        return false;
    }

    /// <summary>
    /// The first motion held; a null animation when there is none.
    /// </summary>
    public void GetFirstMotion(out Animation animation, out EnumMotionType type, out int number)
    {
        foreach (KeyValuePair<EnumMotionType, List<Motion>> entry in this.Motions)
        {
            if (entry.Value.Count > 0)
            {
                animation = entry.Value[0].Animation;
                type = entry.Key;
                number = 0;
                return;
            }
        }
        animation = null;
        type = default(EnumMotionType);
        number = 0;
    }

    /// <summary>
    /// One name per motion in the form type_number, the form ViewerOptionsForm parses back.
    /// </summary>
    public string[] GetMotionNames()
    {
        List<string> names = new List<string>();
        foreach (KeyValuePair<EnumMotionType, List<Motion>> entry in this.Motions)
        {
            for (int i = 0; i < entry.Value.Count; i++)
            {
                names.Add(entry.Key.ToString() + "_" + i.ToString());
            }
        }
        return names.ToArray();
    }

    public sealed class Motion
    {
        public readonly Animation Animation;
        public FrameSet Effect;

        public Motion(Animation animation, FrameSet effect)
        {
            this.Animation = animation;
            this.Effect = effect;
        }
    }

    /// <summary>
    /// Builds the motion set of one character in one weapon stance.
    /// </summary>
    public sealed class MotionSetBuilder
    {
        private readonly int characterId;
        private readonly EnumWeaponType weaponType;

        public MotionSetBuilder(int characterId, EnumWeaponType weaponType)
        {
            this.characterId = characterId;
            this.weaponType = weaponType;
        }

        /// <summary>
        /// Which animation ids make up a stance's motions is not in the source (only the emotion
        /// ids, characterId + 1500 + n, are, in WeaponMotionSet), so no set can be built.
        /// </summary>
        public Holder Build()
        {
            throw new System.NotSupportedException(string.Format("motion ids of character {0}, stance {1}: layout not in the source", this.characterId, this.weaponType));
        }
    }
}
