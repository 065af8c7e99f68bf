/*
 * Controls a unit that, once it has a primary command node and is enabled and armed, ascends to
 * orbit. On arrival it opens its own message dialog, pauses the game and destroys itself. If
 * another message dialog is already showing, arrival is deferred through the arrivedInOrbit flag
 * and retried each game tick. The dialog is built from a prefab under the UI message panel, and
 * its messages are saved and loaded with the unit.
 */
using System.Xml;
using UnityEngine;


public class MessageArtifactManager : UnitManager
{
	public GameObject messageDialogPrefab;
	
	[System.NonSerialized]
	public MessageDialogManager mdm;
	
	/// <summary>
	/// True while arrival is waiting for another dialog to close. While it is set, GameUpdate skips
	/// all other logic and DestroyUnit is ignored.
	/// </summary>
	private bool arrivedInOrbit;
	
	public MessageArtifactManager()
	{
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
		GameSpace.instance.messageArtifacts.Add(this);
		
		if(this.mdm == null)
		{
			this.CreateMDM();
		}
	}
	
	private void CreateMDM()
	{
		GameObject messageDialog = (GameObject)GameObject.Instantiate(messageDialogPrefab);
		messageDialog.transform.parent = UberFind.Find("UI Root (2D)", "MessageDialogPanel").transform;
		messageDialog.transform.localScale = Vector3.one;
		messageDialog.transform.localPosition = new Vector3(0, 0, -1);
        
		this.mdm = messageDialog.GetComponent<MessageDialogManager>();
		// The new dialog starts with no messages; ReadXML fills it when loading.
		this.mdm.ClearMessages();
	}
	
	public override void GameUpdate()
	{
		if(this.arrivedInOrbit)
		{
			this.DeferredArrivedInOrbit();
			return;
		}
		
		base.GameUpdate();
		
		if(this.primaryCommandNode != null)
		{
			if(this.enabled && this.armed)
			{
				this.AscendToOrbit();
				
				AudioController.Play("blastoff");
			}
		}
		
		if(this.ascendingToOrbit)
		{
			EffectManager.GetEffect("MoveTrail", this.transform.localPosition + new Vector3(0, 0, 0.01f), this.transform.localScale, 0.025f);
		}
	}
	
	private void DeferredArrivedInOrbit()
	{
		if(MessageDialogManager.messageDialogManagerShowing)
		{
			this.arrivedInOrbit = true;
		}
		else
		{
			// The flag is cleared before DestroyUnit, which returns early while it is set.
			this.arrivedInOrbit = false;
			
			this.mdm.Show();
			GameSpace.instance.paused = true;
		    
			this.DestroyUnit(false, 1, false);
		}
	}
	
	protected override void ArrivedInOrbit()
	{
		base.ArrivedInOrbit();
		
		this.DeferredArrivedInOrbit();
	}
	
	public override void DestroyUnit(bool explosionEffect, float scale, bool manual)
	{
		if(this.arrivedInOrbit)
		{
			return;
		}
		
		GameSpace.instance.messageArtifacts.Remove(this);
		
		// Explosion is always off for this unit, whatever the caller passes.
		base.DestroyUnit(false, scale, manual);
	}
	
	#region xml
	public override XmlElement GetXMLRoot(XmlNode doc)
	{
		return XMLHelper.WriteNode(doc, "MessageArtifact");
	}
	
	public override XmlNode WriteXML(XmlNode doc) 
    {
		XmlNode node = base.WriteXML(doc);

		this.mdm.WriteXML(node);
		XMLHelper.WriteNode(node, "aior", this.arrivedInOrbit);

		return node;
    }
	
	public override void ReadXML(XmlNode node)
	{
		base.ReadXML(node);
		
		// Creating the dialog here means loading does not depend on Start having run first.
		if(this.mdm == null)
		{
			this.CreateMDM();
		}
		this.mdm.ReadXML(node.SelectSingleNode("Messages"));
		this.arrivedInOrbit = XMLHelper.ReadBoolNode(node, "aior");
	}
	#endregion
}
