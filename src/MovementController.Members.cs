using System;
using System.Collections.Generic;
using OpenTK;

public sealed partial class MovementController
{
    /// <summary>
    /// The player's name, shown over the map and saved with the session.
    /// </summary>
    public string PlayerName = string.Empty;

    /// <summary>
    /// A short second name of at most 10 characters, shown under the player's name.
    /// </summary>
    public string ShortName = string.Empty;

    public string PaletteName = string.Empty;

    public CharacterStats Stats = new CharacterStats();

    /// <summary>
    /// The direction the host is heading: the unit vector whose angle from +Z is the heading, the
    /// inverse of GeometryUtil.GetAngleAroundY.
    /// </summary>
    public Vector3 GetFacing()
    {
        double angle = AppContext.GetInstance().GetHost().ZoomLevel * Math.PI / 180.0;
        return new Vector3((float)Math.Sin(angle), 0f, (float)Math.Cos(angle));
    }

    /// <summary>
    /// Puts the five stats back to their starting value of 5; level and points follow from them:
    /// a sum of 25 is level 1, 6 points short of level 2 at 31.
    /// </summary>
    public void ResetProgress()
    {
        Stats.Power = 5;
        Stats.Defense = 5;
        Stats.Speed = 5;
        Stats.Skill = 5;
        Stats.Luck = 5;
        Stats.Level = 1;
        Stats.PointsToNextLevel = 6;
    }

    /// <summary>
    /// The five stats the player distributes, the level and points they give, and the values
    /// derived from them.
    /// </summary>
    public sealed class CharacterStats
    {
        public int Power = 5;
        public int Defense = 5;
        public int Speed = 5;
        public int Skill = 5;
        public int Luck = 5;
        public int Level = 1;
        public int PointsToNextLevel = 6;
        public int Rank;

        /// <summary>
        /// Armor from equipment; no equipment sets it yet.
        /// </summary>
        public int Armor;

        public int GetAttack() { return Power; }

        public int GetDefense() { return Defense; }

        public int GetSpeed() { return Speed; }

        public int GetMinDamage() { return Power / 2; }

        public int GetMaxDamage() { return Power; }

        public int GetHealth() { return Defense * 10; }

        public int GetMana() { return Skill * 10; }
    }

    public sealed partial class MoveSettings
    {
        /// <summary>
        /// How near the player must come to act on an actor: the range for the main-hand weapon
        /// kind (bare hands, blade, blunt, polearm, ranged), times Multiplier.
        /// </summary>
        public int GetRange()
        {
            CursorState mainHand = slots.GetMainHand();
            int range = UnarmedRange;
            if (mainHand != null)
            {
                ActorFlags kind = mainHand.Unit.Source.Flags;
                if (kind == ActorFlags.Blade)
                {
                    range = BladeRange;
                }
                else if (kind == ActorFlags.Blunt)
                {
                    range = BluntRange;
                }
                else if (kind == ActorFlags.Polearm)
                {
                    range = PolearmRange;
                }
                else if (kind == ActorFlags.Ranged)
                {
                    range = RangedRange;
                }
            }
            return range * Multiplier;
        }
    }

    public sealed partial class SlotMap
    {
        public CursorState Get(PlacementScreen.SlotFlag slot) { return entries[slot]; }

        public void Set(PlacementScreen.SlotFlag slot, CursorState cursor) { entries[slot] = cursor; }

        /// <summary>
        /// The weapon hand; weapons go to the board's Left slot, the figure's right hand.
        /// </summary>
        public CursorState GetMainHand() { return Get(PlacementScreen.SlotFlag.RightHand); }

        /// <summary>
        /// The shield hand.
        /// </summary>
        public CursorState GetOffHand() { return Get(PlacementScreen.SlotFlag.LeftHand); }

        /// <summary>
        /// The body piece (ActorFlags.Primary).
        /// </summary>
        public CursorState GetPrimaryItem() { return Get(PlacementScreen.SlotFlag.Body); }

        /// <summary>
        /// The head piece (ActorFlags.Secondary).
        /// </summary>
        public CursorState GetSecondaryItem() { return Get(PlacementScreen.SlotFlag.Head); }

        public CursorState GetLeftRing() { return Get(PlacementScreen.SlotFlag.LeftRing); }

        public CursorState GetRightRing() { return Get(PlacementScreen.SlotFlag.RightRing); }

        public void SetLeftRing(CursorState cursor) { Set(PlacementScreen.SlotFlag.LeftRing, cursor); }

        public void SetRightRing(CursorState cursor) { Set(PlacementScreen.SlotFlag.RightRing, cursor); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
