/*
 * Turns numeric ids, names and event sources into UI commands and applies them to the app's
 * panels, and also handles map warps and a line-based settings console. The public senders format
 * a code as text and pass it through Dispatch to ResolveCommand. ResolveCommand builds a
 * CommandInfo from the static lookup tables and the player's stats, and SendCommand hands it to
 * ApplyCommand to switch panels. ResolveCommand reads and sets the ItemPlacementScene's IsDirty
 * flag, so one name command can change how a later one resolves. TryWarpToZone scans the fixed
 * WarpRegions table in order. RunCommandLine matches a typed line against prefixes that change a
 * ViewerState, the session, or the placement screen through TryTriggerEvent.
 */
using System;
using System.Collections.Generic;

public sealed partial class CommandRouter
{
	/// <summary>
	/// ResolveCommand builds a new one for each request. ApplyCommand reads Value either as a tile
	/// to load or, formatted as text, as an item or placement argument.
	/// </summary>
	public sealed class CommandInfo
	{
		public CommandKind Kind;
		public int Value;
	}

	/// <summary>
	/// ApplyCommand acts on five kinds: ShowTile, OpenEditor, CloseEditor, SelectItem and
	/// PlaceItems. None and Reserved fall through its switch and change nothing.
	/// </summary>
	public enum CommandKind
	{
		None,
		Reserved,
		ShowTile,
		SelectItem,
		OpenEditor,
		CloseEditor,
		PlaceItems
	}

	/// <summary>
	/// Chooses the branch in ResolveCommand. Id and Name read the text and EditorClosed ignores it.
	/// Menu and Script match no case, so they produce a None command.
	/// </summary>
	public enum CommandSource
	{
		Id,
		Name,
		Menu,
		EditorClosed,
		Script
	}

	public sealed class CommandState
	{
		private bool active;
		public TimerState Timer;
	}

	public partial struct TimerState
	{
		private bool running;
		public int Count;
	}

	/// <summary>
	/// A rectangle of tile coordinates in one zone, plus the spot it sends the player to. Both
	/// bounds on each axis are inclusive.
	/// </summary>
	private struct WarpRegion
	{
		public int Zone;
		public int MinX;
		public int MaxX;
		public int MinY;
		public int MaxY;
		public int TargetZone;
		public float TargetX;
		public float TargetY;
		/// <summary>
		/// TryWarpToZone skips entries with this flag set unless the current edition matches.
		/// </summary>
		public bool Restricted;

		public WarpRegion(int zone, int minX, int maxX, int minY, int maxY, int targetZone, float targetX, float targetY, bool restricted = false)
		{
			Zone = zone;
			MinX = minX;
			MaxX = maxX;
			MinY = minY;
			MaxY = maxY;
			TargetZone = targetZone;
			TargetX = targetX;
			TargetY = targetY;
			Restricted = restricted;
		}

		/// <summary>
		/// Example: the first table entry contains (0, 967, 1139) but not (0, 968, 1139), because
		/// MaxX 967 is inclusive.
		/// </summary>
		public bool Contains(int zone, int x, int y)
		{
			return zone == Zone && x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;
		}
	}

	/// <summary>
	/// TryWarpToZone scans this table front to back and the first hit wins, so order matters where
	/// rectangles overlap. For example, the zone 0 entries with x 1026..1038 and x 1036..1048 share
	/// x 1036..1038 and y 836..840, and both lead to (4845, 4184). Many targets are in the same
	/// zone as the source.
	/// </summary>
	private static readonly WarpRegion[] WarpRegions = new WarpRegion[]
	{
		new WarpRegion(0, 960, 967, 1136, 1139, 4, 621f, 755f),
		new WarpRegion(4, 120, 127, 136, 139, 0, 4822f, 5735f),
		new WarpRegion(0, 1287, 1288, 1202, 1204, 4, 2780f, 1739f),
		new WarpRegion(4, 566, 568, 347, 349, 0, 6476f, 6024f),
		new WarpRegion(0, 788, 793, 1368, 1387, 0, 3509f, 6895f),
		new WarpRegion(0, 712, 717, 1362, 1385, 0, 4029f, 6919f),
		new WarpRegion(0, 938, 959, 1366, 1371, 0, 4729f, 6107f),
		new WarpRegion(0, 936, 957, 1236, 1241, 0, 4736f, 6902f),
		new WarpRegion(0, 995, 999, 828, 847, 0, 5296f, 4114f),
		new WarpRegion(0, 1026, 1038, 828, 840, 0, 4845f, 4184f),
		new WarpRegion(0, 1036, 1048, 836, 848, 0, 4845f, 4184f),
		new WarpRegion(0, 588, 600, 880, 892, 0, 2751f, 4265f),
		new WarpRegion(0, 576, 588, 888, 900, 0, 2751f, 4265f),
		new WarpRegion(0, 549, 561, 857, 869, 0, 2969f, 4547f),
		new WarpRegion(0, 561, 573, 865, 877, 0, 2969f, 4547f),
		new WarpRegion(1, 127, 132, 1430, 1440, 0, 6017f, 4578f),
		new WarpRegion(0, 1218, 1223, 908, 918, 1, 725f, 7113f),
		new WarpRegion(1, 200, 205, 1617, 1627, 0, 6412f, 5517f),
		new WarpRegion(0, 1290, 1295, 1057, 1109, 1, 1088f, 8115f),
		new WarpRegion(0, 1362, 1375, 660, 665, 0, 6840f, 3686f),
		new WarpRegion(0, 1362, 1375, 717, 722, 0, 6846f, 3247f),
		new WarpRegion(0, 1260, 1265, 568, 580, 0, 5940f, 2882f),
		new WarpRegion(0, 1205, 1210, 568, 580, 0, 6420f, 2873f),
		new WarpRegion(0, 1363, 1375, 483, 488, 0, 6847f, 2031f),
		new WarpRegion(0, 1363, 1375, 430, 435, 0, 6847f, 2500f),
		new WarpRegion(0, 1131, 1143, 430, 435, 0, 5712f, 2450f),
		new WarpRegion(0, 1134, 1150, 474, 479, 0, 5613f, 2079f),
		new WarpRegion(0, 750, 755, 513, 525, 0, 3394f, 2620f),
		new WarpRegion(0, 692, 697, 513, 525, 0, 3833f, 2566f),
		new WarpRegion(5, 168, 180, 121, 126, 0, 1663f, 2693f),
		new WarpRegion(0, 310, 329, 518, 537, 5, 865f, 688f),
		new WarpRegion(6, 425, 437, 96, 101, 0, 8031f, 2843f),
		new WarpRegion(0, 1618, 1623, 562, 574, 6, 2160f, 553f),
		new WarpRegion(2, 250, 255, 470, 482, 1, 4858f, 7320f),
		new WarpRegion(1, 980, 985, 1460, 1472, 2, 1357f, 2375f),
		new WarpRegion(3, 1516, 1528, 1806, 1811, 1, 2682f, 7530f),
		new WarpRegion(1, 532, 539, 1492, 1497, 3, 7615f, 8966f),
		new WarpRegion(2, 383, 400, 201, 212, 3, 2426f, 1463f),
		new WarpRegion(3, 482, 495, 273, 286, 2, 1900f, 1098f),
		new WarpRegion(3, 1526, 1538, 1242, 1247, 3, 7630f, 4729f),
		new WarpRegion(3, 1516, 1528, 960, 965, 3, 7661f, 6280f),
		new WarpRegion(3, 638, 650, 162, 167, 3, 7663f, 2724f),
		new WarpRegion(3, 1527, 1539, 532, 537, 3, 3230f, 878f),
		new WarpRegion(6, 1537, 1549, 98, 103, 6, 2130f, 3982f),
		new WarpRegion(6, 419, 431, 806, 811, 6, 7720f, 614f),
		new WarpRegion(6, 1198, 1203, 850, 862, 6, 2566f, 8100f),
		new WarpRegion(6, 522, 527, 1613, 1625, 6, 6097f, 4267f),
		new WarpRegion(7, 1080, 1085, 161, 173, 7, 4586f, 740f),
		new WarpRegion(7, 930, 935, 146, 158, 7, 5498f, 808f),
		new WarpRegion(7, 1098, 1103, 370, 382, 7, 4656f, 1842f),
		new WarpRegion(7, 946, 951, 362, 374, 7, 5570f, 1877f),
		new WarpRegion(7, 1044, 1049, 1089, 1101, 7, 4698f, 5484f),
		new WarpRegion(7, 946, 951, 1089, 1101, 7, 5298f, 5479f),
		new WarpRegion(7, 1046, 1051, 1406, 1418, 7, 4733f, 7075f),
		new WarpRegion(7, 956, 961, 1406, 1418, 7, 5314f, 7070f),
		new WarpRegion(7, 926, 938, 578, 583, 7, 4662f, 3208f),
		new WarpRegion(7, 926, 938, 628, 633, 7, 4661f, 2828f),
		new WarpRegion(7, 926, 938, 946, 951, 7, 4657f, 4400f),
		new WarpRegion(7, 926, 938, 900, 905, 7, 4666f, 4788f),
		new WarpRegion(7, 756, 761, 758, 770, 7, 4110f, 3816f),
		new WarpRegion(7, 803, 808, 758, 770, 7, 3716f, 3825f),
		new WarpRegion(8, 546, 558, 72, 77, 7, 3366f, 8432f),
		new WarpRegion(7, 666, 678, 1702, 1707, 8, 2760f, 460f),
		new WarpRegion(8, 334, 346, 840, 845, 8, 6256f, 1031f),
		new WarpRegion(8, 1236, 1258, 194, 196, 8, 1711f, 4274f),
		new WarpRegion(7, 1803, 1815, 1230, 1235, 8, 7810f, 5880f),
		new WarpRegion(8, 1554, 1566, 1162, 1167, 7, 9049f, 6215f),
		new WarpRegion(7, 1793, 1805, 1654, 1659, 8, 8102f, 9208f),
		new WarpRegion(8, 1613, 1625, 1858, 1863, 7, 8996f, 8194f),
		new WarpRegion(5, 361, 373, 316, 321, 5, 7618f, 793f, true),
		new WarpRegion(5, 1517, 1529, 144, 149, 5, 1840f, 1632f, true),
		new WarpRegion(6, 578, 590, 254, 259, 6, 7565f, 6347f, true),
		new WarpRegion(6, 1506, 1518, 1258, 1263, 6, 2920f, 1333f, true),
		new WarpRegion(8, 1661, 1673, 1478, 1483, 8, 2384f, 7343f, true),
		new WarpRegion(8, 470, 482, 1458, 1463, 8, 8342f, 7451f, true),
		new WarpRegion(8, 724, 729, 1770, 1782, 10, 276f, 620f, true),
		new WarpRegion(10, 44, 49, 117, 129, 8, 3667f, 8882f, true),
		new WarpRegion(10, 819, 824, 647, 659, 8, 3667f, 8882f, true),
		new WarpRegion(8, 1514, 1524, 467, 477, 10, 5930f, 760f, true),
		new WarpRegion(10, 1181, 1191, 135, 145, 8, 7608f, 2435f, true)
	};

	/// <summary>
	/// Keyed by the numeric id that SendCode formats. ResolveCommand parses the text back, and a
	/// hit becomes a ShowTile with the mapped code. The field is public and not readonly, so other
	/// code can change it after the static constructor runs.
	/// </summary>
	public static Dictionary<int, int> IdToCodeMap = new Dictionary<int, int>();

	/// <summary>
	/// Codes are not unique per name: three names map to 104, three to 201 and three to 301. A name
	/// missing from this map leaves ShowTile with Value 0.
	/// </summary>
	public static Dictionary<string, int> NameToCodeMap = new Dictionary<string, int>();

	/// <summary>
	/// ResolveCommand checks this map only after every special name check fails. A hit turns the
	/// command into SelectItem with the item code.
	/// </summary>
	private static readonly Dictionary<string, int> ItemCodeMap = new Dictionary<string, int>();

	/// <summary>
	/// Dictionary.Add throws on a repeated key. A duplicate entry here would make the type
	/// initializer fail, and every later use of CommandRouter would throw
	/// TypeInitializationException.
	/// </summary>
	static CommandRouter()
	{
		IdToCodeMap.Add(1301, 1200);
		IdToCodeMap.Add(1300, 3);
		IdToCodeMap.Add(1280, 1);
		IdToCodeMap.Add(1290, 2);
		IdToCodeMap.Add(1360, 50);
		IdToCodeMap.Add(1291, 4);
		IdToCodeMap.Add(1302, 5);
		IdToCodeMap.Add(1320, 8);
		IdToCodeMap.Add(1310, 6);
		IdToCodeMap.Add(1312, 9);
		IdToCodeMap.Add(1361, 60);
		IdToCodeMap.Add(1324, 205);
		IdToCodeMap.Add(1311, 7);
		IdToCodeMap.Add(1321, 10);
		IdToCodeMap.Add(1325, 20);
		IdToCodeMap.Add(1332, 31);
		IdToCodeMap.Add(1352, 30);
		IdToCodeMap.Add(1330, 32);
		IdToCodeMap.Add(1362, 70);
		IdToCodeMap.Add(1331, 305);
		IdToCodeMap.Add(1350, 35);
		IdToCodeMap.Add(1351, 33);
		IdToCodeMap.Add(1340, 34);

		NameToCodeMap.Add(StringDecoder.LookupString(-1118845213), 1213);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845195), 1220);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845241), 1221);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845239), 1222);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845221), 101);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845267), 104);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845249), 104);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845311), 104);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118845293), 1004);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844571), 1004);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844553), 201);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844551), 201);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844597), 201);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844579), 1104);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844625), 1104);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844623), 21);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844669), 22);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844651), 301);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844441), 301);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844439), 301);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844421), 1304);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844467), 1304);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844449), 51);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844511), 52);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844493), 54);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844539), 61);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844521), 62);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844519), 64);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844821), 71);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844803), 72);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844849), 73);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844847), 40);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844893), 11);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844875), 16);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844921), 15);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844919), 14);
		NameToCodeMap.Add(StringDecoder.LookupString(-1118844901), 14);

		ItemCodeMap.Add(StringDecoder.LookupString(-1118844751), 50391);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844797), 50401);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844779), 50381);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844057), 50411);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844055), 50071);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844037), 50471);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844083), 50061);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844065), 50041);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844127), 50881);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844109), 50761);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844155), 50681);
		ItemCodeMap.Add(StringDecoder.LookupString(-1118844137), 50791);
	}

	/// <summary>
	/// The sender argument is not read. OpenEditor and CloseEditor swap TileSelection and
	/// TextureEditor. SelectItem and PlaceItems only disable TileSelection, then hand Value,
	/// formatted as text, to the item list or the placement scene.
	/// </summary>
	public static void ApplyCommand(object sender, CommandInfo command)
	{
		switch (command.Kind)
		{
			case CommandKind.ShowTile:
				AppContext.Panels[PanelId.TileSelection].SetEnabled(true);
				(AppContext.Panels[PanelId.TileSelection] as TileSelectionPanel).LoadTile(command.Value);
				break;
			case CommandKind.OpenEditor:
				AppContext.Panels[PanelId.TileSelection].SetEnabled(false);
				AppContext.Panels[PanelId.TextureEditor].SetEnabled(true);
				break;
			// Re-enables the tile panel and reloads a tile. When the command comes from
			// EditorClosed, this value is 26.
			case CommandKind.CloseEditor:
				AppContext.Panels[PanelId.TextureEditor].SetEnabled(false);
				AppContext.Panels[PanelId.TileSelection].SetEnabled(true);
				(AppContext.Panels[PanelId.TileSelection] as TileSelectionPanel).LoadTile(command.Value);
				break;
			case CommandKind.SelectItem:
				// Value is turned into text with the same format string SendCode uses, before
				// SelectItem receives it.
				AppContext.Panels[PanelId.TileSelection].SetEnabled(false);
				((ItemListScreen)AppContext.Panels[PanelId.ItemList]).SelectItem(command.Value.ToString(StringDecoder.LookupString(-1118842173)));
				break;
			case CommandKind.PlaceItems:
				AppContext.Panels[PanelId.TileSelection].SetEnabled(false);
				((ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement]).OpenPanels(command.Value.ToString(StringDecoder.LookupString(-1118842173)));
				break;
		}
	}

	/// <summary>
	/// The code goes through text and back: it is formatted here and parsed again in
	/// ResolveCommand's Id branch, so the format must produce text that int.Parse accepts.
	/// </summary>
	public static void SendCode(int code)
	{
		Dispatch(code.ToString(StringDecoder.LookupString(-1118842173)), CommandSource.Id);
	}

	/// <summary>
	/// Formats code and arg into one string and resolves it as a name. It takes effect only if that
	/// text matches a table entry or a special name; otherwise the result is ShowTile with Value 0.
	/// </summary>
	public static void SendCodeWithArg(int code, int arg)
	{
		Dispatch(string.Format(StringDecoder.LookupString(-1118844691), code, arg), CommandSource.Name);
	}

	/// <summary>
	/// Skips resolution and applies an already built command directly.
	/// </summary>
	public static void SendCommand(CommandInfo command)
	{
		ApplyCommand(null, command);
	}

	/// <summary>
	/// Passes empty text, which the EditorClosed, Menu and Script branches never read. With Id,
	/// int.Parse of empty text throws FormatException.
	/// </summary>
	public static void SendSource(CommandSource source)
	{
		Dispatch(string.Empty, source);
	}

	private static void Dispatch(string text, CommandSource source)
	{
		ResolveCommand(text, source);
	}

	/// <summary>
	/// Always ends by applying the command, even when Kind is None.
	/// </summary>
	public static void ResolveCommand(string text, CommandSource source)
	{
		CommandInfo command = new CommandInfo();
		switch (source)
		{
			case CommandSource.EditorClosed:
				command.Kind = CommandKind.CloseEditor;
				command.Value = 26;
				break;
			case CommandSource.Id:
				// int.Parse throws on text that is not an integer. A parsed id missing from
				// IdToCodeMap gives None, which ApplyCommand ignores. Example: "1300" maps to 3
				// and shows tile 3.
				if (IdToCodeMap.TryGetValue(int.Parse(text), out command.Value))
				{
					command.Kind = CommandKind.ShowTile;
				}
				else
				{
					command.Kind = CommandKind.None;
				}
				break;
			case CommandSource.Name:
				// Sets the defaults first: ShowTile with the mapped code, or 0 for an unknown
				// name. The branches below override the kind or value for special names.
				command.Kind = CommandKind.ShowTile;
				NameToCodeMap.TryGetValue(text, out command.Value);
				int itemCode;
				if (text == StringDecoder.LookupString(-1118844679))
				{
					// Both thresholds must hold. Example: level 85 with rank 20 fails, so tile 19
					// is shown instead of the editor.
					if (AppContext.GetInstance().GetSession().Stats.Level >= 80 && AppContext.GetInstance().GetSession().Stats.Rank >= 30)
					{
						command.Kind = CommandKind.OpenEditor;
					}
					else
					{
						command.Kind = CommandKind.ShowTile;
						command.Value = 19;
					}
				}
				else if (text == StringDecoder.LookupString(-1118844449) || text == StringDecoder.LookupString(-1118844539) || text == StringDecoder.LookupString(-1118844821))
				{
					// The next group sets IsDirty when the player is level 10 or higher. After one
					// of those names, these three names resolve to PlaceItems and keep their
					// mapped value.
					if (((ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement]).IsDirty)
					{
						command.Kind = CommandKind.PlaceItems;
					}
					else if (text == StringDecoder.LookupString(-1118844449))
					{
						// The same lookup id is registered with 51 in NameToCodeMap, so this line
						// and the two like it below restate the value already loaded.
						command.Value = 51;
					}
					else if (text == StringDecoder.LookupString(-1118844539))
					{
						command.Value = 61;
					}
					else
					{
						command.Value = 71;
					}
				}
				else if (text == StringDecoder.LookupString(-1118844511) || text == StringDecoder.LookupString(-1118844521) || text == StringDecoder.LookupString(-1118844803))
				{
					// Example: at level 10 the first name gives 55 instead of its table value 52
					// and marks the placement scene dirty. At level 9 it keeps 52 and nothing is
					// marked.
					if (AppContext.GetInstance().GetSession().Stats.Level >= 10)
					{
						if (text == StringDecoder.LookupString(-1118844511))
						{
							command.Value = 55;
						}
						else if (text == StringDecoder.LookupString(-1118844521))
						{
							command.Value = 65;
						}
						else
						{
							command.Value = 75;
						}
						((ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement]).IsDirty = true;
					}
					else if (text == StringDecoder.LookupString(-1118844511))
					{
						command.Value = 52;
					}
					else if (text == StringDecoder.LookupString(-1118844521))
					{
						command.Value = 62;
					}
					else
					{
						command.Value = 72;
					}
				}
				else if (text == StringDecoder.LookupString(-1118844725) || text == StringDecoder.LookupString(-1118844707) || text == StringDecoder.LookupString(-1118844753))
				{
					// Value stays whatever NameToCodeMap gave these names, or 0 if it had no
					// entry.
					command.Kind = CommandKind.PlaceItems;
				}
				else if (ItemCodeMap.TryGetValue(text, out itemCode))
				{
					// itemCode holds a value only when TryGetValue succeeds, so it is read only
					// here.
					command.Kind = CommandKind.SelectItem;
					command.Value = itemCode;
				}
				break;
		}
		SendCommand(command);
	}

	/// <summary>
	/// Compares x and y with the integer region bounds in the current zone. A match warps to the
	/// target's float position and returns true; false means no region applied.
	/// </summary>
	public static bool TryWarpToZone(int x, int y)
	{
		// Zone and edition are read once before the loop, so every region is tested against the
		// same values. Example: in zone 0 at (962, 1137) the first entry matches and the player
		// moves to zone 4 at (621, 755).
		int zone = AppContext.Map.GetZone();
		string edition = AppContext.GetInstance().GetState().Edition;
		foreach (WarpRegion region in WarpRegions)
		{
			// Restricted regions take part only in one edition (GetState().Edition); under any other
			// they are skipped as if absent.
			if (region.Restricted && edition != StringDecoder.LookupString(-1118838969))
			{
				continue;
			}
			if (region.Contains(zone, x, y))
			{
				AppContext.Map.WarpTo(region.TargetZone, region.TargetX, region.TargetY, true);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The prefix checks are separate ifs, not else-ifs, so one line can trigger more than one
	/// block. The fixed Substring offsets, 6 or 9, take the text after each prefix.
	/// </summary>
	public static void RunCommandLine(string line, List<string> allowedWidths, ViewerState viewer)
	{
		if (line.StartsWith(StringDecoder.LookupString(-1118844135)))
		{
			string widthText = line.Substring(6);
			try
			{
				// A parse failure is swallowed by the empty catch and the width stays unchanged.
				// The parsed number is reformatted before the lookup, so allowedWidths must hold
				// strings in that output format, not the raw input.
				int width = int.Parse(widthText);
				widthText = width.ToString(StringDecoder.LookupString(-1118842525));
				if (allowedWidths.Contains(widthText))
				{
					ApplyViewportWidth(width, viewer);
				}
			}
			catch
			{
			}
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118843924)))
		{
			// The option after the prefix turns on one of four things: lighting, fog, dragging or
			// the help panel. The matching block below turns the same four off.
			string option = line.Substring(6);
			if (option == StringDecoder.LookupString(-1118843905))
			{
				viewer.SetUseLighting(true);
			}
			else if (option == StringDecoder.LookupString(-1118843963))
			{
				viewer.SetUseFog(true);
			}
			else if (option == StringDecoder.LookupString(-1118843945))
			{
				viewer.SetDragging(true);
			}
			else if (option == StringDecoder.LookupString(-1118843939))
			{
				AppContext.Panels[PanelId.Help].SetEnabled(true);
			}
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118843985)))
		{
			AppContext.Panels[PanelId.Help].SetEnabled(true);
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118843984)))
		{
			string option = line.Substring(6);
			if (option == StringDecoder.LookupString(-1118843905))
			{
				viewer.SetUseLighting(false);
			}
			else if (option == StringDecoder.LookupString(-1118843963))
			{
				viewer.SetUseFog(false);
			}
			else if (option == StringDecoder.LookupString(-1118843945))
			{
				viewer.SetDragging(false);
			}
			else if (option == StringDecoder.LookupString(-1118843939))
			{
				AppContext.Panels[PanelId.Help].SetEnabled(false);
			}
		}
		// Sets the highlight flag and opens the debug panel. Nothing in this method clears either
		// of them.
		if (line.StartsWith(StringDecoder.LookupString(-1118844029)))
		{
			viewer.IsHighlighted = true;
			AppContext.Panels[PanelId.DebugInfo].SetEnabled(true);
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118844009)))
		{
			// A line of 9 characters or fewer carries no title. The method returns here, so none
			// of the later commands are checked for that line.
			if (line.Length <= 9)
			{
				return;
			}
			// The text after the first nine characters, trimmed, replaces the session's ShortName.
			string title = line.Substring(9).Trim();
			AppContext.GetInstance().GetSession().ShortName = title;
		}
		// Needs an exact match, not a prefix. Each use flips IsLocked.
		if (line == StringDecoder.LookupString(-1118844008))
		{
			viewer.IsLocked = !viewer.IsLocked;
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118844305)))
		{
			string codeText = line.Substring(9);
			try
			{
				// Parse and trigger exceptions are swallowed, and TryTriggerEvent's false result
				// is ignored too.
				TryTriggerEvent(PlacedPiece.ParseCode(codeText));
			}
			catch
			{
			}
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118845101)))
		{
			// Acts on the prefix alone; any text after it is ignored.
			AppContext.GetInstance().GetSession().ResetProgress();
		}
		if (line.StartsWith(StringDecoder.LookupString(-1118844289)))
		{
			string countText = line.Substring(6);
			try
			{
				// The timer starts only when the count parses. It is marked running before Count
				// is stored.
				int count = int.Parse(countText);
				viewer.GetSettings().Timer.SetRunning(true);
				viewer.GetSettings().Timer.Count = count;
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Returns true only when the code is in the cache and PlacementScreen.MoveTo accepts the
	/// cursor; the Placement panel is then shown. The reserved and not-found paths post a chat
	/// overlay instead.
	/// </summary>
	public static bool TryTriggerEvent(int code)
	{
		PlacedPiece piece = null;
		ChatMessage notFound;
		// Codes equal to the default primary or secondary model id are reserved and refused with a
		// message before the cache is looked up.
		if (code == MenuItem.DefaultPrimaryModelId || code == MenuItem.DefaultSecondaryModelId)
		{
			ChatMessage reserved = new ChatMessage(StringDecoder.LookupString(-1118844350) + code + StringDecoder.LookupString(-1118844383), DateTime.Now);
			reserved.Sender = StringDecoder.LookupString(-1118846054);
			AppContext.GetInstance().GetHost().Overlays.Add(reserved);
			return false;
		}
		// A failed MoveTo returns false without posting a message or changing panels.
		if (ResourceCache.Entries.TryGetValue(code, out piece))
		{
			if (!(AppContext.Panels[PanelId.Placement] as PlacementScreen).MoveTo(new CursorState(new ItemTooltip(piece)), null, true))
			{
				return false;
			}
			AppContext.MainPanel.ShowPanel(PanelId.Placement);
			return true;
		}
		// Reached only for a non-reserved code missing from ResourceCache.Entries. The message
		// places the code between two looked-up strings.
		notFound = new ChatMessage(StringDecoder.LookupString(-1118844410) + code + StringDecoder.LookupString(-1118844398), DateTime.Now);
		notFound.Sender = StringDecoder.LookupString(-1118846054);
		AppContext.GetInstance().GetHost().Overlays.Add(notFound);
		return false;
	}

	/// <summary>
	/// Called only from RunCommandLine, after the width has passed the allowedWidths check.
	/// </summary>
	private static void ApplyViewportWidth(int width, ViewerState viewer)
	{
		viewer.SetViewportWidth(width);
	}
}
