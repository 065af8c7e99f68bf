using System.Xml;
using UnityEngine;


/// <summary>
/// Base of every unit: its tile, its build, selection, enabled and armed state, the rise to orbit,
/// destruction, and save and load.
/// </summary>
public class UnitManager : MonoBehaviour
{
	// The rise to orbit moves this many world units a tick, for this many ticks.
	private const float ASCEND_STEP = 1;
	private const int ASCEND_TICKS = 90;
	
	public int gameSpaceX;
	public int gameSpaceY;
	
	public bool isBuilding = true;
	public bool destroyed;
	
	/// <summary>
	/// The command node that the network connected this unit to; null when not connected.
	/// </summary>
	public UnitManager primaryCommandNode;
	
	public bool ascendingToOrbit;
	private int ascendTicks;
	
	public int PACKET_REQUEST_RATE;
	public int PACKETAC_REQUEST_RATE;
	
	private bool _selected;
	private bool _enabled = true;
	private bool _armed = true;
	
	public virtual bool selected
	{
		get { return this._selected; }
		set { this._selected = value; }
	}
	
	public new virtual bool enabled
	{
		get { return this._enabled; }
		set { this._enabled = value; }
	}
	
	public virtual bool armed
	{
		get { return this._armed; }
		set { this._armed = value; }
	}
	
	public virtual void Awake()
	{
	}
	
	public virtual void Start()
	{
		GameSpace.instance.units.Add(this);
	}
	
	public virtual void Update()
	{
	}
	
	/// <summary>
	/// One game tick, run by GameSpace while the game is not paused.
	/// </summary>
	public virtual void GameUpdate()
	{
		if(this.ascendingToOrbit)
		{
			this.transform.position = this.transform.position + new Vector3(0, ASCEND_STEP, 0);
			this.ascendTicks++;
			if(this.ascendTicks >= ASCEND_TICKS)
			{
				this.ascendingToOrbit = false;
				this.ArrivedInOrbit();
			}
		}
	}
	
	/// <summary>
	/// Starts the rise to orbit; the unit leaves the network.
	/// </summary>
	public void AscendToOrbit()
	{
		this.ascendingToOrbit = true;
		this.primaryCommandNode = null;
	}
	
	protected virtual void ArrivedInOrbit()
	{
	}
	
	public virtual void DestroyUnit(bool explosionEffect, float scale, bool manual)
	{
		this.destroyed = true;
		GameSpace.instance.units.Remove(this);
		
		if(explosionEffect)
		{
			EffectManager.GetEffect("Explosion", this.transform.position, new Vector3(scale, scale, scale), 0);
		}
		
		Object.Destroy(this.gameObject);
	}
	
	public virtual void BuildComplete()
	{
		this.isBuilding = false;
	}
	
	public bool OverPowerZone()
	{
		return GameSpace.instance.powerZoneMap[this.gameSpaceX + this.gameSpaceY * GameSpace.GAMESPACE_WIDTH] > 0;
	}
	
	/// <summary>
	/// Whether the tile under the mouse is within range tiles of (x, y) on both axes.
	/// </summary>
	public static bool IsMouseOver(int x, int y, int range)
	{
		Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		int mouseGameSpaceX = GameSpace.instance.GetGameSpaceX(mouseWorldPos.x);
		int mouseGameSpaceY = GameSpace.instance.GetGameSpaceY(mouseWorldPos.y);
		
		return Mathf.Abs(mouseGameSpaceX - x) <= range && Mathf.Abs(mouseGameSpaceY - y) <= range;
	}
	
	#region xml
	public virtual XmlElement GetXMLRoot(XmlNode doc)
	{
		return XMLHelper.WriteNode(doc, "Unit");
	}
	
	public virtual XmlNode WriteXML(XmlNode doc)
	{
		XmlNode node = this.GetXMLRoot(doc);
		
		XMLHelper.WriteNode(node, "gsX", this.gameSpaceX);
		XMLHelper.WriteNode(node, "gsY", this.gameSpaceY);
		XMLHelper.WriteNode(node, "b", this.isBuilding);
		XMLHelper.WriteNode(node, "e", this.enabled);
		XMLHelper.WriteNode(node, "a", this.armed);
		
		return node;
	}
	
	public virtual void ReadXML(XmlNode node)
	{
		this.gameSpaceX = XMLHelper.ReadIntNode(node, "gsX");
		this.gameSpaceY = XMLHelper.ReadIntNode(node, "gsY");
		this.isBuilding = XMLHelper.ReadBoolNode(node, "b");
		this.enabled = XMLHelper.ReadBoolNode(node, "e");
		this.armed = XMLHelper.ReadBoolNode(node, "a");
	}
	#endregion
}
