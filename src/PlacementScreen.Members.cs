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
        /// The panel rectangle of one slot; None or a combination of slots gives an empty
        /// rectangle.
        /// </summary>
        public Rectangle this[SlotFlag slot]
        {
            get { return GetSlotRect(slot); }
        }

        public Rectangle GetSlotRect(SlotFlag slot)
        {
            switch (slot)
            {
                case SlotFlag.Top: return TopSlot;
                case SlotFlag.Middle: return MiddleSlot;
                case SlotFlag.Left: return LeftSlot;
                case SlotFlag.Right: return RightSlot;
                case SlotFlag.TopRight: return TopRightSlot;
                case SlotFlag.TopLeft: return TopLeftSlot;
                case SlotFlag.BottomLeft: return BottomLeftSlot;
                case SlotFlag.BottomRight: return BottomRightSlot;
                default: return Rectangle.Empty;
            }
        }
    }
}
