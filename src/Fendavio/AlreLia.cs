/*
 * Runs the main window of a 3D viewer with a networked session. It finds the data folder, fills
 * key tables from folder listings, builds the OpenGL viewport, audio and panels, and starts a
 * background STA thread. Mouse, wheel and key events from the viewport go to the panels in
 * AppContext.Panels, filtered by ViewState.Context, or move the camera and map. AnimationTimer
 * drives the frames before the session starts, until login is confirmed and loading reports done;
 * RefreshTimer then draws through FrameUpdater. Every 150 ms the worker thread maps the map
 * position to a detail level and tool, and handles the music requests that it or WndProc leaves in
 * PendingAction. It also frees finished sound buffers. Closing aborts both worker threads and
 * saves the window geometry and settings.
 */
namespace Fendavio
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Management;
	using System.Media;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	using OpenTK;
	using OpenTK.Graphics;
	using SharpDX.DirectSound;
	using AppContext = global::AppContext;

	public sealed class AlreLia : Form
	{
		/// <summary>
		/// Startup order matters. Settings are loaded before the data folder check, and that folder
		/// feeds DataDirectory, the key tables, the music copy and the sound path. Everything inside the
		/// second try is logged and skipped on failure, leaving the form partly set up.
		/// </summary>
		public AlreLia()
		{
			// Exceptions from InitializeComponent are discarded, and the constructor carries on
			// with whatever controls were created before the failure.
			try
			{
				InitializeComponent();
			}
			catch (Exception)
			{
			}

			// ViewState comes from its field initializer, which runs before this body, so it
			// exists here. It learns its form before it is handed to SetHost and ResourceLoader.
			ViewState.Viewer = this;
			AppContext.GetInstance().Localization = new Localization();
			AppContext.GetInstance().SetHost(ViewState);
			AppContext.ActiveScene = new ResourceLoader(ViewState);
			AppContext.GetInstance().SetState(new ViewerSettings(string.Empty));

			// This replaces the window title set in InitializeComponent with the localized entry
			// for the looked-up key.
			Text = AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118840026)].GetText();

			// Fallback search for the data folder. Three fixed candidates are tried in order and
			// the first that exists wins. Each branch tests one looked-up path and stores another
			// looked-up value. If none exists, the user is asked to pick a folder.
			if (AppContext.GetInstance().GetState().DataFolder == string.Empty || !Directory.Exists(AppContext.GetInstance().GetState().DataFolder))
			{
				if (Directory.Exists(StringDecoder.LookupString(-1118840018)))
				{
					AppContext.GetInstance().GetState().DataFolder = StringDecoder.LookupString(-1118840013);
				}
				else if (Directory.Exists(StringDecoder.LookupString(-1118840006)))
				{
					AppContext.GetInstance().GetState().DataFolder = StringDecoder.LookupString(-1118839840);
				}
				else if (Directory.Exists(StringDecoder.LookupString(-1118839861)))
				{
					AppContext.GetInstance().GetState().DataFolder = StringDecoder.LookupString(-1118839881);
				}
				else
				{
					FolderBrowserDialog fbd = new FolderBrowserDialog();
					fbd.Description = StringDecoder.LookupString(-1118839928);
					fbd.RootFolder = Environment.SpecialFolder.Desktop;
					fbd.SelectedPath = StringDecoder.LookupString(-1118840225);

					// If the dialog is cancelled, or the chosen folder lacks the expected
					// subfolder, DataFolder keeps its previous, unusable value and only a message
					// box is shown.
					if (fbd.ShowDialog(this) == DialogResult.OK)
					{
						if (Directory.Exists(fbd.SelectedPath + StringDecoder.LookupString(-1118840283)))
						{
							AppContext.GetInstance().GetState().DataFolder = fbd.SelectedPath + StringDecoder.LookupString(-1118840279);
						}
						else
						{
							MessageBox.Show(StringDecoder.LookupString(-1118840271));
						}
					}
				}

				// Settings are saved whenever the fallback ran, even when no folder was found.
				AppContext.GetInstance().GetState().SaveSettings();
			}

			// Every later file lookup uses DataDirectory. If DataFolder is still missing,
			// Directory.GetFiles on it throws. That loop sits outside the later try block, so the
			// constructor itself would fail.
			AppContext.DataDirectory = AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118840166);

			// Each optional folder adds one entry per file, keyed by the bare file name with no
			// directory, and the value is always true. If the folder is missing, that table stays
			// as it was.
			if (Directory.Exists(StringDecoder.LookupString(-1118839442)))
			{
				foreach (string f in Directory.GetFiles(StringDecoder.LookupString(-1118839440)))
				{
					AppContext.ActiveKeys.Add(Path.GetFileName(f), true);
				}
			}

			if (Directory.Exists(StringDecoder.LookupString(-1118839487)))
			{
				foreach (string f in Directory.GetFiles(StringDecoder.LookupString(-1118839469)))
				{
					AppContext.ExpandedKeys.Add(Path.GetFileName(f), true);
				}
			}

			if (Directory.Exists(StringDecoder.LookupString(-1118839516)))
			{
				foreach (string f in Directory.GetFiles(StringDecoder.LookupString(-1118839498)))
				{
					AppContext.VisibleKeys.Add(Path.GetFileName(f), true);
				}
			}

			// Unlike the three folders above, this listing has no existence check. Every file
			// directly in DataDirectory becomes an enabled key.
			foreach (string f in Directory.GetFiles(AppContext.DataDirectory))
			{
				AppContext.EnabledKeys.Add(Path.GetFileName(f), true);
			}

			Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839545), string.Format(StringDecoder.LookupString(-1118839544), AppContext.GetInstance().GetState().DataFolder), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 153);

			// Linear search over the enabled keys. At the first name that equals the looked-up
			// string, PlacedPiece.DefaultKey is set to 61453 and the search stops. If no name
			// matches, the default is left untouched.
			foreach (string s in AppContext.EnabledKeys.Keys)
			{
				if (s == StringDecoder.LookupString(-1118839413))
				{
					PlacedPiece.DefaultKey = 61453;
					break;
				}
			}

			// These loaders and AppContext.Start run only after all four key tables are filled.
			Levels.LoadTables();
			Levels.LoadMeshParts();
			ResourceCache.Initialize();
			AppContext.Start();

			// Reading Handle forces the native window to be created. The audio manager's closing
			// handler is added after Form_FormClosing, which InitializeComponent wired, so that
			// handler runs first on close.
			audioManager = new AudioManager(Handle);
			this.FormClosing += audioManager.OnFormClosing;

			((LoginDialog)AppContext.Panels[PanelId.Login]).confirmButton.AddClickHandler(new ButtonControl.ClickHandler(OnConfirmClicked));
			((LoginDialog)AppContext.Panels[PanelId.Login]).cancelButton.AddClickHandler(new ButtonControl.ClickHandler(OnQuitClicked));
			// The translation is applied after the login dialog's buttons have their handlers.
			AppContext.GetInstance().Localization.ApplyTranslation();

			AppContext.GetInstance().GetState().SaveSettings();
			// The viewport from InitializeComponent has no multisampling. It is rebuilt only when
			// FsaaSamples is above zero. This happens before CursorSet and the MouseWheel handler
			// take GlView, so both attach to the final control; RecreateGlView does not wire
			// MouseWheel itself.
			if (AppContext.GetInstance().GetState().FsaaSamples > 0)
			{
				RecreateGlView();
			}

			CursorSet.GetInstance().SetGlView(GlView);
			GlView.MouseWheel += GlView_MouseWheel;
			// The IME handlers let text being composed show in ViewState.StatusText before it is
			// committed.
			inputBox.AddCompositionStartedHandler(new Utl.ImeTextBox.CompositionEventHandler(OnImeCompositionStart));
			inputBox.AddCompositionChangedHandler(new Utl.ImeTextBox.CompositionEventHandler(OnImeCompositionUpdate));

			try
			{
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839397), string.Format(StringDecoder.LookupString(-1118839700), CursorSet.VersionText), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 201);

				// Reads system information through WMI. Each instance of the looked-up class logs
				// one property, and each row of the looked-up query logs two. Both collections and
				// their sources are disposed once the loops end.
				ManagementClass mc = new ManagementClass(StringDecoder.LookupString(-1118839729));
				ManagementObjectCollection moc = mc.GetInstances();
				foreach (ManagementObject mo in moc)
				{
					Logger.GetInstance().Write(Logger.LogLevel.Message, StringDecoder.LookupString(-1118839719), string.Format(StringDecoder.LookupString(-1118839766), mo[StringDecoder.LookupString(-1118839805)].ToString()), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 212);
				}

				moc.Dispose();
				mc.Dispose();

				ManagementObjectSearcher mos = new ManagementObjectSearcher(new SelectQuery(StringDecoder.LookupString(-1118839800)));
				ManagementObjectCollection found = mos.Get();
				foreach (ManagementBaseObject mo in found)
				{
					Logger.GetInstance().Write(Logger.LogLevel.Message, StringDecoder.LookupString(-1118839572), string.Format(StringDecoder.LookupString(-1118839555), mo[StringDecoder.LookupString(-1118839594)].ToString()), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 221);
					Logger.GetInstance().Write(Logger.LogLevel.Message, StringDecoder.LookupString(-1118839589), string.Format(StringDecoder.LookupString(-1118839636), mo[StringDecoder.LookupString(-1118839665)].ToString()), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 222);
				}

				found.Dispose();
				mos.Dispose();

				string edition = AppContext.GetInstance().GetState().Edition;
				// If the stored Edition is not one of the four known values, it is derived from
				// the detected game variant.
				if (edition == string.Empty || (edition != StringDecoder.LookupString(-1118839653) && edition != StringDecoder.LookupString(-1118838943) && edition != StringDecoder.LookupString(-1118838921) && edition != StringDecoder.LookupString(-1118838969)))
				{
					// The switch has no default case. If DetectEdition returns any other value,
					// Edition keeps whatever was stored.
					switch (Utl.DetectEdition(AppContext.GetInstance().GetState().DataFolder))
					{
						case GameEdition.Original:
							AppContext.GetInstance().GetState().Edition = StringDecoder.LookupString(-1118839653);
							break;

						case GameEdition.Expansion:
							AppContext.GetInstance().GetState().Edition = StringDecoder.LookupString(-1118838943);
							break;

						case GameEdition.Remaster:
							AppContext.GetInstance().GetState().Edition = StringDecoder.LookupString(-1118838921);
							break;

						case GameEdition.Enhanced:
							AppContext.GetInstance().GetState().Edition = StringDecoder.LookupString(-1118838969);
							break;
					}
				}

				// The music folder is created on demand. The copy below runs only when it holds no
				// files that match the pattern, so the copy happens once per empty folder.
				musicFolder = StringDecoder.LookupString(-1118838964);
				if (!Directory.Exists(musicFolder))
				{
					Directory.CreateDirectory(musicFolder);
				}

				if (Directory.GetFiles(musicFolder, StringDecoder.LookupString(-1118838959)).Length == 0)
				{
					string[] sourceFiles = Directory.GetFiles(AppContext.DataDirectory, StringDecoder.LookupString(-1118839003));
					for (int i = 0; i < sourceFiles.Length; i++)
					{
						// Each source file is copied under its own base name with a new extension.
						// File.Copy is called without overwrite. If any copy throws, the rest of
						// this try block is skipped.
						string sFile = Path.GetFileNameWithoutExtension(sourceFiles[i]) + StringDecoder.LookupString(-1118838999);
						File.Copy(sourceFiles[i], musicFolder + sFile);
					}
				}

				// Each matching file name is cut to its first five characters, so a file named
				// 12345abc gives 12345. A name shorter than five characters makes Substring throw,
				// and the rest of startup in this block is skipped.
				string[] shortFiles = Directory.GetFiles(AppContext.DataDirectory, StringDecoder.LookupString(-1118838978));
				for (int i = 0; i < shortFiles.Length; i++)
				{
					shortFiles[i] = Path.GetFileName(shortFiles[i]).Substring(0, 5);
					ShortCodes.Add(shortFiles[i]);
				}

				// The same rule with six characters. LongCodes is later passed to
				// CommandRouter.RunCommandLine when a command line is entered.
				string[] longFiles = Directory.GetFiles(AppContext.DataDirectory, StringDecoder.LookupString(-1118839038));
				for (int i = 0; i < longFiles.Length; i++)
				{
					longFiles[i] = Path.GetFileName(longFiles[i]).Substring(0, 6);
					LongCodes.Add(longFiles[i]);
				}

				TileTextureLoader.LoadTiles();
				TileTextureLoader.LoadCursors();

				// The tiles and cursors must be loaded first, because the viewport takes the first
				// cursor in CursorSet.Cursors.
				GlView.Cursor = CursorSet.Cursors[0];

				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839018), StringDecoder.LookupString(-1118838809), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 278);

				ChatMessage line = new ChatMessage(StringDecoder.LookupString(-1118838790), DateTime.Now);
				ViewState.Primitives.Add(line);

				// The Graphics from CreateGraphics is kept by TextBuilder for measuring text. It
				// is not disposed here.
				Utl.TextBuilder.SetMeasureGraphics(CreateGraphics());

				// The sound path is built from DataFolder, not DataDirectory.
				string sound = AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118838905);
				ViewState.Player = new SoundPlayer(sound);

				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118838894), StringDecoder.LookupString(-1118839197), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 289);

				// The worker runs ThreadedFunction in a single-threaded apartment. It starts last
				// in this block, so any earlier exception leaves it unstarted.
				threadWorker = new Thread(ThreadedFunction);
				threadWorker.SetApartmentState(ApartmentState.STA);
				threadWorker.Start();

				BringToFront();
			}
			catch (Exception e)
			{
				// Failures are logged at Error level and the constructor still completes, so the
				// window opens partly set up.
				Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118839225), e.ToString(), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 300);
			}

			Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839224), StringDecoder.LookupString(-1118839207), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118839310), 302);
		}

		/// <summary>
		/// The same instance is registered with AppContext as host and given to ResourceLoader, so
		/// changes made here are seen by both.
		/// </summary>
		public ViewerState ViewState = new ViewerState();
		/// <summary>
		/// Set to true once, in AnimationTimer_Tick after login. It decides whether camera, tint
		/// and resize changes call NotifyViewChanged and frameUpdater.
		/// </summary>
		public bool IsSessionActive;
		public bool ShowDebugOverlay;
		public ItemModel StageModel;
		public List<ModelPart> StageLayers;

		public List<string> ShortCodes = new List<string>();
		public List<string> LongCodes = new List<string>();
		public ViewerOptionsForm OptionsPanel;
		public EntryEditorForm EntryEditor;
		/// <summary>
		/// Every drawing path increments this. FpsTimer_Tick turns the difference between samples
		/// into a frame rate.
		/// </summary>
		public int FrameCount;
		/// <summary>
		/// Starts true. It is set again when a command changes the viewport width, and after a
		/// screenshot.
		/// </summary>
		public bool RefreshPending = true;
		public TileLoader tileLoader;
		public bool IsCaptureEnabled;
		public ResolutionDialog ResolutionDialog;
		/// <summary>
		/// The UI thread writes this in WndProc and the worker writes it in UpdateCursorZone.
		/// ThreadedFunction reads it and resets it to None. No lock is taken.
		/// </summary>
		public ActionRequest PendingAction;
		public System.Windows.Forms.Timer RefreshTimer;
		public ShaderViewport GlView;
		public System.Windows.Forms.Timer FpsTimer;
		public System.Windows.Forms.Timer AnimationTimer;

		private string musicFolder;
		private bool isFullscreen;
		/// <summary>
		/// The last mouse position. MouseMove uses it to compute per-event deltas, and MouseDown
		/// resets it so a drag starts from zero.
		/// </summary>
		private int lastMouseX;
		private int lastMouseY;
		/// <summary>
		/// Holds partial wheel movement below one notch of 120 units between events.
		/// </summary>
		private int wheelAccumulator;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first FpsTimer tick takes a sample at once.
		/// </summary>
		private DateTime fpsSampleTime;
		private int lastFrameCount;
		private AudioManager audioManager;
		private Thread threadWorker;
		/// <summary>
		/// Created in GlView_Load. RefreshTimer_Tick, the smooth-mode wheel path and GlView_Resize
		/// during a session all need it, so they depend on Load having run.
		/// </summary>
		private FrameUpdater frameUpdater;
		/// <summary>
		/// AnimationTimer_Tick starts the session only when this and loadComplete are both true,
		/// whichever order they arrive in.
		/// </summary>
		private bool loginConfirmed;
		private bool loadComplete;
		/// <summary>
		/// The point of the last mouse-down. A right-button release at exactly this pixel counts as
		/// a click without a drag.
		/// </summary>
		private Point contextMenuLocation;
		/// <summary>
		/// Changed only through the compare-exchange loops in Add/RemoveViewChangedHandler.
		/// NotifyViewportResized invokes it.
		/// </summary>
		private ViewChangedDelegate viewChanged;
		private bool inputLineClicked;
		/// <summary>
		/// Stays empty unless the extension-string function is found in GlView_Load. An empty value
		/// sends ToggleVSync down the GlView.VSync path.
		/// </summary>
		string wglExtensions = string.Empty;
		private IContainer components;
		private Utl.ImeTextBox inputBox;

		private static GetExtensionsDelegate getExtensionsString;
		private static SetSwapIntervalDelegate setSwapInterval;
		/// <summary>
		/// WndProc matches this message id and WParam value together to queue a music restart.
		/// </summary>
		private static int customMessageId = 953;
		private static int customMessageParam = 1;

		public void OnImeCompositionStart(object sender, Utl.ImeTextBox.ImeCompositionEventArgs e)
		{
		}

		/// <summary>
		/// Shows the text as if the pending composition were already inserted at the caret. For
		/// example, with Text "abcd", caret at 2 and composition "X", the status reads "abXcd".
		/// </summary>
		public void OnImeCompositionUpdate(object sender, Utl.ImeTextBox.ImeCompositionEventArgs e)
		{
			ViewState.StatusText = inputBox.Text.Substring(0, inputBox.SelectionStart) + e.GetComposition() + inputBox.Text.Substring(inputBox.SelectionStart);
		}

		/// <summary>
		/// Replaces the viewport with a new one so that a different multisample count
		/// (FsaaSamples) takes effect. A new control has none of the old handlers, so every
		/// event is wired again here and must match InitializeComponent.
		/// </summary>
		public void RecreateGlView()
		{
			Controls.Remove(GlView);
			GlView.Dispose();
			GlView = null;
			// GraphicsMode asks for 32-bit color, a 24-bit depth buffer, no stencil buffer and
			// FsaaSamples samples. The old control is removed and disposed first, so only one
			// viewport is ever in Controls.
			GlView = new ShaderViewport(new GraphicsMode(new ColorFormat(32), 24, 0, AppContext.GetInstance().GetState().FsaaSamples));
			GlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			GlView.BackColor = Color.Black;
			GlView.Location = new Point(0, 0);
			GlView.Name = StringDecoder.LookupString(-1118839240);
			GlView.Size = new Size(1280, 720);
			GlView.TabIndex = 4;
			GlView.VSync = false;
			GlView.Load += this.GlView_Load;
			GlView.DoubleClick += this.GlView_DoubleClick;
			GlView.KeyDown += this.GlView_KeyDown;
			GlView.MouseDown += this.GlView_MouseDown;
			GlView.MouseEnter += this.GlView_MouseEnter;
			GlView.MouseMove += this.GlView_MouseMove;
			GlView.MouseUp += this.GlView_MouseUp;
			// PreviewKeyDown has to be wired again, or Tab and the arrow keys stop reaching
			// GlView_KeyDown.
			GlView.PreviewKeyDown += this.PreviewKeyDownCode;
			GlView.Resize += this.GlView_Resize;
			Controls.Add(GlView);
			GlView.BringToFront();
		}

		/// <summary>
		/// Same as RecreateGlView, except that the context flags ask OpenTK for a debug, embedded
		/// (OpenGL ES) context. Any change to one of these two methods must be made in the other as
		/// well.
		/// </summary>
		public void RecreateGlViewDebug()
		{
			Controls.Remove(GlView);
			GlView.Dispose();
			GlView = null;
			GlView = new ShaderViewport(new GraphicsMode(new ColorFormat(32), 24, 0, AppContext.GetInstance().GetState().FsaaSamples), GraphicsContextFlags.Debug | GraphicsContextFlags.Embedded);
			GlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			GlView.BackColor = Color.Black;
			GlView.Location = new Point(0, 0);
			GlView.Name = StringDecoder.LookupString(-1118839240);
			GlView.Size = new Size(1280, 720);
			GlView.TabIndex = 4;
			GlView.VSync = false;
			GlView.Load += this.GlView_Load;
			GlView.DoubleClick += this.GlView_DoubleClick;
			GlView.KeyDown += this.GlView_KeyDown;
			GlView.MouseDown += this.GlView_MouseDown;
			GlView.MouseEnter += this.GlView_MouseEnter;
			GlView.MouseMove += this.GlView_MouseMove;
			GlView.MouseUp += this.GlView_MouseUp;
			GlView.PreviewKeyDown += this.PreviewKeyDownCode;
			GlView.Resize += this.GlView_Resize;
			Controls.Add(GlView);
			GlView.BringToFront();
		}

		/// <summary>
		/// wglGetProcAddress only resolves functions while a GL context is current, which is why
		/// GlView_Load calls MakeCurrent before using it. It returns IntPtr.Zero for names it
		/// cannot find.
		/// </summary>
		[DllImport("opengl32.dll", EntryPoint = "wglGetProcAddress")]
		private static extern IntPtr GetProcAddress(string procName);

		/// <summary>
		/// Runs when the viewport's Load event fires. Steps: make the context current, create the
		/// tool forms, query extensions and set vsync, build the shader program, draw a first
		/// frame, then initialize panels, objects, tileLoader and frameUpdater. The three try
		/// blocks are separate, so a failed stage does not stop the later ones.
		/// </summary>
		private void GlView_Load(object sender, EventArgs e)
		{
			try
			{
				// Setup an OpenGL context for our main thread
				GlView.MakeCurrent();
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839084), StringDecoder.LookupString(-1118839131), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 386);
				GlView.LoggingEnabled = true;

				// OptionsPanel has to exist before the shader try block, because its catch clears
				// and disables OptionsPanel.shadowsCheck.
				OptionsPanel = new ViewerOptionsForm(this);
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118839151), StringDecoder.LookupString(-1118846622), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 391);

				EntryEditor = new EntryEditorForm();
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846654), StringDecoder.LookupString(-1118846637), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 393);

				ResolutionDialog = new ResolutionDialog(this);
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846667), StringDecoder.LookupString(-1118846714), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 395);

				ViewState.SetEntryEditor(EntryEditor);

				IntPtr procAddress = GetProcAddress(StringDecoder.LookupString(-1118846491));
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846523), StringDecoder.LookupString(-1118846506), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 400);
				// wglGetProcAddress returns zero when the function is unavailable, so wglExtensions stays
				// empty and swap-interval control is skipped.
				if (procAddress != IntPtr.Zero)
				{
					getExtensionsString = (GetExtensionsDelegate)Marshal.GetDelegateForFunctionPointer(procAddress, typeof(GetExtensionsDelegate));
					Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846537), StringDecoder.LookupString(-1118846536), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 405);
					wglExtensions = getExtensionsString();
					Logger.GetInstance().Write(Logger.LogLevel.Debug, string.Empty, StringDecoder.LookupString(-1118846871), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 407);
				}

				// Vsync is only switched on here, never off. If the extension string contains the
				// looked-up swap-control name, the function pointer is fetched and called with
				// interval 1. Otherwise the setting falls back to GlView.VSync.
				if (AppContext.GetInstance().GetState().VSync)
				{
					if (wglExtensions.Contains(StringDecoder.LookupString(-1118846851)))
					{
						procAddress = GetProcAddress(StringDecoder.LookupString(-1118846894));
						setSwapInterval = (SetSwapIntervalDelegate)Marshal.GetDelegateForFunctionPointer(procAddress, typeof(SetSwapIntervalDelegate));
						Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846935), StringDecoder.LookupString(-1118846918), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 417);
						setSwapInterval(1);
						Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846741), StringDecoder.LookupString(-1118846724), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 419);
					}
					else
					{
						GlView.VSync = true;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118846753), ex.ToString(), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 440);
			}

			Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846816), StringDecoder.LookupString(-1118846799), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 443);
			try
			{
				// The shader sources are UTF-8 bytes from LocalizedResources, and PassIndex keeps
				// what Utl.CreateShaderProgram returns. On success, ViewState.IsActive becomes
				// true, which the G key later needs before it will toggle Antialias.
				GlView.PassIndex = Utl.CreateShaderProgram(Encoding.UTF8.GetString(LocalizedResources.GetVertexShaderBytes()), Encoding.UTF8.GetString(LocalizedResources.GetFragmentShaderBytes()));
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846818), StringDecoder.LookupString(-1118846097), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 449);
				ViewState.IsActive = true;
				CursorSet.GetInstance().ShadersBuilt = true;
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118846130), StringDecoder.LookupString(-1118846113), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 455);
				Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118846146), ex.ToString(), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 456);
				// Without shaders, antialiasing is forced off and the shadows option is locked, so
				// the user cannot turn it on again.
				AppContext.GetInstance().GetState().Antialias = false;
				OptionsPanel.shadowsCheck.Checked = false;
				OptionsPanel.shadowsCheck.Enabled = false;
				ViewState.IsActive = false;
			}

			try
			{
				// A failed first frame is logged at Fatal level, but panel and object setup below
				// still run.
				GlView.RenderFrame(ViewState);
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Logger.LogLevel.Fatal, string.Empty, string.Format(StringDecoder.LookupString(-1118846193), ex.ToString()), StringDecoder.LookupString(-1118839111), StringDecoder.LookupString(-1118839310), 472);
			}

			// Each panel is initialized after the GL setup above, in the dictionary's enumeration
			// order.
			foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
			{
				kvp.Value.OnInitialize();
			}

			PlacedObjectStore.LoadObjects();

			tileLoader = new TileLoader(this);

			frameUpdater = new FrameUpdater(this);

			AppContext.Map.Registry.Owner = new AppContext.ItemGroup(null, null);
		}

		/// <summary>
		/// This only sets a flag. The login itself is finished by the next AnimationTimer tick.
		/// </summary>
		private void OnConfirmClicked(ButtonControl button)
		{
			loginConfirmed = true;
		}

		/// <summary>
		/// Only step id 0 marks loading as complete. Every other id is ignored.
		/// </summary>
		public void OnLoadStep(int id)
		{
			if (id == 0)
			{
				loadComplete = true;
			}
		}

		/// <summary>
		/// Before the session, each tick draws and swaps one frame, then waits on FramePacer. The
		/// first tick that sees both flags does the handoff once: it reads the user name, hides
		/// login, stops this timer, plays track 61445, sets the idle motion, starts RefreshTimer,
		/// shows the HUD, connects and sends the name. The return skips drawing on that tick.
		/// </summary>
		private void AnimationTimer_Tick(object sender, EventArgs e)
		{
			if (loginConfirmed && loadComplete)
			{
				MovementController session = AppContext.GetInstance().GetSession();
				session.PlayerName = ((LoginDialog)AppContext.Panels[PanelId.Login]).usernameBox.Content;
				AppContext.Panels[PanelId.Login].SetEnabled(false);
				// Disabling the timer is what keeps this branch from running twice. It also ends
				// the pre-session state that the wheel, key and zone code detect through
				// AnimationTimer.Enabled.
				AnimationTimer.Enabled = false;

				AudioManager.PlayMusicTrack(61445);

				session.SetMotion(MotionController.MotionKind.Neutral, 4, false, -1);

				IsSessionActive = true;
				RefreshTimer.Enabled = true;

				AppContext.Panels[PanelId.Hud].SetEnabled(true);
				CursorSet.GetInstance().Connection = new GameSocketClient();
				ServerSender.SendChat(session.PlayerName);
				return;
			}

			GlView.RenderScene(ViewState, false);
			FrameCount++;
			GlView.SwapBuffers();

			FramePacer.Wait(15);
		}

		private void OnQuitClicked(ButtonControl button)
		{
			this.Close();
		}

		public void RedrawScene()
		{
			GlView.RenderScene(ViewState, true);
		}

		/// <summary>
		/// Frees the texture atlas and empties the object registry.
		/// </summary>
		public void ResetCaches()
		{
			Display.GetTextureAtlas().Release();
			Display.GetInstance().ObjectRegistry.Clear();
			AppContext.Panels[PanelId.Splash].IsEnabled();
		}

		/// <summary>
		/// A notch is 120 units. A delta of at least 120 in size is returned as it is and leaves
		/// pending remainders alone. Smaller deltas add up until the sum reaches ±120, which is
		/// returned and cleared. For example, 40, 40, 40 returns 0, 0, 120, and 60 then −60 returns
		/// 0 both times.
		/// </summary>
		private int AccumulateWheelDelta(int deltaIn)
		{
			int result = 0;
			if (Math.Abs(deltaIn) >= 120)
			{
				result = deltaIn;
			}
			else
			{
				wheelAccumulator += deltaIn;
				if (Math.Abs(wheelAccumulator) >= 120)
				{
					result = wheelAccumulator;
					wheelAccumulator = 0;
				}
			}

			return result;
		}

		private void GlView_MouseEnter(object sender, EventArgs e)
		{
			// Focus moves on hover so key presses reach GlView_KeyDown without a click.
			GlView.Focus();
		}

		/// <summary>
		/// Left release undoes the IsEditable and IsMirrored flags that MouseDown set and marks
		/// auto-save, unless ViewState holds the mouse. Only left releases are forwarded to panels:
		/// every panel when Context is None, otherwise only the one that matches.
		/// </summary>
		private void GlView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (!ViewState.GetCaptureMouse())
				{
					ViewState.IsMirrored = false;
					ViewState.IsEditable = false;
					ViewState.IsAutoSave = true;

					ViewState.SetNeedsRelayout(false);

					foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
					{
						if (ViewState.Context == PanelId.None || kvp.Key == ViewState.Context)
						{
							kvp.Value.HandleMouseUp(e.Button);
						}
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				if (!ViewState.GetCaptureMouse())
				{
					// Clears the grid flag that right mouse-down set.
					ViewState.IsGridVisible = false;

					// a right click without moving opens the placement menu
					if (contextMenuLocation.X == e.X && contextMenuLocation.Y == e.Y && AppContext.Panels[PanelId.Placement].IsEnabled())
					{
						// The click is converted into placement-panel coordinates by shifting it
						// relative to the panel's right-aligned position and dividing by the UI
						// scale (AppContext.Map.Scale).
						Point pt = new Point((int)((e.X - AppContext.Map.Bounds.Right + AppContext.Panels[PanelId.Placement].ContentBounds.Width) / AppContext.Map.Scale), (int)(e.Y / AppContext.Map.Scale));
						((PlacementScreen)AppContext.Panels[PanelId.Placement]).QuickMove(pt);
					}
				}
			}
		}

		private void GlView_MouseDown(object sender, MouseEventArgs e)
		{
			contextMenuLocation = e.Location;

			lastMouseX = e.X;
			lastMouseY = e.Y;

			ViewState.CursorPosition.X = e.X;
			// The Y axis is flipped against the viewport height in SavedViewport[3], because GL
			// counts rows from the bottom. With a height of 720, e.Y 100 is stored as 620.
			ViewState.CursorPosition.Y = GlView.SavedViewport[3] - e.Y;

			System.Drawing.Point windowsPos = Cursor.Position;
			System.Drawing.Point localMouse = GlView.PointToClient(windowsPos);

			if (e.Button == MouseButtons.Left)
			{
				if (!ViewState.GetCaptureMouse())
				{
					ViewState.IsEditable = true;
					ViewState.IsMirrored = true;

					AppContext.GetInstance().GetSession().PrimaryActor = null;

					// The input-line hit band runs 150 scaled pixels in from each side, between 32
					// and 12 scaled pixels above the bottom. At scale 1 in a 1280×720 view, that
					// is X 151–1129 and Y 689–707. It is tested only while GetUseShadows is true.
					if (ViewState.GetUseShadows() && localMouse.X > 150.0f * AppContext.Map.Scale && localMouse.X < GlView.Width - 150.0f * AppContext.Map.Scale && localMouse.Y > GlView.Height - 32.0f * AppContext.Map.Scale && localMouse.Y < GlView.Height - 12.0f * AppContext.Map.Scale)
					{
						ViewState.SetNeedsRelayout(true);
						inputLineClicked = true;
					}
					else
					{
						inputLineClicked = false;
					}

					if (inputLineClicked)
					{
						// The input box sits at (5000, 5000), outside the client area. It only
						// collects keystrokes, and TextChanged shows its text through
						// ViewState.StatusText.
						inputBox.Focus();
						ViewState.IsSelecting = true;
					}
					else
					{
						ViewState.IsSelecting = false;
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				ViewState.IsGridVisible = true;
			}

			// Mouse-down goes to the panels for every button. Each panel converts the point with
			// its own TransformToAbsoluteMousePos.
			foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
			{
				if (ViewState.Context == PanelId.None || kvp.Key == ViewState.Context)
				{
					kvp.Value.HandleMouseDown(e.Button, kvp.Value.TransformToAbsoluteMousePos(e.Location));
				}
			}
		}

		private void GlView_MouseMove(object sender, MouseEventArgs e)
		{
			int deltaX = e.X - lastMouseX;
			// deltaY is reversed, so moving the mouse up gives a positive value, which matches the
			// flipped Y stored at mouse-down.
			int deltaY = lastMouseY - e.Y;

			lastMouseX = e.X;
			lastMouseY = e.Y;

			if (!ViewState.GetCaptureMouse())
			{
				foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
				{
					// The HUD always gets move events, even while another panel owns the context.
					if (ViewState.Context == PanelId.None || kvp.Key == PanelId.Hud || kvp.Key == ViewState.Context)
					{
						kvp.Value.HandleMouseMove(e.Button, kvp.Value.TransformToAbsoluteMousePos(e.Location), deltaX, deltaY);
					}
				}
			}

			if (e.Button == MouseButtons.Left)
			{
				// Left drag turns the camera by one degree per pixel across, and changes Turns by
				// one per pixel up or down.
				if (ViewState.GetCaptureMouse() || !ViewState.GetUseDepthTest())
				{
					Heading previousCamera = ViewState.Camera;
					ViewState.Camera.SetDegrees(ViewState.Camera.GetDegrees() + deltaX);
					ViewState.Camera.Turns -= deltaY;

					if (previousCamera != ViewState.Camera && IsSessionActive)
					{
						NotifyViewChanged();
					}

					FramePacer.Wait(15);
				}
			}

			// The right button is tested as a bit, so it still acts when other buttons are held.
			// The left and middle branches need an exact button match.
			if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
			{
				if (IsSessionActive)
				{
					if (!ViewState.GetUseDepthTest() && !ViewState.GetCaptureMouse() && StageLayers != null)
					{
						// The angle is cut to whole degrees before Display.Trig's Cos and Sin. At
						// 0 degrees, cos is 1 and sin is 0, so the map moves by deltaX in X and
						// deltaY in Z.
						int cameraDegrees = (int)ViewState.Camera.GetDegrees(); // camera angle in degrees
						float x = AppContext.Map.Position.X + deltaX * Display.Trig.Cos(cameraDegrees) + deltaY * Display.Trig.Sin(cameraDegrees);
						float z = AppContext.Map.Position.Z + deltaX * Display.Trig.Sin(cameraDegrees) + deltaY * Display.Trig.Cos(cameraDegrees);
						AppContext.Map.SetPosition(x, z);
					}
					else
					{
						// The fallback turns the camera by 0.2 degrees per pixel, so a 10-pixel
						// drag turns it 2 degrees.
						ViewState.Camera.SetDegrees(ViewState.Camera.GetDegrees() + deltaX * 0.2f);
					}
				}

				FramePacer.Wait(15);
			}
			else if (e.Button == MouseButtons.Middle)
			{
				if (!ViewState.GetUseDepthTest() || ViewState.GetCaptureMouse())
				{
					// Middle drag changes Scale by the vertical delta, one unit per pixel.
					ViewState.Scale += deltaY;
				}
			}
		}

		public void NotifyViewChanged()
		{
		}

		private void GlView_MouseWheel(object sender, MouseEventArgs e)
		{
			// Wheel input is ignored in the pre-session state while AnimationTimer runs.
			if (AnimationTimer.Enabled)
			{
				return;
			}

			// The wheel handlers further down only act on whole notches, because wheelDelta is 0 until
			// 120 units have accumulated.
			int wheelDelta = AccumulateWheelDelta(e.Delta);

			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				// Ctrl+wheel steps the display mode by one per whole notch. There is no range
				// check here; SetDisplayMode gets the value as it is.
				if (wheelDelta < 0)
				{
					ViewState.SetDisplayMode(ViewState.GetDisplayMode() - 1);
				}
				else if (wheelDelta > 0)
				{
					ViewState.SetDisplayMode(ViewState.GetDisplayMode() + 1);
				}

				return;
			}

			bool eaten = false;
			// Scrolling the wheel down (a negative delta) moves the item list's scroll offset up
			// by one.
			if (AppContext.Panels[PanelId.ItemList].IsEnabled() && AppContext.Panels[PanelId.ItemList].ContainsPoint(e.Location))
			{
				if (wheelDelta < 0)
				{
					ItemListScreen itemList = (ItemListScreen)AppContext.Panels[PanelId.ItemList];
					itemList.SetScrollOffset(itemList.GetScrollOffset() + 1);
				}
				else if (wheelDelta > 0)
				{
					ItemListScreen itemList = (ItemListScreen)AppContext.Panels[PanelId.ItemList];
					itemList.SetScrollOffset(itemList.GetScrollOffset() - 1);
				}

				eaten = true;
			}

			((HudScreen)AppContext.Panels[PanelId.Hud]).ForwardMouseMove(((HudScreen)AppContext.Panels[PanelId.Hud]).TransformToAbsoluteMousePos(e.Location), wheelDelta);

			if (eaten)
			{
				return;
			}

			if (AppContext.Panels[PanelId.AttributePoints].IsEnabled() && AppContext.Panels[PanelId.AttributePoints].ContainsPoint(e.Location))
			{
				AttributePointsScene scene = (AttributePointsScene)AppContext.Panels[PanelId.AttributePoints];
				scene.OnMouseWheelAdjust(scene.TransformToAbsoluteMousePos(e.Location), wheelDelta);
				return;
			}

			Vector3 cachedTint = ViewState.Tint;
			// In smooth mode a whole notch sets Index to 1 and draws a frame at once. Partial
			// movement does nothing.
			if (ViewState.IsSmooth)
			{
				if (wheelDelta != 0)
				{
					ViewState.Index = 1;
				}
				else
				{
					return;
				}

				frameUpdater.DrawFrame();
				FrameCount++;
				return;
			}

			if (wheelDelta < 0)
			{
				// Each notch scales Tint by 0.9 or 1.1. With depth testing on, only X is checked.
				// Going down, anything under 0.9 snaps to 0.9 on every axis, so 0.9 becomes the
				// floor. Going up, a step past 2.5 is undone: from 1.0, nine notches reach about
				// 2.358 and the tenth would give 2.594, so it is reverted.
				ViewState.Tint = Vector3.Subtract(ViewState.Tint, ViewState.Tint * 0.1f);

				if (ViewState.GetUseDepthTest())
				{
					if (ViewState.Tint.X < 0.9f)
					{
						ViewState.Tint = new Vector3(0.9f, 0.9f, 0.9f);
					}
				}
			}
			else if (wheelDelta > 0)
			{
				ViewState.Tint = Vector3.Add(ViewState.Tint, ViewState.Tint * 0.1f);

				if (ViewState.GetUseDepthTest())
				{
					if (ViewState.Tint.X > 2.5)
					{
						ViewState.Tint = cachedTint;
					}
				}
			}
			else
			{
				return;
			}

			if (cachedTint != ViewState.Tint)
			{
				if (IsSessionActive)
				{
					NotifyViewChanged();
					FramePacer.Wait(15);
				}
			}
		}

		/// <summary>
		/// Lock-free add. The combined list is swapped in only if viewChanged still holds the value
		/// that was read. If another thread changed it first, CompareExchange returns the newer
		/// value and the loop combines again from that.
		/// </summary>
		public void AddViewChangedHandler(ViewChangedDelegate handler)
		{
			ViewChangedDelegate current = viewChanged;
			ViewChangedDelegate previous;
			do
			{
				previous = current;
				ViewChangedDelegate combined = (ViewChangedDelegate)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange(ref viewChanged, combined, previous);
			} while (current != previous);
		}

		public void RemoveViewChangedHandler(ViewChangedDelegate handler)
		{
			ViewChangedDelegate current = viewChanged;
			ViewChangedDelegate previous;
			do
			{
				previous = current;
				// Delegate.Remove leaves the list as it was when the handler is not in it, so the
				// loop then ends after one pass.
				ViewChangedDelegate reduced = (ViewChangedDelegate)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange(ref viewChanged, reduced, previous);
			} while (current != previous);
		}

		/// <summary>
		/// Pushes the control's current size to the map, trig scale and every panel. It redraws
		/// only before the session. It is the one place that invokes the viewChanged subscribers.
		/// </summary>
		public void NotifyViewportResized()
		{
			AppContext.Map.SetViewSize(GlView.Width, GlView.Height);

			Display.Trig.RefreshScale();
			int width = GlView.Width;
			int height = GlView.Height;

			foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
			{
				kvp.Value.OnResize(width, height);
			}

			if (AnimationTimer.Enabled)
			{
				GlView.RenderScene(ViewState, true);
				CursorSet.GetInstance().GlView.SwapBuffers();
			}

			if (viewChanged != null)
			{
				viewChanged();
			}
		}

		/// <summary>
		/// Like NotifyViewportResized, but with an explicit size, so a screenshot can be laid out
		/// at a resolution different from the control's. It calls NotifyViewChanged instead of the
		/// viewChanged subscribers.
		/// </summary>
		private void ResizeViewport(int width, int height)
		{
			AppContext.Map.SetViewSize(width, height);

			Display.Trig.RefreshScale();

			foreach (KeyValuePair<PanelId, DialogScreen> kvp in AppContext.Panels)
			{
				kvp.Value.OnResize(width, height);
			}

			if (AnimationTimer.Enabled)
			{
				GlView.RenderScene(ViewState, true);
				CursorSet.GetInstance().GlView.SwapBuffers();
				FramePacer.Wait(15);
			}

			if (IsSessionActive)
			{
				NotifyViewChanged();
			}
		}

		private void GlView_Resize(object sender, EventArgs e)
		{
			// Resizes are ignored until either the pre-session timer runs or the session is
			// active, and also while minimized, when the client area has no size.
			if (!AnimationTimer.Enabled && !IsSessionActive)
			{
				return;
			}

			if (this.WindowState == FormWindowState.Minimized)
			{
				return;
			}

			NotifyViewportResized();

			if (IsSessionActive)
			{
				frameUpdater.OnViewResized();
			}
		}

		private void Form_KeyDown(object sender, KeyEventArgs e)
		{
			NotifyViewChanged();
		}

		/// <summary>
		/// The target size comes from the radio buttons in the resolution dialog. If none is
		/// checked, both stay 0 and ResizeViewport gets 0×0. Whether ViewState holds the mouse
		/// decides whether StageLayers or StageModel is captured.
		/// </summary>
		public void SaveScreenshotFile()
		{
			ViewState.SetCulled(true);
			if (!Directory.Exists(StringDecoder.LookupString(-1118846187)))
			{
				Directory.CreateDirectory(StringDecoder.LookupString(-1118846187));
			}

			int width = 0;
			int height = 0;
			if (ResolutionDialog.size720Radio.Checked)
			{
				width = 1280;
				height = 720;
			}
			else if (ResolutionDialog.size1080Radio.Checked)
			{
				width = 1920;
				height = 1080;
			}
			else if (ResolutionDialog.size2160Radio.Checked)
			{
				width = 3840;
				height = 2160;
			}
			else if (ResolutionDialog.viewSizeRadio.Checked)
			{
				width = AppContext.Map.Bounds.Width;
				height = AppContext.Map.Bounds.Height;
			}

			ResizeViewport(width, height);

			Bitmap bmp;
			if (!ViewState.GetCaptureMouse())
			{
				bmp = GlView.CaptureFramebuffer(width, height, StageLayers, ViewState);
			}
			else
			{
				bmp = GlView.CaptureFramebuffer(width, height, StageModel, ViewState);
			}

			// Rotate180FlipX gives the same result as a vertical flip, so rows are reversed top to
			// bottom while left and right stay as they were.
			bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
			// The file name is a looked-up prefix, the current time in a looked-up format and a
			// looked-up suffix, written as a BMP.
			bmp.Save(StringDecoder.LookupString(-1118845983) + DateTime.Now.ToString(StringDecoder.LookupString(-1118845956)) + StringDecoder.LookupString(-1118845998), ImageFormat.Bmp);
			bmp.Dispose();

			// Restores the map and panel layout to the control's real size after the capture was
			// laid out at the target size.
			NotifyViewportResized();
			// The capture left its off-screen picture in the scene's cached backdrop.
			RefreshPending = true;
		}

		public void TriggerGrabScreenshot()
		{
			GlView.GrabScreenshot();
		}

		/// <summary>
		/// Runs after login, on RefreshTimer's 30 ms interval, and draws through frameUpdater.
		/// </summary>
		private void RefreshTimer_Tick(object sender, EventArgs e)
		{
			frameUpdater.DrawFrame();
			FrameCount++;
		}

		/// <summary>
		/// Runs on the worker thread, so the sleeps block only that thread, about 3 seconds in all.
		/// SeekTo gets the values named volume: 300, 285, … down to 15 over 20 steps of 100 ms.
		/// After a one-second pause the new file is opened and SeekTo(300) is called.
		/// </summary>
		private void SwitchMusicTrack(int track)
		{
			// fade the current track out
			int steps = 20;
			int volume = 300;
			if (audioManager.GetPlaybackStatus() == AudioManager.PlaybackStatus.Playing)
			{
				for (int i = 0; i < steps; i++)
				{
					audioManager.SeekTo((int)(volume - ((float)volume / steps) * i));
					Thread.Sleep(100);
				}
			}

			Thread.Sleep(1000);

			audioManager.CloseMusic();

			// The track number is the detail level's integer value, formatted with a looked-up
			// format string and placed in musicFolder with the same extension used when copying.
			string trackFile = musicFolder + track.ToString(StringDecoder.LookupString(-1118840505)) + StringDecoder.LookupString(-1118838999);
			audioManager.OpenMusic(trackFile);

			audioManager.ResumeMusic();

			audioManager.SeekTo(volume);
		}

		/// <summary>
		/// Waits up to 100 × 150 ms, about 15 seconds, and polls the zone each time. As soon as any
		/// action is pending it returns without resuming, and ThreadedFunction handles that action
		/// on its next pass.
		/// </summary>
		private void WaitThenResumeMusic()
		{
			for (int i = 0; i < 100; i++)
			{
				Thread.Sleep(150);
				UpdateCursorZone();

				if (PendingAction != ActionRequest.None)
				{
					return;
				}
			}

			audioManager.GetPlaybackStatus();

			audioManager.ResumeMusic();
		}

		public void PauseMusic()
		{
			audioManager.PauseMusic();
		}

		public void ResumeMusic()
		{
			audioManager.ResumeMusic();
		}

		private void GlView_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys are ignored in the pre-session state. The camera and tint are recorded first so
			// the end of the method can tell whether the view changed.
			if (AnimationTimer.Enabled)
			{
				return;
			}

			Heading previousCamera = ViewState.Camera;
			Vector3 previousTint = ViewState.Tint;
			MovementController session = AppContext.GetInstance().GetSession();
			EquipmentBar equipment = (EquipmentBar)AppContext.Panels[PanelId.QuickBar];
			bool eaten = false;

			switch (e.KeyCode)
			{
				case Keys.Tab:
					if (!ViewState.IsMirrored)
					{
						// Tab does nothing while the left button is held (IsMirrored). It also
						// needs a bound binder and a current motion with neither the Attack nor
						// the Skill bit.
						if (session.Binder.IsBound() && (session.GetCurrentMotion() & (MotionController.MotionKind.Attack | MotionController.MotionKind.Skill)) == 0)
						{
							session.ToggleActiveState();
							AppContext.MainPanel.ToggleButton.SetActive(session.ActiveState != ItemState.Idle);
						}
					}

					break;

				case Keys.Return:
					if (ViewState.GetUseShadows())
					{
						ViewState.IsSelecting = true;
						inputBox.Focus();
					}

					break;

				case Keys.Left:
					ViewState.Camera.SetDegrees(ViewState.Camera.GetDegrees() - 3.0f);
					break;

				case Keys.Right:
					ViewState.Camera.SetDegrees(ViewState.Camera.GetDegrees() + 3.0f);
					break;

				case Keys.Up:
					eaten = false;
					// The list test uses ViewState.CursorPosition, the point from the last
					// mouse-down with its Y already flipped, not the live mouse position.
					if (AppContext.Panels[PanelId.ItemList].IsEnabled() && AppContext.Panels[PanelId.ItemList].ContainsPoint(ViewState.CursorPosition))
					{
						eaten = true;
						ItemListScreen itemList = (ItemListScreen)AppContext.Panels[PanelId.ItemList];
						itemList.SetScrollOffset(itemList.GetScrollOffset() - 1);
					}

					if (eaten)
					{
						break;
					}

					// Unlike the wheel, Up and Down scale Tint by 1.1 or 0.9 with no upper or
					// lower limit.
					ViewState.Tint = Vector3.Add(ViewState.Tint, ViewState.Tint * 0.1f);
					break;

				case Keys.Down:
					eaten = false;
					if (AppContext.Panels[PanelId.ItemList].IsEnabled() && AppContext.Panels[PanelId.ItemList].ContainsPoint(ViewState.CursorPosition))
					{
						eaten = true;
						ItemListScreen itemList = (ItemListScreen)AppContext.Panels[PanelId.ItemList];
						itemList.SetScrollOffset(itemList.GetScrollOffset() + 1);
					}

					if (eaten)
					{
						break;
					}

					ViewState.Tint = Vector3.Subtract(ViewState.Tint, ViewState.Tint * 0.1f);
					break;

				case Keys.A:
					// A/D strafe and W/S move 3 units along the camera heading. The angle is turned
					// from degrees into radians before Math.Sin and Math.Cos.
					float x = AppContext.Map.Position.X - (3.0f * (float)Math.Cos(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					float z = AppContext.Map.Position.Z - (3.0f * (float)Math.Sin(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					AppContext.Map.SetPosition(x, z);
					break;

				case Keys.D:
					x = AppContext.Map.Position.X + (3.0f * (float)Math.Cos(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					z = AppContext.Map.Position.Z + (3.0f * (float)Math.Sin(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					AppContext.Map.SetPosition(x, z);
					break;

				// At heading 0, W moves 3 units to −Z, S to +Z, D to +X and A to −X. At 90
				// degrees, W moves to +X.
				case Keys.W:
					x = AppContext.Map.Position.X + (3.0f * (float)Math.Sin(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					z = AppContext.Map.Position.Z - (3.0f * (float)Math.Cos(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					AppContext.Map.SetPosition(x, z);
					break;

				case Keys.S:
					x = AppContext.Map.Position.X - (3.0f * (float)Math.Sin(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					z = AppContext.Map.Position.Z + (3.0f * (float)Math.Cos(MathHelper.DegreesToRadians((double)ViewState.Camera.GetDegrees())));
					AppContext.Map.SetPosition(x, z);
					break;

				case Keys.O:
					if (!OptionsPanel.Visible)
					{
						OptionsPanel.Show();
					}
					else
					{
						OptionsPanel.Hide();
					}
					break;

				case Keys.Z:
					// Each press changes the fog density by 0.041666668, which is 1/24.
					ViewState.SetFogDensity(ViewState.GetFogDensity() - 0.041666668f);
					break;

				case Keys.X:
					ViewState.SetFogDensity(ViewState.GetFogDensity() + 0.041666668f);
					break;

				case Keys.Delete:
					DialogScreen infoPanel = AppContext.Panels[PanelId.Help];
					infoPanel.SetEnabled(!infoPanel.IsEnabled());
					break;

				case Keys.Insert:
				case Keys.C:
					AppContext.MainPanel.ShowPanel(PanelId.AttributePoints);
					break;

				case Keys.Prior:
				case Keys.I:
					AppContext.MainPanel.ShowPanel(PanelId.Placement);
					break;

				case Keys.G:
					if (ViewState.IsActive)
					{
						// The notice text is built from the Antialias value before the flip, and
						// only when shaders built (IsActive).
						ChatMessage notice = new ChatMessage(string.Concat(StringDecoder.LookupString(-1118846041), AppContext.GetInstance().GetState().Antialias ? StringDecoder.LookupString(-1118846078) : StringDecoder.LookupString(-1118846032), StringDecoder.LookupString(-1118846059), AppContext.GetInstance().GetState().Antialias ? StringDecoder.LookupString(-1118846032) : StringDecoder.LookupString(-1118846078)), DateTime.Now);
						AppContext.GetInstance().GetState().Antialias = !AppContext.GetInstance().GetState().Antialias;
						notice.Sender = StringDecoder.LookupString(-1118846054);
						AppContext.GetInstance().GetHost().Overlays.Add(notice);
					}

					break;

				case Keys.P:
					ViewState.SetUseBlending(!ViewState.GetUseBlending());
					break;

				case Keys.F:
					ViewState.SetDragging(!ViewState.GetDragging());
					break;

				case Keys.T:
					if (!EntryEditor.Visible)
					{
						EntryEditor.Show();
					}
					else
					{
						EntryEditor.Hide();
					}
					break;

				case Keys.B:
					// The resolution dialog, and the age toggle under N, are only reachable while
					// AppContext.IsRunning.
					if (!AppContext.IsRunning)
					{
						break;
					}

					ResolutionDialog.Show();
					break;

				case Keys.N:
					if (!AppContext.IsRunning)
					{
						break;
					}

					ViewState.age = !ViewState.age;
					break;

				case Keys.F11:
					// flip fullscreen
					isFullscreen = !isFullscreen;
					if (isFullscreen)
					{
						// The border is removed before maximizing, so the maximized window fills
						// the screen, and TopMost keeps it above other windows. Leaving fullscreen
						// resets the anchor and restores the normal border.
						FormBorderStyle = FormBorderStyle.None;
						WindowState = FormWindowState.Maximized;
						TopMost = true;
					}
					else
					{
						GlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						WindowState = FormWindowState.Normal;
						FormBorderStyle = FormBorderStyle.Sizable;
						TopMost = false;
					}

					break;

				case Keys.F10:
					ToggleVSync();
					break;

				case Keys.F1:
				case Keys.D1:
					// Keys 1–4 and F1–F4 trigger quick-bar slots 0–3. An empty slot does nothing.
					CursorState slot1 = equipment.slots[0].item;
					if (slot1 == null)
					{
						break;
					}

					slot1.Unit.HandleAction();
					break;

				case Keys.F2:
				case Keys.D2:
					CursorState slot2 = equipment.slots[1].item;
					if (slot2 == null)
					{
						break;
					}

					slot2.Unit.HandleAction();
					break;

				case Keys.F3:
				case Keys.D3:
					CursorState slot3 = equipment.slots[2].item;
					if (slot3 == null)
					{
						break;
					}

					slot3.Unit.HandleAction();
					break;

				case Keys.F4:
				case Keys.D4:
					CursorState slot4 = equipment.slots[3].item;
					if (slot4 == null)
					{
						break;
					}

					slot4.Unit.HandleAction();
					break;

				// The number keys 5–8 pick a phase from the display mode. Mode 0 gives phases 0–3,
				// mode 1 gives 4–7 and mode 2 gives 8–11: F6 in mode 2 gives phase 9. In mode 0
				// the phase is only set when the session is Active and holds a main-hand item.
				// ProcessPhase runs in every case.
				case Keys.F5:
				case Keys.D5:
					switch (ViewState.GetDisplayMode())
					{
						case 0:
							if (session.ActiveState == ItemState.Active)
							{
								if (session.Slots.GetMainHand() != null)
								{
									session.Phase = 0;
								}
							}

							break;

						case 1:
							session.Phase = 4;
							break;

						case 2:
							session.Phase = 8;
							break;
					}

					session.ProcessPhase();
					break;

				case Keys.F6:
				case Keys.D6:
					switch (ViewState.GetDisplayMode())
					{
						case 0:
							if (session.ActiveState == ItemState.Active)
							{
								if (session.Slots.GetMainHand() != null)
								{
									session.Phase = 1;
								}
							}

							break;

						case 1:
							session.Phase = 5;
							break;

						case 2:
							session.Phase = 9;
							break;
					}

					session.ProcessPhase();
					break;

				case Keys.D7:
				case Keys.F7:
					switch (ViewState.GetDisplayMode())
					{
						case 0:
							if (session.ActiveState == ItemState.Active)
							{
								if (session.Slots.GetMainHand() != null)
								{
									session.Phase = 2;
								}
							}

							break;

						case 1:
							session.Phase = 6;
							break;

						case 2:
							session.Phase = 10;
							break;
					}

					session.ProcessPhase();
					break;

				case Keys.D8:
				case Keys.F8:
					switch (ViewState.GetDisplayMode())
					{
						case 0:
							if (session.ActiveState == ItemState.Active)
							{
								if (session.Slots.GetMainHand() != null)
								{
									session.Phase = 3;
								}
							}

							break;

						case 1:
							session.Phase = 7;
							break;

						case 2:
							session.Phase = 11;
							break;
					}

					session.ProcessPhase();
					break;
			}

			// Tab, movement and the other keys never trigger this; only camera or tint changes do.
			if (previousCamera != ViewState.Camera || previousTint != ViewState.Tint)
			{
				if (IsSessionActive)
				{
					NotifyViewChanged();
				}
			}
		}

		/// <summary>
		/// Flips the stored VSync setting on one of two paths and posts a notice to the host
		/// overlays either way. With the extension, the swap-interval pointer is fetched again each
		/// call and given 0 or 1. Without it, which includes an empty extension string,
		/// GlView.VSync is set directly.
		/// </summary>
		public void ToggleVSync()
		{
			if (wglExtensions.Contains(StringDecoder.LookupString(-1118846851)))
			{
				setSwapInterval = (SetSwapIntervalDelegate)Marshal.GetDelegateForFunctionPointer(GetProcAddress(StringDecoder.LookupString(-1118846894)), typeof(SetSwapIntervalDelegate));
				if (AppContext.GetInstance().GetState().VSync)
				{
					setSwapInterval(0);
					AppContext.GetInstance().GetState().VSync = false;
					ChatMessage notice = new ChatMessage(StringDecoder.LookupString(-1118846354), DateTime.Now);
					notice.Sender = StringDecoder.LookupString(-1118846054);
					AppContext.GetInstance().GetHost().Overlays.Add(notice);
				}
				else
				{
					setSwapInterval(1);
					AppContext.GetInstance().GetState().VSync = true;
					ChatMessage notice = new ChatMessage(StringDecoder.LookupString(-1118846379), DateTime.Now);
					notice.Sender = StringDecoder.LookupString(-1118846054);
					AppContext.GetInstance().GetHost().Overlays.Add(notice);
				}
			}
			else
			{
				if (AppContext.GetInstance().GetState().VSync)
				{
					GlView.VSync = false;
					AppContext.GetInstance().GetState().VSync = false;
					ChatMessage notice = new ChatMessage(StringDecoder.LookupString(-1118846354), DateTime.Now);
					notice.Sender = StringDecoder.LookupString(-1118846054);
					AppContext.GetInstance().GetHost().Overlays.Add(notice);
				}
				else
				{
					GlView.VSync = true;
					AppContext.GetInstance().GetState().VSync = true;
					ChatMessage notice = new ChatMessage(StringDecoder.LookupString(-1118846379), DateTime.Now);
					notice.Sender = StringDecoder.LookupString(-1118846054);
					AppContext.GetInstance().GetHost().Overlays.Add(notice);
				}
			}
		}

		/// <summary>
		/// Marks Tab and the arrow keys as input keys, so the viewport gets them in KeyDown instead
		/// of WinForms using them to move focus.
		/// </summary>
		private void PreviewKeyDownCode(object sender, PreviewKeyDownEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Tab:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					e.IsInputKey = true;
					break;
			}
		}

		/// <summary>
		/// The worker loop. Each pass polls the zone, runs any pending music action and sleeps 150
		/// ms. The action is reset to None before its handler runs, so a request made during a long
		/// fade is kept for the next pass.
		/// </summary>
		private void ThreadedFunction()
		{
			try
			{
				int passCount = 0;
				while (!IsDisposed)
				{
					UpdateCursorZone();

					switch (PendingAction)
					{
						case ActionRequest.ChangeTrack:
							PendingAction = ActionRequest.None;

							SwitchMusicTrack((int)ViewState.GetDetailLevel());
							break;

						case ActionRequest.RestartMusic:
							PendingAction = ActionRequest.None;

							WaitThenResumeMusic();
							break;

						case ActionRequest.Resume:
							PendingAction = ActionRequest.None;

							ResumeMusic();
							break;

						case ActionRequest.Pause:
							PendingAction = ActionRequest.None;

							PauseMusic();
							break;
					}

					// release finished sounds
					if (passCount == 100)
					{
						passCount = 0;

						lock (ResourceCache.ActiveSounds)
						{
							int count = 0;

							// process list in reverse because when we remove current index items we don't want the index to skip other elements
							for (int i = ResourceCache.ActiveSounds.Count - 1; i >= 0; i--)
							{
								SecondarySoundBuffer buffer = ResourceCache.ActiveSounds[i];
								// Any status other than Playing is treated as finished, so the buffer is
								// stopped and disposed before it leaves the shared list. The lock
								// keeps other users of ActiveSounds from seeing a half-removed
								// entry.
								if (buffer.Status != (int)BufferStatus.Playing)
								{
									buffer.Stop();
									buffer.Dispose();

									ResourceCache.ActiveSounds.Remove(buffer);

									count++;
								}
							}

							Logger.GetInstance().Write(Logger.LogLevel.Message, StringDecoder.LookupString(-1118846404), string.Format(StringDecoder.LookupString(-1118846451), count), StringDecoder.LookupString(-1118846218), StringDecoder.LookupString(-1118839310), 1984);
						}
					}
					passCount++;

					Thread.Sleep(150);
				}
			}
			catch (ThreadAbortException)
			{
				// Form_FormClosing ends the loop with Thread.Abort. Music is stopped here. The
				// runtime rethrows the abort when this catch finishes.
				audioManager.StopMusic();
				Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118846258), string.Format(StringDecoder.LookupString(-1118846241)), StringDecoder.LookupString(-1118846218), StringDecoder.LookupString(-1118839310), 1994);
			}
		}

		/// <summary>
		/// Called on the worker thread. It does nothing unless one of the two timers is running.
		/// Before the session it always picks Level0 and leaves the tool alone. Afterwards the zone
		/// id and cell or sector position choose the level and tool. A change of level queues
		/// ChangeTrack, and a change of tool reloads the cursor on the UI thread.
		/// </summary>
		private void UpdateCursorZone()
		{
			if (!AnimationTimer.Enabled && !RefreshTimer.Enabled)
			{
				return;
			}

			DetailLevel previousLevel = ViewState.GetDetailLevel();
			EditTool previousTool = ViewState.Tool;
			int mapId = AppContext.Map.GetZone();
			int tileX = AppContext.Map.GetSector()[0];
			int tileY = AppContext.Map.GetSector()[1];
			int posX = AppContext.Map.GetCell()[0];
			// posX and posZ come from cell indices 0 and 2. tileX and tileY come from the sector
			// pair.
			int posZ = AppContext.Map.GetCell()[2];

			if (AnimationTimer.Enabled)
			{
				ViewState.SetDetailLevel(DetailLevel.Level0);
			}
			else
			{
				switch (mapId)
				{
					case 0:
						// Zone 0 regions are checked in order, so where rectangles overlap the
						// earlier one wins. For example, (1100, 600) gives Level4/Tool12 even
						// though the Level9 rectangle also contains it. (300, 1700) gives
						// Level2/Tool6. A position outside every rectangle keeps the previous
						// level and tool.
						if ((posX < 225 && posZ >= 1015 && posZ < 1700) || (posX >= 225 && posX < 500 && posZ >= 1015 && posZ < 1065) || (posX >= 225 && posX < 625 && posZ >= 1065 && posZ < 1600) || (posX >= 625 && posX < 636 && posZ >= 1085 && posZ < 1600) || (posX >= 636 && posX < 710 && posZ >= 1285 && posZ < 1600) || (posX >= 710 && posX < 733 && posZ >= 1310 && posZ < 1600))
						{
							ViewState.SetDetailLevel(DetailLevel.Level2);
							ViewState.Tool = EditTool.Tool7;
						}
						else if (posX >= 225 && posX < 650 && posZ >= 1600 && posZ < 1900)
						{
							ViewState.SetDetailLevel(DetailLevel.Level2);
							ViewState.Tool = EditTool.Tool6;
						}
						else if ((posX >= 733 && posX < 1220 && posZ >= 1310 && posZ < 1850) || (posX >= 1000 && posX < 1165 && posZ >= 1260 && posZ < 1310) || (posX >= 1165 && posX < 1220 && posZ >= 1278 && posZ < 1310))
						{
							ViewState.SetDetailLevel(DetailLevel.Level1);
							ViewState.Tool = EditTool.Tool1;
						}
						else if ((posX >= 175 && posX < 721 && posZ >= 428 && posZ < 775) || (posX >= 721 && posX < 935 && posZ >= 583 && posZ < 775) || (posX >= 935 && posX < 995 && posZ >= 675 && posZ < 775) || (posX >= 175 && posX < 671 && posZ >= 775 && posZ < 830) || (posX >= 671 && posX < 775 && posZ >= 775 && posZ < 796) || (posX >= 175 && posX < 572 && posZ >= 830 && posZ < 891) || (posX >= 572 && posX < 618 && posZ >= 830 && posZ < 864) || (posX >= 175 && posX < 502 && posZ >= 891 && posZ < 1015) || (posX >= 502 && posX < 531 && posZ >= 891 && posZ < 935))
						{
							ViewState.SetDetailLevel(DetailLevel.Level4);
							ViewState.Tool = EditTool.Tool14;
						}
						else if ((posX >= 1190 && posX < 1800 && posZ >= 250 && posZ < 476) || (posX >= 1165 && posX < 1190 && posZ >= 370 && posZ < 450) || (posX >= 1078 && posX < 1190 && posZ >= 450 && posZ < 516) || (posX >= 1190 && posX < 1230 && posZ >= 476 && posZ < 516) || (posX >= 1050 && posX < 1230 && posZ >= 516 && posZ < 877) || (posX >= 1015 && posX < 1050 && posZ >= 640 && posZ < 653) || (posX >= 1005 && posX < 1050 && posZ >= 653 && posZ < 860) || (posX >= 1030 && posX < 1050 && posZ >= 860 && posZ < 877) || (posX >= 1230 && posX < 1280 && posZ >= 690 && posZ < 877) || (posX >= 1280 && posX < 1495 && posZ >= 690 && posZ < 1004) || (posX >= 1310 && posX < 1495 && posZ >= 1004 && posZ < 1035))
						{
							ViewState.SetDetailLevel(DetailLevel.Level4);
							ViewState.Tool = EditTool.Tool12;
						}
						else if (posX >= 600 && posX < 1245 && posZ >= 50 && posZ < 660)
						{
							ViewState.SetDetailLevel(DetailLevel.Level9);
							ViewState.Tool = EditTool.Tool17;
						}
						else if (posX >= 495 && posX < 1525 && posZ >= 775 && posZ < 1425)
						{
							ViewState.SetDetailLevel(DetailLevel.Level4);
							ViewState.Tool = EditTool.Tool11;
						}
						else if (posX >= 1240 && posX < 1700 && posZ >= 475 && posZ < 680)
						{
							ViewState.SetDetailLevel(DetailLevel.Level5);
							ViewState.Tool = EditTool.Tool2;
						}

						break;

					case 1:
						ViewState.SetDetailLevel(DetailLevel.Level4);
						ViewState.Tool = EditTool.Tool13;
						break;

					case 2:
						ViewState.SetDetailLevel(DetailLevel.Level3);
						ViewState.Tool = EditTool.Tool36;
						break;

					case 3:
						ViewState.SetDetailLevel(DetailLevel.Level3);
						// Zone 3 splits at 1024: west gives Tool37, north-east gives Tool38, and
						// south-east gives Tool41.
						if (posX < 1024)
						{
							ViewState.Tool = EditTool.Tool37;
						}
						else if (posX >= 1024 && posZ < 1024)
						{
							ViewState.Tool = EditTool.Tool38;
						}
						else
						{
							ViewState.Tool = EditTool.Tool41;
						}

						break;

					case 4:
						ViewState.SetDetailLevel(DetailLevel.Level3);
						ViewState.Tool = EditTool.Tool31;
						break;

					case 5:
						ViewState.SetDetailLevel(DetailLevel.Level3);
						// The compared string is the value stored for GameEdition.Enhanced. In
						// that edition, sectors with tileY of 8 or more keep the previous tool.
						if (AppContext.GetInstance().GetState().Edition == StringDecoder.LookupString(-1118838969))
						{
							if (tileX < 8 && tileY < 8)
							{
								ViewState.Tool = EditTool.Tool47;
							}
							else if (tileX >= 8 && tileY < 8)
							{
								ViewState.Tool = EditTool.Tool48;
							}
						}
						else
						{
							ViewState.Tool = EditTool.Tool46;
						}

						break;

					case 6:
						ViewState.SetDetailLevel(DetailLevel.Level6);
						if (tileX < 8 && tileY < 8)
						{
							if (AppContext.GetInstance().GetState().Edition == StringDecoder.LookupString(-1118838969))
							{
								ViewState.Tool = EditTool.Tool51;
							}
							else
							{
								ViewState.Tool = EditTool.Tool52;
							}
						}
						else if (tileX < 8 && tileY >= 8)
						{
							ViewState.Tool = EditTool.Tool56;
						}
						else if (tileX >= 8 && tileY < 8)
						{
							ViewState.Tool = EditTool.Tool16;
						}
						else
						{
							ViewState.Tool = EditTool.Tool53;
						}

						break;

					case 7:
						ViewState.SetDetailLevel(DetailLevel.Level8);
						// Zone 7 defaults to Level8. The central rectangle switches to
						// Level7/Tool3. Every other position falls into one of four quadrants
						// split at X 990 and Z 860, so a tool is always chosen.
						if (posX >= 785 && posX < 1400 && posZ >= 620 && posZ < 915)
						{
							ViewState.SetDetailLevel(DetailLevel.Level7);
							ViewState.Tool = EditTool.Tool3;
						}
						else if (posX < 990 && posZ < 860)
						{
							ViewState.Tool = EditTool.Tool21;
						}
						else if (posX >= 990 && posZ < 860)
						{
							ViewState.Tool = EditTool.Tool22;
						}
						else if (posX < 990 && posZ >= 860)
						{
							ViewState.Tool = EditTool.Tool24;
						}
						else if (posX >= 990 && posZ >= 860)
						{
							ViewState.Tool = EditTool.Tool23;
						}

						break;

					case 8:
						ViewState.SetDetailLevel(DetailLevel.Level8);
						if (tileX < 8 && tileY < 8)
						{
							ViewState.Tool = EditTool.Tool66;
						}
						else if (tileX >= 8 && tileY < 8)
						{
							ViewState.Tool = EditTool.Tool67;
						}
						else if (tileX >= 8 && tileY >= 8)
						{
							if (AppContext.GetInstance().GetState().Edition == StringDecoder.LookupString(-1118838969))
							{
								ViewState.Tool = EditTool.Tool61;
							}
							else
							{
								ViewState.Tool = EditTool.Tool62;
							}
						}
						else
						{
							ViewState.Tool = EditTool.Tool63;
						}

						break;

					case 9:
						ViewState.Tool = EditTool.Tool71;
						break;

					case 10:
						// The compared string is the value stored for GameEdition.Remaster, which
						// overrides the sector split for all of zone 10.
						if (AppContext.GetInstance().GetState().Edition == StringDecoder.LookupString(-1118838921))
						{
							ViewState.SetDetailLevel(DetailLevel.Level2);
							ViewState.Tool = EditTool.Tool6;
						}
						else if (tileX < 8 && tileY < 8)
						{
							ViewState.SetDetailLevel(DetailLevel.Level8);
							ViewState.Tool = EditTool.Tool64;
						}
						else if (tileX >= 8 && tileY < 3)
						{
							ViewState.SetDetailLevel(DetailLevel.Level8);
							ViewState.Tool = EditTool.Tool68;
						}
						else
						{
							ViewState.SetDetailLevel(DetailLevel.Level0);
							ViewState.Tool = EditTool.Tool72;
						}

						break;
				}
			}

			// While the host's GetInvertAxis is true, level changes do not queue a new track.
			if (ViewState.GetDetailLevel() != previousLevel && !AppContext.GetInstance().GetHost().GetInvertAxis())
			{
				PendingAction = ActionRequest.ChangeTrack;
			}

			if (ViewState.Tool != previousTool)
			{
				// Invoke runs the cursor reload on the form's own thread and blocks this worker
				// until it returns.
				this.Invoke(new MethodInvoker(RefreshCursorOnUiThread));
			}
		}

		private void RefreshCursor()
		{
			Display.GetTextureAtlas().LoadCursorTexture();
		}

		private void GlView_DoubleClick(object sender, EventArgs e)
		{
		}

		private void InputBox_TextChanged(object sender, EventArgs e)
		{
			// Because the box is off-screen, this copy into ViewState.StatusText is how typed text
			// shows up in the view.
			ViewState.StatusText = inputBox.Text;
		}

		private void InputBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Enter on an empty line leaves input mode and returns focus to the viewport
				// without running anything.
				if (ViewState.StatusText == string.Empty)
				{
					ViewState.IsSelecting = false;
					GlView.Focus();
					return;
				}

				ViewState.TitleText = ViewState.StatusText;
				ViewState.SetLastUpdateTime(DateTime.Now);
				int previousWidth = ViewState.GetViewportWidth();
				// The viewport width is read before and after the command. If the command changed
				// it, RefreshPending asks for a refresh.
				CommandRouter.RunCommandLine(ViewState.StatusText, LongCodes, ViewState);
				if (previousWidth != ViewState.GetViewportWidth())
				{
					RefreshPending = true;
				}

				// The message is built from StatusText before the box is cleared, because clearing
				// the box fires TextChanged and empties StatusText.
				ChatMessage message = new ChatMessage(ViewState.StatusText, DateTime.Now);
				ViewState.Overlays.Add(message);
				inputBox.Text = string.Empty;
			}
		}

		private void InputBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				// Marking the carriage-return character as handled stops the text box from
				// processing the Enter key's character. The command itself already ran in KeyDown.
				e.Handled = true;
			}
		}

		private void Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Both worker threads are aborted before the settings are saved. The audio manager's
			// own closing handler runs after this one. IsFullscreen is recorded as true whenever
			// the window is maximized, by F11 or not.
			threadWorker.Abort();
			tileLoader.WorkerThread.Abort();
			AppContext.GetInstance().GetState().WindowWidth = this.Width;
			AppContext.GetInstance().GetState().WindowHeight = this.Height;
			AppContext.GetInstance().GetState().Left = this.Bounds.Left;
			AppContext.GetInstance().GetState().Top = this.Bounds.Top;
			AppContext.GetInstance().GetState().IsFullscreen = WindowState == FormWindowState.Maximized;
			AppContext.GetInstance().GetState().SaveSettings();
			SceneStateStore.SaveState();
		}

		private void FpsTimer_Tick(object sender, EventArgs e)
		{
			// The timer ticks every 10 ms, but a sample is taken at most once per second.
			// ActiveIndex gets the frames drawn since the last sample, so 540 now against 480
			// before gives 60.
			if (DateTime.Now >= fpsSampleTime.AddMilliseconds(1000))
			{
				fpsSampleTime = DateTime.Now;
				ViewState.ActiveIndex = FrameCount - lastFrameCount;
				lastFrameCount = FrameCount;
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Both the message id and its WParam must match. The message is always passed on to
			// base.WndProc.
			if (m.Msg == customMessageId && (int)m.WParam == customMessageParam)
			{
				PendingAction = ActionRequest.RestartMusic;
			}

			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls. RefreshTimer and AnimationTimer are created disabled, while
		/// FpsTimer starts enabled. The input box is placed at (5000, 5000), outside the client
		/// area. Form_FormClosing and Form_KeyDown are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AlreLia));
			RefreshTimer = new System.Windows.Forms.Timer(components);
			inputBox = new Utl.ImeTextBox();
			GlView = new ShaderViewport();
			FpsTimer = new System.Windows.Forms.Timer(components);
			AnimationTimer = new System.Windows.Forms.Timer(components);
			this.SuspendLayout();

			RefreshTimer.Interval = 30;
			RefreshTimer.Tick += RefreshTimer_Tick;

			inputBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			inputBox.Font = new Font(StringDecoder.LookupString(-1118846308), 14.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
			inputBox.Location = new Point(5000, 5000);
			inputBox.Name = StringDecoder.LookupString(-1118845591);
			inputBox.Size = new Size(21, 26);
			inputBox.TabIndex = 5;
			inputBox.TextChanged += InputBox_TextChanged;
			inputBox.KeyDown += InputBox_KeyDown;
			inputBox.KeyPress += InputBox_KeyPress;

			GlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			GlView.BackColor = Color.Black;
			GlView.Location = new Point(0, 0);
			GlView.Name = StringDecoder.LookupString(-1118839240);
			GlView.Size = new Size(1280, 720);
			GlView.TabIndex = 4;
			GlView.VSync = false;
			GlView.Load += this.GlView_Load;
			GlView.DoubleClick += this.GlView_DoubleClick;
			GlView.KeyDown += this.GlView_KeyDown;
			GlView.MouseDown += this.GlView_MouseDown;
			GlView.MouseEnter += this.GlView_MouseEnter;
			GlView.MouseMove += this.GlView_MouseMove;
			GlView.MouseUp += this.GlView_MouseUp;
			GlView.PreviewKeyDown += this.PreviewKeyDownCode;
			GlView.Resize += this.GlView_Resize;

			FpsTimer.Enabled = true;
			FpsTimer.Interval = 10;
			FpsTimer.Tick += FpsTimer_Tick;

			AnimationTimer.Interval = 30;
			AnimationTimer.Tick += AnimationTimer_Tick;

			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(1280, 720);
			this.Controls.Add(inputBox);
			this.Controls.Add(GlView);
			Icon = (Icon)resources.GetObject(StringDecoder.LookupString(-1118845574));
			this.MinimumSize = new Size(640, 480);
			this.Name = StringDecoder.LookupString(-1118845623);
			StartPosition = FormStartPosition.CenterScreen;
			this.Text = StringDecoder.LookupString(-1118845660);
			FormClosing += this.Form_FormClosing;
			this.KeyDown += this.Form_KeyDown;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// The MethodInvoker target that UpdateCursorZone passes to Invoke.
		/// </summary>
		private void RefreshCursorOnUiThread()
		{
			RefreshCursor();
		}

		/// <summary>
		/// Requests passed to the worker loop through PendingAction. None means nothing is pending.
		/// </summary>
		public enum ActionRequest
		{
			None,
			ChangeTrack,
			RestartMusic,
			Resume,
			Pause,
		}

		/// <summary>
		/// Matches the extension-string function found through wglGetProcAddress. It takes no
		/// arguments and returns a string.
		/// </summary>
		private delegate string GetExtensionsDelegate();

		/// <summary>
		/// Matches the swap-interval function. This code passes 1 to turn vsync on and 0 to turn it
		/// off.
		/// </summary>
		private delegate bool SetSwapIntervalDelegate(int interval);

		public delegate void ViewChangedDelegate();
	}
}
