using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace AlreLia.Tests
{
    // Rule rejections post a chat notice whose text is a hidden string, so only the accepting
    // paths of ResolveHit are run here; rolls with a fixed outcome (100% chances) are used where the
    // rules allow it.
    [Collection("Session")]
    public class CombatTests
    {
        private static PlacedPiece Piece(EntryCategory category, int index)
        {
            return new PlacedPiece(((int)category << 8) + index, "piece", null, new SpriteSheetInfo(0, 0, new Size(1, 2)), null, EntryFlags.Both);
        }

        private static ItemTooltip Item(int id)
        {
            return new ItemTooltip(new PlacedPiece(id, "piece", null, new SpriteSheetInfo(0, 0, new Size(1, 1)), null, EntryFlags.Both));
        }

        private static CursorState Cursor(EntryCategory category, int index)
        {
            return new CursorState(new ItemTooltip(Piece(category, index)));
        }

        [Fact]
        public void SkillGemOnWeaponIsAcceptedRolledAndStacked()
        {
            ItemTooltip sword = new ItemTooltip(Piece(EntryCategory.Bomb, 1));
            ItemTooltip fireGem = Item(25624);

            Assert.Equal(CombatRules.ActionResult.Accepted, CombatRules.ResolveHit(sword, fireGem));
            // A first-tier skill on an empty item always succeeds (100%).
            Assert.Equal(CombatRules.ActionResult.Succeeded, CombatRules.RollEffect(sword, CombatRules.ToFlag(fireGem.Source.Id)));
            Assert.Equal(DamageKind.Fire, sword.Element);
            Assert.Equal(1, sword.StackCount);

            // Another element is accepted whatever the stack count, and rolling it starts the count
            // over from 0 (where the first-tier chance is again 100%).
            CombatRules.SetState(sword, DamageKind.Water, 6);
            Assert.Equal(CombatRules.ActionResult.Accepted, CombatRules.ResolveHit(sword, fireGem));
            Assert.Equal(CombatRules.ActionResult.Succeeded, CombatRules.RollEffect(sword, CombatRules.SkillFlags.Fire1));
            Assert.Equal(DamageKind.Fire, sword.Element);
            Assert.Equal(1, sword.StackCount);
        }

        [Fact]
        public void SkillIdsMapToElementsAndTiers()
        {
            Assert.Equal(CombatRules.SkillFlags.Water2, CombatRules.ToFlag(25628));
            Assert.Equal(DamageKind.Water, CombatRules.ClassOf(CombatRules.SkillFlags.Water2));
            Assert.Equal(DamageKind.Earth, CombatRules.ClassOf(CombatRules.ToFlag(25635)));
            Assert.Equal(CombatRules.ActionResult.None, CombatRules.ResolveHit(new ItemTooltip(Piece(EntryCategory.Bomb, 1)), Item(25616)));
            Assert.Throws<System.Exception>(() => CombatRules.ClassOf(CombatRules.SkillFlags.None));
        }

        [Fact]
        public void StoneOnWeaponIsAcceptedAndRaisesTheLevel()
        {
            ItemTooltip sword = new ItemTooltip(Piece(EntryCategory.Bomb, 1));
            ItemTooltip lowStone = Item(25616);
            HitResolver.PieceFlagMask mask = HitResolver.FlagFromCode(lowStone.Source.Id);

            // The drop targets tell stones from other pieces with this mask.
            Assert.NotEqual(HitResolver.PieceFlagMask.None, mask & HitResolver.PieceFlagMask.Restricted);
            Assert.Equal(HitResolver.PieceFlagResult.Accepted, HitResolver.ResolveHit(sword, lowStone));
            Assert.Equal(HitResolver.PieceFlagResult.RaisedOne, HitResolver.RollOutcome(sword, mask));
            Assert.Equal(1, sword.LevelOffset);
            Assert.Equal(HitResolver.PieceFlagResult.None, HitResolver.ResolveHit(sword, Item(25624)));
        }

        [Fact]
        public void HighStoneAtTopLevelsRaisesOrConsumesWithoutLowering()
        {
            for (int i = 0; i < 50; i++)
            {
                ItemTooltip armor = new ItemTooltip(Piece(EntryCategory.Attack, 1));
                HitResolver.SetStage(armor, 9);
                HitResolver.PieceFlagResult result = HitResolver.RollOutcome(armor, HitResolver.PieceFlagMask.ArmorHigh);
                // Consumed is the result the confirm dialog removes the item on.
                if (result == HitResolver.PieceFlagResult.Consumed)
                {
                    Assert.Equal(9, armor.LevelOffset);
                }
                else
                {
                    Assert.Equal(HitResolver.PieceFlagResult.RaisedOne, result);
                    Assert.Equal(10, armor.LevelOffset);
                }
            }
        }

        [Fact]
        public void StoneShowsTheLevelBonusOfTheWeaponOrArmourTableOnTheLabel()
        {
            ItemTooltip sword = new ItemTooltip(Piece(EntryCategory.Bomb, 1));
            ItemTooltip armor = new ItemTooltip(Piece(EntryCategory.Attack, 1));

            HitResolver.RollOutcome(sword, HitResolver.PieceFlagMask.WeaponLow);
            HitResolver.RollOutcome(armor, HitResolver.PieceFlagMask.ArmorLow);

            // Level 1 reads 2 from WeaponLevelBonuses for a weapon and 1 from ArmorLevelBonuses for armour.
            Assert.Equal("+2", sword.Description);
            Assert.Equal("+1", armor.Description);
        }

        private static MovementController NewSession()
        {
            ResourceCache.Entries = new Dictionary<int, PlacedPiece>();
            ResourceCache.Entries[MenuItem.DefaultSecondaryModelId] = Piece(EntryCategory.Capture, 0xFF);
            ResourceCache.Entries[MenuItem.DefaultPrimaryModelId] = Piece(EntryCategory.Attack, 0xFF);
            MovementController session = new MovementController(null, null);
            AppContext.GetInstance().SetSession(session);
            AppContext.Panels[PanelId.Placement] = null;
            return session;
        }

        [Fact]
        public void EquipUnequipAndSwapGoThroughTheSessionSlots()
        {
            MovementController session = NewSession();
            CursorState sword = Cursor(EntryCategory.Bomb, 1);
            CursorState shield = Cursor(EntryCategory.Die, 1);

            Assert.True(session.TryEquip(sword, PlacementScreen.SlotForFlag(sword.Unit.Source.Flags)));
            Assert.True(session.TryEquip(shield, PlacementScreen.SlotForFlag(shield.Unit.Source.Flags)));
            Assert.Same(sword, session.Slots.GetMainHand());
            Assert.Same(shield, session.Slots.GetOffHand());
            Assert.Equal(ActorFlags.Blade | ActorFlags.Shield, session.GetFlags());

            Assert.True(session.TryUnequip(sword));
            Assert.Null(session.Slots.GetMainHand());
            Assert.False(sword.isEquipped);
            Assert.Equal(ActorFlags.Shield, session.GetFlags());
            Assert.False(session.TryUnequip(sword));

            CursorState first = Cursor(EntryCategory.Move, 1);
            CursorState second = Cursor(EntryCategory.Move, 2);
            Assert.True(session.TryEquip(first, PlacementScreen.SlotFlag.BottomLeft));
            Assert.True(session.TryEquip(second, PlacementScreen.SlotFlag.BottomRight));
            session.SwapSlots();
            Assert.Same(second, session.Slots.GetRightRing());
            Assert.Same(first, session.Slots.GetLeftRing());
            Assert.Equal(PlacementScreen.Layout.GetSlotRect(PlacementScreen.SlotFlag.LeftRing).X + (PlacementScreen.Layout.GetSlotRect(PlacementScreen.SlotFlag.LeftRing).Width - 32) / 2, first.bounds.X);

            // One ring off: the other still sets the ring flag.
            Assert.True(session.TryUnequip(first));
            Assert.Equal(ActorFlags.Shield | ActorFlags.Ring, session.GetFlags());
            // The worn ring dropped on the empty other ring slot moves there.
            Assert.True(session.TryEquip(second, PlacementScreen.SlotFlag.LeftRing));
            Assert.Same(second, session.Slots.GetLeftRing());
            Assert.Null(session.Slots.GetRightRing());
            Assert.True(session.TryUnequip(second));
            Assert.Equal(ActorFlags.Shield, session.GetFlags());
        }

        [Fact]
        public void PhasesPlayTheirSkillMotions()
        {
            MovementController session = NewSession();

            // Phase 0 needs an active state, a target and a main-hand item: none here.
            session.Phase = 0;
            session.ProcessPhase();
            Assert.False(session.Binder.IsBound());

            session.Phase = 4;
            session.ProcessPhase();
            Assert.True(session.Binder.IsBound());
            Assert.Equal(MotionController.MotionKind.Skill, session.GetCurrentMotion());
            Assert.Equal(6, session.Binder.MotionId);
        }
    }
}
