/*
 * Marks a square of grid cells around the unit in the shared anti-orbital map, and draws a
 * matching field sprite that is visible only while the command center's orbital fire mode is
 * active. The covered cells are added to the map at Start when RANGE is above zero, and removed
 * again when the unit is destroyed. While the mouse is near the unit, two labels show its
 * ProducerManager's amount and interval. Destroying the unit also clears a per-system inhibited
 * flag, updates achievement stats and destroys non-manually every target that NullifierManager
 * returns for its position.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class InhibitorManager : UnitManager
{
	/// <summary>
	/// True while this unit's cells are counted in antiOrbitalMap. DeployField uses it so that each
	/// increment is matched by exactly one decrement.
	/// </summary>
	private bool deployed;
	
	private Camera mainCamera;
	private ProducerManager pm;
	
	private UILabel infoLabel;
	private UILabel infoLabel2;
	/// <summary>
	/// Last production amount and interval written to the labels, so Update rebuilds the label text
	/// only when a value changes.
	/// </summary>
	private int setAmt;
	private int setInterval;
	
	private Transform aeField;
	
	private int _RANGE;
	/// <summary>
	/// Setting the range also resizes the field sprite through SetField, so a range read from XML
	/// is drawn at the right size. It does not move the counts already added to antiOrbitalMap.
	/// </summary>
	public int RANGE
	{
		get { return this._RANGE; }
		set
		{
			this._RANGE = value;
			this.SetField();
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		
		this.isBuilding = false;
		this.pm = this.GetComponent<ProducerManager>();
		
		// The child named "AEField" must exist: SetField and Update dereference aeField without a
		// null check.
		this.aeField = this.transform.Find("AEField");
		this.SetField();
		
		this.mainCamera = Camera.main;
	}
	
	public override void Start()
	{
		base.Start();
		
		GameSpace.instance.inhibitors.Add(this);
		
		this.infoLabel = LabelManager.GetLabel(this.transform, string.Empty, new Vector3(0, 15, 0), false, UIWidget.Pivot.Center);
		this.infoLabel2 = LabelManager.GetLabel(this.transform, string.Empty, new Vector3(0, 5, 0), false, UIWidget.Pivot.Center);
		
		// Amount is divided by 1,000,000 and rounded to two decimals, for example 2,500,000
		// becomes 2.5. Interval is divided by 30 and rounded the same way, for example 45 becomes
		// 1.5.
		float productionBaseAmt = Mathf.Round((pm.productionBaseAmt / 1000000f) * 100) / 100;
		float productionInterval = Mathf.Round((pm.productionInterval / 30f) * 100) / 100;
		
		this.infoLabel.text = "Amt: " + productionBaseAmt;
		this.infoLabel2.text = "Interval: " + productionInterval;
		
		this.setAmt = pm.productionBaseAmt;
		this.setInterval = pm.productionInterval;
		
		// Called again because RANGE may have changed since Awake.
		this.SetField();
		
		// A range of zero or less leaves the field undeployed, so destroying the unit later
		// changes no map cells.
		if(this.RANGE > 0)
		{
			this.DeployField(true);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		// While the pointer is over a UI element, the whole method returns early, so label
		// visibility, field visibility and label text all stay as they were.
		if(UICamera.hoveredObject != null)
		{
			return;
		}
		
		Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		int mouseGameSpaceX = GameSpace.instance.GetGameSpaceX(mouseWorldPos.x);
		int mouseGameSpaceY = GameSpace.instance.GetGameSpaceY(mouseWorldPos.y);
		
		// Hover box: at most 3 cells from the unit on each axis, which is a 7 by 7 cell square.
		bool isMouseOver = Mathf.Abs(mouseGameSpaceX - this.gameSpaceX) < 4 && Mathf.Abs(mouseGameSpaceY - this.gameSpaceY) < 4;
		if(isMouseOver)
		{
			this.infoLabel.enabled = true;
			this.infoLabel2.enabled = true;
		}
		else
		{
			this.infoLabel.enabled = false;
			this.infoLabel2.enabled = false;
		}
		
		// The field sprite is shown only while an orbital fire mode is selected. The active flag
		// is written only when it has to change.
		if(GameSpace.instance.commandCenter.orbitalFireMode != CommandCenterManager.OrbitalFireMode.None)
		{
			if(!this.aeField.gameObject.active)
			{
				this.aeField.gameObject.active = true;
			}
		}
		else
		{
			if(this.aeField.gameObject.active)
			{
				this.aeField.gameObject.active = false;
			}
		}
		
		if(pm.productionBaseAmt != this.setAmt)
		{
			this.setAmt = pm.productionBaseAmt;
			float productionBaseAmt = Mathf.Round((pm.productionBaseAmt / 1000000f) * 100) / 100;
			this.infoLabel.text = "Amt: " + productionBaseAmt;
		}
		if(pm.productionInterval != this.setInterval)
		{
			this.setInterval = pm.productionInterval;
			float productionInterval = Mathf.Round((pm.productionInterval / 30f) * 100) / 100;
			this.infoLabel2.text = "Interval: " + productionInterval;
		}
	}
	
	public override void DestroyUnit(bool explosionEffect, float scale, bool manual)
	{
		// The field is withdrawn first: DeployField does nothing once the unit is destroyed.
		this.DeployField(false);
		base.DestroyUnit(explosionEffect, scale, manual);
		
		// The existing count of inhibited systems, and the stat compared against it below, are
		// read only after this inhibitor has left the list.
		GameSpace.instance.inhibitors.Remove(this);
		
		bool wasInhibited = false;
		if(GameSpace.systemGUIDToUninhibit != null)
		{
			// The old flag is read before it is cleared. That tells the stat code below whether
			// this destruction is what un-inhibited the system.
			wasInhibited = InhibitedManager.GetInhibited(GameSpace.systemGUIDToUninhibit);
			InhibitedManager.SetInhibited(GameSpace.systemGUIDToUninhibit, false);
		}
		
		// carefully watch the order here
		// workaround for the fact that IAP reset deploys a whole bunch of inhibitors all at the same time
		// so they don't all disable, but the 200 achievement is still satisfied
		if(!manual && SectorManager.ID == 200)
		{
			int inhibitedCount = InhibitedManager.GetInhibitedCount("200");
			int stat = CW3SteamAchievements.instance.GetStat("STAT_INHIBITORS").val;
			
			// newStat: if the stat is behind the inhibited count, it is raised to that count, e.g.
			// stat 3 and count 7 gives 7. Otherwise it is incremented only when the system was
			// inhibited. -1 means no change to report.
			int newStat = 0;
			if(stat < inhibitedCount)
			{
				CW3SteamAchievements.instance.SetStat("STAT_INHIBITORS", inhibitedCount);
				
				newStat = inhibitedCount;
			}
			else if(wasInhibited)
			{
				newStat = CW3SteamAchievements.instance.AddToStat("STAT_INHIBITORS", 1);
			}
			else
			{
				newStat = -1;
			}
			
			// Progress for values 0 to 20 goes to ACH_17 out of 20, for values 21 to 50 to ACH_18
			// out of 50, and for anything above 50 to neither.
			if(newStat >= 0)
			{
				if(newStat <= 20)
				{
					CW3SteamAchievements.instance.SetAchievementProgress(CW3SteamAchievements.Achievement.ACH_17, (uint)newStat, 20);
				}
				else if(newStat <= 50)
				{
					CW3SteamAchievements.instance.SetAchievementProgress(CW3SteamAchievements.Achievement.ACH_18, (uint)newStat, 50);
				}
			}
		}
		
		int em = UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_EMITTER);
		int sp = UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_SPORETOWER);
		int ru = UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_RUNNER);
		int rn = UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_RUNNERNEST);
		int ae = UnitSettings.GetEnemyKilledCount(UnitSettings.UNIT_AIREXCLUSION);
		
		// ACH_131 unlocks only when none of the five enemy unit types has a kill count above zero.
		if(em <= 0 && sp <= 0 && ru <= 0 && rn <= 0 && ae <= 0)
		{
			CW3SteamAchievements.instance.UnlockAchievement(CW3SteamAchievements.Achievement.ACH_131);
		}
		
		if(!manual)
		{
			// Each target that is not yet destroyed is destroyed with manual false. A target that
			// is itself an inhibitor therefore runs this same non-manual chain in turn.
			List<UnitManager> targets = NullifierManager.GetNullifierTargets(this.gameSpaceX, this.gameSpaceY, 100000);
			if(targets != null)
			{
				foreach(UnitManager unit in targets)
				{
					if(!unit.destroyed)
					{
						unit.DestroyUnit(true, 2, false);
					}
				}
			}
		}
	}
	
	public override void GameUpdate()
	{
		base.GameUpdate();
	}
	
	private void SetField()
	{
		// Sprite side is RANGE * 2 * 8. For example, RANGE 5 gives 80 by 80.
		this.aeField.GetComponent<PackedSprite>().SetSize((this.RANGE * 2) * 8, (this.RANGE * 2) * 8);
		this.aeField.GetComponent<PackedSprite>().SetColor(new Color(1, 0.7f, 0.7f, 0.4f));
	}
	
	public void DeployField(bool deploy)
	{
		if(this.destroyed)
		{
			return;
		}
		
		// Deploying twice or withdrawing twice does nothing, which keeps the per-cell counts
		// balanced.
		if(deploy && deployed)
		{
			return;
		}
		
		if(!deploy && !deployed)
		{
			return;
		}
		
		this.deployed = deploy;
		// Covers the (2*RANGE+1) squared cells centered on the unit, clipped to the map edges.
		// RANGE 5 gives 11 by 11, or 121 cells. The cells are counters rather than flags, so where
		// fields overlap, removing one field leaves the others' coverage in place.
		for(int y = this.gameSpaceY - RANGE; y <= this.gameSpaceY + RANGE; y++)
		{
			for(int x = this.gameSpaceX - RANGE; x <= this.gameSpaceX + RANGE; x++)
			{
				if(x >= 0 && y >= 0 && x < GameSpace.GAMESPACE_WIDTH && y < GameSpace.GAMESPACE_HEIGHT)
				{
					if(deployed)
					{
						GameSpace.instance.antiOrbitalMap[x + y * GameSpace.GAMESPACE_WIDTH]++;
					}
					else
					{
						GameSpace.instance.antiOrbitalMap[x + y * GameSpace.GAMESPACE_WIDTH]--;
					}
				}
			}
		}
	}
	
	#region xml
	public override XmlElement GetXMLRoot(XmlNode doc)
	{
		return XMLHelper.WriteNode(doc, "Inhibitor");
	}
	
	public override XmlNode WriteXML(XmlNode doc) 
    {
		XmlNode node = base.WriteXML(doc);

    	XMLHelper.WriteNode(node, "inhR", RANGE);

		return node;
    }
	
	public override void ReadXML(XmlNode node)
	{
		base.ReadXML(node);
		// Assigned through the property, so the sprite is resized as well. Deploying still happens
		// in Start.
		RANGE = XMLHelper.ReadIntNode(node, "inhR");
	}
	#endregion
}
