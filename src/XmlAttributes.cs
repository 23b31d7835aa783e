/*
 * Reads and writes typed values stored as XML element attributes. Each getter casts the node to an
 * element and returns the caller's default when the attribute is missing or empty, since
 * GetAttribute then yields an empty string; otherwise it parses the text. SetBool writes the
 * "yes"/"no" form that GetBool reads back.
 */
using System;
using System.Xml;
using OpenTK;
using System.Globalization;

static class XmlAttributes
{
    public static bool GetBool(XmlNode node, string attributeName, bool defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        // Only the exact, case-sensitive text "yes" gives true, so "Yes" or "true" read as false.
        if (!s.Equals("yes")) { return false; }

        return true;
    }
    public static Vector3 GetVector3(XmlNode node, string attributeName, Vector3 defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        // Fewer than three characters cannot hold a value plus its two surrounding characters.
        if (s == null || s.Length < 3) { return defaultValue; }
        // Drops the first and last characters whatever they are, e.g. "(1,2,3)" becomes "1,2,3".
        s = s.Substring(1, s.Length - 2);
        string[] parts = s.Split(',');

        Vector3 v = new Vector3();
        // Parts beyond the third are ignored; a missing or unparsable part returns the default.
        if (parts.Length >= 3 &&
            float.TryParse(parts[0], out v.X) &&
            float.TryParse(parts[1], out v.Y) &&
            float.TryParse(parts[2], out v.Z))
        {
            return v;
        }

        return defaultValue;
    }

    public static void SetBool(XmlElement element, string attributeName, bool value)
    {
        element.SetAttribute(attributeName, value ? "yes" : "no");
    }

    public static void SetInt(XmlElement element, string attributeName, int value)
    {
        element.SetAttribute(attributeName, value.ToString());
    }

    public static string GetString(XmlNode node, string attributeName, string defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        return s;
    }

    public static int GetHexInt(XmlNode node, string attributeName, int defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        int i = 0;
        // Text that is not hex, including a "0x" prefix, returns 0 rather than the default; "ff"
        // gives 255.
        int.TryParse(s, NumberStyles.HexNumber, null, out i);
        return i;
    }

    public static int GetInt(XmlNode node, string attributeName, int defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        int i = 0;
        int.TryParse(s, out i);
        return i;
    }

    public static uint GetUInt(XmlNode node, string attributeName, uint defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        uint i = 0;
        uint.TryParse(s, out i);
        return i;
    }

    public static float GetFloat(XmlNode node, string attributeName, float defaultValue)
    {
        string s = ((XmlElement)node).GetAttribute(attributeName);
        if (s == null || s == String.Empty) { return defaultValue; }
        float i = defaultValue;
        // A failed parse sets i to 0, so unparsable text returns 0, not the default.
        float.TryParse(s, out i);
        return i;
    }
}
