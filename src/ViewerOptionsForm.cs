/*
 * Lets the user pick a model and motion to preview and edit viewer and application settings. The
 * constructor builds lookup tables from ResourceCache and Levels keyed by five-digit codes, labels
 * the model list with names, and then copies the current state into the controls with
 * LoadSettings. Choosing a model, pressing Enter in the model box or entering a map sector all
 * lead to OnApplyClick. OnApplyClick turns preview mode on, resolves the code by its numeric range
 * to a mesh and animation, and installs them as the map registry owner. The updatingControls flag
 * keeps the two option handlers from writing state back while code sets controls, and closing the
 * form only hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenTK;
using Fendavio;
using Fendavio.Data;

/// <summary>
/// Fendavio HD 뷰어 설정 폼 클래스입니다.
/// </summary>
public sealed class ViewerOptionsForm : Form
{
	//---------------------------------------------------------------------------------------------
	// 필드
	//---------------------------------------------------------------------------------------------
	private Dictionary<int, int> pieceIdsByModel;
	/// <summary>
	/// Maps a species Column value to the Id of the first species seen with that column. It answers
	/// codes typed or listed in the model box.
	/// </summary>
	private Dictionary<int, int> levelIdsByColumn;
	/// <summary>
	/// Filled together with pieceIdsByModel under the same key, a mesh's GetSize() value. A code
	/// found here therefore also has its entry id there, and the first mesh added for a key wins.
	/// </summary>
	private Dictionary<int, MeshData> modelsByCode;

	/// <summary>
	/// The viewer whose ViewState, PendingAction and StageLayers this form changes and whose code
	/// lists fill the two combo boxes.
	/// </summary>
	private AlreLia viewer;
	private Vector3 spareVector1;
	private Vector3 spareVector2;
	private Vector3 spareVector3;
	/// <summary>
	/// Holds the tint and camera captured by EnablePreview so that DisablePreview can restore them.
	/// </summary>
	private SavedCameraState savedCamera;

	/// <summary>
	/// True from EnablePreview until DisablePreview. OnRenderOptionChanged, OnCaptureClick and
	/// OnStageApplyClick branch on it.
	/// </summary>
	public bool previewActive = false;
	/// <summary>
	/// While true, OnRenderOptionChanged and OnDisplayOptionChanged return at once, so controls set
	/// from code do not push values back into state. It does not guard the model or animation combo
	/// handlers.
	/// </summary>
	private bool updatingControls = false;

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ComboBox modelComboBox;
	private System.Windows.Forms.ComboBox unitComboBox;
	private System.Windows.Forms.CheckBox autoRefreshCheck;
	private System.Windows.Forms.CheckBox unitSizeCheck;
	private System.Windows.Forms.CheckBox unitAmplifyCheck;
	private System.Windows.Forms.CheckBox simplifiedUnitCheck;
	public System.Windows.Forms.CheckBox shadowsCheck;
	private System.Windows.Forms.CheckBox masteringCheck;
	private System.Windows.Forms.GroupBox statusGroup;
	private System.Windows.Forms.ComboBox attackRateCombo;
	public System.Windows.Forms.CheckBox vsyncCheck;
	private System.Windows.Forms.Label attackRateLabel;
	private System.Windows.Forms.Label speedSeparatorLabel;
	private System.Windows.Forms.NumericUpDown rotateFrameUpDown;
	private System.Windows.Forms.NumericUpDown moveUpDown;
	private System.Windows.Forms.Label speedLabel;
	private System.Windows.Forms.GroupBox modelMotionGroup;
	private System.Windows.Forms.CheckBox itemSlotCheck;
	private System.Windows.Forms.GroupBox gameGroup;
	private System.Windows.Forms.Label masteringLabel;
	private System.Windows.Forms.ComboBox masteringCombo;
	private System.Windows.Forms.ComboBox lightCombo;
	private System.Windows.Forms.Label lightLabel;
	private System.Windows.Forms.ComboBox animationCombo;
	private System.Windows.Forms.Label animationLabel;
	private System.Windows.Forms.Button cleanupButton;
	private System.Windows.Forms.GroupBox boardGroup;
	private System.Windows.Forms.Button captureButton;
	public System.Windows.Forms.CheckBox showHelpersCheck;
	private System.Windows.Forms.ComboBox cameraPatternCombo;
	private System.Windows.Forms.Label cameraPatternLabel;
	private System.Windows.Forms.Label noticeLabel;
	public System.Windows.Forms.Button applyButton;
	private System.Windows.Forms.Button stageApplyButton;

	//---------------------------------------------------------------------------------------------
	// 생성자
	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// 설정 폼 개체를 생성합니다.
	/// </summary>
	/// <param name="alreLia">Fendavio HD Viewer 개체</param>
	public ViewerOptionsForm(AlreLia alreLia)
	{
		this.pieceIdsByModel = new Dictionary<int, int>();
		this.levelIdsByColumn = new Dictionary<int, int>();
		this.modelsByCode = new Dictionary<int, MeshData>();
		this.savedCamera = new SavedCameraState();

		this.InitializeComponent();
		// Raised right after InitializeComponent so that the controls filled below do not trigger
		// the option handlers. It is cleared again just before LoadSettings, which sets and clears
		// it on its own.
		this.updatingControls = true;

		this.viewer = alreLia;

		// Each time a sector is entered, the callback re-applies the current model selection
		// through RaiseSelectionChanged. The area id it receives is ignored.
		AppContext.Map.AddSectorEnteredHandler(new AppContext.WorldMap.IndexCallback(areaId => this.RaiseSelectionChanged()));

		// Runs before the lists are filled. It also replaces the three designer items of
		// cameraPatternCombo with localized text, and LoadSettings later matches the selection
		// against that text.
		this.UpdateLabels();

		// Copied to an array so that each code string can be extended in place with its name
		// before the array is bound to the combo box.
		string[] codes = this.viewer.ShortCodes.ToArray();

		// Only the first species per Column is kept, and later species with the same column are
		// skipped.
		foreach (KeyValuePair<int, NameLookup> entry in Levels.GetAllSpecies())
		{
			if (this.levelIdsByColumn.ContainsKey(entry.Value.Column) == false)
			{
				this.levelIdsByColumn.Add(entry.Value.Column, entry.Value.Id);
			}
		}

		// Each cache entry adds its own mesh, and for VariantEntry and VariantPiece also its
		// variant meshes. Every mesh goes in under its GetSize() value, and a key already taken by
		// an earlier mesh is left unchanged.
		foreach (KeyValuePair<int, PlacedPiece> item in ResourceCache.Entries)
		{
			if (item.Value?.Mesh != null && this.modelsByCode.ContainsKey(item.Value.Mesh.GetSize()) == false)
			{
				this.modelsByCode.Add(item.Value.Mesh.GetSize(), item.Value.Mesh);
				this.pieceIdsByModel.Add(item.Value.Mesh.GetSize(), item.Value.Id);
			}

			// One entry can contribute several keys this way, all mapping to the same entry id.
			if (item.Value is VariantEntry)
			{
				VariantEntry variantEntry = item.Value as VariantEntry;

				MeshData primaryModel = variantEntry.SelectVariant(ItemVariant.Primary);

				if (primaryModel != null && this.modelsByCode.ContainsKey(primaryModel.GetSize()) == false)
				{
					this.modelsByCode.Add(primaryModel.GetSize(), primaryModel);
					this.pieceIdsByModel.Add(primaryModel.GetSize(), item.Value.Id);
				}

				MeshData secondaryModel = variantEntry.SelectVariant(ItemVariant.Secondary);

				if (secondaryModel != null && this.modelsByCode.ContainsKey(secondaryModel.GetSize()) == false)
				{
					this.modelsByCode.Add(secondaryModel.GetSize(), secondaryModel);
					this.pieceIdsByModel.Add(secondaryModel.GetSize(), item.Value.Id);
				}
			}
			else if (item.Value is VariantPiece)
			{
				VariantPiece variantPiece = item.Value as VariantPiece;

				// The four combinations of primary or secondary variant and first or second slot
				// are each tried, and null results are skipped.
				MeshData primaryFirstModel = variantPiece.SelectVariant(ItemVariant.Primary, SlotIndex.First);

				if (primaryFirstModel != null && this.modelsByCode.ContainsKey(primaryFirstModel.GetSize()) == false)
				{
					this.modelsByCode.Add(primaryFirstModel.GetSize(), primaryFirstModel);
					this.pieceIdsByModel.Add(primaryFirstModel.GetSize(), item.Value.Id);
				}

				MeshData primarySecondModel = variantPiece.SelectVariant(ItemVariant.Primary, SlotIndex.Second);

				if (primarySecondModel != null && this.modelsByCode.ContainsKey(primarySecondModel.GetSize()) == false)
				{
					this.modelsByCode.Add(primarySecondModel.GetSize(), primarySecondModel);
					this.pieceIdsByModel.Add(primarySecondModel.GetSize(), item.Value.Id);
				}

				MeshData secondaryFirstModel = variantPiece.SelectVariant(ItemVariant.Secondary, SlotIndex.First);

				if (secondaryFirstModel != null && this.modelsByCode.ContainsKey(secondaryFirstModel.GetSize()) == false)
				{
					this.modelsByCode.Add(secondaryFirstModel.GetSize(), secondaryFirstModel);
					this.pieceIdsByModel.Add(secondaryFirstModel.GetSize(), item.Value.Id);
				}

				MeshData secondarySecondModel = variantPiece.SelectVariant(ItemVariant.Secondary, SlotIndex.Second);

				if (secondarySecondModel != null && this.modelsByCode.ContainsKey(secondarySecondModel.GetSize()) == false)
				{
					this.modelsByCode.Add(secondarySecondModel.GetSize(), secondarySecondModel);
					this.pieceIdsByModel.Add(secondarySecondModel.GetSize(), item.Value.Id);
				}
			}
		}

		// Stays empty unless code 51001 is found as a level column. In that case it holds that
		// code's labeled text and becomes the initial selection.
		string defaultCode = string.Empty;

		// Codes that parse as integers get a tab and a name in parentheses appended, and text that
		// does not parse stays as it is. An entry match is tried before a level match. For
		// example, if "52001" maps to entry id 100, the text becomes "52001\t(" plus the name of
		// entry 100 plus ")".
		for (int index = 0; index < codes.Length; index++)
		{
			int code;

			if (int.TryParse(codes[index], out code))
			{
				int id;

				if (this.pieceIdsByModel.TryGetValue(code, out id))
				{
					// Codes mapping to entry ids 7935 or 8703 stay bare, because continue moves to
					// the next code before the name is appended.
					switch (id)
					{
						case 7935:
							continue;
						case 8703:
							continue;
					}

					codes[index] += "\t(" + ResourceCache.Entries[id].GetName() + ")";
				}
				else if (this.levelIdsByColumn.TryGetValue(code, out id))
				{
					codes[index] += "\t(" + Levels.GetAllSpecies()[id].GetName() + ")";

					if (code == 51001)
					{
						defaultCode = codes[index];
					}
				}
			}
		}

		// Binding replaces the combo's items. The draw handler and OnApplyClick both read the
		// first five characters of each item as the code.
		this.modelComboBox.DataSource = codes;

		this.modelComboBox.SelectedItem = defaultCode;

		// Hidden at start. Its click handler only forces a garbage collection.
		this.cleanupButton.Visible = false;

		// The unit combo lists the viewer's long codes as strings, and OnStageApplyClick parses
		// the selected one as an area id.
		this.unitComboBox.DataSource = this.viewer.LongCodes.ToArray();

		this.unitComboBox.SelectedItem = AppContext.GetInstance().GetState().MapId.ToString();

		this.masteringCombo.SelectedItem = AppContext.GetInstance().GetState().Language;

		this.updatingControls = false;

		// Copies the viewer and application state into the checks and combos, overriding the
		// designer defaults.
		this.LoadSettings(this.viewer.ViewState);
	}

	/// <summary>
	/// 모션과 객체의 콤보박스 아이템을 갱신합니다.
	/// </summary>
	public void RaiseSelectionChanged()
	{
		// Runs the apply handler with placeholder sender and arguments, exactly as a button click
		// would, using whatever the model box currently holds.
		this.OnApplyClick(new object(), new System.EventArgs());
	}

	//---------------------------------------------------------------------------------------------
	// 메소드
	//---------------------------------------------------------------------------------------------
	/// <summary>
	/// 모션과 객체의 콤보박스 아이템을 갱신합니다.
	/// </summary>
	private void OnApplyClick(object sender, System.EventArgs e)
	{
		// Typed text becomes the selection only when it equals a list item exactly. Otherwise the
		// earlier selection is kept.
		if (this.modelComboBox.Text != null && this.modelComboBox.Items.Contains(modelComboBox.Text) == true)
		{
			this.modelComboBox.SelectedItem = modelComboBox.Text;
		}

		// With nothing selected, preview mode is not entered and the registry owner is left as it
		// is.
		if (this.modelComboBox.SelectedItem == null)
		{
			return;
		}

		// The first successful apply switches on preview mode. EnablePreview also returns early if
		// preview is already on.
		if (this.previewActive == false)
		{
			this.EnablePreview();
		}

		int code;
		// The code is the item's first five characters. If they do not parse, code stays 0 and the
		// final else branch tries it as a unit model number.
		int.TryParse(((string)this.modelComboBox.SelectedItem).Substring(0, 5), out code);

		MeshData model = null;
		Animation animation = null;

		string[] animationNames = null;

		// Code ranges choose the source. 50000–51999 are level columns served by a stage object,
		// 52000–52999 and 54000–54499 use the primary sprite's motions, 53000–53999 and
		// 54500–54999 the secondary sprite's, and 55000–56999 a mesh without animation. For
		// example, "53120\t(…)" gives code 53120 and takes the secondary sprite branch.
		if (code >= 50000 && code < 52000)
		{
			int levelId;

			StageObject stageObject;

			if (this.levelIdsByColumn.TryGetValue(code, out levelId) && ResourceCache.TryGetPage(levelId, out stageObject) == true)
			{
				model = stageObject.Mesh;

				EnumMotionType motionType;
				int frame;

				// Only the animation is kept, and the motion type and frame returned beside it are
				// discarded.
				stageObject.Motions.GetFirstMotion(out animation, out motionType, out frame);
				animationNames = stageObject.Motions.GetMotionNames();
			}
		}
		else if ((code >= 52000 && code < 53000) || (code >= 54000 && code < 54500))
		{
			if (this.modelsByCode.TryGetValue(code, out model) == true)
			{
				ResourceCache.PrimarySprite.MotionSet.TryGetAnyMotion(out animation);
				animationNames = ResourceCache.PrimarySprite.MotionSet.BuildDebugNames();
			}
		}
		else if ((code >= 53000 && code < 54000) || (code >= 54500 && code < 55000))
		{
			if (this.modelsByCode.TryGetValue(code, out model) == true)
			{
				ResourceCache.SecondarySprite.MotionSet.TryGetAnyMotion(out animation);
				animationNames = ResourceCache.SecondarySprite.MotionSet.BuildDebugNames();
			}
		}
		else if (code >= 55000 && code < 57000)
		{
			// No animation is looked up here, so the animation combo ends up disabled for these
			// codes.
			this.modelsByCode.TryGetValue(code, out model);
		}
		else
		{
			// 동작 문자열이 아닌 유닛객체번호
			ModelHandle handle;

			// Any other code is tried as a unit model. A hit supplies both mesh and animation and
			// a single motion name for the animation list.
			if (ResourceCache.TryGetModel(code, out handle, false) == true)
			{
				model = handle.Mesh;
				animation = handle.Animation;
				animationNames = new string[] { "peace_stand_1" };
			}
		}

		// Replaced on every apply that gets this far. A code that matched nothing therefore
		// installs an item group whose model and animation are null.
		AppContext.Map.Registry.Owner = new AppContext.ItemGroup(model, animation);

		// The animation list is rebound only when an animation was found. Otherwise the previous
		// list stays in the combo but the combo is disabled.
		if (animation != null)
		{
			this.animationCombo.Enabled = true;
			this.animationCombo.DataSource = animationNames;
		}
		else
		{
			this.animationCombo.Enabled = false;
		}

		// Asks the viewer to redraw with the new owner.
		this.viewer.NotifyViewChanged();
	}

	/// <summary>
	/// 미리보기 모드를 켭니다.
	/// </summary>
	private void EnablePreview()
	{
		if (this.previewActive == true)
		{
			return;
		}

		this.previewActive = true;

		// The tint and camera are saved before being overwritten, so that DisablePreview can put
		// them back. The map position is saved as well, but DisablePreview does not restore it.
		this.savedCamera.Position = AppContext.Map.Position;
		this.savedCamera.Tint = this.viewer.ViewState.Tint;
		this.savedCamera.Camera = this.viewer.ViewState.Camera;

		// Preview mode captures the mouse, asks the viewer to pause and clears its stage layers
		// before applying the preview look below.
		this.viewer.ViewState.SetCaptureMouse(true);

		this.viewer.PendingAction = AlreLia.ActionRequest.Pause;

		this.viewer.StageLayers = null;

		// The preview look is tint 1.2 on each channel, heading (-30, 0) and fog density 1.
		// OnCaptureClick resets to these same values while preview is on.
		this.viewer.ViewState.Tint = new Vector3(1.2f, 1.2f, 1.2f);
		this.viewer.ViewState.Camera = new Heading(-30, 0);
		this.viewer.ViewState.SetFogDensity(1f);
	}

	/// <summary>
	/// 미리보기 모드를 끕니다.
	/// </summary>
	public void DisablePreview()
	{
		if (this.previewActive == false)
		{
			return;
		}

		// Cleared first, so the render handler triggered by the check change below sees preview
		// off and does not ask for a redraw.
		this.previewActive = false;

		this.viewer.ViewState.SetCaptureMouse(false);

		// Mirrors EnablePreview: the mouse is released, a resume is requested and the stage layers
		// are cleared again.
		this.viewer.PendingAction = AlreLia.ActionRequest.Resume;

		this.viewer.StageLayers = null;

		// If this actually changes the check, OnRenderOptionChanged runs and writes all five
		// render checks into the view state, including depth test on.
		this.autoRefreshCheck.Checked = true;

		// Restores the tint and camera saved by EnablePreview.
		this.viewer.ViewState.Tint = this.savedCamera.Tint;
		this.viewer.ViewState.Camera = this.savedCamera.Camera;
	}

	/// <summary>
	/// 설정을 갱신합니다.
	/// </summary>
	/// <param name="state">뷰어 상태</param>
	public void LoadSettings(ViewerState state)
	{
		// Suppresses both option handlers while every control below is set from state.
		this.updatingControls = true;

		// The button-style check reflects the depth-test flag, and OnRenderOptionChanged writes it
		// back through SetUseDepthTest.
		this.autoRefreshCheck.Checked = state.GetUseDepthTest();
		this.unitSizeCheck.Checked = state.GetInitialized();
		this.unitAmplifyCheck.Checked = state.IsVisible;
		this.simplifiedUnitCheck.Checked = state.IsLocked;
		this.itemSlotCheck.Checked = AppContext.GetInstance().GetState().ShowTooltips;
		this.masteringCheck.Checked = AppContext.GetInstance().GetState().SmoothCamera;
		this.shadowsCheck.Checked = AppContext.GetInstance().GetState().Antialias;
		this.vsyncCheck.Checked = AppContext.GetInstance().GetState().VSync;

		// The stored rate is shown as "x" followed by its position among 0, 2, 4, 8 and 16, the
		// reverse of the mapping in OnDisplayOptionChanged. Any other value falls back to "x0".
		string attackRate = "x" + Array.IndexOf(new int[] { 0, 2, 4, 8, 16 }, AppContext.GetInstance().GetState().FsaaSamples).ToString();

		// For example, a stored FsaaSamples of 8 has index 3 and selects "x3".
		if (this.attackRateCombo.Items.Contains(attackRate))
		{
			this.attackRateCombo.SelectedItem = attackRate;
		}
		else
		{
			// x0
			this.attackRateCombo.SelectedItem = "x0";
		}

		this.masteringCombo.SelectedItem = AppContext.GetInstance().GetState().Language;
		this.lightCombo.SelectedItem = AppContext.GetInstance().GetState().Edition;

		// The quality is shown by its localized text. This matches only because UpdateLabels put
		// the same localized strings into the combo's items, and any other quality value leaves
		// the selection unchanged.
		switch (AppContext.GetInstance().GetState().ShadingQuality)
		{
			case RenderQuality.Low:
				this.cameraPatternCombo.SelectedItem = AppContext.GetInstance().Localization.Entries["s208"].GetText();
				break;
			case RenderQuality.Medium:
				this.cameraPatternCombo.SelectedItem = AppContext.GetInstance().Localization.Entries["s209"].GetText();
				break;
			case RenderQuality.High:
				this.cameraPatternCombo.SelectedItem = AppContext.GetInstance().Localization.Entries["s210"].GetText();
				break;
		}

		this.updatingControls = false;
	}

	/// <summary>
	/// 보기 설정을 갱신합니다.
	/// </summary>
	public void OnRenderOptionChanged(object sender, System.EventArgs e)
	{
		if (this.updatingControls == true)
		{
			return;
		}

		// Writes the four render checks and the helpers check into the shared view state on every
		// change of any of them.
		ViewerState viewState = this.viewer.ViewState;

		viewState.SetInitialized(this.unitSizeCheck.Checked);
		viewState.IsVisible = this.unitAmplifyCheck.Checked;
		viewState.SetShowHelpers(this.showHelpersCheck.Checked);
		viewState.IsLocked = this.simplifiedUnitCheck.Checked;
		viewState.SetUseDepthTest(this.autoRefreshCheck.Checked);

		// Outside preview the new flags are stored but no redraw is requested here.
		if (this.previewActive == true)
		{
			this.viewer.NotifyViewChanged();
		}
	}

	/// <summary>
	/// 게임 설정을 갱신합니다.
	/// </summary>
	public void OnDisplayOptionChanged(object sender, System.EventArgs e)
	{
		if (this.updatingControls == true)
		{
			return;
		}

		ViewerState viewState = this.viewer.ViewState;

		// Every display option is rewritten on each change of any one of the controls wired to
		// this handler.
		AppContext.GetInstance().GetState().SmoothCamera = this.masteringCheck.Checked;

		// Antialias is stored only while the view state is active. Otherwise the check changes on
		// screen but the stored value does not.
		if (viewState.IsActive == true)
		{
			AppContext.GetInstance().GetState().Antialias = this.shadowsCheck.Checked;
		}

		AppContext.GetInstance().GetState().ShowTooltips = this.itemSlotCheck.Checked;

		// VSync is toggled only when the VSync check actually differs from the stored value, so a
		// repeat event does not flip it back.
		if (AppContext.GetInstance().GetState().VSync != this.vsyncCheck.Checked)
		{
			this.viewer.ToggleVSync();
		}

		AppContext.GetInstance().GetState().VSync = this.vsyncCheck.Checked;

		// A new master version triggers the language path: labels are relocalized, entry text and
		// viewer caches are refreshed and panel texts are rebuilt.
		string masteringVersion = (string)this.masteringCombo.SelectedItem;

		if (AppContext.GetInstance().GetState().Language != masteringVersion)
		{
			AppContext.GetInstance().GetState().Language = masteringVersion;

			this.UpdateLabels();

			this.viewer.EntryEditor.RefreshText();
			this.viewer.ResetCaches();

			// Equipment options are refilled by index, each from the option text whose key is that
			// index as a string, so "0" fills index 0.
			for (int index = 0; index < AppContext.Panels[PanelId.Equipment].Options.Length; index++)
			{
				AppContext.Panels[PanelId.Equipment].Options[index] = AppContext.GetInstance().Localization.OptionTexts[index.ToString()].GetText();
			}

			AppContext.Panels[PanelId.DebugInfo].Title = AppContext.GetInstance().Localization.Entries["s216"].GetText();

			// The debug panel gets eight tool names in the fixed key order 1, 2, 3, 6, 17, 16, 13,
			// 14.
			AppContext.Panels[PanelId.DebugInfo].Options = new string[] { AppContext.GetInstance().Localization.ToolNames[1.ToString()].GetText(), AppContext.GetInstance().Localization.ToolNames[2.ToString()].GetText(),
			AppContext.GetInstance().Localization.ToolNames[3.ToString()].GetText(), AppContext.GetInstance().Localization.ToolNames[6.ToString()].GetText(), AppContext.GetInstance().Localization.ToolNames[17.ToString()].GetText(),
			AppContext.GetInstance().Localization.ToolNames[16.ToString()].GetText(), AppContext.GetInstance().Localization.ToolNames[13.ToString()].GetText(), AppContext.GetInstance().Localization.ToolNames[14.ToString()].GetText() };

			AppContext.GetInstance().Localization.ApplyTranslation();
		}

		// Every placed piece and placed item runs BuildText again after a change to the calculation
		// settings.
		foreach (CursorState cursorState in ((PlacementScreen)AppContext.Panels[PanelId.Placement]).pieces)
		{
			cursorState.Unit.BuildText();
		}

		foreach (CursorState cursorState in ((ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement]).PlacedItems)
		{
			cursorState.Unit.BuildText();
		}

		// Reverse of the mapping in LoadSettings: "x3" gives 8, and any text outside "x0" to "x4"
		// stores 0.
		int attackRate = 0;

		switch ((string)this.attackRateCombo.SelectedItem)
		{
			case "x0":
				attackRate = 0;
				break;
			case "x1":
				attackRate = 2;
				break;
			case "x2":
				attackRate = 4;
				break;
			case "x3":
				attackRate = 8;
				break;
			case "x4":
				attackRate = 16;
				break;
		}

		AppContext.GetInstance().GetState().FsaaSamples = attackRate;

		// Low is stored when the selected text matches none of the three localized names.
		RenderQuality quality = RenderQuality.Low;

		if ((string)cameraPatternCombo.SelectedItem == AppContext.GetInstance().Localization.Entries["s208"].GetText())
		{
			quality = RenderQuality.Low;
		}
		else if ((string)cameraPatternCombo.SelectedItem == AppContext.GetInstance().Localization.Entries["s209"].GetText())
		{
			quality = RenderQuality.Medium;
		}
		else if ((string)cameraPatternCombo.SelectedItem == AppContext.GetInstance().Localization.Entries["s210"].GetText())
		{
			quality = RenderQuality.High;
		}

		AppContext.GetInstance().GetState().ShadingQuality = quality;

		AppContext.GetInstance().GetState().Edition = (string)lightCombo.SelectedItem;
	}

	/// <summary>
	/// 게임상 카메라 설정을 갱신합니다.
	/// </summary>
	private void OnStageApplyClick(object sender, System.EventArgs e)
	{
		// Leaving preview first restores the saved tint and camera before the new tile counts and
		// area take effect.
		if (this.previewActive == true)
		{
			this.DisablePreview();
		}

		// The column count comes from moveUpDown and the row count from rotateFrameUpDown, each
		// limited by the designer to 1–16.
		this.viewer.ViewState.SetTileColumns((int)this.moveUpDown.Value);
		this.viewer.ViewState.SetTileRows((int)this.rotateFrameUpDown.Value);

		int areaId;

		// The map warps only when the selected unit text parses as an integer.
		if (int.TryParse((string)this.unitComboBox.SelectedItem, out areaId))
		{
			AppContext.Map.WarpToArea(areaId);
		}
	}

	/// <summary>
	/// 폼에 키보드 버튼이 눌러졌을 때 발생되는 이벤트입니다.
	/// </summary>
	private void OnFormKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		// Pressing O hides the form without closing it.
		if (e.KeyCode == Keys.O)
		{
			this.Hide();
		}
	}

	/// <summary>
	/// 모델 콤보박스의 선택이 바뀌면 발생되는 이벤트입니다.
	/// </summary>
	private void OnModelSelectionChanged(object sender, System.EventArgs e)
	{
		// Routes a selection change through the apply button, so it behaves exactly like a click
		// on it.
		this.applyButton.PerformClick();
	}

	/// <summary>
	/// 유닛 콤보박스의 선택이 바뀌면 발생되는 이벤트입니다.
	/// </summary>
	private void OnUnitSelectionChanged(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// 폼이 닫히기 전에 발생되는 이벤트입니다.
	/// </summary>
	private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
	{
		// Closing is cancelled and the form is only hidden, so this same instance and its tables
		// can be shown again. The block targeting panel is also switched off.
		e.Cancel = true;
		AppContext.Panels[PanelId.BlockTargeting].SetEnabled(false);
		this.Hide();
	}

	/// <summary>
	/// 애니메이션 콤보박스의 선택이 바뀌면 발생되는 이벤트입니다.
	/// </summary>
	private void OnAnimationSelected(object sender, System.EventArgs e)
	{
		// Animation names take the form weapon_motion_frame for sprites or motion_frame for stage
		// objects. Single-part names are ignored, and so are sprite names whose weapon or motion
		// part, in any letter case, is no member (as in the unit list's "peace_stand_1").
		// Enum.Parse and int.Parse throw on other text that does not match.
		string[] parts = ((string)this.animationCombo.SelectedItem).Split(new char[] { '_' });

		// PEACE is the default, so a two-part name never needs a weapon type.
		EnumWeaponType weaponType = EnumWeaponType.PEACE;
		EnumMotionType motionType;
		Animation animation = null;
		int frame;

		if (parts.Length == 3)
		{
			if (Enum.TryParse(parts[0], true, out weaponType) == false || Enum.TryParse(parts[1], true, out motionType) == false)
			{
				return;
			}

			frame = int.Parse(parts[2]);

			int code;
			// Sprite choice follows the current model code: 52000–52999 and 54000–54499 use the
			// primary sprite, and every other code uses the secondary one.
			int.TryParse(((string)this.modelComboBox.SelectedItem).Substring(0, 5), out code);

			if ((code >= 52000 && code < 53000) || (code >= 54000 && code < 54500))
			{
				ResourceCache.PrimarySprite.MotionSet.TryGetMotion(weaponType, motionType, frame, out animation);
			}
			else
			{
				ResourceCache.SecondarySprite.MotionSet.TryGetMotion(weaponType, motionType, frame, out animation);
			}
		}
		else if (parts.Length == 2)
		{
			int levelId;
			// The stage object is found again from the current owner's definition, whose GetSize()
			// value is the same key as a level column.
			this.levelIdsByColumn.TryGetValue(AppContext.Map.Registry.Owner.Definition.GetSize(), out levelId);

			StageObject stageObject;
			ResourceCache.TryGetPage(levelId, out stageObject);

			motionType = (EnumMotionType)Enum.Parse(typeof(EnumMotionType), parts[0]);
			frame = int.Parse(parts[1]);

			stageObject.Motions.TryGetAnimation(motionType, frame, out animation);
		}
		else if (parts.Length == 1)
		{
			return;
		}

		// Keeps the current definition and swaps only the animation. The animation is null when
		// the lookup found nothing.
		AppContext.Map.Registry.Owner = new AppContext.ItemGroup(AppContext.Map.Registry.Owner.Definition, animation);
	}

	/// <summary>
	/// 메모리 정리 버튼이 눌러졌을 때 발생되는 이벤트입니다.
	/// </summary>
	private void OnCleanupClick(object sender, System.EventArgs e)
	{
		// Forces a full garbage collection.
		GC.Collect();
	}

	/// <summary>
	/// 폼에 키보드 버튼이 눌러졌을 때 발생되는 이벤트입니다.
	/// </summary>
	private void OnModelComboKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Return)
		{
			string text = this.modelComboBox.Text;

			int code;

			// When the typed code names an entry or a level, its name is added and the text is
			// written back to the box; an entry's text only when it is listed, since two entries are
			// listed as bare codes. The apply handler then uses the box text, which must match a
			// list item exactly.
			if (text.Length >= 5 && int.TryParse(text.Substring(0, 5), out code))
			{
				int id;

				if (this.pieceIdsByModel.TryGetValue(code, out id))
				{
					text += "\t(" + ResourceCache.Entries[id].GetName() + ")";

					if (this.modelComboBox.Items.Contains(text) == true)
					{
						this.modelComboBox.Text = text;
					}
				}
				else if (this.levelIdsByColumn.TryGetValue(code, out id))
				{
					text += "\t(" + Levels.GetAllSpecies()[id].GetName() + ")";
					this.modelComboBox.Text = text;
				}

				// Runs whenever the text starts with five digits, even when neither table matched.
				// In that case the apply handler falls back to the previous selection.
				this.applyButton.PerformClick();
			}
		}
	}

	/// <summary>
	/// 폼에 키보드 버튼이 눌러졌을 때 발생되는 이벤트입니다.
	/// </summary>
	private void OnModelComboKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
		if (e.KeyChar == '\r' || e.KeyChar == (char)Keys.Escape)
		{
			// 띠링 소리 방지
			e.Handled = true;
		}
	}

	/// <summary>
	/// 콤보박스의 색이 설정되어야 할 때 발생되는 이벤트입니다.
	/// </summary>
	private void OnModelComboDrawItem(object sender, DrawItemEventArgs e)
	{
		// Owner drawing splits each item so that the five-digit code stays legible and the
		// appended name is dimmed.
		e.DrawBackground();

		ComboBox comboBox = (ComboBox)sender;

		// An index of -1 means the edit portion is being drawn, so the box text is used instead of
		// a list item.
		string itemText = e.Index > -1 ? comboBox.Items[e.Index].ToString() : comboBox.Text; 

		using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(e.ForeColor))
		{
			if (itemText.Length > 5)
			{
				string codeText = itemText.Substring(0, 5);

				// The vertical offset centers the text in the item bounds, measured from the whole
				// string.
				float offsetY =
					(e.Bounds.Height - e.Graphics.MeasureString(itemText, e.Font).Height) / 2;

				// Measured with the typographic format so the name starts right where the code
				// glyphs end, without the default padding.
				float codeWidth = e.Graphics.MeasureString(codeText, e.Font, 300,
					System.Drawing.StringFormat.GenericTypographic).Width;

				e.Graphics.DrawString(codeText, e.Font, brush,
					e.Bounds.X, e.Bounds.Y + offsetY);

				// For example, a fore color alpha of 255 gives 155 for the name part, and an alpha
				// of 100 or less gives 0.
				int alphaReduction = 100;

				using (System.Drawing.SolidBrush fade = new System.Drawing.SolidBrush(
					System.Drawing.Color.FromArgb(e.ForeColor.A > alphaReduction ? e.ForeColor.A - alphaReduction : 0, e.ForeColor)))
				{
					e.Graphics.DrawString(itemText.Substring(5), e.Font, fade,
						e.Bounds.X + codeWidth, e.Bounds.Y + offsetY);
				}
			}
			else
			{
				float offsetY = (e.Bounds.Height - e.Graphics.MeasureString(itemText, e.Font).Height) / 2;

				e.Graphics.DrawString(itemText, e.Font, brush, e.Bounds.X,
					e.Bounds.Y + offsetY);
			}
		}

		e.DrawFocusRectangle();
	}

	/// <summary>
	/// 캡처 버튼이 눌러졌을 때 카메라를 초기 위치로 되돌립니다.
	/// </summary>
	private void OnCaptureClick(object sender, System.EventArgs e)
	{
		// Resets the view to the preview defaults while preview is on, or to heading (0, 0) and
		// unit tint otherwise.
		if (this.previewActive == true)
		{
			this.viewer.ViewState.Camera = new Heading(-30, 0);
			this.viewer.ViewState.Tint = new Vector3(1.2f, 1.2f, 1.2f);
		}
		else
		{
			this.viewer.ViewState.Camera = new Heading(0, 0);
			this.viewer.ViewState.Tint = new Vector3(1f, 1f, 1f);
		}
	}

	/// <summary>
	/// 유닛 콤보박스에 해당 번호가 있으면 선택합니다.
	/// </summary>
	public void SelectPageById(int id)
	{
		string idText = id.ToString();

		// Selects the id only when its text is already a list item, and otherwise leaves the
		// selection as it is.
		if (this.unitComboBox.Items.Contains(idText) == true)
		{
			this.unitComboBox.SelectedItem = idText;
		}
	}

	/// <summary>
	/// 컨트롤의 문자열을 현재 언어로 갱신합니다.
	/// </summary>
	public void UpdateLabels()
	{
		// All captions come from localization entries by key. OnDisplayOptionChanged calls this
		// again when the language changes.
		this.Text = AppContext.GetInstance().Localization.Entries["s217"].GetText();

		this.gameGroup.Text = AppContext.GetInstance().Localization.Entries["s202"].GetText();
		this.speedLabel.Text = AppContext.GetInstance().Localization.Entries["s198"].GetText();
		this.stageApplyButton.Text = AppContext.GetInstance().Localization.Entries["s203"].GetText();
		this.modelMotionGroup.Text = AppContext.GetInstance().Localization.Entries["s218"].GetText();
		this.applyButton.Text = AppContext.GetInstance().Localization.Entries["s204"].GetText();
		this.showHelpersCheck.Text = AppContext.GetInstance().Localization.Entries["s205"].GetText();

		this.animationLabel.Text = AppContext.GetInstance().Localization.Entries["s212"].GetText();

		this.boardGroup.Text = AppContext.GetInstance().Localization.Entries["s211"].GetText();
		this.unitSizeCheck.Text = AppContext.GetInstance().Localization.Entries["s199"].GetText();
		this.unitAmplifyCheck.Text = AppContext.GetInstance().Localization.Entries["s200"].GetText();
		this.simplifiedUnitCheck.Text = AppContext.GetInstance().Localization.Entries["s201"].GetText();
		this.captureButton.Text = AppContext.GetInstance().Localization.Entries["s206"].GetText();
		this.autoRefreshCheck.Text = AppContext.GetInstance().Localization.Entries["s207"].GetText();

		this.statusGroup.Text = AppContext.GetInstance().Localization.Entries["s214"].GetText();
		this.itemSlotCheck.Text = AppContext.GetInstance().Localization.Entries["s221"].GetText();
		this.masteringCheck.Text = AppContext.GetInstance().Localization.Entries["s222"].GetText();
		this.shadowsCheck.Text = AppContext.GetInstance().Localization.Entries["s219"].GetText();
		this.vsyncCheck.Text = AppContext.GetInstance().Localization.Entries["s220"].GetText();

		this.attackRateLabel.Text = AppContext.GetInstance().Localization.Entries["s223"].GetText();

		this.masteringLabel.Text = AppContext.GetInstance().Localization.Entries["s213"].GetText();

		this.lightLabel.Text = AppContext.GetInstance().Localization.Entries["s215"].GetText();

		// 광원 투영각도
		this.cameraPatternLabel.Text = AppContext.GetInstance().Localization.Entries["s216"].GetText();

		// Replaces the three quality items in place, so the combo must already hold at least three
		// items.
		this.cameraPatternCombo.Items[0] = AppContext.GetInstance().Localization.Entries["s208"].GetText();
		this.cameraPatternCombo.Items[1] = AppContext.GetInstance().Localization.Entries["s209"].GetText();
		this.cameraPatternCombo.Items[2] = AppContext.GetInstance().Localization.Entries["s210"].GetText();

		this.noticeLabel.Text = AppContext.GetInstance().Localization.Entries["s224"].GetText();
	}

	/// <summary>
	/// 폼을 움직이면 발생되는 이벤트입니다.
	/// </summary>
	private void OnFormMove(object sender, System.EventArgs e)
	{
	}

	/// <summary>
	/// 폼이 닫힐 때 이전에 사용한 리소스를 정리합니다.
	/// </summary>
	/// <param name="disposing">현재 리소스에 대해 관리되는 리소스를 삭제해야하면 true, 아니면 false.</param>
	protected override void Dispose(bool disposing)
	{
		// Releases the designer container, when one exists, before the base form disposes.
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// 디자이너 지원에 필요한 메서드입니다. 
	/// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
	/// </summary>
	private void InitializeComponent()
	{
		this.applyButton = new System.Windows.Forms.Button();
		this.modelComboBox = new System.Windows.Forms.ComboBox();
		this.unitComboBox = new System.Windows.Forms.ComboBox();
		this.stageApplyButton = new System.Windows.Forms.Button();
		this.autoRefreshCheck = new System.Windows.Forms.CheckBox();
		this.unitSizeCheck = new System.Windows.Forms.CheckBox();
		this.unitAmplifyCheck = new System.Windows.Forms.CheckBox();
		this.simplifiedUnitCheck = new System.Windows.Forms.CheckBox();
		this.shadowsCheck = new System.Windows.Forms.CheckBox();
		this.masteringCheck = new System.Windows.Forms.CheckBox();
		this.statusGroup = new System.Windows.Forms.GroupBox();
		this.cameraPatternCombo = new System.Windows.Forms.ComboBox();
		this.cameraPatternLabel = new System.Windows.Forms.Label();
		this.cleanupButton = new System.Windows.Forms.Button();
		this.lightLabel = new System.Windows.Forms.Label();
		this.lightCombo = new System.Windows.Forms.ComboBox();
		this.masteringCombo = new System.Windows.Forms.ComboBox();
		this.masteringLabel = new System.Windows.Forms.Label();
		this.itemSlotCheck = new System.Windows.Forms.CheckBox();
		this.attackRateCombo = new System.Windows.Forms.ComboBox();
		this.vsyncCheck = new System.Windows.Forms.CheckBox();
		this.attackRateLabel = new System.Windows.Forms.Label();
		this.speedSeparatorLabel = new System.Windows.Forms.Label();
		this.rotateFrameUpDown = new System.Windows.Forms.NumericUpDown();
		this.moveUpDown = new System.Windows.Forms.NumericUpDown();
		this.speedLabel = new System.Windows.Forms.Label();
		this.modelMotionGroup = new System.Windows.Forms.GroupBox();
		this.showHelpersCheck = new System.Windows.Forms.CheckBox();
		this.animationCombo = new System.Windows.Forms.ComboBox();
		this.animationLabel = new System.Windows.Forms.Label();
		this.gameGroup = new System.Windows.Forms.GroupBox();
		this.boardGroup = new System.Windows.Forms.GroupBox();
		this.captureButton = new System.Windows.Forms.Button();
		this.noticeLabel = new System.Windows.Forms.Label();
		this.statusGroup.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.rotateFrameUpDown)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.moveUpDown)).BeginInit();
		this.modelMotionGroup.SuspendLayout();
		this.gameGroup.SuspendLayout();
		this.boardGroup.SuspendLayout();
		this.SuspendLayout();
		// 
		// applyButton
		// 
		this.applyButton.Location = new System.Drawing.Point(134, 42);
		this.applyButton.Name = "btnSetting";
		this.applyButton.Size = new System.Drawing.Size(100, 22);
		this.applyButton.TabIndex = 48;
		this.applyButton.Text = "설정 적용";
		this.applyButton.UseVisualStyleBackColor = true;
		this.applyButton.Click += new System.EventHandler(this.OnApplyClick);
		// 
		// modelComboBox
		// 
		this.modelComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
		this.modelComboBox.FormattingEnabled = true;
		this.modelComboBox.Location = new System.Drawing.Point(6, 18);
		this.modelComboBox.Name = "cbxCategory";
		this.modelComboBox.Size = new System.Drawing.Size(228, 20);
		this.modelComboBox.TabIndex = 49;
		this.modelComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnModelComboDrawItem);
		this.modelComboBox.SelectedIndexChanged += new System.EventHandler(this.OnModelSelectionChanged);
		this.modelComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnModelComboKeyDown);
		this.modelComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnModelComboKeyPress);
		// 
		// unitComboBox
		// 
		this.unitComboBox.FormattingEnabled = true;
		this.unitComboBox.Location = new System.Drawing.Point(6, 18);
		this.unitComboBox.Name = "cbxUnit";
		this.unitComboBox.Size = new System.Drawing.Size(123, 20);
		this.unitComboBox.TabIndex = 50;
		this.unitComboBox.SelectedIndexChanged += new System.EventHandler(this.OnUnitSelectionChanged);
		// 
		// stageApplyButton
		// 
		this.stageApplyButton.Location = new System.Drawing.Point(134, 16);
		this.stageApplyButton.Name = "btnRaceChange";
		this.stageApplyButton.Size = new System.Drawing.Size(100, 22);
		this.stageApplyButton.TabIndex = 53;
		this.stageApplyButton.Text = "단계 적용";
		this.stageApplyButton.UseVisualStyleBackColor = true;
		this.stageApplyButton.Click += new System.EventHandler(this.OnStageApplyClick);
		// 
		// autoRefreshCheck
		// 
		this.autoRefreshCheck.Appearance = System.Windows.Forms.Appearance.Button;
		this.autoRefreshCheck.Checked = true;
		this.autoRefreshCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.autoRefreshCheck.Location = new System.Drawing.Point(134, 18);
		this.autoRefreshCheck.Name = "chkAutoRefresh";
		this.autoRefreshCheck.Size = new System.Drawing.Size(100, 21);
		this.autoRefreshCheck.TabIndex = 72;
		this.autoRefreshCheck.Text = "자동 갱신";
		this.autoRefreshCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.autoRefreshCheck.UseVisualStyleBackColor = true;
		this.autoRefreshCheck.CheckedChanged += new System.EventHandler(this.OnRenderOptionChanged);
		// 
		// unitSizeCheck
		// 
		this.unitSizeCheck.AutoSize = true;
		this.unitSizeCheck.Checked = true;
		this.unitSizeCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.unitSizeCheck.Location = new System.Drawing.Point(6, 18);
		this.unitSizeCheck.Name = "chkUnitSize";
		this.unitSizeCheck.Size = new System.Drawing.Size(101, 16);
		this.unitSizeCheck.TabIndex = 66;
		this.unitSizeCheck.Text = "기본 크기 표시";
		this.unitSizeCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.unitSizeCheck.UseVisualStyleBackColor = true;
		this.unitSizeCheck.CheckedChanged += new System.EventHandler(this.OnRenderOptionChanged);
		// 
		// unitAmplifyCheck
		// 
		this.unitAmplifyCheck.AutoSize = true;
		this.unitAmplifyCheck.Checked = true;
		this.unitAmplifyCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.unitAmplifyCheck.Location = new System.Drawing.Point(6, 40);
		this.unitAmplifyCheck.Name = "chbxShowUnitAmplify";
		this.unitAmplifyCheck.Size = new System.Drawing.Size(120, 16);
		this.unitAmplifyCheck.TabIndex = 67;
		this.unitAmplifyCheck.Text = "탈 것 확대/축소 표시";
		this.unitAmplifyCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.unitAmplifyCheck.UseVisualStyleBackColor = true;
		this.unitAmplifyCheck.CheckedChanged += new System.EventHandler(this.OnRenderOptionChanged);
		// 
		// simplifiedUnitCheck
		// 
		this.simplifiedUnitCheck.AutoSize = true;
		this.simplifiedUnitCheck.Location = new System.Drawing.Point(6, 62);
		this.simplifiedUnitCheck.Name = "chkShowEffect";
		this.simplifiedUnitCheck.Size = new System.Drawing.Size(108, 16);
		this.simplifiedUnitCheck.TabIndex = 68;
		this.simplifiedUnitCheck.Text = "유닛 간략화 표시";
		this.simplifiedUnitCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.simplifiedUnitCheck.UseVisualStyleBackColor = true;
		this.simplifiedUnitCheck.CheckedChanged += new System.EventHandler(this.OnRenderOptionChanged);
		// 
		// shadowsCheck
		// 
		this.shadowsCheck.AutoSize = true;
		this.shadowsCheck.Location = new System.Drawing.Point(6, 62);
		this.shadowsCheck.Name = "cboxMasteringEnable";
		this.shadowsCheck.Size = new System.Drawing.Size(172, 16);
		this.shadowsCheck.TabIndex = 71;
		this.shadowsCheck.Text = "서버의 마스터링 영향 보정";
		this.shadowsCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.shadowsCheck.UseVisualStyleBackColor = true;
		this.shadowsCheck.CheckedChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// masteringCheck
		// 
		this.masteringCheck.AutoSize = true;
		this.masteringCheck.Checked = true;
		this.masteringCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.masteringCheck.Location = new System.Drawing.Point(6, 40);
		this.masteringCheck.Name = "cboxMastering";
		this.masteringCheck.Size = new System.Drawing.Size(107, 16);
		this.masteringCheck.TabIndex = 70;
		this.masteringCheck.Text = "계산 시에 마스터링";
		this.masteringCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.masteringCheck.UseVisualStyleBackColor = true;
		this.masteringCheck.CheckedChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// statusGroup
		// 
		this.statusGroup.Controls.Add(this.cameraPatternCombo);
		this.statusGroup.Controls.Add(this.cameraPatternLabel);
		this.statusGroup.Controls.Add(this.cleanupButton);
		this.statusGroup.Controls.Add(this.lightLabel);
		this.statusGroup.Controls.Add(this.lightCombo);
		this.statusGroup.Controls.Add(this.masteringCombo);
		this.statusGroup.Controls.Add(this.masteringLabel);
		this.statusGroup.Controls.Add(this.itemSlotCheck);
		this.statusGroup.Controls.Add(this.attackRateCombo);
		this.statusGroup.Controls.Add(this.vsyncCheck);
		this.statusGroup.Controls.Add(this.attackRateLabel);
		this.statusGroup.Controls.Add(this.shadowsCheck);
		this.statusGroup.Controls.Add(this.masteringCheck);
		this.statusGroup.Location = new System.Drawing.Point(12, 287);
		this.statusGroup.Name = "grpbStatus";
		this.statusGroup.Size = new System.Drawing.Size(240, 221);
		this.statusGroup.TabIndex = 73;
		this.statusGroup.TabStop = false;
		this.statusGroup.Text = "계산 시";
		// 
		// cameraPatternCombo
		// 
		this.cameraPatternCombo.FormattingEnabled = true;
		this.cameraPatternCombo.Items.AddRange(new object[] { "기준", "왼쪽", "오른쪽" });
		this.cameraPatternCombo.Location = new System.Drawing.Point(134, 107);
		this.cameraPatternCombo.Name = "cboxCameraPat";
		this.cameraPatternCombo.Size = new System.Drawing.Size(80, 20);
		this.cameraPatternCombo.TabIndex = 83;
		this.cameraPatternCombo.Text = "기준";
		this.cameraPatternCombo.SelectedIndexChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// cameraPatternLabel
		// 
		this.cameraPatternLabel.AutoSize = true;
		this.cameraPatternLabel.ForeColor = System.Drawing.Color.Blue;
		this.cameraPatternLabel.Location = new System.Drawing.Point(6, 110);
		this.cameraPatternLabel.Name = "lbCameraPat";
		this.cameraPatternLabel.Size = new System.Drawing.Size(96, 12);
		this.cameraPatternLabel.TabIndex = 82;
		this.cameraPatternLabel.Text = "광원 투영 각도";
		// 
		// cleanupButton
		// 
		this.cleanupButton.Location = new System.Drawing.Point(176, 76);
		this.cleanupButton.Name = "buttonRefreash";
		this.cleanupButton.Size = new System.Drawing.Size(38, 22);
		this.cleanupButton.TabIndex = 76;
		this.cleanupButton.Text = "정리";
		this.cleanupButton.UseVisualStyleBackColor = true;
		this.cleanupButton.Click += new System.EventHandler(this.OnCleanupClick);
		// 
		// lightLabel
		// 
		this.lightLabel.AutoSize = true;
		this.lightLabel.Location = new System.Drawing.Point(6, 188);
		this.lightLabel.Name = "lbLight";
		this.lightLabel.Size = new System.Drawing.Size(89, 12);
		this.lightLabel.TabIndex = 81;
		this.lightLabel.Text = "광원 앙각(휘도)";
		// 
		// lightCombo
		// 
		this.lightCombo.FormattingEnabled = true;
		this.lightCombo.Items.AddRange(new object[] { "낮음", "보통", "높음", "매우 높음" });
		this.lightCombo.Location = new System.Drawing.Point(134, 185);
		this.lightCombo.Name = "cboxLight";
		this.lightCombo.Size = new System.Drawing.Size(80, 20);
		this.lightCombo.TabIndex = 80;
		this.lightCombo.Text = "높음";
		this.lightCombo.SelectedIndexChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// masteringCombo
		// 
		this.masteringCombo.FormattingEnabled = true;
		this.masteringCombo.Items.AddRange(new object[] { "기본", "1.03", "1.04" });
		this.masteringCombo.Location = new System.Drawing.Point(134, 159);
		this.masteringCombo.Name = "cboxMastering";
		this.masteringCombo.Size = new System.Drawing.Size(80, 20);
		this.masteringCombo.TabIndex = 79;
		this.masteringCombo.Text = "1.04";
		this.masteringCombo.SelectedIndexChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// masteringLabel
		// 
		this.masteringLabel.AutoSize = true;
		this.masteringLabel.Location = new System.Drawing.Point(6, 162);
		this.masteringLabel.Name = "lbMastering";
		this.masteringLabel.Size = new System.Drawing.Size(59, 12);
		this.masteringLabel.TabIndex = 78;
		this.masteringLabel.Text = "마스터 버전";
		// 
		// itemSlotCheck
		// 
		this.itemSlotCheck.AutoSize = true;
		this.itemSlotCheck.Checked = true;
		this.itemSlotCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.itemSlotCheck.Location = new System.Drawing.Point(6, 18);
		this.itemSlotCheck.Name = "cboxEPN1ItemSlot";
		this.itemSlotCheck.Size = new System.Drawing.Size(116, 16);
		this.itemSlotCheck.TabIndex = 75;
		this.itemSlotCheck.Text = "EPN1에서 아이템 슬롯";
		this.itemSlotCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.itemSlotCheck.UseVisualStyleBackColor = true;
		this.itemSlotCheck.CheckedChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// attackRateCombo
		// 
		this.attackRateCombo.FormattingEnabled = true;
		this.attackRateCombo.Items.AddRange(new object[] { "x0", "x1", "x2", "x3", "x4" });
		this.attackRateCombo.Location = new System.Drawing.Point(134, 133);
		this.attackRateCombo.Name = "cboxAttackRateMul";
		this.attackRateCombo.Size = new System.Drawing.Size(80, 20);
		this.attackRateCombo.TabIndex = 74;
		this.attackRateCombo.Text = "x0";
		this.attackRateCombo.SelectedIndexChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// vsyncCheck
		// 
		this.vsyncCheck.AutoSize = true;
		this.vsyncCheck.Location = new System.Drawing.Point(6, 84);
		this.vsyncCheck.Name = "cboxWinSnap";
		this.vsyncCheck.Size = new System.Drawing.Size(95, 16);
		this.vsyncCheck.TabIndex = 73;
		this.vsyncCheck.Text = "윈도우 스냅 끄기";
		this.vsyncCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.vsyncCheck.UseVisualStyleBackColor = true;
		this.vsyncCheck.CheckedChanged += new System.EventHandler(this.OnDisplayOptionChanged);
		// 
		// attackRateLabel
		// 
		this.attackRateLabel.AutoSize = true;
		this.attackRateLabel.ForeColor = System.Drawing.Color.Blue;
		this.attackRateLabel.Location = new System.Drawing.Point(6, 136);
		this.attackRateLabel.Name = "lbAttackRateMul";
		this.attackRateLabel.Size = new System.Drawing.Size(106, 12);
		this.attackRateLabel.TabIndex = 72;
		this.attackRateLabel.Text = "마스터링 단계 증상";
		// 
		// speedSeparatorLabel
		// 
		this.speedSeparatorLabel.AutoSize = true;
		this.speedSeparatorLabel.Location = new System.Drawing.Point(178, 48);
		this.speedSeparatorLabel.Name = "label3";
		this.speedSeparatorLabel.Size = new System.Drawing.Size(11, 12);
		this.speedSeparatorLabel.TabIndex = 55;
		this.speedSeparatorLabel.Text = "x";
		// 
		// rotateFrameUpDown
		// 
		this.rotateFrameUpDown.Location = new System.Drawing.Point(194, 45);
		this.rotateFrameUpDown.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
		this.rotateFrameUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		this.rotateFrameUpDown.Name = "nudRotateFrame";
		this.rotateFrameUpDown.Size = new System.Drawing.Size(40, 19);
		this.rotateFrameUpDown.TabIndex = 52;
		this.rotateFrameUpDown.Value = new decimal(new int[] { 3, 0, 0, 0 });
		// 
		// moveUpDown
		// 
		this.moveUpDown.Location = new System.Drawing.Point(134, 45);
		this.moveUpDown.Maximum = new decimal(new int[] { 16, 0, 0, 0 });
		this.moveUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
		this.moveUpDown.Name = "nudMove";
		this.moveUpDown.Size = new System.Drawing.Size(40, 19);
		this.moveUpDown.TabIndex = 51;
		this.moveUpDown.Value = new decimal(new int[] { 3, 0, 0, 0 });
		// 
		// speedLabel
		// 
		this.speedLabel.AutoSize = true;
		this.speedLabel.Location = new System.Drawing.Point(6, 47);
		this.speedLabel.Name = "label2";
		this.speedLabel.Size = new System.Drawing.Size(93, 12);
		this.speedLabel.TabIndex = 75;
		this.speedLabel.Text = "회전 / 이동 속도";
		// 
		// modelMotionGroup
		// 
		this.modelMotionGroup.Controls.Add(this.showHelpersCheck);
		this.modelMotionGroup.Controls.Add(this.animationCombo);
		this.modelMotionGroup.Controls.Add(this.animationLabel);
		this.modelMotionGroup.Controls.Add(this.applyButton);
		this.modelMotionGroup.Controls.Add(this.modelComboBox);
		this.modelMotionGroup.Location = new System.Drawing.Point(12, 94);
		this.modelMotionGroup.Name = "grpbModelMotion";
		this.modelMotionGroup.Size = new System.Drawing.Size(240, 94);
		this.modelMotionGroup.TabIndex = 76;
		this.modelMotionGroup.TabStop = false;
		this.modelMotionGroup.Text = "모델링 / 모션";
		// 
		// showHelpersCheck
		// 
		this.showHelpersCheck.AutoSize = true;
		this.showHelpersCheck.Checked = true;
		this.showHelpersCheck.CheckState = System.Windows.Forms.CheckState.Checked;
		this.showHelpersCheck.Location = new System.Drawing.Point(6, 46);
		this.showHelpersCheck.Name = "cboxModel5Node";
		this.showHelpersCheck.Size = new System.Drawing.Size(117, 16);
		this.showHelpersCheck.TabIndex = 83;
		this.showHelpersCheck.Text = "5 노드 모델 허용";
		this.showHelpersCheck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.showHelpersCheck.UseVisualStyleBackColor = true;
		this.showHelpersCheck.CheckedChanged += new System.EventHandler(this.OnRenderOptionChanged);
		// 
		// animationCombo
		// 
		this.animationCombo.FormattingEnabled = true;
		this.animationCombo.Location = new System.Drawing.Point(134, 68);
		this.animationCombo.Name = "cbxAnimations";
		this.animationCombo.Size = new System.Drawing.Size(100, 20);
		this.animationCombo.TabIndex = 70;
		this.animationCombo.SelectedIndexChanged += new System.EventHandler(this.OnAnimationSelected);
		// 
		// animationLabel
		// 
		this.animationLabel.AutoSize = true;
		this.animationLabel.Location = new System.Drawing.Point(6, 71);
		this.animationLabel.Name = "lbAnimations";
		this.animationLabel.Size = new System.Drawing.Size(87, 12);
		this.animationLabel.TabIndex = 69;
		this.animationLabel.Text = "모션 다시 읽기";
		// 
		// gameGroup
		// 
		this.gameGroup.Controls.Add(this.stageApplyButton);
		this.gameGroup.Controls.Add(this.speedSeparatorLabel);
		this.gameGroup.Controls.Add(this.speedLabel);
		this.gameGroup.Controls.Add(this.rotateFrameUpDown);
		this.gameGroup.Controls.Add(this.moveUpDown);
		this.gameGroup.Controls.Add(this.unitComboBox);
		this.gameGroup.Location = new System.Drawing.Point(12, 12);
		this.gameGroup.Name = "grpbGame";
		this.gameGroup.Size = new System.Drawing.Size(240, 76);
		this.gameGroup.TabIndex = 77;
		this.gameGroup.TabStop = false;
		this.gameGroup.Text = "게임";
		// 
		// boardGroup
		// 
		this.boardGroup.Controls.Add(this.captureButton);
		this.boardGroup.Controls.Add(this.autoRefreshCheck);
		this.boardGroup.Controls.Add(this.unitAmplifyCheck);
		this.boardGroup.Controls.Add(this.unitSizeCheck);
		this.boardGroup.Controls.Add(this.simplifiedUnitCheck);
		this.boardGroup.Location = new System.Drawing.Point(12, 194);
		this.boardGroup.Name = "grpbBoard";
		this.boardGroup.Size = new System.Drawing.Size(240, 87);
		this.boardGroup.TabIndex = 78;
		this.boardGroup.TabStop = false;
		this.boardGroup.Text = "보드";
		// 
		// captureButton
		// 
		this.captureButton.Location = new System.Drawing.Point(134, 45);
		this.captureButton.Name = "buttonOne";
		this.captureButton.Size = new System.Drawing.Size(100, 22);
		this.captureButton.TabIndex = 71;
		this.captureButton.Text = "순간 캡처 적용";
		this.captureButton.UseVisualStyleBackColor = true;
		this.captureButton.Click += new System.EventHandler(this.OnCaptureClick);
		// 
		// noticeLabel
		// 
		this.noticeLabel.AutoSize = true;
		this.noticeLabel.ForeColor = System.Drawing.Color.Blue;
		this.noticeLabel.Location = new System.Drawing.Point(16, 519);
		this.noticeLabel.Name = "lbBasis";
		this.noticeLabel.Size = new System.Drawing.Size(97, 12);
		this.noticeLabel.TabIndex = 79;
		this.noticeLabel.Text = "어디까지나 계산용";
		// 
		// ViewerOptionsForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(264, 549);
		this.Controls.Add(this.noticeLabel);
		this.Controls.Add(this.boardGroup);
		this.Controls.Add(this.gameGroup);
		this.Controls.Add(this.modelMotionGroup);
		this.Controls.Add(this.statusGroup);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "VFormSetting";
		this.ShowIcon = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "내부 설정";
		this.TopMost = true;
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
		this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnFormKeyDown);
		this.Move += new System.EventHandler(this.OnFormMove);
		this.statusGroup.ResumeLayout(false);
		this.statusGroup.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.rotateFrameUpDown)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.moveUpDown)).EndInit();
		this.modelMotionGroup.ResumeLayout(false);
		this.modelMotionGroup.PerformLayout();
		this.gameGroup.ResumeLayout(false);
		this.gameGroup.PerformLayout();
		this.boardGroup.ResumeLayout(false);
		this.boardGroup.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
}
