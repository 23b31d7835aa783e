/*
 * Saves and restores the player session, map position and camera, quick-bar slots,
 * placement-screen items and the item-placement scene as one XML file. The constructor stores the
 * directory in a static field and loads at once. The static SaveState reads that same field, so a
 * save made before any instance exists writes to the looked-up suffix alone. LoadState pushes
 * values into the AppContext session, state, host and panels, and SaveState reads them back from
 * the same places, so both must agree on element names, attribute keys and text forms. The Read
 * helpers turn a missing or empty attribute into the caller's default.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

using OpenTK;

public sealed class SceneStateStore
{
	/// <summary>
	/// basePath is static, so a second instance with another path also redirects every later save
	/// and load.
	/// </summary>
	public SceneStateStore(string path)
	{
		SceneStateStore.basePath = path;

		this.LoadState();
	}

	private static string basePath = string.Empty;

	private static string FilePath()
	{
		// Plain concatenation with no separator added, so the base path must already end with one
		// if it names a directory.
		return SceneStateStore.basePath + StringDecoder.LookupString(-1118856717);
	}

	public void LoadState()
	{
		// The empty catch below ends loading silently at the first error, keeping whatever
		// sections were applied before it.
		try
		{
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			string path = FilePath();

			if (!File.Exists(path))
			{
				// A missing file is created and then filled by SaveState from the current
				// in-memory state, so the load that follows reads back those values. Closing the
				// stream first frees the handle so xml.Save can open the file.
				using (FileStream fs = File.Create(path))
				{
					if (fs != null)
					{
						fs.Close();
					}

					SaveState();
				}
			}

			xml.Load(FilePath());

			// Sections are matched by element name and applied in file order. An element with any
			// other name is ignored.
			foreach (XmlNode node in xml.DocumentElement.ChildNodes)
			{
				if (node.Name.Equals(StringDecoder.LookupString(-1118858361)))
				{
					AppContext.GetInstance().GetSession().PlayerName = this.ReadString(node, StringDecoder.LookupString(-1118839805), StringDecoder.LookupString(-1118856766));
					AppContext.GetInstance().GetSession().ShortName = this.ReadString(node, StringDecoder.LookupString(-1118856752), string.Empty);

					// Caps the short name at 10 characters, so a 14-character name keeps its first
					// 10. SaveState applies the same cap.
					if (AppContext.GetInstance().GetSession().ShortName.Length > 10)
					{
						AppContext.GetInstance().GetSession().ShortName = AppContext.GetInstance().GetSession().ShortName.Substring(0, 10);
					}

					// The stored int is cast straight to ItemVariant with no range check.
					AppContext.GetInstance().GetSession().SetVariant((ItemVariant)this.ReadInt(node, StringDecoder.LookupString(-1118856796), 0));

					// A missing stat becomes 5, but text that fails to parse becomes 0, since
					// ReadInt returns 0 in that case.
					AppContext.GetInstance().GetSession().Stats.Power = this.ReadInt(node, StringDecoder.LookupString(-1118858637), 5);
					AppContext.GetInstance().GetSession().Stats.Defense = this.ReadInt(node, StringDecoder.LookupString(-1118858166), 5);
					AppContext.GetInstance().GetSession().Stats.Speed = this.ReadInt(node, StringDecoder.LookupString(-1118858160), 5);
					AppContext.GetInstance().GetSession().Stats.Skill = this.ReadInt(node, StringDecoder.LookupString(-1118858202), 5);
					AppContext.GetInstance().GetSession().Stats.Luck = this.ReadInt(node, StringDecoder.LookupString(-1118858196), 5);
				}
				else if (node.Name.Equals(StringDecoder.LookupString(-1118856790)))
				{
					AppContext.GetInstance().GetState().MapId = this.ReadInt(node, StringDecoder.LookupString(-1118856773), 313);

					// Only X and Z are kept; the stored Y is read and dropped.
					Vector3 position = this.ReadVector3(node, StringDecoder.LookupString(-1118856790), Vector3.Zero);

					AppContext.GetInstance().GetState().PositionX = position.X;
					AppContext.GetInstance().GetState().PositionZ = position.Z;

					// The camera's degrees and turns are restored only when ShowShadows is set.
					if (AppContext.GetInstance().GetState().ShowShadows)
					{
						AppContext.GetInstance().GetHost().Camera.SetDegrees(this.ReadFloat(node, StringDecoder.LookupString(-1118856817), 0f));
						AppContext.GetInstance().GetHost().Camera.Turns = this.ReadInt(node, StringDecoder.LookupString(-1118857113), 0);
					}
				}
				else if (node.Name.Equals(StringDecoder.LookupString(-1118857089)))
				{
					// Each child with the slot element name carries one attribute per quick-bar
					// key, and its value is an item code. Empty codes, and codes not found in
					// ResourceCache.Entries, leave that slot untouched.
					foreach (XmlNode child in node.ChildNodes)
					{
						if (child.Name.Equals(StringDecoder.LookupString(-1118857140)))
						{
							foreach (XmlAttribute attribute in child.Attributes)
							{
								string code = this.ReadString(child, attribute.Name, string.Empty);

								if (code != string.Empty)
								{
									int key = PlacedPiece.ParseCode(code);
									PlacedPiece piece;

									if (ResourceCache.Entries.TryGetValue(key, out piece))
									{
										((EquipmentBar)AppContext.Panels[PanelId.QuickBar]).AssignToSlot(attribute.Name, new CursorState(new ItemTooltip(piece)));
									}
								}
							}
						}
					}
				}
				else if (node.Name.Equals(StringDecoder.LookupString(-1118858653)))
				{
					// A panel of another type throws here, which the outer catch turns into a
					// silent stop.
					PlacementScreen placement = (PlacementScreen)AppContext.Panels[PanelId.Placement];

					foreach (XmlNode child in node.ChildNodes)
					{
						int key = PlacedPiece.ParseCode(this.ReadString(child, StringDecoder.LookupString(-1118857135), string.Empty));
						PlacedPiece piece;

						if (ResourceCache.Entries.TryGetValue(key, out piece))
						{
							CursorState cursor = new CursorState(new ItemTooltip(piece));

							bool equipped = this.ReadBool(child, StringDecoder.LookupString(-1118857128), false);
							int x = this.ReadInt(child, StringDecoder.LookupString(-1118857176), 0);
							int y = this.ReadInt(child, StringDecoder.LookupString(-1118857209), 0);
							CursorState.PlacementMode mode = (CursorState.PlacementMode)this.ReadInt(child, StringDecoder.LookupString(-1118857194), 0);

							// Level and the following value are applied only above zero, so 0 or a
							// missing attribute leaves the unit as created.
							int level = this.ReadInt(child, StringDecoder.LookupString(-1118856979), 0);

							if (level > 0)
							{
								HitResolver.SetStage(cursor.Unit, level);
							}

							// SaveState writes Unit.StackCount under this key. When it is above
							// zero, it is passed with the damage kind to CombatRules.SetState.
							int categoryIndex = this.ReadInt(child, StringDecoder.LookupString(-1118856967), 0);

							if (categoryIndex > 0)
							{
								DamageKind kind = (DamageKind)this.ReadInt(child, StringDecoder.LookupString(-1118857004), 0);

								CombatRules.SetState(cursor.Unit, kind, categoryIndex);
							}

							// Items saved as equipped are equipped again, not put on the grid. A ring reads
							// its saved side, and other items use the slot implied by their flags.
							if (equipped)
							{
								// AttachIfNotNull runs before TryEquip, for rings and for other
								// items alike.
								placement.AttachIfNotNull(cursor);

								if (cursor.Unit.Source.Flags == ActorFlags.Ring)
								{
									// SaveState writes LeftRing or RightRing as an int for an
									// equipped ring, and a missing value gives 0.
									PlacementScreen.SlotFlag slot = (PlacementScreen.SlotFlag)this.ReadInt(child, StringDecoder.LookupString(-1118857192), 0);

									AppContext.GetInstance().GetSession().TryEquip(cursor, slot);
								}
								else
								{
									AppContext.GetInstance().GetSession().TryEquip(cursor, PlacementScreen.SlotForFlag(cursor.Unit.Source.Flags));
								}
							}
							else
							{
								// Unequipped items are moved out first, then placed at their
								// saved cell.
								placement.MoveTo(cursor, null, true);
								placement.PlaceAt(cursor, x, y, mode, false, null);
							}
						}
					}

					// Reset once after the loop, whatever mode the PlaceAt calls used.
					placement.currentLayer = CursorState.PlacementMode.None;
				}
				else if (node.Name.Equals(StringDecoder.LookupString(-1118857056)))
				{
					ItemPlacementScene scene = (ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement];

					// The dirty flag is an attribute of the section itself and is read before its
					// children.
					scene.IsDirty = this.ReadBool(node, StringDecoder.LookupString(-1118857040), false);

					foreach (XmlNode child in node.ChildNodes)
					{
						int key = PlacedPiece.ParseCode(this.ReadString(child, StringDecoder.LookupString(-1118857135), string.Empty));
						PlacedPiece piece;

						if (ResourceCache.Entries.TryGetValue(key, out piece))
						{
							CursorState cursor = new CursorState(new ItemTooltip(piece));

							int x = this.ReadInt(child, StringDecoder.LookupString(-1118857176), 0);
							int y = this.ReadInt(child, StringDecoder.LookupString(-1118857209), 0);

							int level = this.ReadInt(child, StringDecoder.LookupString(-1118856979), 0);

							if (level > 0)
							{
								HitResolver.SetStage(cursor.Unit, level);
							}

							int categoryIndex = this.ReadInt(child, StringDecoder.LookupString(-1118856967), 0);

							if (categoryIndex > 0)
							{
								DamageKind kind = (DamageKind)this.ReadInt(child, StringDecoder.LookupString(-1118857004), 0);

								CombatRules.SetState(cursor.Unit, kind, categoryIndex);
							}

							// Unlike the placement branch, there is no equipped state or mode, and
							// the result of TryMoveItemToCell is not checked.
							scene.TryMoveItemToCell(cursor, x, y);
						}
					}
				}
			}
		}
		catch
		{

		}
	}

	/// <summary>
	/// Static and without a try, so exceptions reach the caller; when it is called from LoadState's
	/// file creation, they end in that method's empty catch. The document is built from scratch and
	/// replaces the whole file.
	/// </summary>
	public static void SaveState()
	{
		// Create XML document
		XmlDocument xml = new XmlDocument();

		XmlDeclaration xmlDeclaration = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
		xml.AppendChild(xmlDeclaration);

		// Root element named xml. LoadState only walks its children, so the name itself is never
		// checked.
		XmlElement root = xml.CreateElement("xml");
		xml.AppendChild(root);

		XmlElement node = xml.CreateElement(StringDecoder.LookupString(-1118858361));
		node.SetAttribute(StringDecoder.LookupString(-1118839805), AppContext.GetInstance().GetSession().PlayerName);
		node.SetAttribute(StringDecoder.LookupString(-1118856796), ((int)AppContext.GetInstance().GetSession().GetVariant()).ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118857088), StringDecoder.LookupString(-1118842550));
		node.SetAttribute(StringDecoder.LookupString(-1118857071), StringDecoder.LookupString(-1118842550));
		node.SetAttribute(StringDecoder.LookupString(-1118856351), AppContext.GetInstance().GetSession().DefaultSprites.PrimaryModel.Unit.Source.GetCode());
		node.SetAttribute(StringDecoder.LookupString(-1118858637), AppContext.GetInstance().GetSession().Stats.Power.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118858166), AppContext.GetInstance().GetSession().Stats.Defense.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118858160), AppContext.GetInstance().GetSession().Stats.Speed.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118858202), AppContext.GetInstance().GetSession().Stats.Skill.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118858196), AppContext.GetInstance().GetSession().Stats.Luck.ToString());

		// Truncation changes the session's ShortName in place, not only the written copy.
		if (AppContext.GetInstance().GetSession().ShortName.Length > 10)
		{
			AppContext.GetInstance().GetSession().ShortName = AppContext.GetInstance().GetSession().ShortName.Substring(0, 10);
		}

		node.SetAttribute(StringDecoder.LookupString(-1118856752), AppContext.GetInstance().GetSession().ShortName);

		root.AppendChild(node);

		node = xml.CreateElement(StringDecoder.LookupString(-1118856790));
		// Map id and position come from AppContext.Map, while LoadState restores them into the
		// state object's MapId, PositionX and PositionZ.
		node.SetAttribute(StringDecoder.LookupString(-1118856773), AppContext.Map.GetMapId().ToString());
		// Written as Vector3.ToString writes it in an English locale, whatever the current one, and
		// read back by ReadVector3, which strips the first and last characters and splits on commas.
		node.SetAttribute(StringDecoder.LookupString(-1118856790), string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", AppContext.Map.Position.X, AppContext.Map.Position.Y, AppContext.Map.Position.Z));
		// float.ToString uses the current culture, and ReadFloat parses with it too, so degrees
		// round-trip only while the locale stays the same.
		node.SetAttribute(StringDecoder.LookupString(-1118856817), AppContext.GetInstance().GetHost().Camera.GetDegrees().ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118857113), AppContext.GetInstance().GetHost().Camera.Turns.ToString());

		root.AppendChild(node);

		node = xml.CreateElement(StringDecoder.LookupString(-1118857089));

		// A single element receives one attribute per slot. Appending it again on each pass only
		// moves it, so the section holds it once. A slot without an item gets an empty string,
		// which LoadState skips, and slots sharing a key keep the last value.
		XmlElement slotsNode = xml.CreateElement(StringDecoder.LookupString(-1118857140));

		foreach (EquipmentBar.Slot slot in ((EquipmentBar)AppContext.Panels[PanelId.QuickBar]).slots)
		{
			slotsNode.SetAttribute(slot.key, slot.item != null ? slot.item.Unit.Source.GetCode() : string.Empty);
			node.AppendChild(slotsNode);
		}

		root.AppendChild(node);

		XmlElement emptyNode = xml.CreateElement(StringDecoder.LookupString(-1118856335));

		foreach (EquipmentBar.Slot slot in ((EquipmentBar)AppContext.Panels[PanelId.QuickBar]).slots)
		{
			emptyNode.SetAttribute(StringDecoder.LookupString(-1118857135), StringDecoder.LookupString(-1118842550));
			// The same element is appended on each pass, which again only moves it, so the section
			// gets one more child with one fixed attribute.
			node.AppendChild(emptyNode);
		}

		// node is already under root, so this moves it to the end and the section still appears
		// once.
		root.AppendChild(node);

		node = xml.CreateElement(StringDecoder.LookupString(-1118858653));

		// One child per piece, using the same element name as the slot element above and carrying
		// code, flags, level, stack count, element, mode and cell.
		foreach (CursorState cursor in ((PlacementScreen)AppContext.Panels[PanelId.Placement]).pieces)
		{
			XmlElement item = xml.CreateElement(StringDecoder.LookupString(-1118857140));
			item.SetAttribute(StringDecoder.LookupString(-1118857135), cursor.Unit.Source.GetCode());
			item.SetAttribute(StringDecoder.LookupString(-1118857128), cursor.isEquipped ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
			item.SetAttribute(StringDecoder.LookupString(-1118856979), cursor.Unit.LevelOffset.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118856967), cursor.Unit.StackCount.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857004), ((int)cursor.Unit.Element).ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857194), ((int)cursor.kind).ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857176), cursor.position.X.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857209), cursor.position.Y.ToString());

			// For a ring, the slot attribute records left or right only when it is equipped,
			// matching the ring branch in LoadState.
			if (cursor.Unit.Source.Flags == ActorFlags.Ring)
			{
				if (!cursor.isEquipped)
				{
					// An unequipped ring gets a fixed value, and LoadState reads the slot only for
					// equipped pieces.
					item.SetAttribute(StringDecoder.LookupString(-1118857192), StringDecoder.LookupString(-1118840026));
				}
				else if (object.ReferenceEquals(cursor, AppContext.GetInstance().GetSession().Slots.Get(PlacementScreen.SlotFlag.LeftRing)))
				{
					item.SetAttribute(StringDecoder.LookupString(-1118857192), ((int)PlacementScreen.SlotFlag.LeftRing).ToString());
				}
				else
				{
					item.SetAttribute(StringDecoder.LookupString(-1118857192), ((int)PlacementScreen.SlotFlag.RightRing).ToString());
				}
			}

			item.SetAttribute(StringDecoder.LookupString(-1118856379), StringDecoder.LookupString(-1118840026));

			node.AppendChild(item);
		}

		root.AppendChild(node);

		node = xml.CreateElement(StringDecoder.LookupString(-1118857056));

		ItemPlacementScene scene = (ItemPlacementScene)AppContext.Panels[PanelId.ItemPlacement];

		node.SetAttribute(StringDecoder.LookupString(-1118857040), scene.IsDirty ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));

		// Scene items carry no equipped flag, mode or ring slot, matching what the scene branch of
		// LoadState reads.
		foreach (CursorState cursor in scene.PlacedItems)
		{
			XmlElement item = xml.CreateElement(StringDecoder.LookupString(-1118857140));
			item.SetAttribute(StringDecoder.LookupString(-1118857135), cursor.Unit.Source.GetCode());
			item.SetAttribute(StringDecoder.LookupString(-1118856979), cursor.Unit.LevelOffset.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118856967), cursor.Unit.StackCount.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857004), ((int)cursor.Unit.Element).ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857176), cursor.position.X.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118857209), cursor.position.Y.ToString());
			item.SetAttribute(StringDecoder.LookupString(-1118856379), StringDecoder.LookupString(-1118840026));

			node.AppendChild(item);
		}

		root.AppendChild(node);

		// Save as XML file
		xml.Save(FilePath());
	}

	/// <summary>
	/// An empty or missing attribute gives the default. Only the looked-up true string gives true,
	/// and any other text gives false.
	/// </summary>
	public bool ReadBool(XmlNode node, string attr, bool defaultValue)
	{
		// The cast throws for a node that is not an element, such as a comment among the children
		// being read.
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		if (!text.Equals(StringDecoder.LookupString(-1118856722)))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Text shorter than 3 characters returns the default. For example, "(1, 2, 3)" becomes "1, 2,
	/// 3", and each part parses because leading spaces are allowed. The parts are read with a
	/// point as decimal mark, as SaveState writes them, whatever the current locale.
	/// </summary>
	public Vector3 ReadVector3(XmlNode node, string attr, Vector3 defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text.Length < 3)
		{
			return defaultValue;
		}

		// The first and last characters are dropped without checking that they are parentheses.
		text = text.Substring(1, text.Length - 2);

		string[] parts = text.Split(new char[] { ',' });

		Vector3 result = Vector3.Zero;

		// Fewer than three parts, or any part that fails to parse, returns the default. Parts
		// beyond the third are ignored.
		if (parts.Length >= 3 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.X) && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.Y) && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.Z))
		{
			return result;
		}

		return defaultValue;
	}

	public void WriteBool(XmlElement node, string attr, bool value)
	{
		node.SetAttribute(attr, value ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
	}

	public void WriteInt(XmlElement node, string attr, int value)
	{
		node.SetAttribute(attr, value.ToString());
	}

	/// <summary>
	/// An empty attribute is treated the same as a missing one.
	/// </summary>
	public string ReadString(XmlNode node, string attr, string defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		return text;
	}

	/// <summary>
	/// Text that fails to parse returns 0, not the default: "1F" gives 31, while "0x1F" fails
	/// because HexNumber allows no prefix.
	/// </summary>
	public int ReadHexInt(XmlNode node, string attr, int defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		int result = 0;

		int.TryParse(text, System.Globalization.NumberStyles.HexNumber, null, out result);

		return result;
	}

	/// <summary>
	/// Present but unparseable text, including a value beyond int range, returns 0 rather than the
	/// default. Parsing follows the current culture.
	/// </summary>
	public int ReadInt(XmlNode node, string attr, int defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		int result = 0;

		int.TryParse(text, out result);

		return result;
	}

	/// <summary>
	/// Same as ReadInt but for uint, so a negative value such as "-1" fails and gives 0.
	/// </summary>
	public uint ReadUInt(XmlNode node, string attr, uint defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		uint result = 0u;

		uint.TryParse(text, out result);

		return result;
	}

	/// <summary>
	/// Unlike the int readers, text that fails to parse keeps the default. Parsing follows the
	/// current culture, as does the float text SaveState writes.
	/// </summary>
	public float ReadFloat(XmlNode node, string attr, float defaultValue)
	{
		string text = ((XmlElement)node).GetAttribute(attr);

		if (text == null || text == string.Empty)
		{
			return defaultValue;
		}

		float result = defaultValue;

		try
		{
			result = float.Parse(text);
		}
		catch
		{

		}

		return result;
	}
}
