/*
 * A NumericUpDown that rewrites mouse-wheel messages before the base control sees them. It adds up
 * raw wheel deltas, passes on only whole 120-unit notches divided by the system's scroll-line
 * setting, and keeps the remainder for later messages.
 */
using System;
using System.Windows.Forms;


public sealed class MouseWheelNumericUpDown : NumericUpDown
{
    private int wheelDelta;

    public MouseWheelNumericUpDown()
        : base()
    {}

    protected override void WndProc(ref Message m)
    {
        // 522 is WM_MOUSEWHEEL. A zero scroll-line setting skips the rewrite, which also avoids
        // dividing by zero.
        if (m.Msg == 522 && SystemInformation.MouseWheelScrollLines > 0)
        {
            // The signed wheel delta sits in WParam's high 16 bits.
            wheelDelta += (int)(long)m.WParam >> 16;
            // For example, with 180 accumulated and 3 lines, 120/3 gives 40 to forward and 60
            // stays for the next message.
            int num = ((wheelDelta / 120) * 120) / SystemInformation.MouseWheelScrollLines;
            wheelDelta %= 120;
            // Replaces the high word with the new delta and keeps the low word's key-state bits.
            m.WParam = (IntPtr)((num << 16) | (((int)(long)m.WParam) & 65535));
        }
        base.WndProc(ref m);
    }

    public override string Text
    {
        get
        {
            return base.Text;
        }
        set
        {
            base.Text = value;
        }
    }
}
