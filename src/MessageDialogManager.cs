using System.Xml;
using UnityEngine;


/// <summary>
/// The dialog that shows a message artifact's messages. Only one dialog shows at a time.
/// </summary>
public class MessageDialogManager : MonoBehaviour
{
	public static bool messageDialogManagerShowing;
	
	public string[] messages = new string[0];
	
	public void ClearMessages()
	{
		this.messages = new string[0];
	}
	
	public void Show()
	{
		this.gameObject.SetActiveRecursively(true);
		this.GetComponent<UILabel>().text = string.Join("\n", this.messages);
		messageDialogManagerShowing = true;
	}
	
	/// <summary>
	/// The dialog's close button.
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActiveRecursively(false);
		messageDialogManagerShowing = false;
	}
	
	public void WriteXML(XmlNode node)
	{
		XMLHelper.WriteNode(node, "Messages", this.messages);
	}
	
	public void ReadXML(XmlNode messagesNode)
	{
		this.messages = XMLHelper.ReadStringArrayNode(messagesNode.ParentNode, messagesNode.Name);
	}
}
