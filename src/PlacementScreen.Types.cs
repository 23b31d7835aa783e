using System.Drawing;

public sealed partial class PlacementScreen
{
    /// <summary>
    /// The eight equipment slots, one bit each. The board names (by the slot's place on the panel)
    /// and the body names (by what the slot holds) are the same slots: the panel shows the figure
    /// facing the viewer, so its left column is the right hand and its left ring the right ring.
    /// Stored as int.
    /// </summary>
    [System.Flags]
    public enum SlotFlag
    {
        None = 0,
        Top = 1,
        Head = Top,
        Middle = 2,
        Body = Middle,
        Left = 4,
        RightHand = Left,
        Right = 8,
        LeftHand = Right,
        TopRight = 16,
        Neck = TopRight,
        TopLeft = 32,
        Waist = TopLeft,
        BottomLeft = 64,
        RightRing = BottomLeft,
        BottomRight = 128,
        LeftRing = BottomRight,
    }

    public sealed partial class BoardLayout
    {
        /// <summary>
        /// The panel rectangle of a slot. For a combination (the two ring slots of a Paired piece)
        /// it is the first slot of the combination, which for the rings has the same height and
        /// bottom as the other; None gives an empty rectangle.
        /// </summary>
        public Rectangle this[SlotFlag slot]
        {
            get { return GetSlotRect(slot); }
        }

        public Rectangle GetSlotRect(SlotFlag slot)
        {
            if ((slot & SlotFlag.Top) != 0) return TopSlot;
            if ((slot & SlotFlag.Middle) != 0) return MiddleSlot;
            if ((slot & SlotFlag.Left) != 0) return LeftSlot;
            if ((slot & SlotFlag.Right) != 0) return RightSlot;
            if ((slot & SlotFlag.TopRight) != 0) return TopRightSlot;
            if ((slot & SlotFlag.TopLeft) != 0) return TopLeftSlot;
            if ((slot & SlotFlag.BottomLeft) != 0) return BottomLeftSlot;
            if ((slot & SlotFlag.BottomRight) != 0) return BottomRightSlot;
            return Rectangle.Empty;
        }
    }
}
