/*
 * Keeps process-wide caches of level entries, stage pages, models and map sectors, and provides a
 * clickable textured button for dialog screens. ResourceCache must be initialized before any
 * lookup, because its dictionaries start null. Page, model and sector lookups then load on first
 * request and store the result under the id. ButtonControl moves between hover, pressed and normal
 * states from mouse events. It fires its click handlers on release, or on press for toggles, and
 * draws the region registered for its current state and active layer, followed by its label.
 * IdentifiedItem pairs an id, a name and a mesh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using OpenTK.Graphics.OpenGL;


internal static class ResourceCache
{
    /// <summary>
    /// Replaced wholesale on each Initialize call, so any pieces held elsewhere keep pointing at
    /// the old dictionary's values.
    /// </summary>
    public static Dictionary<int, PlacedPiece> Entries;

    /// <summary>
    /// Filled by TryGetPage and ReloadPage; a stored null means the id was tried without a page
    /// being built.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, StageObject> pages;

    /// <summary>
    /// Filled by TryGetModel, one entry per id requested.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, ModelHandle> models;

    /// <summary>
    /// Filled by LoadResource and emptied only by ClearResources.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, MapSector> sectors;

    /// <summary>
    /// Read by GetIndex; its SyncRoot is also the lock that SubmitRequest takes.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, int> PageIndex;

    public static System.Collections.Generic.Dictionary<int, int> Lengths;

    public static System.Collections.Generic.Dictionary<long, int> KeyIndex;

    public static System.Collections.Generic.Dictionary<long, bool> KeyVisibility;

    public static System.Collections.Generic.Dictionary<int, int> Codes;

    public static System.Collections.Generic.Dictionary<int, ParticleSystem.EmitterGroup> Proxies;

    public static MenuItem PrimarySprite;

    public static MenuItem SecondarySprite;

    public static MeshData DefaultTexture;

    public static Animation DefaultSource;

    public static System.Collections.Generic.Dictionary<int, SharpDX.DirectSound.SecondarySoundBuffer> SoundBuffers;

    public static System.Drawing.Bitmap[] Bitmaps;

    public static System.Collections.Generic.List<SharpDX.DirectSound.SecondarySoundBuffer> ActiveSounds;

    /// <summary>
    /// Must run before the lookup methods here, since it creates the page, model and sector
    /// dictionaries they use. Calling it again replaces those caches with empty ones, dropping
    /// everything loaded. It throws KeyNotFoundException, after a fatal log, when species 2540 or
    /// 2550 is absent; the caches created before that point stay in place.
    /// </summary>
    public static void Initialize()
    {
        // Built before the other dictionaries are created, so an exception escaping BuildEntries
        // leaves them as they were.
        Entries = BuildEntries();
        pages = new System.Collections.Generic.Dictionary<int, StageObject>();
        models = new System.Collections.Generic.Dictionary<int, ModelHandle>();
        sectors = new System.Collections.Generic.Dictionary<int, MapSector>();
        Proxies = new System.Collections.Generic.Dictionary<int, ParticleSystem.EmitterGroup>();
        PageIndex = new System.Collections.Generic.Dictionary<int, int>();
        Lengths = new System.Collections.Generic.Dictionary<int, int>();
        KeyIndex = new System.Collections.Generic.Dictionary<long, int>();
        KeyVisibility = new System.Collections.Generic.Dictionary<long, bool>();
        SoundBuffers = new System.Collections.Generic.Dictionary<int, SharpDX.DirectSound.SecondarySoundBuffer>();
        ActiveSounds = new List<SharpDX.DirectSound.SecondarySoundBuffer>();
        NameLookup primaryLookup;
        // Both sprites are built the same way from their species row; only the id and log messages
        // differ.
        if (Levels.TryGetSpecies(2540, out primaryLookup))
        {
            PrimarySprite = new MenuItem(2540, StringDecoder.LookupString(-1118842550), null, primaryLookup.Kind, new WeaponMotionSet(primaryLookup.Row));
            Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118842544), string.Format(StringDecoder.LookupString(-1118842591)), StringDecoder.LookupString(-1118842596), StringDecoder.LookupString(-1118842389), 67);
        }
        else
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118842440), string.Format(StringDecoder.LookupString(-1118842487)), StringDecoder.LookupString(-1118842596), StringDecoder.LookupString(-1118842389), 71);
            // Stops initialization here, so SecondarySprite is never built.
            throw new System.Collections.Generic.KeyNotFoundException();
        }
        NameLookup secondaryLookup;
        if (Levels.TryGetSpecies(2550, out secondaryLookup))
        {
            SecondarySprite = new MenuItem(2550, StringDecoder.LookupString(-1118842550), null, secondaryLookup.Kind, new WeaponMotionSet(secondaryLookup.Row));
            Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118842814), string.Format(StringDecoder.LookupString(-1118842797)), StringDecoder.LookupString(-1118842596), StringDecoder.LookupString(-1118842389), 79);
        }
        else
        {
            Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118842866), string.Format(StringDecoder.LookupString(-1118842849)), StringDecoder.LookupString(-1118842596), StringDecoder.LookupString(-1118842389), 83);
            throw new System.Collections.Generic.KeyNotFoundException();
        }
    }

    /// <summary>
    /// Builds one piece per level entry, keyed by entry Id, plus a default piece under
    /// MenuItem.DefaultSecondaryModelId. A duplicate Id, or an entry Id equal to
    /// DefaultSecondaryModelId, makes Add throw ArgumentException.
    /// </summary>
    private static Dictionary<int, PlacedPiece> BuildEntries()
    {
        Dictionary<int, PlacedPiece> dictionary = new Dictionary<int, PlacedPiece>();
        foreach (KeyValuePair<int, TextureRegion> keyValuePair in Levels.GetItems())
        {
            // The bits above the lowest eight select the category: key 770 shifted right by 8
            // gives 3.
            EntryCategory category = (EntryCategory)(keyValuePair.Key >> 8);
            TextureRegion value = keyValuePair.Value;
            // Fetched outside the try, so an exception here escapes BuildEntries instead of being
            // logged and skipped.
            ConfigSnapshot config = Levels.GetMeshPart(value.Id);
            PlacedPiece piece = null;
            try
            {
                // Every category loads the base mesh from OriginX; the branches differ only in
                // which extra meshes they load and which piece type they build.
                MeshData mesh = ModelLoader.LoadModel(value.OriginX, false);
                switch (category)
                {
                    case EntryCategory.Attack:
                    {
                        MeshData firstMesh = ModelLoader.LoadModel(value.OriginY, false);
                        MeshData secondMesh = ModelLoader.LoadModel(value.Delay, false);
                        piece = new VariantEntry(value.Id, value.Name, mesh, value.Size, config, EntryFlags.First | EntryFlags.Second, firstMesh, secondMesh);
                        break;
                    }
                    case EntryCategory.Attack2:
                    {
                        MeshData firstMesh = ModelLoader.LoadModel(value.OriginY, false);
                        piece = new VariantEntry(value.Id, value.Name, mesh, value.Size, config, EntryFlags.First, firstMesh, null);
                        break;
                    }
                    case EntryCategory.Attack3:
                    {
                        MeshData secondMesh = ModelLoader.LoadModel(value.Delay, false);
                        piece = new VariantEntry(value.Id, value.Name, mesh, value.Size, config, EntryFlags.Second, null, secondMesh);
                        break;
                    }
                    case EntryCategory.Capture:
                    {
                        MeshData firstMesh = ModelLoader.LoadModel(value.OriginY, false);
                        MeshData secondMesh = ModelLoader.LoadModel(value.Delay, false);
                        // Alternate meshes load only when their id differs from the primary's;
                        // otherwise the primary instance is shared. For example, OriginY equal to
                        // Frames gives one load used for both slots.
                        MeshData firstAltMesh = value.OriginY != value.Frames ? ModelLoader.LoadModel(value.Frames, false) : firstMesh;
                        MeshData secondAltMesh = value.Delay != value.Flags ? ModelLoader.LoadModel(value.Flags, false) : secondMesh;
                        // Flags here record which primary meshes are non-null, unlike the fixed
                        // flags of the other categories.
                        EntryFlags flags = 0;
                        if (firstMesh != null) {
                            flags |= EntryFlags.First;
                        }
                        if (secondMesh != null) {
                            flags |= EntryFlags.Second;
                        }
                        piece = new VariantPiece(value.Id, value.Name, mesh, value.Size, config, flags, firstMesh, firstAltMesh, secondMesh, secondAltMesh);
                        break;
                    }
                    case EntryCategory.Die:
                    case EntryCategory.Bomb:
                    case EntryCategory.StartEnd:
                    case EntryCategory.Current:
                    case EntryCategory.StartEnd2:
                    {
                        ViewProjectionSet projections = Levels.GetAttachmentViews(value.Id);
                        piece = new ExtendedPiece(value.Id, value.Name, mesh, value.Size, config, EntryFlags.First | EntryFlags.Second, projections);
                        break;
                    }
                    case EntryCategory.Stand:
                    case EntryCategory.Walk:
                    case EntryCategory.Sleep:
                    case EntryCategory.Move2:
                    case EntryCategory.Move3:
                    case EntryCategory.Move:
                    case EntryCategory.Special:
                    case EntryCategory.Special2:
                    {
                        piece = new PlacedPiece(value.Id, value.Name, mesh, value.Size, config, EntryFlags.First | EntryFlags.Second);
                        break;
                    }
                    // An unlisted category throws here and is caught below like a load failure.
                    default:
                        throw new global::System.ComponentModel.InvalidEnumArgumentException();
                }
            }
            catch (System.Exception ex)
            {
                // On any failure piece stays null, so the entry is still added below with a null
                // value and the remaining entries keep loading.
                Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118842680), string.Format(StringDecoder.LookupString(-1118842663), value.Id.ToString(StringDecoder.LookupString(-1118842046)), value.Name), StringDecoder.LookupString(-1118842039), StringDecoder.LookupString(-1118842389), 156);
                Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118842080), ex.Message, StringDecoder.LookupString(-1118842039), StringDecoder.LookupString(-1118842389), 157);
            }
            dictionary.Add(value.Id, piece);
        }
        // The default piece fills both first slots with the first mesh and both second slots with
        // the second, and has no name, base mesh or size.
        MeshData defaultMesh = ModelLoader.LoadModel(52001, false);
        MeshData defaultAltMesh = ModelLoader.LoadModel(53021, false);
        VariantPiece defaultPiece = new VariantPiece(MenuItem.DefaultSecondaryModelId, null, null, null, new ConfigSnapshot(ConfigSnapshot.ConfigBuilder.Empty), EntryFlags.First | EntryFlags.Second, defaultMesh, defaultMesh, defaultAltMesh, defaultAltMesh);
        dictionary.Add(MenuItem.DefaultSecondaryModelId, defaultPiece);
        return dictionary;
    }

    /// <summary>
    /// Checks the page cache first; on a miss it loads only when the species exists. The last
    /// constructor argument is the zone's base variant for id / 10 plus the species variant: id
    /// 4523 reads zone 452, and a base of 6 with variant 2 gives 8.
    /// </summary>
    public static bool TryGetPage(int id, out StageObject page)
    {
        if (!pages.TryGetValue(id, out page))
        {
            NameLookup lookup;
            if (Levels.TryGetSpecies(id, out lookup))
            {
                try
                {
                    MeshData mesh = ModelLoader.LoadModel(lookup.Column, false);
                    Holder holder = Levels.GetStageMotions(id, lookup.Row);
                    int baseVariant;
                    Levels.GetZone(id / 10, out baseVariant);
                    page = new StageObject(id, StringDecoder.LookupString(-1118842550), mesh, lookup.Kind, holder, lookup.Variant, baseVariant + lookup.Variant);
                    Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118842063), string.Format(StringDecoder.LookupString(-1118842110), (object)id), StringDecoder.LookupString(-1118841915), StringDecoder.LookupString(-1118842389), 269);
                }
                catch
                {
                    Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118841892), string.Format(StringDecoder.LookupString(-1118841939), (object)id), StringDecoder.LookupString(-1118841915), StringDecoder.LookupString(-1118842389), 274);
                    return false;
                }
                finally
                {
                    // Runs on success and on failure, so the id is stored exactly once either way.
                    // Add relies on the cache miss above to guarantee the key is new.
                    pages.Add(id, page);
                }
                return true;
            }
            else
            {
                // Ids with no species entry are recorded with a null page.
                pages.Add(id, (StageObject)null);
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Rebuilds a page even when one is cached. It then overwrites the cached entry with the new
    /// result, or with null when the species is missing.
    /// </summary>
    public static bool ReloadPage(int id, out StageObject page)
    {
        page = null;
        NameLookup lookup;
        if (Levels.TryGetSpecies(id, out lookup)) {
            try {
                MeshData mesh = ModelLoader.LoadModel(lookup.Column, false);
                // This uses ReloadStageMotions where TryGetPage uses GetStageMotions, so the two paths
                // can build the holder differently.
                Holder holder = Levels.ReloadStageMotions(id, lookup.Row);
                int baseVariant;
                Levels.GetZone(id / 10, out baseVariant);
                page = new StageObject(id, StringDecoder.LookupString(-1118842550), mesh, lookup.Kind, holder, lookup.Variant, baseVariant + lookup.Variant);
                Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118842063), global::System.String.Format(StringDecoder.LookupString(-1118842110), (object)id), StringDecoder.LookupString(-1118842294), StringDecoder.LookupString(-1118842389), 303);
            } catch {
                Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118841892), global::System.String.Format(StringDecoder.LookupString(-1118841939), (object)id), StringDecoder.LookupString(-1118842294), StringDecoder.LookupString(-1118842389), 308);
                return false;
            } finally {
                // Checks for the key because Add throws when the id is already cached.
                if (pages.ContainsKey(id)) {
                    pages[id] = page;
                } else {
                    pages.Add(id, page);
                }
            }
            return true;
        }
        else {
            // The indexer adds or replaces, so this works whether or not the id was cached.
            pages[id] = page;
            return false;
        }
    }

    /// <summary>
    /// Wraps the id in a one-element array and submits a queued render command while holding
    /// PageIndex's SyncRoot. Concurrent callers of this method therefore submit one at a time.
    /// PageIndex must already have been created by Initialize.
    /// </summary>
    public static void SubmitRequest(int id, bool first, bool second)
    {
        object syncRoot = ((System.Collections.ICollection)PageIndex).SyncRoot;
        // Enter and Exit in try/finally behave like a lock statement: the monitor is released even
        // if Submit throws.
        System.Threading.Monitor.Enter(syncRoot);
        try {
            RenderState.Submit(new RenderState.RenderCommand(RenderState.RenderCommand.CommandKind.Queued, new int[]{id}, first, second));
        } finally {
            System.Threading.Monitor.Exit(syncRoot);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an absent id; Initialize creates PageIndex empty.
    /// </summary>
    public static int GetIndex(int id)
    {
        return PageIndex[id];
    }

    /// <summary>
    /// Follows the same load-once pattern as TryGetPage but with no species check: any id is
    /// attempted, and preload passes straight to ModelLoader. An animation is attached only when
    /// Levels maps the id to an animation id; otherwise it is null.
    /// </summary>
    public static bool TryGetModel(int id, out ModelHandle model, bool preload)
    {
        if (!models.TryGetValue(id, out model))
        {
            try
            {
                int animationId;
                MeshData mesh = ModelLoader.LoadModel(id, preload);
                Animation animation = Levels.TryGetAnimationId(id, out animationId) ? AnimationLoader.LoadAnimation(animationId) : null;
                model = new ModelHandle(id, null, mesh, animation);
                Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118842317), string.Format(StringDecoder.LookupString(-1118842364), id.ToString(StringDecoder.LookupString(-1118842173))), StringDecoder.LookupString(-1118842166), StringDecoder.LookupString(-1118842389), 369);
            }
            catch
            {
                Logger.GetInstance().Write(Logger.LogLevel.Warning, StringDecoder.LookupString(-1118842193), string.Format(StringDecoder.LookupString(-1118842192), id.ToString(StringDecoder.LookupString(-1118842173))), StringDecoder.LookupString(-1118842166), StringDecoder.LookupString(-1118842389), 374);
                return false;
            }
            finally
            {
                // Runs on success and on failure, so each id is added once; the cache miss above
                // keeps Add from seeing a duplicate.
                models.Add(id, model);
            }
        }
        return true;
    }

    /// <summary>
    /// True once LoadResource has run for id, whether or not a sector was produced, until
    /// ClearResources.
    /// </summary>
    public static bool HasResource(int id)
    {
        return sectors.ContainsKey(id);
    }

    /// <summary>
    /// Loads a sector at most once per id. Unlike the page and model lookups, it rethrows loading
    /// exceptions after two fatal log entries.
    /// </summary>
    public static void LoadResource(int id, bool preload)
    {
        if (!sectors.ContainsKey(id))
        {
            MapSector sector = null;
            try
            {
                // A false result is only logged at Info; the sector value left by LoadZone is
                // still stored below.
                if (ZoneLoader.LoadZone(id, out sector, preload))
                {
                    Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118841559), global::System.String.Format(StringDecoder.LookupString(-1118841542), (object)id), StringDecoder.LookupString(-1118841349), StringDecoder.LookupString(-1118842389), 399);
                }
                else
                {
                    Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118841382), string.Format(StringDecoder.LookupString(-1118841429), (object)id), StringDecoder.LookupString(-1118841349), StringDecoder.LookupString(-1118842389), 403);
                }
            }
            catch (System.Exception ex)
            {
                Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118841732), global::System.String.Format(StringDecoder.LookupString(-1118841779), (object)id), StringDecoder.LookupString(-1118841349), StringDecoder.LookupString(-1118842389), 408);
                Logger.GetInstance().Write(Logger.LogLevel.Fatal, StringDecoder.LookupString(-1118841732), ex.ToString(), StringDecoder.LookupString(-1118841349), StringDecoder.LookupString(-1118842389), 409);
                throw;
            }
            finally {
                // Runs before a rethrown exception leaves the method, so the id is recorded either
                // way and later calls skip loading.
                sectors.Add(id, sector);
            }
        }
    }

    /// <summary>
    /// Empties only the sector cache; pages, models and entries stay loaded.
    /// </summary>
    public static void ClearResources()
    {
        sectors.Clear();
    }

    /// <summary>
    /// Throws KeyNotFoundException for ids never passed to LoadResource, and can return null for
    /// ids whose load produced no sector.
    /// </summary>
    public static MapSector GetResource(int id)
    {
        return sectors[id];
    }

    /// <summary>
    /// Also true for ids cached with a null page.
    /// </summary>
    internal static bool HasPage(int id)
    {
        return pages.ContainsKey(id);
    }
}

/// <summary>
/// Base for items that carry an id, a name set once in the constructor, and a mesh.
/// </summary>
public class IdentifiedItem
{
    public readonly int Id;
    private string name;
    public readonly MeshData Mesh;
    public IdentifiedItem(int id, string name, MeshData mesh)
    {
        this.Id = id;
        this.SetName(name);
        this.Mesh = mesh;
    }

    /// <summary>
    /// Virtual, so subclasses can return a different name; the base returns the constructor value.
    /// </summary>
    public virtual string GetName()
    {
        return this.name;
    }

    private void SetName(string value)
    {
        this.name = value;
    }

    /// <summary>
    /// Formats only the Id, so items sharing an id print the same regardless of name.
    /// </summary>
    public override string ToString()
    {
        return this.Id.ToString(StringDecoder.LookupString(-1118842173));
    }
}

public sealed partial class ButtonControl : UiElement
{
    public delegate void ClickHandler(ButtonControl button);
    /// <summary>
    /// Multicast list of click handlers, set by the constructor and changed afterwards only through
    /// the compare-and-swap loops below.
    /// </summary>
    private ButtonControl.ClickHandler clickHandlers;

    public int Index;

    public DialogScreen Owner;

    public string Text;

    public ButtonControl.TextPlacementMode TextPlacement;

    public Fendavio.Utl.TextBuilder TextMesh;

    public Fendavio.Utl.TextAlignment Alignment;

    public AudioManager.SoundId ClickSound;

    /// <summary>
    /// Pointer state, driven by the mouse overrides and read by Draw to pick a region and a text
    /// style.
    /// </summary>
    private ButtonControl.ButtonState state;

    /// <summary>
    /// Index into regions: 0 when inactive, 1 when active; SetActive writes only these two values.
    /// </summary>
    private int activeLayer;

    public bool IsToggle;

    /// <summary>
    /// Two maps from state to region, one per layer. Draw reads the map at activeLayer, and the Add
    /// methods index by RegionLayer cast to int, which must therefore be 0 or 1.
    /// </summary>
    private System.Collections.Generic.Dictionary<ButtonControl.ButtonState, StateRegion>[] regions;

    /// <summary>
    /// When set, pressing this button makes it the only active member of group.
    /// </summary>
    private bool isGroup;

    private ButtonControl[] group;

    public int Order;

    /// <summary>
    /// Starts in Normal state on layer 0 with empty region maps for both layers. Passing
    /// groupMembers makes the button act as one of a radio-style set.
    /// </summary>
    public ButtonControl(string name, string text, System.Drawing.RectangleF area, DialogScreen owner, ButtonControl.ClickHandler onClick = null, ButtonControl[] groupMembers = null) : base(name, area)
    {
        // These resets repeat the field defaults. Owner and Text are then overwritten from the
        // arguments below.
        this.clickHandlers = null;
        this.Owner = null;
        this.Text = string.Empty;
        this.TextPlacement = ButtonControl.TextPlacementMode.Offset;
        this.TextMesh = new Fendavio.Utl.TextBuilder();
        this.Alignment = Fendavio.Utl.TextAlignment.Center;
        this.ClickSound = AudioManager.SoundId.Click;
        this.state = ButtonControl.ButtonState.Normal;
        this.activeLayer = 0;
        this.IsToggle = false;
        this.regions = new System.Collections.Generic.Dictionary<ButtonControl.ButtonState, StateRegion>[2];
        this.isGroup = false;
        this.group = null;
        this.Owner = owner;
        this.Text = text;
        this.clickHandlers = onClick;
        // The text mesh starts centred to match Alignment; SetAlignment changes both together.
        this.TextMesh.SetAlignment(Fendavio.Utl.TextAlignment.Center);
        this.TextMesh.Padding = 0;
        this.regions[0] = new System.Collections.Generic.Dictionary<ButtonControl.ButtonState, StateRegion>();
        this.regions[1] = new System.Collections.Generic.Dictionary<ButtonControl.ButtonState, StateRegion>();
        if (groupMembers != null)
        {
            this.isGroup = true;
            this.group = groupMembers;
        }
    }

    public Fendavio.Utl.TextAlignment GetAlignment()
    {
        return this.Alignment;
    }

    /// <summary>
    /// Keeps the Alignment field and the text mesh in step. Writing Alignment directly changes only
    /// the x positioning that Draw computes.
    /// </summary>
    public void SetAlignment(Fendavio.Utl.TextAlignment alignment)
    {
        this.Alignment = alignment;
        this.TextMesh.SetAlignment(alignment);
    }

    /// <summary>
    /// Lock-free add: it reads the list, combines it with handler, and swaps the result in only if
    /// no other thread replaced the list in between; otherwise it retries with the newer list.
    /// </summary>
    public void AddClickHandler(ButtonControl.ClickHandler handler)
    {
        ButtonControl.ClickHandler current = this.clickHandlers;
        ButtonControl.ClickHandler previous;
        do
        {
            previous = current;
            ButtonControl.ClickHandler value = (ButtonControl.ClickHandler)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<ButtonControl.ClickHandler>(ref this.clickHandlers, value, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Uses the same retry loop as AddClickHandler, removing the last occurrence of handler;
    /// removing an absent handler leaves the list unchanged.
    /// </summary>
    public void RemoveClickHandler(ButtonControl.ClickHandler handler)
    {
        ButtonControl.ClickHandler current = this.clickHandlers;
        ButtonControl.ClickHandler previous;
        do
        {
            previous = current;
            ButtonControl.ClickHandler value = (ButtonControl.ClickHandler)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<ButtonControl.ClickHandler>(ref this.clickHandlers, value, previous);
        }
        while (current != previous);
    }

    public bool IsActive()
    {
        return this.activeLayer == 1;
    }

    public void SetActive(bool active)
    {
        this.activeLayer = active ? 1 : 0;
    }

    /// <summary>
    /// Treats ButtonState as bit flags: true when state shares a bit with PressedOutside or Normal.
    /// </summary>
    public bool IsEnabledState()
    {
        return (this.state & (ButtonControl.ButtonState.PressedOutside | ButtonControl.ButtonState.Normal)) != 0;
    }

    /// <summary>
    /// True only while pressed with the pointer still over the button.
    /// </summary>
    public bool IsHighlighted()
    {
        return this.state == ButtonControl.ButtonState.Pressed;
    }

    /// <summary>
    /// Only the first region registered for a layer and state is kept, and the texture is loaded
    /// only when that registration happens.
    /// </summary>
    public void AddSpriteRegion(ButtonControl.RegionLayer layer, ButtonControl.ButtonState buttonState, int textureId, RectangleF area, int width, int height)
    {
        if (!regions[(int)layer].ContainsKey(buttonState))
        {
            RenderState.LoadTexture(textureId, true, false);
            this.regions[(int)layer].Add(buttonState, new StateRegion(textureId, area, width, height));
        }
    }

    /// <summary>
    /// Stores an atlas slot instead of a texture id, so no texture load is triggered here.
    /// </summary>
    public void AddAnimatedRegion(ButtonControl.RegionLayer layer, ButtonControl.ButtonState buttonState, TextureAtlas.TextureSlot slot, RectangleF area, int width, int height)
    {
        if (!regions[(int)layer].ContainsKey(buttonState))
        {
            this.regions[(int)layer].Add(buttonState, new StateRegion(slot, area, width, height));
        }
    }

    /// <summary>
    /// Takes the UV scale from the texture's own dimensions, so no width or height is passed.
    /// </summary>
    public void AddGlyphRegion(ButtonControl.RegionLayer layer, ButtonControl.ButtonState buttonState, Fendavio.Utl.TextureInfo texture, RectangleF area)
    {
        if (!regions[(int)layer].ContainsKey(buttonState))
        {
            this.regions[(int)layer].Add(buttonState, new StateRegion(texture, area));
        }
    }

    /// <summary>
    /// A click completes only when the button is released over it. Pressed fires the handlers and
    /// returns to Hover; toggles skip the handlers here because they fired on press. PressedOutside
    /// returns to Normal with no click.
    /// </summary>
    public override void OnMouseUp(MouseButtons button)
    {
        switch (this.state)
        {
            case ButtonControl.ButtonState.Pressed:
                if (!IsToggle && clickHandlers != null) {
                    clickHandlers(this);
                }
                this.state = ButtonControl.ButtonState.Hover;
                return;
            case ButtonControl.ButtonState.PressedOutside:
                this.state = ButtonControl.ButtonState.Normal;
                return;
            default:
                return;
        }
    }

    public override void OnMouseDown(MouseButtons button, Point location)
    {
        // Pressing always enters Pressed and plays the click sound, whatever the prior state.
        this.state = ButtonControl.ButtonState.Pressed;
        AudioManager.PlaySound((int)this.ClickSound);
        // Toggles flip their active layer and notify on press instead of on release.
        if (IsToggle)
        {
            this.SetActive(!this.IsActive());
            if (clickHandlers != null)
            {
                clickHandlers(this);
            }
        }
        // Runs after the toggle step, so a toggle inside a group ends up active even when the
        // toggle step just cleared it.
        if (isGroup)
        {
            foreach (ButtonControl member in this.group)
            {
                member.SetActive(member == this);
            }
        }
    }

    public override void OnMouseEnter()
    {
        switch (this.state)
        {
            case ButtonControl.ButtonState.Normal:
                this.state = ButtonControl.ButtonState.Hover;
                return;
            // Re-entering while the button is still held restores Pressed, so a release here still
            // clicks.
            case ButtonControl.ButtonState.PressedOutside:
                this.state = ButtonControl.ButtonState.Pressed;
                return;
            default:
                return;
        }
    }

    public override void OnMouseLeave()
    {
        switch (this.state)
        {
            case ButtonControl.ButtonState.Hover:
                this.state = ButtonControl.ButtonState.Normal;
                return;
            // Leaving while held moves to PressedOutside, so a release outside fires nothing.
            case ButtonControl.ButtonState.Pressed:
                this.state = ButtonControl.ButtonState.PressedOutside;
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Draws the region for the current state, falling back to the active layer's Default region,
    /// then the label; nothing is drawn while hidden. Pixels map to clip space: with scaleX 2/800,
    /// bounds.X 100 becomes -1 + 0.25 = -0.75, and y is flipped so larger pixel y lands lower.
    /// </summary>
    public override void Draw(float scaleX, float scaleY, float alpha = 1f)
    {
        if (!visible) {
            return;
        }
        if (regions[activeLayer].ContainsKey(this.state) || regions[activeLayer].ContainsKey(ButtonControl.ButtonState.Default))
        {
            ButtonControl.ButtonState key = regions[activeLayer].ContainsKey(this.state) ? this.state : ButtonControl.ButtonState.Default;
            // The region's source picks the bind call: a texture id, an atlas slot, or a raw GL
            // texture for glyph regions.
            switch (regions[activeLayer][key].Source) {
                case StateRegion.RegionSource.Texture: {
                    RenderState.BindTexture(regions[activeLayer][key].TextureId, false);
                    break;
                }
                case StateRegion.RegionSource.Slot: {
                    RenderState.BindTexture(regions[activeLayer][key].Slot);
                    break;
                }
                case StateRegion.RegionSource.Glyph: {
                    RenderState.BindGlTexture(regions[activeLayer][key].TextureId);
                    break;
                }
            }
            // Vertices run bottom-left, bottom-right, top-right, top-left, with the UV rectangle's
            // Bottom paired with the screen bottom.
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(regions[activeLayer][key].UvRect.X, regions[activeLayer][key].UvRect.Bottom);
            GL.Vertex2(-1f + this.bounds.X * scaleX, 1f - this.bounds.Bottom * scaleY);
            GL.TexCoord2(regions[activeLayer][key].UvRect.Right, regions[activeLayer][key].UvRect.Bottom);
            GL.Vertex2(-1f + this.bounds.Right * scaleX, 1f - this.bounds.Bottom * scaleY);
            GL.TexCoord2(regions[activeLayer][key].UvRect.Right, regions[activeLayer][key].UvRect.Y);
            GL.Vertex2(-1f + this.bounds.Right * scaleX, 1f - this.bounds.Y * scaleY);
            GL.TexCoord2(regions[activeLayer][key].UvRect.X, regions[activeLayer][key].UvRect.Y);
            GL.Vertex2(-1f + this.bounds.X * scaleX, 1f - this.bounds.Y * scaleY);
            GL.End();
        }
        if (!(this.Text == string.Empty))
        {
            bool colorChanged = false;
            int textX = (int)this.bounds.X;
            int textY = (int)this.bounds.Y;
            // Only Center changes x, moving it to the midpoint of the bounds; other alignments
            // start at bounds.X. With bounds from 100 to 200 and viewport scaling at 1.5, the
            // midpoint 150 becomes 225.
            switch (GetAlignment())
            {
                case Fendavio.Utl.TextAlignment.Center:
                    textX = (this.Owner.ScaleWithViewport ? ((int)(((this.bounds.X + this.bounds.Right) / 2f) * AppContext.Map.Scale)) : ((int)(this.bounds.X + this.bounds.Right) / 2));
                    break;
            }
            switch (this.TextPlacement)
            {
                // Tinted text sits at the top edge. Active or pressed buttons use a subtract
                // combine, so white glyphs minus (0, 0.9, 0.8) come out as (1, 0.1, 0.2).
                case ButtonControl.TextPlacementMode.Tinted:
                    textY = (this.Owner.ScaleWithViewport ? ((int)(this.bounds.Y * AppContext.Map.Scale)) : ((int)this.bounds.Y));
                    this.TextMesh.Position = new OpenTK.Vector3(-1f + textX * this.Owner.ContentNormalizeX, 1f - textY * this.Owner.ContentNormalizeY, 0f);
                    if (this.IsActive())
                    {
                        GL.Color4(0f, 0.9f, 0.8f, 1f * alpha);
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Combine);
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.CombineRgb, (int)All.Subtract);
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.Source0Rgb, (int)All.Texture);
                        GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.Src1Rgb, (int)All.PrimaryColor);
                        colorChanged = true;
                    }
                    else
                    {
                        // Disabled keeps the current GL colour, and Normal dims the text to 70% of
                        // alpha. Hover and PressedOutside touch GL only when alpha is not exactly
                        // 1.
                        switch (this.state)
                        {
                            case ButtonControl.ButtonState.Disabled:
                            {
                                break;
                            }
                            case ButtonControl.ButtonState.Normal:
                            {
                                GL.Color4(1f, 1f, 1f, 0.7f * alpha);
                                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Modulate);
                                colorChanged = true;
                                break;
                            }
                            case ButtonControl.ButtonState.Pressed:
                            {
                                GL.Color4(0f, 0.9f, 0.8f, 1f * alpha);
                                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Combine);
                                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.CombineRgb, (int)All.Subtract);
                                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.Source0Rgb, (int)All.Texture);
                                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.Src1Rgb, (int)All.PrimaryColor);
                                colorChanged = true;
                                break;
                            }
                            case ButtonControl.ButtonState.Hover:
                            case ButtonControl.ButtonState.PressedOutside:
                            {
                                if (alpha != 1f)
                                {
                                    GL.Color4(1f, 1f, 1f, alpha);
                                    GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Modulate);
                                    colorChanged = true;
                                }
                                break;
                            }
                        }
                    }
                    break;
                case ButtonControl.TextPlacementMode.Offset:
                    // Offset mode places the text 3 pixels below the top edge, or 4 while pressed,
                    // so the label drops one pixel on press. bounds.Y 50 gives 53, or 54 pressed,
                    // and at scale 1.5 the pressed value becomes 81.
                    textY = (this.Owner.ScaleWithViewport ? ((int)((this.bounds.Y + (this.state == ButtonControl.ButtonState.Pressed ? 4 : 3)) * AppContext.Map.Scale)) : ((int)this.bounds.Y + (this.state == ButtonControl.ButtonState.Pressed ? 4 : 3)));
                    this.TextMesh.Position = new OpenTK.Vector3(-1f + textX * this.Owner.ContentNormalizeX, 1f - textY * this.Owner.ContentNormalizeY, 0f);
                    break;
            }
            this.TextMesh.SetScaleX(this.Owner.ContentNormalizeX);
            this.TextMesh.SetScaleY(this.Owner.ContentNormalizeY);
            // With viewport scaling the font size is 9 times the map scale, truncated (13 at scale
            // 1.5); otherwise it is a fixed 10.
            this.TextMesh.SetFontSize(this.Owner.ScaleWithViewport ? (int)(9f * AppContext.Map.Scale) : 10);
            Fendavio.Utl.DrawDisplayListText(this.Text, this.TextMesh, AppContext.GetInstance().GetHost().displayLists, false);
            // Resets to opaque white and Replace mode, not to whatever was set before Draw, so
            // later draws are not tinted.
            if (colorChanged)
            {
                GL.Color4(1f, 1f, 1f, 1f);
                GL.TexEnv(TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, (int)TextureEnvMode.Replace);
            }
        }
    }

    private sealed partial class StateRegion
    {
        /// <summary>
        /// Used by the Texture and Glyph sources; Slot is used only by the Slot source.
        /// </summary>
        public int TextureId;
        public System.Drawing.RectangleF UvRect;
        public StateRegion.RegionSource Source;
        public TextureAtlas.TextureSlot Slot;
        /// <summary>
        /// Converts a pixel rectangle to normalized UVs: area (64, 0, 32, 32) in a 256 by 128
        /// texture gives (0.25, 0, 0.125, 0.25).
        /// </summary>
        public StateRegion(int textureId, System.Drawing.RectangleF area, int width, int height)
        {
            this.Source = StateRegion.RegionSource.Texture;
            this.TextureId = textureId;
            this.UvRect = new System.Drawing.RectangleF(area.X / width, area.Y / height, area.Width / width, area.Height / height);
        }

        public StateRegion(TextureAtlas.TextureSlot slot, System.Drawing.RectangleF area, int width, int height)
        {
            this.Source = StateRegion.RegionSource.Slot;
            this.Slot = slot;
            this.UvRect = new System.Drawing.RectangleF(area.X / width, area.Y / height, area.Width / width, area.Height / height);
        }

        public StateRegion(Fendavio.Utl.TextureInfo texture, System.Drawing.RectangleF area)
        {
            this.Source = StateRegion.RegionSource.Glyph;
            this.TextureId = texture.TextureId;
            this.UvRect = new System.Drawing.RectangleF(area.X / texture.TextureWidth, area.Y / texture.TextureHeight, area.Width / texture.TextureWidth, area.Height / texture.TextureHeight);
        }
    }
}
