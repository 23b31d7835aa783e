/*
 * Turns resource ids and names into file paths. ResolveIndexedPath formats an integer id with a
 * number format chosen by kind and appends a kind-specific suffix, and ResolveSuffixedPath appends
 * the texture suffix to a name. Both then hand the name to TryResolvePath, which picks a language
 * directory or the common data directory from AppContext's key sets. The loaders call
 * TryResolvePath directly with a fixed name, while SectionReader goes through ResolveIndexedPath.
 * BuildNameCode separately builds a name from a category id and a file number.
 */
using System;
using System.ComponentModel;
using static Fendavio.Utl;


internal sealed partial class ResourcePathResolver {
	/// <summary>
	/// Collision and one other kind use their own number formats, and the rest share one. An
	/// unlisted kind throws InvalidEnumArgumentException before any lookup is made. The return
	/// value and filePath come straight from TryResolvePath.
	/// </summary>
	public static bool ResolveIndexedPath(int integerID, PathKind type, out string filePath) {
		string fileName = string.Empty;
		switch (type) {
		case PathKind.Zone:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834310);
			break;
		case PathKind.Model:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834353);
			break;
		case PathKind.Animation:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118841631);
			break;
		case PathKind.モーションファイルだけ検証MTN:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842525)) + StringDecoder.LookupString(-1118834348);
			break;
		case PathKind.Collision:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118840505)) + StringDecoder.LookupString(-1118834343);
			break;
		case PathKind.Section:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834386);
			break;
		case PathKind.Sound:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118834381);
			break;
		case PathKind.Material:
			fileName = integerID.ToString(StringDecoder.LookupString(-1118842173)) + StringDecoder.LookupString(-1118841063);
			break;
		default:
			throw new InvalidEnumArgumentException();
		}
		return TryResolvePath(fileName, out filePath);
	}

	/// <summary>
	/// Only Texture is accepted, and its suffix is appended to the local parameter, so the caller's
	/// string stays unchanged. Any other kind throws InvalidEnumArgumentException.
	/// </summary>
	public static bool ResolveSuffixedPath(string fileName, PathKind type, out string filePath) {
		if (type == PathKind.Texture) {
			fileName += StringDecoder.LookupString(-1118834376);
		} else {
			throw new InvalidEnumArgumentException();
		}
		return TryResolvePath(fileName, out filePath);
	}

	/// <summary>
	/// A language-specific directory wins only when the current language matches and that
	/// language's key set holds the name; otherwise the common key set is tried. Returns false
	/// with a null path when nothing matches.
	/// </summary>
	public static bool TryResolvePath(string fileName, out string filePath) {
		if (AppContext.GetInstance().GetState().Language == StringDecoder.LookupString(-1118842518) && AppContext.ActiveKeys.ContainsKey(fileName)) {
			filePath = StringDecoder.LookupString(-1118839440) + fileName;
		} else if (AppContext.GetInstance().GetState().Language == StringDecoder.LookupString(-1118845052) && AppContext.ExpandedKeys.ContainsKey(fileName)) {
			filePath = StringDecoder.LookupString(-1118839469) + fileName;
		} else if (AppContext.GetInstance().GetState().Language == StringDecoder.LookupString(-1118845045) && AppContext.VisibleKeys.ContainsKey(fileName)) {
			filePath = StringDecoder.LookupString(-1118839498) + fileName;
		} else if (AppContext.EnabledKeys.ContainsKey(fileName)) {
			filePath = AppContext.DataDirectory + fileName;
		} else {
			filePath = null;
		}
		if (filePath != null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Known categories map to a fixed prefix followed by fileNumber + 1 in a shared number format,
	/// so fileNumber 0 is written as 1. Unknown categories concatenate categoryID and fileNumber,
	/// each in a second format, with no increment.
	/// </summary>
	public static string BuildNameCode(int categoryID, int fileNumber) {
		string text = string.Empty;
		switch (categoryID) {
		case 0:
			text = StringDecoder.LookupString(-1118841219) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 10:
			text = StringDecoder.LookupString(-1118841276) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 11:
			text = StringDecoder.LookupString(-1118841269) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 30:
			// In category 30 the value 255 gives a fixed name rather than the prefix plus 256.
			text = ((fileNumber != 255) ? (StringDecoder.LookupString(-1118840874) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505))) : StringDecoder.LookupString(-1118840480));
			break;
		case 31:
			text = StringDecoder.LookupString(-1118840866) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 32:
			text = StringDecoder.LookupString(-1118840923) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 33:
			text = StringDecoder.LookupString(-1118840916) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 35:
			text = StringDecoder.LookupString(-1118841233) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 36:
			text = StringDecoder.LookupString(-1118841226) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 37:
			text = StringDecoder.LookupString(-1118840936) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 40:
			text = StringDecoder.LookupString(-1118840908) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 50:
			text = StringDecoder.LookupString(-1118840901) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 60:
			text = StringDecoder.LookupString(-1118840958) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 70:
			text = StringDecoder.LookupString(-1118840951) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 80:
			text = StringDecoder.LookupString(-1118840943) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 100:
			text = StringDecoder.LookupString(-1118841262) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		case 101:
			text = StringDecoder.LookupString(-1118841255) + (fileNumber + 1).ToString(StringDecoder.LookupString(-1118840505));
			break;
		default:
			// Here fileNumber is used as given, so category 12 with fileNumber 4 formats 12 and 4,
			// not 5.
			text = categoryID.ToString(StringDecoder.LookupString(-1118842046)) + fileNumber.ToString(StringDecoder.LookupString(-1118842046));
			break;
		}
		return text;
	}
}
