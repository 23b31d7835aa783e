using System;

internal sealed partial class CombatRules
{
	/// <summary>
	/// Element skills, three tiers per element; each element takes one group of bits (7, 112,
	/// 1792 and 28672), which ClassOf reads.
	/// </summary>
	[Flags]
	public enum SkillFlags
	{
		None = 0,
		Fire1 = 1,
		Fire2 = 2,
		Fire3 = 4,
		Water1 = 16,
		Water2 = 32,
		Water3 = 64,
		Wind1 = 256,
		Wind2 = 512,
		Wind3 = 1024,
		Earth1 = 4096,
		Earth2 = 8192,
		Earth3 = 16384,
	}

	/// <summary>
	/// ResolveHit answers None (not a skill), Rejected or Accepted; RollEffect answers Succeeded
	/// or Failed.
	/// </summary>
	public enum ActionResult
	{
		None,
		Rejected,
		Accepted,
		Succeeded,
		Failed,
	}
}
