/*
 * Implements an element-stacking rule: a skill item, found by its id, tries to add one stack of
 * fire, water, wind or earth to a target item's tooltip. ResolveHit is the gate. It rejects with a
 * chat notice when the target has no element flags or the stack has reached its tier's cap.
 * RollEffect then rolls a chance that depends on tier and stack, growing the stack on success and
 * resetting it to zero on failure. TryGetDamage later reads the stack count and element to roll
 * for an effect id, so the stack count must stay within 0 to 7.
 */
using System;

internal sealed partial class CombatRules
{
	public CombatRules()
	{
	}

	/// <summary>
	/// Each tier mask ORs one tier's four element flags, so a single AND tells a skill's tier,
	/// which picks both its chance table and its cap in ResolveHit.
	/// </summary>
	private const CombatRules.SkillFlags FirstTierMask = CombatRules.SkillFlags.Fire1 | CombatRules.SkillFlags.Water1 | CombatRules.SkillFlags.Wind1 | CombatRules.SkillFlags.Earth1;

	private const CombatRules.SkillFlags SecondTierMask = CombatRules.SkillFlags.Fire2 | CombatRules.SkillFlags.Water2 | CombatRules.SkillFlags.Wind2 | CombatRules.SkillFlags.Earth2;

	private const CombatRules.SkillFlags ThirdTierMask = CombatRules.SkillFlags.Fire3 | CombatRules.SkillFlags.Water3 | CombatRules.SkillFlags.Wind3 | CombatRules.SkillFlags.Earth3;

	/// <summary>
	/// Base chance per stack count for TryGetDamage, scaled there by 0.8; index 0 is 0, so a
	/// tooltip with no stacks never rolls an effect.
	/// </summary>
	public static int[] ChargeSteps = new int[]{
		0,
		10,
		13,
		16,
		19,
		22,
		25,
		28
	};

	public static int[] ScaleLimits = new int[]{
		0,
		140,
		150,
		160,
		170,
		180,
		190,
		200
	};

	public static int[] RangeSteps = new int[]{
		0,
		10,
		25,
		40,
		55,
		70,
		85,
		100
	};

	/// <summary>
	/// Success chances in percent, indexed by the current stack count. Each table's length matches
	/// its tier's cap in ResolveHit (3, 5, 7), so a first-tier roll at stack 2 uses 80 and stack 3
	/// is never looked up.
	/// </summary>
	private static int[] firstTierChances = new int[]{
		100,
		90,
		80
	};

	private static int[] secondTierChances = new int[]{
		100,
		100,
		100,
		90,
		80
	};

	private static int[] thirdTierChances = new int[]{
		100,
		100,
		100,
		100,
		100,
		90,
		80
	};

	/// <summary>
	/// Effect ids returned by TryGetDamage, one per stack count 0 to 7 for each element; index 0
	/// holds 0.
	/// </summary>
	private static int[] fireEffects = new int[]{
		0,
		401,
		401,
		402,
		402,
		403,
		403,
		404
	};

	private static int[] waterEffects = new int[]{
		0,
		411,
		411,
		412,
		412,
		413,
		413,
		414
	};

	private static int[] windEffects = new int[]{
		0,
		421,
		421,
		422,
		422,
		423,
		423,
		424
	};

	private static int[] earthEffects = new int[]{
		0,
		431,
		431,
		432,
		432,
		433,
		433,
		434
	};

	/// <summary>
	/// Shared by RollEffect and TryGetDamage; Next(100) yields 0 to 99, so a chance of c succeeds
	/// in c out of 100 draws.
	/// </summary>
	private static Random random = new Random();

	/// <summary>
	/// Tests the bit groups 0–2, 4–6, 8–10 and 12–14 in that order and returns the element of the
	/// first that is set; flags with none of these bits, such as None, throw.
	/// </summary>
	public static DamageKind ClassOf(CombatRules.SkillFlags flags)
	{
		if (((int)flags & 7) > 0)
		{
			return DamageKind.Fire;
		}
		if (((int)flags & 112) > 0)
		{
			return DamageKind.Water;
		}
		if (((int)flags & 1792) > 0)
		{
			return DamageKind.Wind;
		}
		if (((int)flags & 28672) > 0)
		{
			return DamageKind.Earth;
		}
		throw new Exception();
	}

	/// <summary>
	/// Maps twelve consecutive ids to skill flags, three per element; any other id gives None,
	/// which ResolveHit treats as not a stacking skill.
	/// </summary>
	public static CombatRules.SkillFlags ToFlag(int id)
	{
		switch (id)
		{
			case 25624:
				return CombatRules.SkillFlags.Fire1;
			case 25625:
				return CombatRules.SkillFlags.Fire2;
			case 25626:
				return CombatRules.SkillFlags.Fire3;
			case 25627:
				return CombatRules.SkillFlags.Water1;
			case 25628:
				return CombatRules.SkillFlags.Water2;
			case 25629:
				return CombatRules.SkillFlags.Water3;
			case 25630:
				return CombatRules.SkillFlags.Wind1;
			case 25631:
				return CombatRules.SkillFlags.Wind2;
			case 25632:
				return CombatRules.SkillFlags.Wind3;
			case 25633:
				return CombatRules.SkillFlags.Earth1;
			case 25634:
				return CombatRules.SkillFlags.Earth2;
			case 25635:
				return CombatRules.SkillFlags.Earth3;
			default:
				return CombatRules.SkillFlags.None;
		}
	}

	/// <summary>
	/// Sets the stack without any cap check, then rebuilds the tooltip text.
	/// </summary>
	public static void SetState(ItemTooltip tooltip, DamageKind kind, int index)
	{
		tooltip.StackCount = index;
		tooltip.Element = kind;
		tooltip.BuildText();
	}

	/// <summary>
	/// Checks run in order: not a skill, target without element flags, then the same-element caps.
	/// </summary>
	public static CombatRules.ActionResult ResolveHit(ItemTooltip tooltip, ItemTooltip other)
	{
		CombatRules.SkillFlags flags = CombatRules.ToFlag(other.Source.Id);
		if (flags == CombatRules.SkillFlags.None)
		{
			return CombatRules.ActionResult.None;
		}
		if ((tooltip.Source.Flags & ActorFlags.ElementMask) == ActorFlags.None)
		{
			ChatMessage message = new ChatMessage(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845038)].GetText(), System.DateTime.Now);
			message.Sender = StringDecoder.LookupString(-1118846054);
			AppContext.GetInstance().GetHost().Overlays.Add(message);
			return CombatRules.ActionResult.Rejected;
		}
		// Caps apply only to the current element; another element is accepted because RollEffect
		// resets the stack first. Example: a second-tier skill at stack 4 passes, at stack 5 it is
		// rejected, and any tier is rejected at 7.
		if (CombatRules.ClassOf(flags) == tooltip.Element)
		{
			if (tooltip.StackCount >= 3 && (flags & FirstTierMask) != CombatRules.SkillFlags.None)
			{
				ChatMessage firstTierMessage = new ChatMessage(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845337)].GetText(), System.DateTime.Now);
				firstTierMessage.Sender = StringDecoder.LookupString(-1118846054);
				AppContext.GetInstance().GetHost().Overlays.Add(firstTierMessage);
				return CombatRules.ActionResult.Rejected;
			}
			if (tooltip.StackCount >= 5 && (flags & SecondTierMask) != CombatRules.SkillFlags.None)
			{
				ChatMessage secondTierMessage = new ChatMessage(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845332)].GetText(), System.DateTime.Now);
				secondTierMessage.Sender = StringDecoder.LookupString(-1118846054);
				AppContext.GetInstance().GetHost().Overlays.Add(secondTierMessage);
				return CombatRules.ActionResult.Rejected;
			}
			if (tooltip.StackCount >= 7)
			{
				ChatMessage limitMessage = new ChatMessage(AppContext.GetInstance().Localization.Entries[StringDecoder.LookupString(-1118845327)].GetText(), System.DateTime.Now);
				limitMessage.Sender = StringDecoder.LookupString(-1118846054);
				AppContext.GetInstance().GetHost().Overlays.Add(limitMessage);
				return CombatRules.ActionResult.Rejected;
			}
		}
		return CombatRules.ActionResult.Accepted;
	}

	/// <summary>
	/// Expects ResolveHit to have accepted the same skill, since the chance tables are only as long
	/// as the caps it enforces.
	/// </summary>
	public static CombatRules.ActionResult RollEffect(ItemTooltip tooltip, CombatRules.SkillFlags flags)
	{
		// Switching element starts a fresh stack, so the roll uses a stack-0 chance, which is 100
		// in every table.
		if (CombatRules.ClassOf(flags) != tooltip.Element)
		{
			tooltip.StackCount = 0;
		}
		// Stays 0 if no tier mask matches; Next(100) < 0 is never true, so such a call always
		// fails.
		int chance = 0;
		if ((flags & FirstTierMask) != CombatRules.SkillFlags.None)
		{
			chance = CombatRules.firstTierChances[tooltip.StackCount];
		}
		else if ((flags & SecondTierMask) != CombatRules.SkillFlags.None)
		{
			chance = CombatRules.secondTierChances[tooltip.StackCount];
		}
		else if ((flags & ThirdTierMask) != CombatRules.SkillFlags.None)
		{
			chance = CombatRules.thirdTierChances[tooltip.StackCount];
		}
		// Failure wipes the whole stack: a third-tier roll at stack 6 fails 20 times in 100 and
		// drops back to 0.
		if (CombatRules.random.Next(100) < chance)
		{
			tooltip.StackCount++;
			if (((int)flags & 7) > 0)
			{
				tooltip.Element = DamageKind.Fire;
			}
			else if (((int)flags & 112) > 0)
			{
				tooltip.Element = DamageKind.Water;
			}
			else if (((int)flags & 1792) > 0)
			{
				tooltip.Element = DamageKind.Wind;
			}
			else if (((int)flags & 28672) > 0)
			{
				tooltip.Element = DamageKind.Earth;
			}
			tooltip.BuildText();
			return CombatRules.ActionResult.Succeeded;
		}
		tooltip.StackCount = 0;
		tooltip.BuildText();
		return CombatRules.ActionResult.Failed;
	}

	/// <summary>
	/// Example: stack 3 gives 16 × 0.8 = 12.8, truncated to 12, so 12 draws in 100 succeed and a
	/// fire tooltip gets fireEffects[3].
	/// </summary>
	public static bool TryGetDamage(ItemTooltip tooltip, out int effect)
	{
		int chance = (int)(CombatRules.ChargeSteps[tooltip.StackCount] * 0.8f);
		if (CombatRules.random.Next(100) < chance)
		{
			// An unmatched element still returns true, with effect 0.
			switch (tooltip.Element)
			{
				case DamageKind.Fire:
					effect = CombatRules.fireEffects[tooltip.StackCount];
					break;
				case DamageKind.Water:
					effect = CombatRules.waterEffects[tooltip.StackCount];
					break;
				case DamageKind.Wind:
					effect = CombatRules.windEffects[tooltip.StackCount];
					break;
				case DamageKind.Earth:
					effect = CombatRules.earthEffects[tooltip.StackCount];
					break;
				default:
					effect = 0;
					break;
			}
			return true;
		}
		effect = 0;
		return false;
	}
}
