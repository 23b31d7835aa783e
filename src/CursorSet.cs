using System.Drawing;
using System.Windows.Forms;
using DilmunCommon.Net;
using OpenTK;

/// <summary>
/// The client's single set of shared front-end things: the mouse cursors, the GL view they are
/// used on, the server connection and the version text.
/// </summary>
public sealed class CursorSet
{
    private static CursorSet instance = new CursorSet();

    /// <summary>
    /// Version text of this build, as shown in the help panel and the start-up log.
    /// </summary>
    public static string VersionText = typeof(CursorSet).Assembly.GetName().Version.ToString();

    /// <summary>
    /// Cursors cut from the cursor texture by TileTextureLoader.LoadCursors; index 0 is the normal
    /// pointer.
    /// </summary>
    public static Cursor[] Cursors;

    /// <summary>
    /// Set once the shader program has been built.
    /// </summary>
    public bool ShadersBuilt;

    /// <summary>
    /// The GL view the client draws into.
    /// </summary>
    public GLControl GlView;

    /// <summary>
    /// Discards packets until the login confirm connects the game client.
    /// </summary>
    public Transport Connection = new NullConnection();

    private CursorSet()
    {
    }

    public static CursorSet GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Mouse position in the GL view's client coordinates.
    /// </summary>
    public Point MousePosition
    {
        get { return GlView.PointToClient(Control.MousePosition); }
    }

    /// <summary>
    /// Sets the GL view the client draws into.
    /// </summary>
    public void SetGlView(ShaderViewport view)
    {
        GlView = view;
    }
}
