/*
 * Holds the mutable state of one viewer: selection and cursor indices, camera and zoom values,
 * rendering toggles, sound playback fields, and tables of nodes, lights, textures and display
 * lists. Most private fields are reached only through Get/Set pairs, some of them internal, and
 * the constructor sets defaults mostly through those setters, so the range checks in
 * SetDisplayMode and SetFogDensity apply to them. AddNode fills the node table and FindNodeById
 * reads it. ReleaseTextures and ReleaseDisplayLists delete the OpenGL names held in the texture
 * cache and the display list table, then clear them.
 */
using System.Collections;
using System.Collections.Generic;
using Fendavio;
using OpenTK;
using static Fendavio.Utl;

public sealed partial class ViewerState
{
	public Fendavio.AlreLia Viewer;

	/// <summary>
	/// Kept within 0 to 2 by SetDisplayMode.
	/// </summary>
	private int displayMode;
	public ItemModel SelectedNode;
	public SavedCameraState Scene = new SavedCameraState();

	public System.Drawing.Point CursorPosition;

	public ChatMessage.ColorCode ColorScheme;
	public bool IsHighlighted;
	public List<ItemModel> Nodes = new List<ItemModel>();

	public int ActiveIndex;
	public bool IsSelecting;

	public List<ChatMessage> Primitives = new List<ChatMessage>();
	public List<ChatMessage> Overlays = new List<ChatMessage>();
	/// <summary>
	/// The constructor starts this at -1; SetCursorIndex accepts any value.
	/// </summary>
	private int cursorIndex;

	private int viewportWidth = 313;

	public ProjectionMode CameraMode;
	public System.Drawing.Point PanOffset;
	public bool IsActive = true;

	public Dictionary<string, TextureInfo> Textures = new Dictionary<string, TextureInfo>();

	/// <summary>
	/// Keyed by each node's GetDepth() value; FindNodeById and RemoveNode take that same value.
	/// </summary>
	private Hashtable nodeTable = new Hashtable();
	public Hashtable lightTable = new Hashtable();
	/// <summary>
	/// Values are either DisplayListInfo objects or boxed list ids; ReleaseDisplayLists handles
	/// both forms, and any other value type makes its int cast throw.
	/// </summary>
	public Hashtable displayLists = new Hashtable();

	public float ZoomLevel;
	public float Scale;

	private bool loaded;
	private int renderPass;
	/// <summary>
	/// Maps keys to OpenGL texture ids stored as boxed ints; the constructor creates it, and
	/// SetTextureCache can swap in another table.
	/// </summary>
	private Hashtable textureCache;
	public Heading Camera;
	private bool culled;

	public OpenTK.Vector3 Tint;
	public bool IsVisible;
	public bool IsLocked;
	public bool IsDirty;
	public bool IsAnimating;
	public bool IsRotating;
	public bool[] Flags;
	public bool IsPaused;
	public bool IsLooping;
	public DisplayStyle Mode;
	public int PlayCount;
	public int PlayIndex;
	public System.Media.SoundPlayer Player;
	public EditTool Tool;
	public bool IsModified;
	private bool transparent;
	public bool IsDrawing = true;
	/// <summary>
	/// These indices start at -1, which lies outside any list's valid range.
	/// </summary>
	public int SelectedIndex = -1;
	public int HoverIndex = -1;
	public int DragIndex = -1;
	public int PickIndex = -1;
	public int LastIndex = -1;
	public bool IsSmooth;
	public bool IsEditable;
	public bool IsGridVisible;
	public bool IsSnapEnabled;
	public bool IsAutoSave;
	public bool IsMirrored;
	public float Opacity;
	public int Layer;
	public bool IsInteractive = true;
	public float Threshold;

	private CommandRouter.CommandState settings;
	private bool initialized;
	private int tileRows;
	private int tileColumns;
	private bool wireframe;
	private bool showGrid;

	private bool showAxes;
	private bool showLabels;
	private bool showHelpers;
	private bool useShadows;
	private bool useLighting;
	private bool useFog;
	private float fogDensity;
	private bool useAntialiasing;
	private bool useDepthTest;
	private bool useBlending;
	private DetailLevel detailLevel;
	public PanelId Context;
	private bool showStatus;
	private bool showTooltip;
	private bool captureMouse;
	private bool dragging;
	private bool animated;
	private bool needsRedraw;
	private bool needsRelayout;
	private float timeScale;
	private EntryEditorForm entryEditor;
	private bool showLegend;
	private bool showRuler;
	private bool showCompass;
	private int frameCount;
	private bool invertAxis;
	private bool showBounds;
	/// <summary>
	/// Default zoom limits; only code in the same assembly can change them, through the internal
	/// setters below.
	/// </summary>
	private float minZoom = -0.1f;
	private float maxZoom = 2;
	public int ItemCount;
	public bool IsUpdated;

	public string StatusText = string.Empty;
	public string TitleText = string.Empty;
	private System.DateTime lastUpdateTime;
	private System.DateTime lastSaveTime;

	public int Index;
	public bool IsVerbose;
	/// <summary>
	/// Created once per viewer, so successive draws come from one sequence.
	/// </summary>
	public System.Random RandomSource = new System.Random();

	/// <summary>
	/// Returns null when no node was added under value; the stored object is cast back to
	/// ItemModel, so the table must hold only nodes.
	/// </summary>
	public ItemModel FindNodeById(int value) {
		if (nodeTable.Contains(value))
			return (ItemModel)nodeTable[value];
		return null;
	}

	/// <summary>
	/// Removing a key that is not present does nothing, as with any Hashtable.
	/// </summary>
	public void RemoveNode(int value) { nodeTable.Remove(value); }

	/// <summary>
	/// Hashtable.Add throws ArgumentException when the key already exists, so two nodes with equal
	/// GetDepth() values cannot both be added; remove the first before adding another.
	/// </summary>
	public void AddNode(ItemModel node) { nodeTable.Add(node.GetDepth(), node); }

	public void ReleaseTextures()
	{
		// Each value is cast to int and passed to GL.DeleteTexture, so the OpenGL context that
		// owns the textures must be current; because the cache is cleared afterwards, a second
		// call deletes nothing.
		foreach (DictionaryEntry de in GetTextureCache())
			OpenTK.Graphics.OpenGL.GL.DeleteTexture((int)de.Value);
		GetTextureCache().Clear();
	}

	public void ReleaseDisplayLists() {
		foreach (DictionaryEntry de in displayLists) {
			// The exact type is compared, so a subclass of DisplayListInfo falls to the int cast;
			// each entry deletes a single list.
			if (de.Value.GetType() == typeof(DisplayListInfo))
				OpenTK.Graphics.OpenGL.GL.DeleteLists(((DisplayListInfo)de.Value).GetListId(), 1);
			else
				OpenTK.Graphics.OpenGL.GL.DeleteLists((int)de.Value, 1);
		}
		// Cleared only after the loop, since removing entries while enumerating a Hashtable would
		// throw.
		displayLists.Clear();
	}

	public int GetDisplayMode() { return displayMode; }
	/// <summary>
	/// Values outside 0 to 2 are ignored without error; for example, SetDisplayMode(3) leaves the
	/// current mode in place.
	/// </summary>
	public void SetDisplayMode(int value) { if (value >= 0 && value <= 2) displayMode = value; }
	public int GetCursorIndex() { return cursorIndex; }
	public void SetCursorIndex(int value) { cursorIndex = value; }
	public int GetViewportWidth() { return viewportWidth; }
	public void SetViewportWidth(int value) { viewportWidth = value; }
	public bool GetLoaded() { return loaded; }
	public void SetLoaded(bool value) { loaded = value; }
	public int GetRenderPass() { return renderPass; }
	public void SetRenderPass(int value) { renderPass = value; }
	public Hashtable GetTextureCache() { return textureCache; }
	public void SetTextureCache(Hashtable value) { textureCache = value; }
	public bool GetCulled() { return culled; }
	public void SetCulled(bool value) { culled = value; }
	public bool GetTransparent() { return transparent; }
	public void SetTransparent(bool value) { transparent = value; }

	public CommandRouter.CommandState GetSettings() { return settings; }
	public void SetSettings(CommandRouter.CommandState value) { settings = value; }
	public bool GetInitialized() { return initialized; }
	public void SetInitialized(bool value) { initialized = value; }
	public int GetTileRows() { return tileRows; }
	public void SetTileRows(int value) { tileRows = value; }
	public int GetTileColumns() { return tileColumns; }
	public void SetTileColumns(int value) { tileColumns = value; }
	public bool GetWireframe() { return wireframe; }
	public void SetWireframe(bool value) { wireframe = value; }
	public bool GetShowGrid() { return showGrid; }
	public void SetShowGrid(bool value) { showGrid = value; }
	public bool GetShowAxes() { return showAxes; }
	public void SetShowAxes(bool value) { showAxes = value; }
	public bool GetShowLabels() { return showLabels; }
	public void SetShowLabels(bool value) { showLabels = value; }
	public bool GetShowHelpers() { return showHelpers; }
	public void SetShowHelpers(bool value) { showHelpers = value; }
	public bool GetUseShadows() { return useShadows; }
	public void SetUseShadows(bool value) { useShadows = value; }
	public bool GetUseLighting() { return useLighting; }
	public void SetUseLighting(bool value) { useLighting = value; }
	public bool GetUseFog() { return useFog; }
	public void SetUseFog(bool value) { useFog = value; }
	public float GetFogDensity() { return fogDensity; }
	/// <summary>
	/// Clamps into 0 to 1, so 1.5 is stored as 1 and -0.2 as 0; NaN passes both comparisons and is
	/// stored as it is.
	/// </summary>
	public void SetFogDensity(float value) {
		if (value > 1) value = 1;
		if (value < 0) value = 0;
		fogDensity = value;
	}
	public bool GetUseAntialiasing() { return useAntialiasing; }
	public void SetUseAntialiasing(bool value) { useAntialiasing = value; }
	public bool GetUseDepthTest() { return useDepthTest; }
	public void SetUseDepthTest(bool value) { useDepthTest = value; }
	public bool GetUseBlending() { return useBlending; }
	public void SetUseBlending(bool value) { useBlending = value; }
	public DetailLevel GetDetailLevel() { return detailLevel; }
	public void SetDetailLevel(DetailLevel value) { detailLevel = value; }
	public System.DateTime GetLastUpdateTime() { return lastUpdateTime; }
	public void SetLastUpdateTime(System.DateTime value) { lastUpdateTime = value; }
	public System.DateTime GetLastSaveTime() { return lastSaveTime; }
	public void SetLastSaveTime(System.DateTime value) { lastSaveTime = value; }

	public bool GetShowStatus() { return showStatus; }
	public void SetShowStatus(bool value) { showStatus = value; }
	public bool GetShowTooltip() { return showTooltip; }
	public void SetShowTooltip(bool value) { showTooltip = value; }
	public bool GetCaptureMouse() { return captureMouse; }
	public void SetCaptureMouse(bool value) { captureMouse = value; }
	public bool GetDragging() { return dragging; }
	public void SetDragging(bool value) { dragging = value; }
	public bool GetAnimated() { return animated; }
	public void SetAnimated(bool value) { animated = value; }
	public bool GetNeedsRedraw() { return needsRedraw; }
	public void SetNeedsRedraw(bool value) { needsRedraw = value; }
	public bool GetNeedsRelayout() { return needsRelayout; }
	public void SetNeedsRelayout(bool value) { needsRelayout = value; }
	public float GetTimeScale() { return timeScale; }
	public void SetTimeScale(float value) { timeScale = value; }
	public EntryEditorForm GetEntryEditor() { return entryEditor; }
	public void SetEntryEditor(EntryEditorForm value) { entryEditor = value; }
	public bool GetShowLegend() { return showLegend; }
	public void SetShowLegend(bool value) { showLegend = value; }
	public bool GetShowRuler() { return showRuler; }
	public void SetShowRuler(bool value) { showRuler = value; }
	public bool GetShowCompass() { return showCompass; }
	/// <summary>
	/// The setters from here down are internal, while their getters stay public.
	/// </summary>
	internal void SetShowCompass(bool value) { showCompass = value; }
	public int GetFrameCount() { return frameCount; }
	internal void SetFrameCount(int value) { frameCount = value; }
	public float GetMinZoom() { return minZoom; }
	internal void SetMinZoom(float value) { minZoom = value; }
	public float GetMaxZoom() { return maxZoom; }
	internal void SetMaxZoom(float value) { maxZoom = value; }
	public bool GetInvertAxis() { return invertAxis; }
	internal void SetInvertAxis(bool value) { invertAxis = value; }
	public bool GetShowBounds() { return showBounds; }
	internal void SetShowBounds(bool value) { showBounds = value; }

	public ViewerState() {
		SetSettings(new CommandRouter.CommandState()); SetNeedsRedraw(false); SetTileColumns(3); SetTileRows(3);
		Tint = new Vector3(1, 1, 1);
		IsVisible = true; IsLocked = false; IsDirty = false; IsAnimating = false; IsRotating = false; IsPaused = false; IsLooping = false;
		Mode = 0; PlayCount = 0; PlayIndex = 0;
		IsModified = false;
		SetLoaded(false);
		// A new texture cache is created here, so GetTextureCache returns a table rather than null
		// until SetTextureCache replaces it.
		SetTextureCache(new Hashtable());
		SetInitialized(true);
		SetWireframe(false); SetShowGrid(false); SetShowAxes(false);
		SetShowLabels(true);

		SetUseShadows(true); SetUseLighting(true); SetUseFog(true);

		// 1.0 is the top of SetFogDensity's range, so it is stored unchanged.
		SetFogDensity(1.0f);

		SetCulled(false);
		SetUseBlending(false);
		SetUseDepthTest(true);
		SetUseAntialiasing(true);
		CameraMode = 0;
		SetShowStatus(false);
		SetCaptureMouse(false);
		// Overrides the field's default of 0 with -1, matching the -1 defaults of the selection
		// indices.
		SetCursorIndex(-1);
		// 0 is inside SetDisplayMode's accepted range, so this assignment takes effect.
		SetDisplayMode(0);

		SetTransparent(false);
		SetTimeScale(1.0f);
		SetDetailLevel(DetailLevel.Normal);
	}
}
