/*
 * Holds viewer settings as public fields with defaults, and reads and writes the subset kept in
 * Config.xml under a directory prefix. The constructor queries WMI for video controllers and
 * derives a label from the last adapter name, which becomes the default renderer name. It then
 * loads the file over the defaults, publishes the resulting renderer name to
 * AppContext.CurrentLabel and finally replaces an unrecognised language. LoadSettings writes a
 * fresh file from the current fields when none exists, then reads it, and SaveSettings rebuilds
 * the file from the fields. Missing attributes keep the current field value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Management;
using System.Xml;

public sealed class ViewerSettings
{
	public int Left;

	public int Top;

	public bool IsFullscreen;

	public bool ShowGrid;

	public bool ShowShadows;

	public bool ShowSelection;

	public bool Antialias;

	public int FsaaSamples;

	public bool VSync;

	public bool ShowStatistics;

	/// <summary>
	/// MapId, PositionX and PositionZ are neither read nor written by LoadSettings or SaveSettings.
	/// </summary>
	public int MapId;

	public float PositionX;

	public float PositionZ;

	/// <summary>
	/// Joined directly to the file name, so it must end with a separator when it names a directory.
	/// </summary>
	private string directoryPrefix = string.Empty;

	public string DataFolder = string.Empty;

	public int WindowWidth = 1296;

	public int WindowHeight = 758;

	public bool AllowResize = true;

	public string Language = string.Empty;

	public string RendererName = string.Empty;

	public string Edition = string.Empty;

	public int MultisampleCount = 32;

	public int CameraSpeed = 25;

	public RenderQuality ShadingQuality = RenderQuality.High;

	public bool ShowTooltips = true;

	public bool SmoothCamera = true;

	public bool AutoSave = true;

	public string ExtraData = string.Empty;

	public int MaxVertexCount = 20000;

	public ViewerSettings(string directoryPrefix)
	{
		this.directoryPrefix = directoryPrefix;

		// Instances of the Win32_VideoController WMI class, one per display adapter the system
		// reports.
		ManagementClass manageClass = new ManagementClass("Win32_VideoController");
		ManagementObjectCollection manageCollection = manageClass.GetInstances();

		string adapterName = string.Empty;

		// Every adapter is logged, but adapterName ends as the last one's name, so with several
		// adapters only the last decides. With none, it stays empty.
		foreach (ManagementObject manageObject in manageCollection)
		{
			Logger.GetInstance().Write(Logger.LogLevel.Message, "Config", string.Format("Graphic card detected: {0}", manageObject["Name"].ToString()), StringDecoder.LookupString(-1118840405), StringDecoder.LookupString(-1118857369), 69);

			adapterName = manageObject["Name"].ToString();
		}

		manageCollection.Dispose();
		manageClass.Dispose();

		// An adapter matching none of the listed names gets the same label as the second branch.
		if (adapterName == StringDecoder.LookupString(-1118857424) || adapterName == StringDecoder.LookupString(-1118857467) || adapterName == StringDecoder.LookupString(-1118857462) || adapterName == StringDecoder.LookupString(-1118857441))
		{
			AppContext.CurrentLabel = StringDecoder.LookupString(-1118843770);
		}
		else if (adapterName == StringDecoder.LookupString(-1118857244))
		{
			AppContext.CurrentLabel = StringDecoder.LookupString(-1118843722);
		}
		else if (adapterName == StringDecoder.LookupString(-1118857239))
		{
			AppContext.CurrentLabel = StringDecoder.LookupString(-1118843764);
		}
		else
		{
			AppContext.CurrentLabel = StringDecoder.LookupString(-1118843722);
		}

		// The detected label becomes the default renderer name before loading, so a stored
		// renderer name overrides it and a newly created file records it.
		this.RendererName = AppContext.CurrentLabel;

		this.LoadSettings();

		// Publishes the loaded value, which may differ from the detected one.
		AppContext.CurrentLabel = this.RendererName;

		// A stored language is kept only if it is one of these three values. Anything else,
		// including empty, is replaced by the adapter-derived default, and an unknown adapter gets
		// the same value as the last matched one.
		if (this.Language != StringDecoder.LookupString(-1118842518) && this.Language != StringDecoder.LookupString(-1118845052) && this.Language != StringDecoder.LookupString(-1118845045))
		{
			if (adapterName == StringDecoder.LookupString(-1118857424) || adapterName == StringDecoder.LookupString(-1118857467) || adapterName == StringDecoder.LookupString(-1118857462) || adapterName == StringDecoder.LookupString(-1118857441))
			{
				this.Language = StringDecoder.LookupString(-1118842518);
			}
			else if (adapterName == StringDecoder.LookupString(-1118857244))
			{
				this.Language = StringDecoder.LookupString(-1118845052);
			}
			else if (adapterName == StringDecoder.LookupString(-1118857239))
			{
				this.Language = StringDecoder.LookupString(-1118845045);
			}
			else
			{
				this.Language = StringDecoder.LookupString(-1118845045);
			}
		}
	}
	
	private string FilePath()
	{
		return this.directoryPrefix + "Config.xml";
	}
	
	public void LoadSettings()
	{
		// The empty catch ends loading silently at the first error, leaving the fields applied so
		// far.
		try
		{
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			string path = this.FilePath();

			if (!File.Exists(path))
			{
				// A missing file is created and filled by SaveSettings from the current field
				// values. Closing the stream first frees the handle for xml.Save.
				using (FileStream fs = File.Create(path))
				{
					if (fs != null)
					{
						fs.Close();
					}
					
					this.SaveSettings();
				}
			}
			
			xml.Load(this.FilePath());
			
			foreach (XmlNode node in xml.DocumentElement.ChildNodes)
			{
				// Top-level sections are checked with separate ifs, and any element name that
				// matches none of them is ignored.
				if (node.Name.Equals(StringDecoder.LookupString(-1118857269)))
				{
					this.DataFolder = this.ReadString(node, StringDecoder.LookupString(-1118857250), this.DataFolder);
				}
				
				if (node.Name.Equals(StringDecoder.LookupString(-1118845623)))
				{
					// Only sets IsRunning to true; a missing or different value leaves it as it
					// was.
					if (this.ReadString(node, StringDecoder.LookupString(-1118857291), string.Empty) == StringDecoder.LookupString(-1118857343))
					{
						AppContext.IsRunning = true;
					}
					
					// Each read passes the current field as default, so a missing attribute keeps
					// it, while unparseable integer text becomes 0.
					this.Left = this.ReadInt(node, StringDecoder.LookupString(-1118857328), this.Left);
					this.Top = this.ReadInt(node, StringDecoder.LookupString(-1118857627), this.Top);
					this.WindowWidth = this.ReadInt(node, StringDecoder.LookupString(-1118857621), this.WindowWidth);
					this.WindowHeight = this.ReadInt(node, StringDecoder.LookupString(-1118859235), this.WindowHeight);
					this.IsFullscreen = this.ReadBool(node, StringDecoder.LookupString(-1118856950), this.IsFullscreen);
					
					// Any text is accepted here, and the constructor then replaces a value outside
					// its three known ones.
					this.Language = this.ReadString(node, StringDecoder.LookupString(-1118857601), this.Language);
					this.RendererName = this.ReadString(node, StringDecoder.LookupString(-1118857664), this.RendererName);
					this.Edition = this.ReadString(node, StringDecoder.LookupString(-1118857647), this.Edition);
				}
				
				if (node.Name.Equals(StringDecoder.LookupString(-1118838616)))
				{
					// Graphics subsections are told apart by element name, and each reads only its
					// own attributes.
					foreach (XmlNode xmlNode in node.ChildNodes)
					{
						string name = xmlNode.Name;

						if (name == StringDecoder.LookupString(-1118857684))
						{
							this.ShowGrid = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118857492), this.ShowGrid);
							this.ShowShadows = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118857529), this.ShowShadows);
							this.ShowSelection = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118857510), this.ShowSelection);
						}
						else if (name == StringDecoder.LookupString(-1118857666))
						{
							this.Antialias = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118846078), this.Antialias);
							this.MultisampleCount = this.ReadInt(xmlNode, StringDecoder.LookupString(-1118857550), this.MultisampleCount);
						}
						else if (name == StringDecoder.LookupString(-1118857725))
						{
							this.FsaaSamples = this.ReadInt(xmlNode, StringDecoder.LookupString(-1118857598), this.FsaaSamples);
							// The stored int is cast to RenderQuality with no range check. The
							// default passed in is the current value as an int.
							this.ShadingQuality = (RenderQuality)this.ReadInt(xmlNode, StringDecoder.LookupString(-1118857577), (int)this.ShadingQuality);
							this.VSync = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118856862), this.VSync);
							this.ShowTooltips = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118856842), this.ShowTooltips);
							this.SmoothCamera = this.ReadBool(xmlNode, StringDecoder.LookupString(-1118856882), this.SmoothCamera);
						}
						else if (name == StringDecoder.LookupString(-1118857707))
						{
							this.CameraSpeed = this.ReadInt(xmlNode, StringDecoder.LookupString(-1118856869), this.CameraSpeed);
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
	/// Overwrites the file with a document built only from the fields, without a try, so write
	/// failures reach the caller.
	/// </summary>
	public void SaveSettings()
	{
		// Create XML document
		XmlDocument xml = new XmlDocument();
		
		XmlDeclaration xmlDeclaration = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
		xml.AppendChild(xmlDeclaration);
		
		XmlElement root = xml.CreateElement("xml");
		xml.AppendChild(root);
		
		XmlElement node = xml.CreateElement(StringDecoder.LookupString(-1118857269));
		node.SetAttribute(StringDecoder.LookupString(-1118857250), this.DataFolder);

		root.AppendChild(node);
		
		node = xml.CreateElement(StringDecoder.LookupString(-1118845623));
		
		// The attribute is written only while IsRunning is true, so a reload never sets it back to
		// false.
		if (AppContext.IsRunning)
		{
			node.SetAttribute(StringDecoder.LookupString(-1118857291), StringDecoder.LookupString(-1118857343));
		}
		
		node.SetAttribute(StringDecoder.LookupString(-1118857647), this.Edition);
		node.SetAttribute(StringDecoder.LookupString(-1118857601), this.Language);
		node.SetAttribute(StringDecoder.LookupString(-1118857664), this.RendererName);
		node.SetAttribute(StringDecoder.LookupString(-1118857328), this.Left.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118857627), this.Top.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118857621), this.WindowWidth.ToString());
		node.SetAttribute(StringDecoder.LookupString(-1118859235), this.WindowHeight.ToString());
		// Booleans are written as the two looked-up strings that ReadBool compares against.
		node.SetAttribute(StringDecoder.LookupString(-1118856950), this.IsFullscreen ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));

		root.AppendChild(node);
		
		node = xml.CreateElement(StringDecoder.LookupString(-1118838616));
		
		// Subsections are written in the same grouping that LoadSettings reads, one element per
		// group.
		XmlElement subnode = xml.CreateElement(StringDecoder.LookupString(-1118857684));
		
		subnode.SetAttribute(StringDecoder.LookupString(-1118857492), this.ShowGrid ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		subnode.SetAttribute(StringDecoder.LookupString(-1118857529), this.ShowShadows ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		subnode.SetAttribute(StringDecoder.LookupString(-1118857510), this.ShowSelection ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		
		node.AppendChild(subnode);

		subnode = xml.CreateElement(StringDecoder.LookupString(-1118857666));
		
		subnode.SetAttribute(StringDecoder.LookupString(-1118846078), this.Antialias ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		subnode.SetAttribute(StringDecoder.LookupString(-1118857550), this.MultisampleCount.ToString());

		node.AppendChild(subnode);

		subnode = xml.CreateElement(StringDecoder.LookupString(-1118857725));
		
		subnode.SetAttribute(StringDecoder.LookupString(-1118857598), this.FsaaSamples.ToString());
		subnode.SetAttribute(StringDecoder.LookupString(-1118857577), ((int)this.ShadingQuality).ToString());
		subnode.SetAttribute(StringDecoder.LookupString(-1118856862), this.VSync ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		subnode.SetAttribute(StringDecoder.LookupString(-1118856842), this.ShowTooltips ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));
		subnode.SetAttribute(StringDecoder.LookupString(-1118856882), this.SmoothCamera ? StringDecoder.LookupString(-1118856722) : StringDecoder.LookupString(-1118856934));

		node.AppendChild(subnode);

		subnode = xml.CreateElement(StringDecoder.LookupString(-1118857707));
		
		subnode.SetAttribute(StringDecoder.LookupString(-1118856869), this.CameraSpeed.ToString());

		node.AppendChild(subnode);
		
		root.AppendChild(node);
		
		// Save as XML file
		xml.Save(this.FilePath());
	}

	/// <summary>
	/// Same rules as the scene store's readers: an empty attribute gives the passed value, and only
	/// the looked-up true string gives true.
	/// </summary>
	public bool ReadBool(XmlNode node, string attr, bool value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		if (!text.Equals(StringDecoder.LookupString(-1118856722)))
		{
			return false;
		}
		
		return true;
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
	/// An empty attribute counts as missing and gives the passed value.
	/// </summary>
	public string ReadString(XmlNode node, string attr, string value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		return text;
	}

	/// <summary>
	/// Unparseable text returns 0, not the passed value, and hex digits are read without a prefix.
	/// </summary>
	public int ReadHexInt(XmlNode node, string attr, int value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		int result = 0;
		
		int.TryParse(text, NumberStyles.HexNumber, null, out result);
		
		return result;
	}

	/// <summary>
	/// Unparseable or out-of-range text returns 0, not the passed value, and parsing follows the
	/// current culture.
	/// </summary>
	public int ReadInt(XmlNode node, string attr, int value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		int result = 0;
		
		int.TryParse(text, out result);
		
		return result;
	}

	/// <summary>
	/// A negative or unparseable value returns 0.
	/// </summary>
	public uint ReadUInt(XmlNode node, string attr, uint value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		uint result = 0u;
		
		uint.TryParse(text, out result);
		
		return result;
	}

	/// <summary>
	/// Unparseable text keeps the passed value, and float.Parse follows the current culture.
	/// </summary>
	public float ReadFloat(XmlNode node, string attr, float value)
	{
		string text = ((XmlElement)node).GetAttribute(attr);
		
		if (text == null || text == string.Empty)
		{
			return value;
		}
		
		float result = value;
		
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
