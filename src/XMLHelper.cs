using System.Collections.Generic;
using System.Xml;


/// <summary>
/// Writes and reads the child elements of a saved game. The parent may be the document itself. A
/// missing node reads as 0, false or no strings.
/// </summary>
public class XMLHelper
{
	public static XmlElement WriteNode(XmlNode parent, string name)
	{
		XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
		XmlElement element = doc.CreateElement(name);
		parent.AppendChild(element);
		return element;
	}
	
	public static void WriteNode(XmlNode parent, string name, int value)
	{
		WriteNode(parent, name).InnerText = value.ToString();
	}
	
	public static void WriteNode(XmlNode parent, string name, bool value)
	{
		WriteNode(parent, name).InnerText = value.ToString();
	}
	
	/// <summary>
	/// One child element a string.
	/// </summary>
	public static void WriteNode(XmlNode parent, string name, string[] values)
	{
		XmlElement element = WriteNode(parent, name);
		foreach(string value in values)
		{
			WriteNode(element, "s").InnerText = value;
		}
	}
	
	public static int ReadIntNode(XmlNode parent, string name)
	{
		XmlNode node = parent.SelectSingleNode(name);
		return node == null ? 0 : int.Parse(node.InnerText);
	}
	
	public static bool ReadBoolNode(XmlNode parent, string name)
	{
		XmlNode node = parent.SelectSingleNode(name);
		return node != null && bool.Parse(node.InnerText);
	}
	
	public static string[] ReadStringArrayNode(XmlNode parent, string name)
	{
		List<string> values = new List<string>();
		XmlNode node = parent.SelectSingleNode(name);
		if(node != null)
		{
			foreach(XmlNode child in node.ChildNodes)
			{
				values.Add(child.InnerText);
			}
		}
		return values.ToArray();
	}
	
	public static bool NodeExists(XmlNode node, string xpath)
	{
		return node.SelectSingleNode(xpath) != null;
	}
}
