/*
 * Reads, appends and removes object entries in a single XML file, and turns the loaded entries
 * into WanderingActor instances on the current map. LoadObjects walks the root's children, filters
 * them, looks each name up in ResourceCache and adds an actor to AppContext.Map. AddObject and
 * RemoveObject each load the whole file, change one element under the root and save it back.
 * Entries written by one are found by the other through the same attribute keys.
 */
using System;
using System.Xml;

using OpenTK;

public sealed class PlacedObjectStore
{
	public PlacedObjectStore()
	{

	}

	/// <summary>
	/// Relative path shared by every method here, so loading, appending and removing all act on the
	/// same file.
	/// </summary>
	private static string FilePath()
	{
		return "Data/Prefab.xml";
	}

	/// <summary>
	/// Entries without a name are skipped. An entry is used only if its tag is the default value or
	/// equals the current game variant (Edition), and only if its name resolves to a cached page.
	/// </summary>
	public static void LoadObjects()
	{
		try
		{
			XmlDocument xml = new XmlDocument();
			// With no resolver, external resources such as a DTD that the file references are not
			// fetched.
			xml.XmlResolver = null;
			xml.Load(FilePath());

			foreach (XmlNode node in xml.DocumentElement.ChildNodes)
			{
				if (node.Name.Equals(StringDecoder.LookupString(-1118856360)))
				{
					string name = XmlAttributes.GetString(node, StringDecoder.LookupString(-1118856404), string.Empty);

					if (name != string.Empty)
					{
						string tag = XmlAttributes.GetString(node, StringDecoder.LookupString(-1118856400), StringDecoder.LookupString(-1118856442));

						if (tag == StringDecoder.LookupString(-1118856442) || tag == AppContext.GetInstance().GetState().Edition)
						{
							StageObject stageObject;

							if (ResourceCache.TryGetPage(MapEntry.DecodeKey(name), out stageObject) && stageObject != null)
							{
								// Arguments follow AddObject's parameter order and attribute keys.
								// Missing attributes fall back to 0, Vector3.Zero, 0, true, false
								// and true.
								WanderingActor.ActorDefinition definition = new WanderingActor.ActorDefinition(tag, XmlAttributes.GetInt(node, StringDecoder.LookupString(-1118856436), 0), XmlAttributes.GetVector3(node, StringDecoder.LookupString(-1118856418), Vector3.Zero), name, XmlAttributes.GetFloat(node, StringDecoder.LookupString(-1118856209), 0f), XmlAttributes.GetBool(node, StringDecoder.LookupString(-1118856205), true), XmlAttributes.GetBool(node, StringDecoder.LookupString(-1118856250), false), XmlAttributes.GetBool(node, StringDecoder.LookupString(-1118856247), true));

								WanderingActor actor = new WanderingActor(stageObject, definition);

								AppContext.Map.AddActor(actor);
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Any failure, such as a missing file, is logged and ends the loop, and actors added
			// before it stay on the map.
			Logger.GetInstance().Write(Logger.LogLevel.Error, "Dilmun::Prefab", ex.ToString(), StringDecoder.LookupString(-1118844239), StringDecoder.LookupString(-1118856279), 70);
		}
	}

	/// <summary>
	/// Not guarded by a try, so a missing or malformed file throws to the caller. The new element
	/// goes last under the root.
	/// </summary>
	public static void AddObject(string tag, int kind, Vector3 position, string name, float rotationY, bool useDefaultAnim, bool mirrored, bool updateCollider)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.Load(FilePath());

		XmlNode root = xml.DocumentElement;

		XmlElement element = xml.CreateElement(StringDecoder.LookupString(-1118856360));
		element.SetAttribute(StringDecoder.LookupString(-1118856400), tag);
		element.SetAttribute(StringDecoder.LookupString(-1118856436), kind.ToString());
		element.SetAttribute(StringDecoder.LookupString(-1118856418), position.ToString());
		element.SetAttribute(StringDecoder.LookupString(-1118856404), name.ToString());
		// float.ToString uses the current culture, so the stored text depends on the locale at
		// save time.
		element.SetAttribute(StringDecoder.LookupString(-1118856209), rotationY.ToString());
		element.SetAttribute(StringDecoder.LookupString(-1118856205), useDefaultAnim ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		element.SetAttribute(StringDecoder.LookupString(-1118856250), mirrored ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		element.SetAttribute(StringDecoder.LookupString(-1118856247), updateCollider ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));

		root.AppendChild(element);

		xml.Save(FilePath());
	}

	public static bool RemoveObject(string tag, int kind, Vector3 position, string name, float rotationY, bool useDefaultAnim, bool mirrored, bool updateCollider)
	{
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.Load(FilePath());

		// Matching compares attribute text, so position must format exactly as AddObject wrote it.
		// Only the first match is removed, so duplicates need one call each, and nothing is saved
		// when there is no match.
		XmlNodeList matches = xml.SelectNodes(string.Format(StringDecoder.LookupString(-1118856636), new object[]
		{
			tag,
			kind.ToString(),
			position.ToString(),
			name,
			useDefaultAnim ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934),
			mirrored ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934),
			updateCollider ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934)
		}));

		if (matches.Count > 0)
		{
			xml.DocumentElement.RemoveChild(matches[0]);
			xml.Save(FilePath());

			return true;
		}

		return false;
	}
}
