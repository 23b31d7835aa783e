/*
 * A dialog panel with no content of its own; it only passes its id, resolution, buttons and dock
 * mode to DialogScreen.
 */
using System.Drawing;
using System.Windows.Forms;

public sealed class EmptyPanel : DialogScreen
{
    public EmptyPanel(PanelId id, Size scaledResolution,
        MessageBoxButtons msgbuttons, DockMode dockMode)
        : base(id, scaledResolution, msgbuttons, dockMode)
    {
    }
}
