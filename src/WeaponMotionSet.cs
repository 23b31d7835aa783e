/*
 * Holds a character's animations: one motion set for each of the seven weapon types built in the
 * constructor, plus emotion animations keyed by slot number. TryGetMotion sends EMOTION lookups to
 * the emotion table and every other motion type to the set for the given weapon. Emotion animation
 * ids are characterId + 1500 + an offset, and emotionSlots turns each offset into the key the
 * animation is stored under.
 */
using Fendavio;
using Fendavio.Data;
using System;
using System.Collections.Generic;

public sealed class WeaponMotionSet
{
	/// <summary>
	/// TryGetMotion indexes this directly, so a weapon type outside the constructor's seven throws
	/// KeyNotFoundException there.
	/// </summary>
	private readonly Dictionary<EnumWeaponType, Holder> motionSets;

	private readonly Dictionary<int, Animation> emotions;

	private readonly int characterId;

	private static readonly int[] emotionSlots;

	public WeaponMotionSet(int characterId)
	{
		this.characterId = characterId;
		this.motionSets = new Dictionary<EnumWeaponType, Holder>();
		this.motionSets.Add(EnumWeaponType.PEACE, new Holder.MotionSetBuilder(characterId, EnumWeaponType.PEACE).Build());
		this.motionSets.Add(EnumWeaponType.FIST, new Holder.MotionSetBuilder(characterId, EnumWeaponType.FIST).Build());
		this.motionSets.Add(EnumWeaponType.SWORD, new Holder.MotionSetBuilder(characterId, EnumWeaponType.SWORD).Build());
		this.motionSets.Add(EnumWeaponType.AXE, new Holder.MotionSetBuilder(characterId, EnumWeaponType.AXE).Build());
		this.motionSets.Add(EnumWeaponType.SPEAR, new Holder.MotionSetBuilder(characterId, EnumWeaponType.SPEAR).Build());
		this.motionSets.Add(EnumWeaponType.GLOVE1, new Holder.MotionSetBuilder(characterId, EnumWeaponType.GLOVE1).Build());
		this.motionSets.Add(EnumWeaponType.GLOVE2, new Holder.MotionSetBuilder(characterId, EnumWeaponType.GLOVE2).Build());
		this.emotions = new Dictionary<int, Animation>();
		this.LoadEmotions();
	}

	/// <summary>
	/// Maps load offsets 0-26 to emotion keys: 0-4 stay the same, 5 becomes 23, 6-20 become 5-19,
	/// and 21-26 become 24, 25, 21, 22, 26 and 27. No offset maps to 20, which leaves that key for
	/// the extra animation and keeps every Add unique.
	/// </summary>
	static WeaponMotionSet()
	{
		int[] array = new int[28];
		for (int i = 0; i < 5; i++)
		{
			array[i] = i;
		}
		array[5] = 23;
		for (int i = 6; i < 21; i++)
		{
			array[i] = i - 1;
		}
		array[21] = 24;
		array[22] = 25;
		array[23] = 21;
		array[24] = 22;
		array[25] = 26;
		array[26] = 27;
		WeaponMotionSet.emotionSlots = array;
	}

	private void LoadEmotions()
	{
		for (int i = 0; i < 27; i++)
		{
			// For example, offset 5 loads id characterId + 1505 and stores it under key 23.
			int animationId = this.characterId + 1500 + i;
			// Ids absent from MeshParts are skipped without logging, and a load that throws is
			// logged and skipped, so the emotion table can have gaps.
			if (Levels.GetInstance().MeshParts.ContainsKey(animationId))
			{
				Animation animation = null;
				try
				{
					animation = AnimationLoader.LoadAnimation(animationId);
				}
				catch (Exception)
				{
					Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118840673), string.Format(StringDecoder.LookupString(-1118840352), animationId), StringDecoder.LookupString(-1118839968), StringDecoder.LookupString(-1118840385), 468);
					continue;
				}
				this.emotions.Add(WeaponMotionSet.emotionSlots[i], animation);
			}
		}
		// Offset 37 lies outside the slot table and is stored under key 20 directly.
		int extraAnimationId = this.characterId + 1500 + 37;
		if (Levels.GetInstance().MeshParts.ContainsKey(extraAnimationId))
		{
			Animation extraAnimation = null;
			try
			{
				extraAnimation = AnimationLoader.LoadAnimation(extraAnimationId);
			}
			catch (Exception)
			{
				Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118840673), string.Format(StringDecoder.LookupString(-1118840352), extraAnimationId), StringDecoder.LookupString(-1118839968), StringDecoder.LookupString(-1118840385), 487);
				// As in the loop above, a failed load leaves key 20 absent.
				return;
			}
			this.emotions.Add(20, extraAnimation);
		}
	}

	public bool TryGetMotion(EnumWeaponType weaponType, EnumMotionType motionType, int motionId, out Animation animation)
	{
		if (motionType != EnumMotionType.EMOTION)
		{
			return this.motionSets[weaponType].TryGetAnimation(motionType, motionId, out animation);
		}
		return this.emotions.TryGetValue(motionId, out animation);
	}

	public bool TryGetAnyMotion(out Animation animation)
	{
		// Returns after the first entry the enumeration yields, true whatever GetFirstMotion
		// produced; false is reached only for an empty dictionary, and the constructor never
		// leaves it empty.
		foreach (var entry in this.motionSets)
		{
			EnumMotionType motionType;
			int motionId;
			entry.Value.GetFirstMotion(out animation, out motionType, out motionId);
			return true;
		}
		animation = null;
		return false;
	}

	internal string[] BuildDebugNames()
	{
		List<string> list = new List<string>();
		// Weapon motion names come first, one line per name per weapon, followed by one line per
		// emotion key.
		foreach (KeyValuePair<EnumWeaponType, Holder> current in this.motionSets)
		{
			string[] array = current.Value.GetMotionNames();
			for (int i = 0; i < array.Length; i++)
			{
				list.Add(string.Format(StringDecoder.LookupString(-1118840737), current.Key.ToString(), array[i]));
			}
		}
		foreach (KeyValuePair<int, Animation> current2 in this.emotions)
		{
			list.Add(string.Format(StringDecoder.LookupString(-1118839944), current2.Key.ToString()));
		}
		return list.ToArray();
	}
}
