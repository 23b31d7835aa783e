/*
 * A WinForms panel that switches on double buffering when constructed, which reduces flicker while
 * repainting.
 */
using System.Windows.Forms;

public sealed class BufferedPanel : Panel
{
    public BufferedPanel()
    {
        this.DoubleBuffered = true;
    }
}
