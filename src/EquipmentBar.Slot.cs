using System.Drawing;

public sealed partial class EquipmentBar
{
    public sealed partial class Slot
    {
        /// <summary>
        /// True when the point, in the bar's own units, lies on this slot.
        /// </summary>
        public bool IsArea(Point point)
        {
            return bounds.Contains(point);
        }
    }
}
