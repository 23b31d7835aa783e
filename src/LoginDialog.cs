/*
 * Builds a login dialog with confirm and cancel buttons, two image-only label buttons and two text
 * editors for username and password. The constructor lays out the controls and places the editors'
 * text boxes in a new WinForms ContentPanel. OnInitialize pre-fills the username, assigns sprite
 * cells and routes IME candidate events to the candidate-list panel. OnRender draws the textured
 * background quad, then draws each control.
 */
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Windows.Forms;


/// <summary>
/// OnInitialize must run before the first OnRender, because the sprite regions the buttons draw
/// with are assigned there.
/// </summary>
public sealed class LoginDialog : DialogScreen
{
    public ButtonControl confirmButton;
    public ButtonControl cancelButton;
    public ButtonControl usernameLabel;
    public ButtonControl passwordLabel;
    public TextEditor usernameBox;
    public TextEditor passwordBox;

    public LoginDialog(PanelId panelId, System.Drawing.Size size, MessageBoxButtons buttons, DockMode dockMode)
        : base(panelId, size, buttons, dockMode)
    {
        // Confirm sits at x 144 and cancel at x 20, both 86×38. That size matches their source
        // cells in OnInitialize, so sprites are copied one-to-one.
        confirmButton = new ButtonControl(StringDecoder.LookupString(-1118858493), string.Empty, new System.Drawing.Rectangle(144, 84, 86, 38), this, null, null);
        cancelButton = new ButtonControl(StringDecoder.LookupString(-1118858473), string.Empty, new System.Drawing.Rectangle(20, 84, 86, 38), this, null, null);
        // The labels are ButtonControls built with null handler arguments and are used only as
        // 189×30 images.
        usernameLabel = new ButtonControl(StringDecoder.LookupString(-1118858472), string.Empty, new System.Drawing.Rectangle(31, 130, 189, 30), this, null, null);
        passwordLabel = new ButtonControl(StringDecoder.LookupString(-1118858260), string.Empty, new System.Drawing.Rectangle(31, 164, 189, 30), this, null, null);
        usernameBox = new TextEditor(StringDecoder.LookupString(-1118858255), string.Empty, new System.Drawing.Rectangle(97, 18, 129, 22), 2, false, this);
        // Limits the underlying text box to 12 characters for the username; the password box gets
        // 16.
        usernameBox.GetTextBox().MaxLength = 12;
        passwordBox = new TextEditor(StringDecoder.LookupString(-1118858301), string.Empty, new System.Drawing.Rectangle(97, 44, 129, 22), 2, false, this);
        passwordBox.GetTextBox().MaxLength = 16;
        // A fresh WinForms Panel replaces any previous ContentPanel, and the two text boxes become
        // its child controls.
        ContentPanel = new System.Windows.Forms.Panel();
        ContentPanel.Controls.Add(usernameBox.GetTextBox());
        ContentPanel.Controls.Add(passwordBox.GetTextBox());
        // All six controls go into Items, but OnRender draws each one explicitly.
        Items.Add(confirmButton);
        Items.Add(cancelButton);
        Items.Add(usernameLabel);
        Items.Add(passwordLabel);
        Items.Add(usernameBox);
        Items.Add(passwordBox);
    }

    public override void OnInitialize()
    {
        // Pre-fills the username from the current session's PlayerName.
        usernameBox.SetText(AppContext.GetInstance().GetSession().PlayerName);
        // All four use the Pressed state, one source id and a 256×256 sheet. The cells stack:
        // cancel at (0,0) and confirm at (86,0), both 86×38; the labels sit at y 38 and y 68, each
        // 189×30.
        confirmButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62102, new Rectangle(86, 0, 86, 38), 256, 256);
        cancelButton.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62102, new Rectangle(0, 0, 86, 38), 256, 256);
        usernameLabel.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62102, new Rectangle(0, 38, 189, 30), 256, 256);
        passwordLabel.AddSpriteRegion(ButtonControl.RegionLayer.Base, ButtonControl.ButtonState.Pressed, 62102, new Rectangle(0, 68, 189, 30), 256, 256);
        // Both boxes forward IME candidate changes and candidate-list closing to the panel stored
        // under PanelId.CandidateList. The cast requires that entry to be a CandidateListScreen.
        usernameBox.GetTextBox().AddCandidatesChangedHandler(new Fendavio.Utl.ImeTextBox.CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidatesChanged));
        usernameBox.GetTextBox().AddCandidateListClosedHandler(new Fendavio.Utl.ImeTextBox.CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidateListClosed));
        passwordBox.GetTextBox().AddCandidatesChangedHandler(new Fendavio.Utl.ImeTextBox.CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidatesChanged));
        passwordBox.GetTextBox().AddCandidateListClosedHandler(new Fendavio.Utl.ImeTextBox.CandidateEventHandler(((CandidateListScreen)AppContext.Panels[PanelId.CandidateList]).OnCandidateListClosed));
    }



    public override void OnRender(ViewerState state, float delta)
    {
        // With the viewport set to ContentBounds, the quad's -1..1 vertex range fills exactly the
        // dialog's content area.
        RenderState.BindTexture(TextureAtlas.TextureSlot.LoginPanel);
        GL.Viewport(ContentBounds);
        GL.Begin(PrimitiveType.Quads);
        // Only the part of the texture from u 0 to 0.98046875 and v 0 to 0.94140625 is sampled.
        // The bottom vertices take the larger v, so texture row v=0 lands at the top edge.
        GL.TexCoord2(0.0f, 0.94140625f);
        GL.Vertex2(-1, -1);
        GL.TexCoord2(0.98046875f, 0.94140625f);
        GL.Vertex2(1, -1);
        GL.TexCoord2(0.98046875f, 0.0f);
        GL.Vertex2(1, 1);
        GL.TexCoord2(0, 0);
        GL.Vertex2(-1, 1);
        GL.End();
        // Buttons scale by ViewScaleX/Y while the editors use ContentNormalizeX/Y; all are drawn
        // at full alpha.
        confirmButton.Draw(ViewScaleX, ViewScaleY, 1.0f);
        cancelButton.Draw(ViewScaleX, ViewScaleY, 1.0f);
        usernameLabel.Draw(ViewScaleX, ViewScaleY, 1.0f);
        passwordLabel.Draw(ViewScaleX, ViewScaleY, 1.0f);
        usernameBox.Draw(ContentNormalizeX, ContentNormalizeY, 1.0f);
        passwordBox.Draw(ContentNormalizeX, ContentNormalizeY, 1.0f);
    }
}
