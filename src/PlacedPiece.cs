/*
 * Defines pieces identified by an integer id: the bits above the low byte give an EntryCategory
 * and the low byte gives an index. ParseCode turns a text code into such an id, and FormatCode
 * turns an id back into a code, using the same looked-up prefix string for each category. Each
 * piece works out its ActorFlags from its id's category once, in the constructor. Subclasses add
 * either an extra projection set or four alternate meshes chosen by variant and slot.
 */
using System;
using OpenTK;

public class PlacedPiece :IdentifiedItem {
	public readonly ConfigSnapshot Shape;
	public readonly SpriteSheetInfo Sprite;
	public readonly EntryFlags Owner;
	public readonly ActorFlags Flags;

	public PlacedPiece(int id, string code, MeshData mesh, SpriteSheetInfo sprite
		, ConfigSnapshot shape, EntryFlags owner)
		:base(id, code, mesh) {
		this.Shape = shape;
		this.Sprite = sprite;
		this.Owner = owner;
		// Flags is fixed when the piece is built, so it depends only on the id and never changes
		// afterwards.
		this.Flags = this.FlagsFor(this.TypeOf(id));
	}

	public static int DefaultKey = 0xf009;

	/// <summary>
	/// The name is looked up in the localized item names by Id, so an entry must exist for this
	/// piece's id.
	/// </summary>
	public override string GetName() { return AppContext.GetInstance().Localization.ItemNames[this.Id].GetText(); }

	public override string ToString() { return this.Id.ToString(StringDecoder.LookupString(-1118840848)); }

	public string GetCode() { return FormatCode(this.Id); }

	/// <summary>
	/// Several categories share one flag: Stand and Walk both give Stand, and all three attack
	/// categories give Attack. Any category not listed gives None.
	/// </summary>
	public ActorFlags FlagsFor(EntryCategory type) {
		switch (type) {
		case EntryCategory.Stand:
		case EntryCategory.Walk: return ActorFlags.Stand;
		case EntryCategory.Sleep: return ActorFlags.Sleep;
		case EntryCategory.Attack:
		case EntryCategory.Attack2:
		case EntryCategory.Attack3: return ActorFlags.Attack;
		case EntryCategory.Capture: return ActorFlags.Capture;
		case EntryCategory.Move2: return ActorFlags.Move2;
		case EntryCategory.Move3: return ActorFlags.Move3;
		case EntryCategory.Move: return ActorFlags.Move;
		case EntryCategory.Die: return ActorFlags.Die;
		case EntryCategory.Bomb: return ActorFlags.Bomb;
		case EntryCategory.StartEnd: return ActorFlags.StartEnd;
		case EntryCategory.Current: return ActorFlags.Current;
		case EntryCategory.StartEnd2: return ActorFlags.StartEnd2;
		case EntryCategory.Special: return ActorFlags.Special;
		case EntryCategory.Special2: return ActorFlags.Special2;
		default: return ActorFlags.None;
		}
	}

	/// <summary>
	/// The category is everything above the low byte; for example, id 772 gives category 3.
	/// </summary>
	public EntryCategory TypeOf(int id) { return (EntryCategory)(id >> 8); }

	public static int ParseCode(string s) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (char ch in s) {
			// The prefix is the run of leading characters found in a looked-up character set,
			// ending at the first character that is not in it.
			if (StringDecoder.LookupString(-1118840889).IndexOf(ch) < 0) { break; }
			sb.Append(ch);
		}
		string prefix = sb.ToString();

		EntryCategory type;

		// Each recognised prefix maps to one category, and these prefixes are the same strings
		// FormatCode writes out.
		if (prefix == StringDecoder.LookupString(-1118840874)) { type = EntryCategory.Attack; }
		else if (prefix == StringDecoder.LookupString(-1118840866)) { type = EntryCategory.Attack2; }
		else if (prefix == StringDecoder.LookupString(-1118840923)) { type = EntryCategory.Attack3; }
		else if (prefix == StringDecoder.LookupString(-1118840916)) { type = EntryCategory.Capture; }
		else if (prefix == StringDecoder.LookupString(-1118840908)) { type = EntryCategory.Die; }
		else if (prefix == StringDecoder.LookupString(-1118840901)) { type = EntryCategory.Bomb; }
		else if (prefix == StringDecoder.LookupString(-1118840958)) { type = EntryCategory.StartEnd; }
		else if (prefix == StringDecoder.LookupString(-1118840951)) { type = EntryCategory.Current; }
		else if (prefix == StringDecoder.LookupString(-1118840943)) { type = EntryCategory.StartEnd2; }
		else if (prefix == StringDecoder.LookupString(-1118840936)) { type = EntryCategory.Move; }
		else if (prefix == StringDecoder.LookupString(-1118841233)) { type = EntryCategory.Move2; }
		else if (prefix == StringDecoder.LookupString(-1118841226)) { type = EntryCategory.Move3; }
		else if (prefix == StringDecoder.LookupString(-1118841219)) { type = EntryCategory.Stand; }
		else if (prefix == StringDecoder.LookupString(-1118841276)) { type = EntryCategory.Walk; }
		else if (prefix == StringDecoder.LookupString(-1118841269)) { type = EntryCategory.Sleep; }
		else if (prefix == StringDecoder.LookupString(-1118841262)) { type = EntryCategory.Special; }
		else if (prefix == StringDecoder.LookupString(-1118841255)) { type = EntryCategory.Special2; }
		else {
			// An unrecognised prefix is logged as an error together with the input, and then
			// ArgumentException is thrown.
			Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118841312)
				, string.Format(StringDecoder.LookupString(-1118841295), s)
				, StringDecoder.LookupString(-1118841100), StringDecoder.LookupString(-1118841138), 256);
			throw new ArgumentException();
		}
		int strLen = s.Length;
		int index;
		// The index comes from the last two characters whatever the prefix length, so an input
		// shorter than two characters makes Substring throw.
		int.TryParse(s.Substring(strLen - 2, 2), out index);
		// The text index is one-based and the stored index is zero-based; for example, category 3
		// with suffix 05 gives (3 << 8) + 4 = 772.
		return ((int)type << 8) + (index - 1);
	}

	public static string FormatCode(int id) {
		string prefix;
		EntryCategory category = (EntryCategory)(id >> 8);
		// The low byte holds the zero-based index, which is written out below as one-based.
		int index = id & 255;

		switch (category) {
		case EntryCategory.Stand: prefix = StringDecoder.LookupString(-1118841219); break;
		case EntryCategory.Walk: prefix = StringDecoder.LookupString(-1118841276); break;
		case EntryCategory.Sleep: prefix = StringDecoder.LookupString(-1118841269); break;
		case EntryCategory.Attack:
			// An Attack id whose low byte is 255 returns a fixed string instead of a prefix
			// followed by a number.
			if (index == 255) { return StringDecoder.LookupString(-1118840480); }
			prefix = StringDecoder.LookupString(-1118840874); break;
		case EntryCategory.Attack2: prefix = StringDecoder.LookupString(-1118840866); break;
		case EntryCategory.Attack3: prefix = StringDecoder.LookupString(-1118840923); break;
		case EntryCategory.Capture: prefix = StringDecoder.LookupString(-1118840916); break;
		case EntryCategory.Move2: prefix = StringDecoder.LookupString(-1118841233); break;
		case EntryCategory.Move3: prefix = StringDecoder.LookupString(-1118841226); break;
		case EntryCategory.Move: prefix = StringDecoder.LookupString(-1118840936); break;
		case EntryCategory.Die: prefix = StringDecoder.LookupString(-1118840908); break;
		case EntryCategory.Bomb: prefix = StringDecoder.LookupString(-1118840901); break;
		case EntryCategory.StartEnd: prefix = StringDecoder.LookupString(-1118840958); break;
		case EntryCategory.Current: prefix = StringDecoder.LookupString(-1118840951); break;
		case EntryCategory.StartEnd2: prefix = StringDecoder.LookupString(-1118840943); break;
		case EntryCategory.Special: prefix = StringDecoder.LookupString(-1118841262); break;
		case EntryCategory.Special2: prefix = StringDecoder.LookupString(-1118841255); break;
		// A category with no prefix is logged and throws ArgumentException, as ParseCode does.
		default:
			Logger.GetInstance().Write(Logger.LogLevel.Error, StringDecoder.LookupString(-1118840458)
				, string.Format(string.Format(StringDecoder.LookupString(-1118841295), (object)id))
				, StringDecoder.LookupString(-1118841100), StringDecoder.LookupString(-1118841138), 333);
			throw new ArgumentException();

		}

		// Continuing the example, id 772 gives index 4, which is formatted as 5 with the looked-up
		// format.
		string suffix = (index + 1).ToString(StringDecoder.LookupString(-1118840505));
		return prefix + suffix;

	}
}

/// <summary>
/// Adds a view and projection set to the base piece and changes nothing else.
/// </summary>
public sealed class ExtendedPiece :PlacedPiece {
	public readonly ViewProjectionSet Extra;

	public ExtendedPiece(int id, string code, MeshData mesh, SpriteSheetInfo sprite
		, ConfigSnapshot shape, EntryFlags owner, ViewProjectionSet extra)
		:base(id, code, mesh, sprite, shape, owner) {
		this.Extra = extra;
	}
}

public sealed class VariantPiece :PlacedPiece {
	private readonly MeshData alternatePrimary;
	private readonly MeshData alternateSecondary;
	private readonly MeshData defaultPrimary;
	private readonly MeshData defaultSecondary;

	public VariantPiece(int id, string code, MeshData mesh, SpriteSheetInfo sprite
		, ConfigSnapshot shape, EntryFlags owner
		, MeshData _alternatePrimary, MeshData _alternateSecondary
		, MeshData _defaultPrimary, MeshData _defaultSecondary)
		:base(id, code, mesh, sprite, shape, owner) {
		this.alternatePrimary = _alternatePrimary;
		this.alternateSecondary = _alternateSecondary;
		this.defaultPrimary = _defaultPrimary;
		this.defaultSecondary = _defaultSecondary;
	}

	/// <summary>
	/// Only the Alternate variant picks the alternate meshes; every other variant picks the
	/// defaults. Likewise, any slot other than Primary picks the secondary mesh.
	/// </summary>
	public MeshData SelectVariant(ItemVariant variant, SlotIndex slot) {
		if (variant == ItemVariant.Alternate) {
			if (slot == SlotIndex.Primary) { return this.alternatePrimary; }
			return this.alternateSecondary;
		}
		if (slot == SlotIndex.Primary) { return this.defaultPrimary; }
		return this.defaultSecondary;
	}

	public MeshData SelectCurrentVariant() {
		// Uses the current session's variant and always the Primary slot.
		return this.SelectVariant(AppContext.GetInstance().GetSession().GetVariant(), SlotIndex.Primary);
	}
}

public sealed class BasicPiece :PlacedPiece {
	public BasicPiece(int id, string code, MeshData mesh, SpriteSheetInfo sprite
		, ConfigSnapshot shape, EntryFlags owner)
		:base(id, code, mesh, sprite, shape, owner) {
	}
}
