/*
 * Previews weapon sprites and places, saves and removes wandering actors on the map. The
 * constructor sorts cached entries into one list per weapon flag and builds the species labels.
 * Picking a type swaps the matching list into itemComboBox. Picking an item decodes its texture
 * file into a 256×256 bitmap, which PreviewPanel_Paint crops to the item's cells. Each handler
 * gets its code back from the first four characters of the selected label, so labels must keep
 * that prefix. Closing only hides the form, so the lists and the bitmap last between openings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using OpenTK;

/// <summary>
/// バトルアイテムのビュワー>
/// </summary>
public sealed class EntryEditorForm : Form
{
    /// <summary>
    /// Decoded 256×256 texture sheet drawn by PreviewPanel_Paint; LoadSprite disposes and replaces
    /// it for each item.
    /// </summary>
    Bitmap spriteBitmap;

    /// <summary>
    /// Labels for spriteComboBox: an encoded four-character species key, a space, then the name.
    /// </summary>
    List<string> entryNames = new List<string>();
    /// <summary>
    /// One list per weapon flag, filled once in the constructor; TypeComboBox_SelectedIndexChanged
    /// binds one of them to itemComboBox.
    /// </summary>
    List<string> bowList = new List<string>();
    List<string> axeList = new List<string>();
    List<string> spearList = new List<string>();
    List<string> lanceList = new List<string>();
    List<string> swordList = new List<string>();
    List<string> hammerList = new List<string>();
    List<string> wandList = new List<string>();
    List<string> knifeList = new List<string>();
    List<string> katanaList = new List<string>();
    List<string> nunchakuList = new List<string>();
    List<string> flailList = new List<string>();
    List<string> staffList = new List<string>();
    List<string> fanList = new List<string>();
    List<string> shieldList = new List<string>();

    /// <summary>
    /// Sized for 256 × 256 pixels at 4 bytes each (262144); LoadSprite replaces it with the array
    /// DecodePixels returns.
    /// </summary>
    byte[] pixelBuffer = new byte[262144];

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ComboBox typeComboBox;
    private System.Windows.Forms.Label typeLabel;
    private System.Windows.Forms.GroupBox imageGroupBox;
    private System.Windows.Forms.ComboBox itemComboBox;
    private System.Windows.Forms.BindingSource bindingSource;
    private BufferedPanel previewPanel;
    private System.Windows.Forms.Button showButton;
    private System.Windows.Forms.GroupBox placementGroupBox;
    private System.Windows.Forms.Button placeButton;
    private System.Windows.Forms.ComboBox spriteComboBox;
    private System.Windows.Forms.Button removeButton;
    private MouseWheelNumericUpDown repeatUpDown;
    private System.Windows.Forms.Label speedLabel;
    private System.Windows.Forms.CheckBox waitCheckBox;
    private System.Windows.Forms.CheckBox visibleCheckBox;
    private System.Windows.Forms.Button saveButton;
    private System.Windows.Forms.Label animationLabel;
    private System.Windows.Forms.ComboBox animationComboBox;
    private System.Windows.Forms.Button deleteButton;
    private System.Windows.Forms.CheckBox pixelCheckBox;

    public EntryEditorForm()
    {
        InitializeComponent();

        // Only entries whose Flags equal one of the listed values exactly get a list; any other
        // value falls to the default case and shows in no type.
        foreach (int key in ResourceCache.Entries.Keys)
        {
            if (key == MenuItem.DefaultPrimaryModelId || key == MenuItem.DefaultSecondaryModelId) continue;
            PlacedPiece piece = ResourceCache.Entries[key];
            // PadRight(4) makes the code exactly four characters long when it is shorter, so
            // Substring(0, 4).TrimEnd() in the handlers gets back just the code.
            string label = PlacedPiece.FormatCode(key).PadRight(4) + " " + piece.GetName();
            switch (piece.Flags)
            {
                case ActorFlags.WAND: wandList.Add(label); break;
                case ActorFlags.BOW: bowList.Add(label); break;
                case ActorFlags.AXE: axeList.Add(label); break;
                case ActorFlags.SPEAR: spearList.Add(label); break;
                case ActorFlags.LANCE: lanceList.Add(label); break;
                case ActorFlags.SWORD: swordList.Add(label); break;
                case ActorFlags.HAMMER: hammerList.Add(label); break;
                case ActorFlags.KNIFE: knifeList.Add(label); break;
                case ActorFlags.KATANA: katanaList.Add(label); break;
                case ActorFlags.NUNCHAKU: nunchakuList.Add(label); break;
                case ActorFlags.FRAIL: flailList.Add(label); break;
                case ActorFlags.STAFF: staffList.Add(label); break;
                case ActorFlags.FAN: fanList.Add(label); break;
                case ActorFlags.SHIELD: shieldList.Add(label); break;
                default: break;
            }
        }
        foreach (KeyValuePair<int, NameLookup> entry in Levels.GetAllSpecies())
        {
            // EncodeKey gives a four-character code, which PlaceButton_Click and SaveButton_Click
            // read back with Substring(0, 4) and DecodeKey.
            string entryLabel = MapEntry.EncodeKey(entry.Key) + " " + entry.Value.GetName();
            entryNames.Add(entryLabel);
        }

        // Must run after InitializeComponent, because it overwrites the 14 designer items of
        // typeComboBox by index.
        RefreshText();

        // The array replaces the designer's placeholder items in spriteComboBox.
        spriteComboBox.DataSource = entryNames.ToArray();

        animationComboBox.SelectedItem = "Idle";

    }


    /// <summary>
    /// Reads the selected item's texture file, decodes it into pixelBuffer and wraps that buffer in
    /// spriteBitmap. If the code is not in ResourceCache, or the file name does not start with five
    /// digits, the previous bitmap stays.
    /// </summary>
    private unsafe void LoadSprite()
    {
        int code = PlacedPiece.ParseCode(itemComboBox.Text.Substring(0, 4).TrimEnd());

        PlacedPiece piece;
        if (ResourceCache.Entries.TryGetValue(code, out piece))
        {
            string dataFolder = AppContext.DataDirectory;
            // The path is the data folder, plus Sprite.Columns formatted by the looked-up format,
            // plus "_01.dat".
            byte[] fileBytes = File.ReadAllBytes(dataFolder + piece.Sprite.Columns.ToString(StringDecoder.LookupString(-1118842173)) + "_01.dat");
            int fileNumber;
            // Takes the first five characters of that same name for the numeric check below.
            string fileName = Path.GetFileName(dataFolder + piece.Sprite.Columns.ToString(StringDecoder.LookupString(-1118842173)) + "_01.dat").Substring(0, 5);
            // The five-digit number taken from the file name picks the decoding in
            // TextureDecoder.DecodePixels: 60000 and above uses 4-bit channels, anything lower uses
            // the bit-packed layout.
            if (!int.TryParse(fileName, out fileNumber))
                return;
            // With flip set, the bitmap reads the buffer from its last row upward, so the image
            // shows upside down compared with the decoded byte order.
            bool flip = true;
            int width = 256;
            int height = 256;
            int stride = width * 4;
            pixelBuffer = TextureDecoder.DecodePixels(fileBytes, fileNumber, false);
            fixed (byte* pixelPtr = &pixelBuffer[0])
            {
                if (spriteBitmap != null)
                    spriteBitmap.Dispose();

                // A negative stride with Scan0 at the last row makes GDI+ step backward through
                // memory. With stride 1024, Scan0 is at offset 255 × 1024 = 261120.
                spriteBitmap = new Bitmap(width, height, flip ? -stride : stride, PixelFormat.Format32bppArgb,
                    new IntPtr(flip ? pixelPtr + (height - 1) * stride : pixelPtr));
                Invalidate();
            }
        }

    }

    private void ItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A blank sheet is made first so that Paint has a bitmap even when LoadSprite returns
        // early.
        if (spriteBitmap == null)
            spriteBitmap = new Bitmap(256, 256, PixelFormat.Format32bppArgb);

        LoadSprite();

        previewPanel.Invalidate();
    }

    private void TypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The first two characters are the item's 1-based position ("01" to "14", see RefreshText),
        // in the order of the type items.
        string tag = typeComboBox.Text.Substring(0, 2);
        switch (tag)
        {
            case "01":
                // Setting DataSource replaces the item list and can raise itemComboBox's
                // SelectedIndexChanged, which also calls LoadSprite.
                itemComboBox.DataSource = wandList;
                break;
            case "02":
                itemComboBox.DataSource = bowList;
                break;
            case "03":
                itemComboBox.DataSource = axeList;
                break;
            case "04":
                itemComboBox.DataSource = spearList;
                break;
            case "05":
                itemComboBox.DataSource = lanceList;
                break;
            case "06":
                itemComboBox.DataSource = swordList;
                break;
            case "07":
                itemComboBox.DataSource = hammerList;
                break;
            case "08":
                itemComboBox.DataSource = knifeList;
                break;
            case "09":
                itemComboBox.DataSource = katanaList;
                break;
            case "10":
                itemComboBox.DataSource = nunchakuList;
                break;
            case "11":
                itemComboBox.DataSource = flailList;
                break;
            case "12":
                itemComboBox.DataSource = staffList;
                break;
            case "13":
                itemComboBox.DataSource = fanList;
                break;
            case "14":
                itemComboBox.DataSource = shieldList;
                break;
            default:
                break;
        }
        // Loads the sprite for whatever item the new list has selected.
        LoadSprite();
    }

    /// <summary>
    /// Reapplies the localized texts. Each type item becomes its 1-based number, formatted by the
    /// looked-up format, with ". " and line i of text 172 added when that line exists.
    /// </summary>
    public void RefreshText()
    {
        //FormText
        this.Text = AppContext.GetInstance().Localization.Texts["302"].GetText();

        //GB
        imageGroupBox.Text = AppContext.GetInstance().Localization.Texts["296"].GetText();
        typeLabel.Text = AppContext.GetInstance().Localization.Texts["294"].GetText();
        showButton.Text = AppContext.GetInstance().Localization.Texts["293"].GetText();
        speedLabel.Text = AppContext.GetInstance().Localization.Texts["160"].GetText();
        placementGroupBox.Text = AppContext.GetInstance().Localization.Texts["158"].GetText();

        //Btn
        placeButton.Text = AppContext.GetInstance().Localization.Texts["156"].GetText();
        removeButton.Text = AppContext.GetInstance().Localization.Texts["155"].GetText();

        //List
        string[] lines = AppContext.GetInstance().Localization.Texts["172"].GetText().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // Fixed at 14 to match the designer's type items and the 14 tags handled in
        // TypeComboBox_SelectedIndexChanged.
        for (int i = 0; i < 14; i++)
        {
            if (lines.Length <= i || string.IsNullOrEmpty(lines[i]))
                typeComboBox.Items[i] = (i + 1).ToString(StringDecoder.LookupString(-1118840505));
            else
                typeComboBox.Items[i] = (i + 1).ToString(StringDecoder.LookupString(-1118840505)) + ". " + lines[i];
        }
    }

    /// <summary>
    /// Draws only the item's cells from the 8 × 8 grid of 32-pixel cells and centers them in the
    /// panel.
    /// </summary>
    private void PreviewPanel_Paint(object sender, PaintEventArgs e)
    {
        if (spriteBitmap != null)
        {
            int code = PlacedPiece.ParseCode(itemComboBox.Text.Substring(0, 4).TrimEnd());

            PlacedPiece piece;
            if (ResourceCache.Entries.TryGetValue(code, out piece))
            {
                // Rows is read as a cell index, with column = Rows % 8 and row = Rows / 8. The row
                // is counted from the bottom because the bitmap is flipped. For Rows 10 and height
                // 2: srcX = 2 × 32 = 64 and srcY = (7 − (1 + 1)) × 32 = 160.
                int srcX = (piece.Sprite.Rows % 8) * 32; int srcY = (7 - ((piece.Sprite.Rows / 8) + (piece.Sprite.CellSize.Height - 1))) * 32;
                // For a cell width of 2 in the 228-pixel panel: (228 − 64) / 2 = 82.
                int panelPosW = (previewPanel.Width - (piece.Sprite.CellSize.Width * 32)) / 2;
                int panelPosH = (previewPanel.Height - (piece.Sprite.CellSize.Height * 32)) / 2;
                Rectangle srcRect = new Rectangle(srcX, srcY, piece.Sprite.CellSize.Width * 32, piece.Sprite.CellSize.Height * 32);
                e.Graphics.DrawImage(spriteBitmap, new Rectangle(panelPosW, panelPosH, srcRect.Width, srcRect.Height), srcRect, GraphicsUnit.Pixel);
            }
        }

    }

    private void Form_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Cancelling the close and hiding the form keeps this instance alive to show again.
        e.Cancel = true;
        AppContext.Panels[PanelId.ChunkTargeting].SetEnabled(false);
        Hide();
    }

    private void Form_Load(object sender, EventArgs e)
    {
        // Selecting the first type fires TypeComboBox_SelectedIndexChanged, which fills the item
        // list and loads the first sprite.
        typeComboBox.SelectedIndex = 0;
    }

    private void ShowButton_Click(object sender, EventArgs e)
    {
        int code = PlacedPiece.ParseCode(itemComboBox.Text.Substring(0, 4).TrimEnd());

        PlacedPiece piece;
        if (ResourceCache.Entries.TryGetValue(code, out piece))
        {
            // Tries the event up to the spinner value (1 to 45 times) and stops at the first
            // failed attempt.
            for (int i = 0; i < repeatUpDown.Value; ++i)
                if (!CommandRouter.TryTriggerEvent(code)) break;
        }

    }

    /// <summary>
    /// Builds an actor from the selected species and the checkboxes and drops it into the live map
    /// only; nothing is written to PlacedObjectStore.
    /// </summary>
    private void PlaceButton_Click(object sender, EventArgs e)
    {
        ViewerState host = AppContext.GetInstance().GetHost();
        string spriteCode = spriteComboBox.Text.Substring(0, 4);
        StageObject page;
        // The four-character code is turned back into the species key by DecodeKey.
        if (ResourceCache.TryGetPage(MapEntry.DecodeKey(spriteCode), out page))
        {
            if (page == null)
                return;

            bool visible = visibleCheckBox.Checked;
            bool wait = waitCheckBox.Checked;
            bool pixel = pixelCheckBox.Checked;

            WanderingActor.ActorDefinition definition = new WanderingActor.ActorDefinition((string)animationComboBox.SelectedItem,
                AppContext.Map.GetZone(),
                AppContext.Map.Position, spriteCode,
                AppContext.GetInstance().GetHost().ZoomLevel,
                visible,
                wait,
                pixel);

            WanderingActor actor = new WanderingActor(page, definition);
            actor.Placement = new SpatialState();
            actor.Placement.Layer = AppContext.Map.GetZone();
            // The actor appears 25 units ahead of the player along the facing direction on the X/Z
            // plane. Y is not offset.
            float offsetX = AppContext.GetInstance().GetSession().GetFacing().X * 25f; float offsetZ = AppContext.GetInstance().GetSession().GetFacing().Z * 25f;
            actor.Placement.Position = AppContext.Map.Position + new Vector3(offsetX, 0f, offsetZ);
            actor.Cell = AppContext.ChunkManager.GetCell(actor.Placement.Position);
            // The upward velocity is 180 plus the host's zoom level.
            actor.Placement.Velocity = new Vector3(0f, host.ZoomLevel + 180f, 0f);

            // An unchecked visible box sets SHOP, and a checked wait box sets WAIT. Both are added
            // with OR, so they can be combined.
            if (visible == false) actor.Behavior |= WanderingActor.ActorBehavior.SHOP;
            if (wait == true) actor.Behavior |= WanderingActor.ActorBehavior.WAIT;
            // The cell must be updated after the position is set, before the actor is added to the
            // map.
            actor.UpdateCell();
            AppContext.Map.AddActor(actor);
        }
    }

    /// <summary>
    /// Finds the registered actor whose cell is nearest the map's current cell on axes 0 and 2,
    /// within a squared distance below 400.
    /// </summary>
    private void RemoveButton_Click(object sender, EventArgs e)
    {
        WanderingActor nearestActor = null;
        int nearest = 400;

        for (int i = 0; i < AppContext.Map.Registry.Entries.Count; i++)
        {
            int dx = AppContext.Map.Registry.Entries[i].Cell[0] - AppContext.Map.GetCell()[0];
            int dz = AppContext.Map.Registry.Entries[i].Cell[2] - AppContext.Map.GetCell()[2];
            // Squared distance avoids a square root. dx 12, dz 15 gives 369, which is picked. dx
            // 16, dz 12 gives exactly 400, which is not.
            int distance = (dx * dx) + (dz * dz);

            // The test is strict, so on a tie the earlier registry entry wins.
            if (nearest > distance)
            {
                nearest = distance;
                nearestActor = AppContext.Map.Registry.Entries[i];
            }
        }

        if (nearestActor != null)
        {
            // Actors that have DIE motions are switched to DOWN state, which leaves them in the
            // registry. Others are removed from the registry at once.
            if (nearestActor.Scene.Motions.GetMotionCount(Fendavio.Data.EnumMotionType.DIE) > 0)
            {
                nearestActor.SetState(WanderingActor.ActorState.DOWN);
            }
            else
            {
                AppContext.Map.Registry.Entries.Remove(nearestActor);
            }
        }
    }

    private void Form_Move(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Saves the placement first and then adds an actor to the map. Unlike PlaceButton_Click, it
    /// sets no Placement, offset or behavior flags.
    /// </summary>
    private void SaveButton_Click(object sender, EventArgs e)
    {
        //保存
        string spriteCode = spriteComboBox.Text.Substring(0, 4);
        StageObject page;
        if (ResourceCache.TryGetPage(MapEntry.DecodeKey(spriteCode), out page))
        {
            if (page == null)
                return;

            bool visible = visibleCheckBox.Checked;
            bool wait = waitCheckBox.Checked;
            bool pixel = pixelCheckBox.Checked;
            string animation = (string)animationComboBox.SelectedItem;

            WanderingActor.ActorDefinition definition = new WanderingActor.ActorDefinition(animation, AppContext.Map.GetZone(),
                AppContext.Map.Position, spriteCode, AppContext.GetInstance().GetHost().ZoomLevel, visible, wait, pixel);
            // Receives the same values as the definition above, so that DeleteButton_Click can
            // match them later field by field.
            PlacedObjectStore.AddObject(animation, AppContext.Map.GetZone(),
                AppContext.Map.Position, spriteCode, AppContext.GetInstance().GetHost().ZoomLevel, visible, wait, pixel);

            WanderingActor actor = new WanderingActor(page, definition);
            AppContext.Map.AddActor(actor);
        }

    }

    /// <summary>
    /// Same nearest-actor search as RemoveButton_Click, but the actor is acted on only when
    /// PlacedObjectStore.RemoveObject finds and removes a record that matches every definition
    /// field.
    /// </summary>
    private void DeleteButton_Click(object sender, EventArgs e)
    {
        WanderingActor nearestActor = null;
        int nearest = 400;

        for (int i = 0; i < AppContext.Map.Registry.Entries.Count; i++)
        {
            int dx = AppContext.Map.Registry.Entries[i].Cell[0] - AppContext.Map.GetCell()[0];
            int dz = AppContext.Map.Registry.Entries[i].Cell[2] - AppContext.Map.GetCell()[2];
            int distance = (dx * dx) + (dz * dz);

            if (nearest > distance)
            {
                nearest = distance;
                nearestActor = AppContext.Map.Registry.Entries[i];
            }
        }

        if (nearestActor != null && PlacedObjectStore.RemoveObject
            (nearestActor.GetDefinition().Name, nearestActor.GetDefinition().Zone, nearestActor.GetDefinition().Origin, nearestActor.GetDefinition().ModelName, nearestActor.GetDefinition().Height, nearestActor.GetDefinition().Visible, nearestActor.GetDefinition().AllowFollow, nearestActor.GetDefinition().Interactable))
        {
            if (nearestActor.Scene.Motions.GetMotionCount(Fendavio.Data.EnumMotionType.DIE) > 0)
            {
                nearestActor.SetState(WanderingActor.ActorState.DOWN);
            }
            else
            {
                AppContext.Map.Registry.Entries.Remove(nearestActor);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region ウィンドウ コンポーネント デザイナで生成されたコード

    /// <summary>
    /// Designer layout. The item lists added here are replaced at run time: typeComboBox's by
    /// RefreshText, and itemComboBox's and spriteComboBox's by DataSource.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        typeComboBox = new System.Windows.Forms.ComboBox();
        typeLabel = new System.Windows.Forms.Label();
        imageGroupBox = new System.Windows.Forms.GroupBox();
        speedLabel = new System.Windows.Forms.Label();
        repeatUpDown = new MouseWheelNumericUpDown();
        showButton = new System.Windows.Forms.Button();
        previewPanel = new BufferedPanel();
        itemComboBox = new System.Windows.Forms.ComboBox();
        bindingSource = new System.Windows.Forms.BindingSource(components);
        placementGroupBox = new System.Windows.Forms.GroupBox();
        deleteButton = new Button();
        animationLabel = new System.Windows.Forms.Label();
        animationComboBox = new System.Windows.Forms.ComboBox();
        saveButton = new System.Windows.Forms.Button();
        waitCheckBox = new System.Windows.Forms.CheckBox();
        visibleCheckBox = new System.Windows.Forms.CheckBox();
        removeButton = new System.Windows.Forms.Button();
        placeButton = new System.Windows.Forms.Button();
        spriteComboBox = new System.Windows.Forms.ComboBox();
        pixelCheckBox = new System.Windows.Forms.CheckBox();
        imageGroupBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(repeatUpDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(bindingSource)).BeginInit();
        placementGroupBox.SuspendLayout();
        SuspendLayout();
        // 
        // typeComboBox
        // 
        typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        typeComboBox.FormattingEnabled = true;
        typeComboBox.Items.AddRange(new object[] {
        "魔力",
        "弓",
        "斧",
        "槍",
        "大剣",
        "剣",
        "棍棒",
        "短剣",
        "刀",
        "ヌンチャク",
        "弱特",
        "長物",
        "扇",
        "盾"});
        typeComboBox.Location = new System.Drawing.Point(70, 18);
        typeComboBox.Name = "c_dd";
        typeComboBox.Size = new System.Drawing.Size(164, 20);
        typeComboBox.TabIndex = 72;
        typeComboBox.SelectedIndexChanged += new System.EventHandler(TypeComboBox_SelectedIndexChanged);
        // 
        // typeLabel
        // 
        typeLabel.AutoSize = true;
        typeLabel.Location = new System.Drawing.Point(6, 21);
        typeLabel.Name = "c_kt";
        typeLabel.Size = new System.Drawing.Size(58, 12);
        typeLabel.TabIndex = 71;
        typeLabel.Text = "武器種別：";
        // 
        // imageGroupBox
        // 
        imageGroupBox.Controls.Add(speedLabel);
        imageGroupBox.Controls.Add(repeatUpDown);
        imageGroupBox.Controls.Add(showButton);
        imageGroupBox.Controls.Add(previewPanel);
        imageGroupBox.Controls.Add(itemComboBox);
        imageGroupBox.Controls.Add(typeComboBox);
        imageGroupBox.Controls.Add(typeLabel);
        imageGroupBox.Location = new System.Drawing.Point(12, 12);
        imageGroupBox.Name = "c_gb";
        imageGroupBox.Size = new System.Drawing.Size(240, 267);
        imageGroupBox.TabIndex = 73;
        imageGroupBox.TabStop = false;
        imageGroupBox.Text = "武器画像";
        // 
        // speedLabel
        // 
        speedLabel.AutoSize = true;
        speedLabel.Location = new System.Drawing.Point(6, 75);
        speedLabel.Name = "c_speed";
        speedLabel.Size = new System.Drawing.Size(54, 12);
        speedLabel.TabIndex = 78;
        speedLabel.Text = "表示速度";
        // 
        // repeatUpDown
        // 
        repeatUpDown.Location = new System.Drawing.Point(70, 72);
        repeatUpDown.Maximum = new decimal(new int[] {
        45,
        0,
        0,
        0});
        repeatUpDown.Minimum = new decimal(new int[] {
        1,
        0,
        0,
        0});
        repeatUpDown.Name = "c_nud";
        repeatUpDown.Size = new System.Drawing.Size(40, 19);
        repeatUpDown.TabIndex = 77;
        repeatUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
        repeatUpDown.Value = new decimal(new int[] {
        1,
        0,
        0,
        0});
        // 
        // showButton
        // 
        showButton.Location = new System.Drawing.Point(116, 70);
        showButton.Name = "c_pbtn1";
        showButton.Size = new System.Drawing.Size(119, 23);
        showButton.TabIndex = 76;
        showButton.Text = "一回表示";
        showButton.UseVisualStyleBackColor = true;
        showButton.Click += new System.EventHandler(ShowButton_Click);
        // 
        // previewPanel
        // 
        previewPanel.Location = new System.Drawing.Point(6, 101);
        previewPanel.Name = "c_pnl";
        previewPanel.Size = new System.Drawing.Size(228, 160);
        previewPanel.TabIndex = 75;
        previewPanel.Paint += new System.Windows.Forms.PaintEventHandler(PreviewPanel_Paint);
        // 
        // itemComboBox
        // 
        itemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        itemComboBox.FormattingEnabled = true;
        itemComboBox.Items.AddRange(new object[] {
        "魔力",
        "弓",
        "斧",
        "槍",
        "大剣",
        "剣",
        "棍棒"});
        itemComboBox.Location = new System.Drawing.Point(6, 44);
        itemComboBox.Name = "c_dd2";
        itemComboBox.Size = new System.Drawing.Size(228, 20);
        itemComboBox.TabIndex = 73;
        itemComboBox.SelectedIndexChanged += new System.EventHandler(ItemComboBox_SelectedIndexChanged);
        // 
        // placementGroupBox
        // 
        placementGroupBox.Controls.Add(pixelCheckBox);
        placementGroupBox.Controls.Add(deleteButton);
        placementGroupBox.Controls.Add(animationLabel);
        placementGroupBox.Controls.Add(animationComboBox);
        placementGroupBox.Controls.Add(saveButton);
        placementGroupBox.Controls.Add(waitCheckBox);
        placementGroupBox.Controls.Add(visibleCheckBox);
        placementGroupBox.Controls.Add(removeButton);
        placementGroupBox.Controls.Add(placeButton);
        placementGroupBox.Controls.Add(spriteComboBox);
        placementGroupBox.Location = new System.Drawing.Point(12, 285);
        placementGroupBox.Name = "c_gb2";
        placementGroupBox.Size = new System.Drawing.Size(240, 166);
        placementGroupBox.TabIndex = 74;
        placementGroupBox.TabStop = false;
        placementGroupBox.Text = "武器配置";
        // 
        // deleteButton
        // 
        deleteButton.Location = new System.Drawing.Point(70, 137);
        deleteButton.Name = "c_pbtn5";
        deleteButton.Size = new System.Drawing.Size(81, 23);
        deleteButton.TabIndex = 86;
        deleteButton.Text = "消去";
        deleteButton.UseVisualStyleBackColor = true;
        deleteButton.Click += new System.EventHandler(DeleteButton_Click);
        // 
        // animationLabel
        // 
        animationLabel.AutoSize = true;
        animationLabel.Location = new System.Drawing.Point(6, 113);
        animationLabel.Name = "c_ddg";
        animationLabel.Size = new System.Drawing.Size(50, 12);
        animationLabel.TabIndex = 85;
        animationLabel.Text = "アニメ名：";
        // 
        // animationComboBox
        // 
        animationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        animationComboBox.FormattingEnabled = true;
        animationComboBox.Items.AddRange(new object[] {
        "Idle",
        "Attack",
        "Short",
        "Middle",
        "Long"});
        animationComboBox.Location = new System.Drawing.Point(70, 111);
        animationComboBox.Name = "c_ddg2";
        animationComboBox.Size = new System.Drawing.Size(164, 20);
        animationComboBox.TabIndex = 84;
        // 
        // saveButton
        // 
        saveButton.Location = new System.Drawing.Point(154, 137);
        saveButton.Name = "c_pbtn3";
        saveButton.Size = new System.Drawing.Size(80, 23);
        saveButton.TabIndex = 83;
        saveButton.Text = "保存";
        saveButton.UseVisualStyleBackColor = true;
        saveButton.Click += new System.EventHandler(SaveButton_Click);
        // 
        // waitCheckBox
        // 
        waitCheckBox.AutoSize = true;
        waitCheckBox.Location = new System.Drawing.Point(68, 48);
        waitCheckBox.Name = "c_chk2";
        waitCheckBox.Size = new System.Drawing.Size(57, 16);
        waitCheckBox.TabIndex = 82;
        waitCheckBox.Text = "待機";
        waitCheckBox.UseVisualStyleBackColor = true;
        // 
        // visibleCheckBox
        // 
        visibleCheckBox.AutoSize = true;
        visibleCheckBox.Checked = true;
        visibleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        visibleCheckBox.Location = new System.Drawing.Point(8, 48);
        visibleCheckBox.Name = "c_chk1";
        visibleCheckBox.Size = new System.Drawing.Size(54, 16);
        visibleCheckBox.TabIndex = 81;
        visibleCheckBox.Text = "表示";
        visibleCheckBox.UseVisualStyleBackColor = true;
        // 
        // removeButton
        // 
        removeButton.Location = new System.Drawing.Point(6, 73);
        removeButton.Name = "c_pbtn2";
        removeButton.Size = new System.Drawing.Size(145, 23);
        removeButton.TabIndex = 79;
        removeButton.Text = "車内カーソル位置";
        removeButton.UseVisualStyleBackColor = true;
        removeButton.Click += new System.EventHandler(RemoveButton_Click);
        // 
        // placeButton
        // 
        placeButton.Location = new System.Drawing.Point(154, 73);
        placeButton.Name = "c_pbtn";
        placeButton.Size = new System.Drawing.Size(80, 23);
        placeButton.TabIndex = 78;
        placeButton.Text = "設置";
        placeButton.UseVisualStyleBackColor = true;
        placeButton.Click += new System.EventHandler(PlaceButton_Click);
        // 
        // spriteComboBox
        // 
        spriteComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        spriteComboBox.FormattingEnabled = true;
        spriteComboBox.Items.AddRange(new object[] {
        "魔力",
        "弓",
        "斧",
        "槍",
        "大剣",
        "剣",
        "棍棒",
        "人変",
        "変身",
        "短剣",
        "刀",
        "ヌンチャク"});
        spriteComboBox.Location = new System.Drawing.Point(6, 18);
        spriteComboBox.Name = "c_dd3";
        spriteComboBox.Size = new System.Drawing.Size(228, 20);
        spriteComboBox.TabIndex = 77;
        // 
        // pixelCheckBox
        // 
        pixelCheckBox.AutoSize = true;
        pixelCheckBox.Checked = true;
        pixelCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        pixelCheckBox.Location = new System.Drawing.Point(131, 48);
        pixelCheckBox.Name = "c_px";
        pixelCheckBox.Size = new System.Drawing.Size(79, 16);
        pixelCheckBox.TabIndex = 87;
        pixelCheckBox.Text = "ピクセル表示";
        pixelCheckBox.UseVisualStyleBackColor = true;
        // 
        // EntryEditorForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(264, 463);
        Controls.Add(placementGroupBox);
        Controls.Add(imageGroupBox);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "c";
        ShowIcon = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Text = "武器構成";
        TopMost = true;
        FormClosing += new System.Windows.Forms.FormClosingEventHandler(Form_FormClosing);
        Load += new System.EventHandler(Form_Load);
        Move += new System.EventHandler(Form_Move);
        imageGroupBox.ResumeLayout(false);
        imageGroupBox.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(repeatUpDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(bindingSource)).EndInit();
        placementGroupBox.ResumeLayout(false);
        placementGroupBox.PerformLayout();
        ResumeLayout(false);

    }

    #endregion

}
