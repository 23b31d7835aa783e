/*
 * Drives an actor's movement and equipment. BeginMove chooses between walking toward a target
 * actor, stopping, attacking or running the numbered skill phase in ProcessPhase. The choice
 * depends on the push flag, on whether the target is interactable, and on whether it is within
 * reach. TryEquip and TryUnequip move items in and out of the session's slot map, OR item flags
 * into the controller's flags and strip them again, with SwapSlots and CenterInSlot handling ring
 * trades and on-screen placement. The model getters, record getters and ComputeStateCode use the
 * Primary and Secondary flags to choose between equipped items and the DefaultSprites pair, so
 * those flags must match what the slots hold.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;

public sealed partial class MovementController : MotionController
{
    /// <summary>
    /// Built in the constructor around this controller's Slots; BeginMove asks it for the reach
    /// used against interactable actors.
    /// </summary>
    public MoveSettings MoveConfig;
    /// <summary>
    /// BeginMove sets this when a pushed interactable actor is out of reach and a walk toward it
    /// starts instead of the skill phase.
    /// </summary>
    public bool HasPendingMove;
    public ModelPair DefaultSprites = new ModelPair();
    public bool CanMove = true;
    /// <summary>
    /// -1 matches no case in ProcessPhase, so no skill motion starts, and BeginMove treats any
    /// negative value as having no skill to run for a pushed interactable actor.
    /// </summary>
    public int Phase = -1;
    /// <summary>
    /// This same instance is handed to MoveSettings in the constructor and read by the model
    /// getters and ComputeStateCode.
    /// </summary>
    public SlotMap Slots = new SlotMap();

    public MovementController(MenuItem primarySprite, MenuItem secondarySprite)
        : base(primarySprite, secondarySprite)
    {
        // Field initializers have already run, so Slots is the populated SlotMap here and
        // MoveSettings shares that same instance.
        MoveConfig = new MoveSettings(Slots);
    }

    private static ActorFlags[] iMotionBit = { ActorFlags.Primary, ActorFlags.Secondary, ActorFlags.Shield, ActorFlags.Feet, ActorFlags.Head };

    /// <summary>
    /// Starts the skill motion for the current Phase. Phases 0 to 3 need a primary actor, the
    /// Active state and a main-hand item, and pass the phase itself as the second SetMotion
    /// argument. Phases 4 to 11 map to fixed argument pairs, for example phase 7 gives (5, 2), and
    /// phases 4, 9 and 10 skip even the primary-actor check. Any other Phase does nothing.
    /// </summary>
    public void ProcessPhase()
    {
        // A secondary actor takes over as the primary target, and the host's ZoomLevel is set from
        // the Y-axis angle of the facing vector that Locate returns for it.
        if (SecondaryActor != null)
        {
            PrimaryActor = SecondaryActor;
            Vector3 location, facing;
            float distance;
            AppContext.Map.Chunks.Locate(SecondaryActor.Placement.Position, AppContext.Map.Position, out location, out facing, out distance);
            AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref facing);
        }

        switch (Phase)
        {
            case 0:
                if (PrimaryActor != null && ActiveState == ItemState.Active && Slots.GetMainHand() != null)
                {
                    SetMotion(MotionKind.Skill, 0, false, -1);
                }
                break;
            case 4:
                SetMotion(MotionKind.Skill, 6, false, 1);
                break;
            case 8:
                if (PrimaryActor != null)
                {
                    SetMotion(MotionKind.Skill, 5, false, 11);
                }
                break;
            case 1:
                if (PrimaryActor != null && ActiveState == ItemState.Active && Slots.GetMainHand() != null)
                {
                    SetMotion(MotionKind.Skill, 1, false, -1);
                }
                break;
            case 5:
                if (PrimaryActor != null)
                {
                    SetMotion(MotionKind.Skill, 6, false, 3);
                }
                break;
            case 9:
                SetMotion(MotionKind.Skill, 6, false, 12);
                break;
            case 2:
                if (PrimaryActor != null && ActiveState == ItemState.Active && Slots.GetMainHand() != null)
                {
                    SetMotion(MotionKind.Skill, 2, false, -1);
                }
                break;
            case 6:
                if (PrimaryActor != null)
                {
                    SetMotion(MotionKind.Skill, 6, false, 4);
                }
                break;
            case 10:
                SetMotion(MotionKind.Skill, 6, false, 13);
                break;
            case 3:
                if (PrimaryActor != null && ActiveState == ItemState.Active && Slots.GetMainHand() != null)
                {
                    SetMotion(MotionKind.Skill, 3, false, -1);
                }
                break;
            case 7:
                if (PrimaryActor != null)
                {
                    SetMotion(MotionKind.Skill, 5, false, 2);
                }
                break;
            case 11:
                if (PrimaryActor != null)
                {
                    SetMotion(MotionKind.Skill, 5, false, 14);
                }
                break;
        }
    }

    /// <summary>
    /// Four branches come from push and from the actor's Interactable flag, and each either acts in
    /// place when the actor is close enough or walks toward it. Interactable actors use
    /// MoveConfig.GetRange() as the reach and all others a fixed 5.
    /// </summary>
    public void BeginMove(WanderingActor actor, bool push)
    {
        PrimaryActor = actor;
        AppContext.WorldMap map = AppContext.Map;
        Vector3 offset = Vector3.Subtract(actor.Placement.Position, AppContext.Map.Position);
        // Facing is set before any branch, so even the early returns leave ZoomLevel pointing at
        // the actor.
        AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref offset);

        if (push)
        {
            if (actor.GetDefinition().Interactable)
            {
                // Phases 4 and above run at once, with no reach or active-state check.
                if (Phase >= 4)
                {
                    ProcessPhase();
                    return;
                }
                // Phases 0 to 3 act only within reach and while Active; a negative Phase falls
                // through to the return below without moving.
                if (Phase >= 0)
                {
                    if (map.Chunks.Locate(actor.Cell, map.GetCell(), MoveConfig.GetRange()))
                    {
                        if (ActiveState != ItemState.Active)
                        {
                            return;
                        }
                        ProcessPhase();
                        return;
                    }
                    // Out of reach, Locate turns the path into this controller's Position and a
                    // walk target, the actor turns toward that target, AutoFollow is switched off,
                    // and HasPendingMove is set only on this route.
                    Vector3 groupTarget;
                    int[] groupPath = AppContext.ChunkManager.FindPath(actor.Cell, AppContext.GetInstance().GetHost().ZoomLevel, MoveConfig.GetRange());
                    map.Chunks.Locate(groupPath, map.Position, out Position, out groupTarget);
                    AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref groupTarget);
                    SetCurrentPosition(groupTarget);
                    AppContext.GetInstance().GetHost().AutoFollow = false;
                    SetMotion(MotionKind.Walk, 0, true, -1);
                    HasPendingMove = true;
                }
                return;
            }

            // A non-interactable target within 5 means stopping; SetMotion is skipped when Neutral
            // is already the current motion.
            if (map.Chunks.Locate(actor.Cell, map.GetCell(), 5))
            {
                if (GetCurrentMotion() == MotionKind.Neutral)
                {
                    return;
                }
                SetMotion(MotionKind.Neutral, 0, true, -1);
                return;
            }
            // Beyond 5, the actor walks along a path found with the same reach of 5.
            Vector3 target;
            int[] path = AppContext.ChunkManager.FindPath(actor.Cell, AppContext.GetInstance().GetHost().ZoomLevel, 5);
            map.Chunks.Locate(path, map.Position, out Position, out target);
            AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref target);
            SetCurrentPosition(target);
            AppContext.GetInstance().GetHost().AutoFollow = false;
            SetMotion(MotionKind.Walk, 0, true, -1);
            return;
        }

        // Without push, an interactable actor is engaged: the Active state is switched on if
        // needed, then an attack starts within reach or a walk starts outside it.
        if (actor.GetDefinition().Interactable)
        {
            if (map.Chunks.Locate(actor.Cell, map.GetCell(), MoveConfig.GetRange()))
            {
                if (ActiveState != ItemState.Active)
                {
                    ToggleActiveState();
                }
                // An attack already in progress is left running rather than restarted.
                if (GetCurrentMotion() == MotionKind.Attack)
                {
                    return;
                }
                // A Ranged flag selects 4 as the attack's second argument instead of 0.
                if ((GetFlags() & ActorFlags.Ranged) != 0)
                {
                    SetMotion(MotionKind.Attack, 4, true, -1);
                    return;
                }
                SetMotion(MotionKind.Attack, 0, true, -1);
                return;
            }
            if (ActiveState != ItemState.Active)
            {
                ToggleActiveState();
            }
            Vector3 groupTarget;
            int[] groupPath = AppContext.ChunkManager.FindPath(actor.Cell, AppContext.GetInstance().GetHost().ZoomLevel, MoveConfig.GetRange());
            map.Chunks.Locate(groupPath, map.Position, out Position, out groupTarget);
            AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref groupTarget);
            SetCurrentPosition(groupTarget);
            AppContext.GetInstance().GetHost().AutoFollow = false;
            SetMotion(MotionKind.Walk, 0, true, -1);
            return;
        }

        // Same handling as the pushed non-interactable case: Neutral within 5, otherwise walk.
        if (map.Chunks.Locate(actor.Cell, map.GetCell(), 5))
        {
            if (GetCurrentMotion() == MotionKind.Neutral)
            {
                return;
            }
            SetMotion(MotionKind.Neutral, 0, true, -1);
            return;
        }
        Vector3 newPos;
        int[] newPath = AppContext.ChunkManager.FindPath(actor.Cell, AppContext.GetInstance().GetHost().ZoomLevel, 5);
        map.Chunks.Locate(newPath, map.Position, out Position, out newPos);
        AppContext.GetInstance().GetHost().ZoomLevel = GeometryUtil.GetAngleAroundY(ref newPos);
        SetCurrentPosition(newPos);
        AppContext.GetInstance().GetHost().AutoFollow = false;
        SetMotion(MotionKind.Walk, 0, true, -1);
    }

    /// <summary>
    /// Returns the default primary model unless the Primary flag is set; with the flag set, Slots
    /// must hold a primary item or the .Unit access throws NullReferenceException.
    /// </summary>
    public ItemTooltip GetPrimaryModel()
    {
        if ((GetFlags() & ActorFlags.Primary) == 0)
        {
            return DefaultSprites.PrimaryModel.Unit;
        }
        return Slots.GetPrimaryItem().Unit;
    }

    /// <summary>
    /// Same rule for the secondary model and the Secondary flag.
    /// </summary>
    public ItemTooltip GetSecondaryModel()
    {
        if ((GetFlags() & ActorFlags.Secondary) == 0)
        {
            return DefaultSprites.SecondaryModel.Unit;
        }
        return Slots.GetSecondaryItem().Unit;
    }

    /// <summary>
    /// Packs the current look into one number: the primary id in the low field, the secondary or
    /// default secondary id shifted left 8, and, while Active outside the EMOTION motion type, the
    /// right- and left-hand piece ids shifted left 17 and 28. Each id is rebased by subtraction
    /// first. Example: primary 54010 and equipped secondary 54020 give 10 + (20 &lt;&lt; 8) = 5130
    /// before any hand terms.
    /// </summary>
    public long ComputeStateCode()
    {
        long code = 0L;
        int primaryId = GetActiveRecord().GetVariant().GetSize();
        // Ids of 54500 and up continue from 128, so 54503 maps to 3 + 128 = 131.
        code += primaryId < 54500 ? primaryId - 54000 : primaryId - 54500 + 128;

        if ((GetFlags() & ActorFlags.Secondary) != 0)
        {
            int secondaryId = ((VariantPiece)Slots.GetSecondaryItem().Unit.Source).SelectCurrentVariant().GetSize();
            code += secondaryId < 54500 ? (secondaryId - 54000) << 8 : (secondaryId - 54500 + 128) << 8;
        }
        else
        {
            int defaultId = ((VariantPiece)DefaultSprites.SecondaryModel.Unit.Source).SelectCurrentVariant().GetSize();
            // Default secondary ids are rebased from 52000 with 256 added, or from 53000 with 384
            // added; 52005 gives 261, which shifted left 8 becomes 66816.
            code += defaultId < 53000 ? (defaultId - 52000 + 256) << 8 : (defaultId - 53000 + 256 + 128) << 8;
        }

        if (ActiveState == ItemState.Active && Binder.MotionType != Fendavio.Data.EnumMotionType.EMOTION)
        {
            CursorState rightHand = Slots.Get(PlacementScreen.SlotFlag.RightHand);
            ExtendedPiece rightPiece = rightHand != null ? rightHand.Unit.Source as ExtendedPiece : null;
            if (rightPiece != null)
            {
                int rightId = rightPiece.Mesh.GetSize();
                // The cast to long binds before the shift, so this term and the << 28 term below
                // are computed in 64-bit arithmetic rather than int.
                code += (long)(rightId - 55000) << 17;
            }
            CursorState leftHand = Slots.Get(PlacementScreen.SlotFlag.LeftHand);
            ExtendedPiece leftPiece = leftHand != null ? leftHand.Unit.Source as ExtendedPiece : null;
            if (leftPiece != null)
            {
                int leftId = leftPiece.Mesh.GetSize();
                code += (long)(leftId - 55000) << 28;
            }
        }
        return code;
    }

    /// <summary>
    /// Same flag choice as GetPrimaryModel, but returns the item source cast to VariantEntry, so a
    /// source of another type throws InvalidCastException.
    /// </summary>
    public VariantEntry GetActiveRecord()
    {
        if ((GetFlags() & ActorFlags.Primary) == 0)
        {
            return (VariantEntry)DefaultSprites.PrimaryModel.Unit.Source;
        }
        return (VariantEntry)Slots.GetPrimaryItem().Unit.Source;
    }

    /// <summary>
    /// Secondary counterpart, cast to VariantPiece.
    /// </summary>
    public VariantPiece GetSecondaryRecord()
    {
        if ((GetFlags() & ActorFlags.Secondary) == 0)
        {
            return (VariantPiece)DefaultSprites.SecondaryModel.Unit.Source;
        }
        return (VariantPiece)Slots.GetSecondaryItem().Unit.Source;
    }

    /// <summary>
    /// Swaps the rings in the session's slots, not in this controller's own Slots, then recentres
    /// the rings; a slot left empty by the swap is skipped.
    /// </summary>
    public void SwapSlots()
    {
        SlotMap sessionSlots = AppContext.GetInstance().GetSession().Slots;
        CursorState left = sessionSlots.GetLeftRing();
        sessionSlots.SetLeftRing(sessionSlots.GetRightRing());
        sessionSlots.SetRightRing(left);
        if (sessionSlots.GetLeftRing() != null)
        {
            // Each ring's bounds still describe its former slot, so it is recentred in the
            // rectangle of the slot it now occupies.
            CenterInSlot(PlacementScreen.SlotFlag.LeftRing, sessionSlots.GetLeftRing());
        }
        if (sessionSlots.GetRightRing() != null)
        {
            CenterInSlot(PlacementScreen.SlotFlag.RightRing, sessionSlots.GetRightRing());
        }
    }

    /// <summary>
    /// Refuses to flip the variant while the primary or secondary item does not carry every bit of
    /// EntryFlags.Both. It posts a chat message whose middle part depends on the session's current
    /// variant. The primary item is checked first, and at most one message is sent per call.
    /// </summary>
    public void Confirm()
    {
        if (Slots.GetPrimaryItem() != null && (Slots.GetPrimaryItem().Unit.Source.Owner & EntryFlags.Both) != EntryFlags.Both)
        {
            string setName = AppContext.GetInstance().GetSession().GetVariant() == ItemVariant.First
                ? StringDecoder.LookupString(-1118863082)
                : StringDecoder.LookupString(-1118863102);
            ChatMessage message = new ChatMessage(string.Concat(StringDecoder.LookupString(-1118862977), setName, StringDecoder.LookupString(-1118863076)), DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return;
        }
        if (Slots.GetSecondaryItem() != null && (Slots.GetSecondaryItem().Unit.Source.Owner & EntryFlags.Both) != EntryFlags.Both)
        {
            string setName = AppContext.GetInstance().GetSession().GetVariant() == ItemVariant.First
                ? StringDecoder.LookupString(-1118863082)
                : StringDecoder.LookupString(-1118863102);
            ChatMessage message = new ChatMessage(string.Concat(StringDecoder.LookupString(-1118862865), setName, StringDecoder.LookupString(-1118863076)), DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            return;
        }

        // Flips between the two item variants and refreshes the item list only while it is enabled.
        SetVariant(GetVariant() == ItemVariant.First ? ItemVariant.Second : ItemVariant.First);
        if (AppContext.Panels[PanelId.ItemList].IsEnabled())
        {
            AppContext.Panels[PanelId.ItemList].OnEnter();
        }
    }

    /// <summary>
    /// Checks run in this order: the item must carry an AnyPart bit; an already-equipped item may
    /// only trade rings; its owner bits must overlap the session variant; a two-handed or ranged
    /// item needs an empty off hand; a shield needs a main hand that is neither. Each refusal
    /// returns false, and all but the no-free-spot case log or post a message.
    /// </summary>
    public bool TryEquip(CursorState cursor, PlacementScreen.SlotFlag slot)
    {
        ActorFlags flags = cursor.Unit.Source.Flags;
        if ((flags & ActorFlags.AnyPart) == 0)
        {
            Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118862925), StringDecoder.LookupString(-1118862972), StringDecoder.LookupString(-1118863285), StringDecoder.LookupString(-1118863265), 1123);
            return false;
        }

        if (cursor.isEquipped)
        {
            // Only an item whose flags equal Ring exactly qualifies, and the trade is skipped only
            // when slot is the ring slot already holding this cursor; a left ring dropped on
            // RightRing, for example, trades places.
            if (flags == ActorFlags.Ring
                && (slot != PlacementScreen.SlotFlag.LeftRing || cursor != AppContext.GetInstance().GetSession().Slots.GetLeftRing())
                && (slot != PlacementScreen.SlotFlag.RightRing || cursor != AppContext.GetInstance().GetSession().Slots.GetRightRing()))
            {
                SwapSlots();
                return true;
            }
            Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118863127), StringDecoder.LookupString(-1118863110), StringDecoder.LookupString(-1118863285), StringDecoder.LookupString(-1118863265), 1146);
            return false;
        }

        PlacementScreen screen = AppContext.Panels[PanelId.Placement] as PlacementScreen;

        // Owner and the session variant are compared as bit masks; no shared bit refuses the
        // equip.
        if (((int)cursor.Unit.Source.Owner & (int)AppContext.GetInstance().GetSession().GetVariant()) == 0)
        {
            string setName = AppContext.GetInstance().GetSession().GetVariant() == ItemVariant.First
                ? StringDecoder.LookupString(-1118863102)
                : StringDecoder.LookupString(-1118863082);
            ChatMessage message = new ChatMessage(StringDecoder.LookupString(-1118863227) + setName + StringDecoder.LookupString(-1118859014), DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118862465), StringDecoder.LookupString(-1118862528), StringDecoder.LookupString(-1118863285), StringDecoder.LookupString(-1118863265), 1159);
            return false;
        }

        if ((flags & (ActorFlags.TwoHanded | ActorFlags.Ranged)) != 0 && AppContext.GetInstance().GetSession().Slots.GetOffHand() != null)
        {
            ChatMessage message = new ChatMessage(StringDecoder.LookupString(-1118862581), DateTime.Now);
            message.Sender = StringDecoder.LookupString(-1118846054);
            AppContext.GetInstance().GetHost().Overlays.Add(message);
            Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118862411), StringDecoder.LookupString(-1118862458), StringDecoder.LookupString(-1118863285), StringDecoder.LookupString(-1118863265), 1170);
            return false;
        }

        // This is exact equality, so an item carrying Shield plus other bits skips the main-hand
        // check.
        if (flags == ActorFlags.Shield)
        {
            CursorState mainHand = AppContext.GetInstance().GetSession().Slots.GetMainHand();
            bool blocked = mainHand != null && (mainHand.Unit.Source.Flags & (ActorFlags.TwoHanded | ActorFlags.Ranged)) != 0;
            if (blocked)
            {
                ChatMessage message = new ChatMessage(StringDecoder.LookupString(-1118862759), DateTime.Now);
                message.Sender = StringDecoder.LookupString(-1118846054);
                AppContext.GetInstance().GetHost().Overlays.Add(message);
                Logger.GetInstance().Write(Logger.LogLevel.Debug, StringDecoder.LookupString(-1118862645), StringDecoder.LookupString(-1118862628), StringDecoder.LookupString(-1118863285), StringDecoder.LookupString(-1118863265), 1181);
                return false;
            }
        }

        CursorState existing = AppContext.GetInstance().GetSession().Slots.Get(slot);
        if (existing != null)
        {
            // During a swap (the displaced item is the one now held) it is only unequipped.
            // Otherwise it must first fit on the placement screen, or the equip is aborted.
            if (AppContext.MainPanel.Mouse.IsSelecting())
            {
                TryUnequip(existing);
            }
            else
            {
                Point spot;
                CursorState.PlacementMode mode;
                if (screen.FindFreeSpot(existing, cursor, out spot, out mode))
                {
                    TryUnequip(existing);
                    screen.PlaceAt(existing, spot.X, spot.Y, mode, true, cursor);
                }
                else
                {
                    return false;
                }
            }
        }

        // The cursor is marked equipped with placement mode None before it is stored, which is
        // what later lets TryUnequip accept it.
        cursor.isEquipped = true;
        cursor.kind = CursorState.PlacementMode.None;
        AppContext.GetInstance().GetSession().Slots.Set(slot, cursor);
        // Equipped flags are OR-ed in here; TryUnequip clears them only when no other equipped
        // item, such as the second ring, still carries them.
        SetFlags(GetFlags() | cursor.Unit.Source.Flags);
        CenterInSlot(slot, cursor);
        return true;
    }

    /// <summary>
    /// Centres a sprite of CellSize times 32 pixels inside the slot rectangle, changing only X and
    /// Y. Example: a slot at X 100 that is 96 wide, with a sprite 2 cells wide, gives 100 + (96 -
    /// 64) / 2 = 116; integer division drops the half pixel when the difference is odd.
    /// </summary>
    public void CenterInSlot(PlacementScreen.SlotFlag slot, CursorState cursor)
    {
        Rectangle area = PlacementScreen.Layout.GetSlotRect(slot);
        cursor.bounds.X = area.X + (area.Width - cursor.Unit.Source.Sprite.CellSize.Width * 32) / 2;
        cursor.bounds.Y = area.Y + (area.Height - cursor.Unit.Source.Sprite.CellSize.Height * 32) / 2;
    }

    /// <summary>
    /// Returns false for an item not marked equipped. Otherwise it clears that item's slot and
    /// rebuilds the controller's flags: the removed item's bits are dropped, the bits of every item
    /// still in a slot are ORed back, and bits the removed item never carried are kept.
    /// </summary>
    public bool TryUnequip(CursorState cursor)
    {
        if (!cursor.isEquipped)
        {
            return false;
        }
        // Searches the session slots by reference. An equipped item found in no slot throws.
        foreach (KeyValuePair<PlacementScreen.SlotFlag, CursorState> pair in AppContext.GetInstance().GetSession().Slots)
        {
            if (cursor == pair.Value)
            {
                cursor.isEquipped = false;
                AppContext.GetInstance().GetSession().Slots.Set(pair.Key, null);
                ActorFlags worn = ActorFlags.None;
                foreach (KeyValuePair<PlacementScreen.SlotFlag, CursorState> other in AppContext.GetInstance().GetSession().Slots)
                {
                    // The slot map yields all eight keys, including empty slots with null values,
                    // so nulls are skipped here.
                    if (other.Value != null)
                    {
                        worn |= other.Value.Unit.Source.Flags;
                    }
                }
                SetFlags((GetFlags() & ~cursor.Unit.Source.Flags) | worn);
                return true;
            }
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Each controller gets its own pair built from the two default resource entries; the getters
    /// fall back to it when the Primary or Secondary flag is clear.
    /// </summary>
    public sealed class ModelPair
    {
        public CursorState SecondaryModel = new CursorState(new ItemTooltip(ResourceCache.Entries[MenuItem.DefaultSecondaryModelId]));
        public CursorState PrimaryModel = new CursorState(new ItemTooltip(ResourceCache.Entries[MenuItem.DefaultPrimaryModelId]));

        public ModelPair()
        {
        }
    }

    public sealed partial class MoveSettings
    {
        private SlotMap slots;
        public int Cursor;
        public int Limit;
        public int Offset;
        public int Count;
        /// <summary>
        /// Multiplier starts at 1 and each of the five range fields at 5.
        /// </summary>
        public int Multiplier = 1;
        public int UnarmedRange = 5;
        public int BladeRange = 5;
        public int BluntRange = 5;
        public int PolearmRange = 5;
        public int RangedRange = 5;

        public MoveSettings(SlotMap slots)
        {
            this.slots = slots;
        }
    }

    public sealed partial class SlotMap : IEnumerable<KeyValuePair<PlacementScreen.SlotFlag, CursorState>>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Holds eight fixed keys, each present from construction with a null value; GetEnumerator
        /// passes them straight through.
        /// </summary>
        private Dictionary<PlacementScreen.SlotFlag, CursorState> entries;

        public SlotMap()
        {
            // A capacity of 8 fits the eight keys added below without resizing.
            entries = new Dictionary<PlacementScreen.SlotFlag, CursorState>(8);
            entries.Add(PlacementScreen.SlotFlag.Neck, null);
            entries.Add(PlacementScreen.SlotFlag.Head, null);
            entries.Add(PlacementScreen.SlotFlag.RightHand, null);
            entries.Add(PlacementScreen.SlotFlag.LeftHand, null);
            entries.Add(PlacementScreen.SlotFlag.Body, null);
            entries.Add(PlacementScreen.SlotFlag.Waist, null);
            entries.Add(PlacementScreen.SlotFlag.RightRing, null);
            entries.Add(PlacementScreen.SlotFlag.LeftRing, null);
        }

        public IEnumerator<KeyValuePair<PlacementScreen.SlotFlag, CursorState>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }
}
