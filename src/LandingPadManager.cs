/*
 * Controls a pad that owns one aircraft (a FlyManager object) and a flight route made of a start
 * cell and a finish cell. Two routes are kept: a pending one being picked by the player, and a
 * deployed one already sent to the aircraft; -1 in a coordinate means unset. SetStart and
 * SetFinish move the pending route into the deployed one and launch. Relaunch flies the deployed
 * route again, for example when the pad is re-enabled. ShowIndicators creates the markers and
 * lines on first use and syncs them to both routes. The deployed markers fade a little each game
 * tick and return to full opacity on hover or selection.
 */
using System.Xml;
using UnityEngine;


public class LandingPadManager : UnitManager
{
	public GameObject flyingUnit;
	
	private GameObject startIndicator;
	private GameObject finishIndicator;
	private GameObject deployedStartIndicator;
	private GameObject deployedFinishIndicator;
	
	private VectorLine dualTargetLine;
	private VectorLine deployedDualTargetLine;
	
	private PackedSprite deployedStartIndicatorSprite;
	private PackedSprite deployedFinishIndicatorSprite;
	
	/// <summary>
	/// Opacity of the deployed markers and line. GameUpdate lowers it by 0.005 per tick, so a value
	/// of 1 fades out over about 200 ticks. Update resets it to 1 on hover or selection.
	/// </summary>
	[System.NonSerialized]
	public float alpha;
	
	/// <summary>
	/// When set, SetFinish does not call Fly while the aircraft is sitting on the pad.
	/// </summary>
	[System.NonSerialized]
	public bool autoLaunch;
	
	private int startGameSpaceX = -1;
	private int startGameSpaceY = -1;
	private int finishGameSpaceX = -1;
	private int finishGameSpaceY = -1;

	private int deployedStartGameSpaceX = -1;
	private int deployedStartGameSpaceY = -1;
	private int deployedFinishGameSpaceX = -1;
	private int deployedFinishGameSpaceY = -1;
	
	// min distance between start and finish
	private const int MIN_LINE_RANGE = 5;
	
	[System.NonSerialized]
	public bool overPZ;
	
	/// <summary>
	/// Makes the packet request rates be set only once, on the first game tick after building ends.
	/// </summary>
	private bool prrSet;
	
	public LandingPadManager()
	{
	}
	
	public override bool selected
	{
		get
		{
			return base.selected;
		}
		set
		{
			// The aircraft's indicated flag follows selection. Deselecting drops only the pending
			// route; the deployed route is kept.
			base.selected = value;
			
			if(flyingUnit != null)
			{
				flyingUnit.GetComponent<FlyManager>().indicated = value;
			}
			
			if(!value)
			{
				this.startGameSpaceX = -1;
				this.startGameSpaceY = -1;
				this.finishGameSpaceX = -1;
				this.finishGameSpaceY = -1;
			}
			
			this.ShowIndicators();
		}
	}
	
	public override bool enabled
	{
		get
		{
			return base.enabled;
		}
		set
		{
			// Relaunch is triggered only by a change from disabled to enabled, and only once
			// building is done. It is called with false so the takeoff sound plays.
			bool relaunch = false;
			
			if(!base.enabled)
			{
				if(value)
				{
					relaunch = true;
				}
			}
			
			base.enabled = value;
			
			if(relaunch && !this.isBuilding)
			{
				this.Relaunch(false);
			}
			
			if(flyingUnit != null)
			{
				flyingUnit.GetComponent<FlyManager>().enabled = value;
			}
		}
	}
	
	public override bool armed
	{
		get
		{
			return base.armed;
		}
		set
		{
			base.armed = value;
			if(flyingUnit != null)
			{
				flyingUnit.GetComponent<FlyManager>().armed = value;
			}
		}
	}
	
	public override void Start()
	{
		base.Start();
		
		this.CreateAircraft();
		
		overPZ = OverPowerZone();
	}
	
	/// <summary>
	/// The aircraft is created only once, with the pad's enabled and armed state, and kept inactive
	/// while the pad is being built; BuildComplete then turns it on.
	/// </summary>
	public void CreateAircraft()
	{
		// The aircraft is spawned at the pad's own cell. It starts at full health, is marked as
		// not building and is linked back to this pad through landingPadManager.
		if(this.flyingUnit == null)
		{
			this.flyingUnit = GameSpace.instance.commandCenter.CreateUnit(GetUnitName(), this.gameSpaceX, this.gameSpaceY, false);
			FlyManager flyManager = this.flyingUnit.GetComponent<FlyManager>();
			flyManager.health = flyManager.MAX_HEALTH;
			flyManager.isBuilding = false;
			flyManager.enabled = this.enabled;
			flyManager.armed = this.armed;
			this.flyingUnit.SetActiveRecursively(!this.isBuilding);
			
			flyManager.landingPadManager = this;
		}
	}
	
	/// <summary>
	/// Virtual name passed to CreateUnit for the aircraft; the base version returns an empty
	/// string.
	/// </summary>
	public virtual string GetUnitName()
	{
		return string.Empty;
	}
	
	public override void Update()
	{
		base.Update();
		
		// Fading runs only once ShowIndicators has created the deployed start marker.
		if(this.deployedStartIndicatorSprite != null)
		{
			if(alpha != 1)
			{
				// Full opacity comes back when the pad is selected, or when the mouse is within 3
				// cells of the pad, of the aircraft, or of a deployed marker that is still partly
				// visible.
				if(this.selected || UnitManager.IsMouseOver(this.gameSpaceX, this.gameSpaceY, 3) || (flyingUnit != null && UnitManager.IsMouseOver(GameSpace.instance.GetGameSpaceX(this.flyingUnit.transform.localPosition.x), GameSpace.instance.GetGameSpaceY(this.flyingUnit.transform.position.y), 3) || (this.deployedStartIndicator != null && this.deployedStartIndicatorSprite.color.a > 0 && UnitManager.IsMouseOver(GameSpace.instance.GetGameSpaceX(this.deployedStartIndicator.transform.localPosition.x), GameSpace.instance.GetGameSpaceY(this.deployedStartIndicator.transform.position.y), 3)) || (this.deployedFinishIndicator != null && this.deployedFinishIndicatorSprite.color.a > 0 && UnitManager.IsMouseOver(GameSpace.instance.GetGameSpaceX(this.deployedFinishIndicator.transform.localPosition.x), GameSpace.instance.GetGameSpaceY(this.deployedFinishIndicator.transform.position.y), 3))))
				{
					alpha = 1;
				}
			}
			
			// Colors are rewritten only when the alpha actually differs, which avoids a SetColor
			// call every frame.
			if(this.deployedStartIndicatorSprite.color.a != alpha)
			{
				this.deployedStartIndicatorSprite.SetColor(new Color(this.deployedStartIndicatorSprite.color.r, this.deployedStartIndicatorSprite.color.g, this.deployedStartIndicatorSprite.color.b, alpha));
			}
			if(this.deployedFinishIndicatorSprite != null && this.deployedFinishIndicatorSprite.color.a != alpha)
			{
				this.deployedFinishIndicatorSprite.SetColor(new Color(this.deployedFinishIndicatorSprite.color.r, this.deployedFinishIndicatorSprite.color.g, this.deployedFinishIndicatorSprite.color.b, alpha));
			}
			
			if(this.deployedDualTargetLine != null)
			{
				if(this.deployedDualTargetLine.color.a != alpha)
				{
					this.deployedDualTargetLine.SetColor(new Color(this.deployedDualTargetLine.color.r, this.deployedDualTargetLine.color.g, this.deployedDualTargetLine.color.b, alpha));
				}
			}
		}
	}
	
	public override void GameUpdate()
	{
		base.GameUpdate();
		
		if(alpha > 0)
		{
			this.alpha -= 0.005f;
		}
		
		if(!prrSet && !this.isBuilding)
		{
			// Both rates become 15, or 5 when the pad is over a power zone (overPZ, which is
			// computed once in Start).
			PACKETAC_REQUEST_RATE = 15 - ((overPZ) ? 10 : 0);
			PACKET_REQUEST_RATE = 15 - ((overPZ) ? 10 : 0);
			prrSet = true;
		}
	}
	
	public override void BuildComplete()
	{
		base.BuildComplete();
		
		if(this.flyingUnit != null)
		{
			this.flyingUnit.SetActiveRecursively(true);
		}
	}
	
	public override void DestroyUnit(bool explosionEffect, float scale, bool manual)
	{
		// The early return makes repeated destroy calls harmless. The aircraft is destroyed before
		// the pad, with the same manual flag.
		if(this.destroyed)
		{
			return;
		}
		
		if(this.flyingUnit != null)
		{
			this.flyingUnit.GetComponent<FlyManager>().DestroyUnit(manual);
		}
		
		base.DestroyUnit(explosionEffect, scale, manual);
		
		// Lines and marker objects are created separately from the pad, so they are freed here by
		// hand. After this, ShowIndicators returns early because the pad is destroyed.
		if(dualTargetLine != null)
		{
			VectorLine.Destroy(ref dualTargetLine);
			dualTargetLine = null;
		}
		if(this.deployedDualTargetLine != null)
		{
			VectorLine.Destroy(ref deployedDualTargetLine);
			deployedDualTargetLine = null;
		}
		
		if(this.startIndicator != null)
		{
			Object.Destroy(this.startIndicator);
			this.startIndicator = null;
		}
		if(this.finishIndicator != null)
		{
			Object.Destroy(this.finishIndicator);
			this.finishIndicator = null;
		}
		if(this.deployedStartIndicator != null)
		{
			Object.Destroy(this.deployedStartIndicator);
			this.deployedStartIndicator = null;
		}
		if(this.deployedFinishIndicator != null)
		{
			Object.Destroy(this.deployedFinishIndicator);
			this.deployedFinishIndicator = null;
		}
	}
	
	/// <summary>
	/// Resets both routes and hides every marker and line. The aircraft's current flight is not
	/// touched.
	/// </summary>
	public void ClearTargets()
	{
		this.startGameSpaceX = -1;
		this.startGameSpaceY = -1;
		this.finishGameSpaceX = -1;
		this.finishGameSpaceY = -1;
		this.deployedStartGameSpaceX = -1;
		this.deployedStartGameSpaceY = -1;
		this.deployedFinishGameSpaceX = -1;
		this.deployedFinishGameSpaceY = -1;
		
		this.ShowIndicators();
	}
	
	/// <summary>
	/// Choosing a new start throws away any pending finish.
	/// </summary>
	public void SetStart(int gameSpaceX, int gameSpaceY)
	{
		this.startGameSpaceX = gameSpaceX;
		this.startGameSpaceY = gameSpaceY;
		this.finishGameSpaceX = -1;
		this.finishGameSpaceY = -1;
		
		this.ShowIndicators();
	}
	
	public void SetFinish(int gameSpaceX, int gameSpaceY)
	{
		// Does nothing without an aircraft and a pending start; only the indicators are refreshed.
		if(this.flyingUnit != null && this.startGameSpaceX != -1)
		{
			FlyManager fm = this.flyingUnit.GetComponent<FlyManager>();
			
			this.finishGameSpaceX = gameSpaceX;
			this.finishGameSpaceY = gameSpaceY;
			
			int dx = this.finishGameSpaceX - this.startGameSpaceX;
			int dy = this.finishGameSpaceY - this.startGameSpaceY;
			int dist = dx * dx + dy * dy;
			
			// A finish closer than 5 cells is dropped, so the route keeps only a start. For
			// example, start (10,10) and finish (13,13) gives 9+9=18, which is below 25, so the
			// finish is dropped. Finish (14,13) gives 16+9=25, so it is kept.
			if(dist < MIN_LINE_RANGE * MIN_LINE_RANGE)
			{
				this.finishGameSpaceX = -1;
				this.finishGameSpaceY = -1;
			}
			
			// Launches only when the pad is enabled and built. The route below is stored as
			// deployed whether or not it launched, so enabling the pad later relaunches it.
			if(this.enabled && !this.isBuilding)
			{
				if(!autoLaunch || fm.currentState != FlyManager.FlyState.OnPad)
				{
					fm.Fly(this.startGameSpaceX, this.startGameSpaceY, this.finishGameSpaceX, this.finishGameSpaceY);
				}
			}
			
			this.deployedStartGameSpaceX = this.startGameSpaceX;
			this.deployedStartGameSpaceY = this.startGameSpaceY;
			this.deployedFinishGameSpaceX = this.finishGameSpaceX;
			this.deployedFinishGameSpaceY = this.finishGameSpaceY;
			
			this.startGameSpaceX = -1;
			this.startGameSpaceY = -1;
			this.finishGameSpaceX = -1;
			this.finishGameSpaceY = -1;
			
			// Deselecting also runs ShowIndicators through the selected setter.
			if(this.selected)
			{
				this.selected = false;
			}
		}
		
		this.ShowIndicators();
	}
	
	public void Relaunch(bool suppressLaunchSound = true)
	{
		// With no deployed route there is nothing to fly. Otherwise flyingUnit is assumed to
		// exist.
		if(this.deployedStartGameSpaceX == -1)
		{
			return;
		}
		
		FlyManager fm = this.flyingUnit.GetComponent<FlyManager>();
		// The takeoff sound is switched off only for this one Fly call, then turned back on.
		if(suppressLaunchSound)
		{
			fm.playTakeoffSound = false;
		}
		
		fm.Fly(this.deployedStartGameSpaceX, this.deployedStartGameSpaceY, this.deployedFinishGameSpaceX, this.deployedFinishGameSpaceY);
		
		if(suppressLaunchSound)
		{
			fm.playTakeoffSound = true;
		}
	}
	
	/// <summary>
	/// Unlike SetStart, this keeps any pending finish. It and SetTempFinish only move markers and
	/// never launch.
	/// </summary>
	public void SetTempStart(int gameSpaceX, int gameSpaceY)
	{
		this.startGameSpaceX = gameSpaceX;
		this.startGameSpaceY = gameSpaceY;
		
		this.ShowIndicators();
	}
	
	public void SetTempFinish(int gameSpaceX, int gameSpaceY)
	{
		if(this.startGameSpaceX != -1)
		{
			this.finishGameSpaceX = gameSpaceX;
			this.finishGameSpaceY = gameSpaceY;
			
			this.ShowIndicators();
		}
	}
	
	private void ShowIndicators()
	{
		if(destroyed)
		{
			return;
		}
		
		// The line and marker objects are built on first use. Placeholder points keep the lines
		// inactive until real endpoints are set below.
		if(this.dualTargetLine == null)
		{
			Vector3[] linePoints = new Vector3[2];
			linePoints[0] = Vector3.one;
			linePoints[1] = Vector3.one;
			
			dualTargetLine = new VectorLine("dualTargetLine", linePoints, new Color(1, 1, 1, 0.3f), GameSpace.instance.vectorLineMaterial, 1);
			dualTargetLine.active = false;
		}
		
		if(this.deployedDualTargetLine == null)
		{
			Vector3[] linePoints = new Vector3[2];
			linePoints[0] = Vector3.one;
			linePoints[1] = Vector3.one;
			
			deployedDualTargetLine = new VectorLine("deployedDualTargetLine", linePoints, new Color(1, 1, 1, 0.3f), GameSpace.instance.vectorLineMaterial, 1);
			deployedDualTargetLine.active = false;
		}
		
		if(this.deployedStartIndicator == null)
        {
            this.deployedStartIndicator = GameSpace.instance.commandCenter.CreateGhost("Drone", this, true);
            this.deployedStartIndicatorSprite = this.deployedStartIndicator.GetComponent<PackedSprite>();
        }
        if(this.deployedFinishIndicator == null)
        {
            this.deployedFinishIndicator = GameSpace.instance.commandCenter.CreateGhost("Drone", this, true);
            this.deployedFinishIndicatorSprite = this.deployedFinishIndicator.GetComponent<PackedSprite>();
        }
		
		if(this.startIndicator == null)
		{
            this.startIndicator = (GameObject)Instantiate(Resources.Load("DroneTargetIndicator"), new Vector3(0, 0, -0.01f), Quaternion.identity);
		}
		if(this.finishIndicator == null)
		{
			this.finishIndicator = (GameObject)Instantiate(Resources.Load("DroneTargetIndicator"), new Vector3(0, 0, -0.01f), Quaternion.identity);
		}
		
		if(this.startGameSpaceX != -1)
		{
			if(!this.startIndicator.GetComponent<Renderer>().enabled)
			{
				this.startIndicator.GetComponent<Renderer>().enabled = true;
			}
			this.startIndicator.transform.position = new Vector3(GameSpace.instance.GetWorldX(startGameSpaceX), GameSpace.instance.GetWorldY(startGameSpaceY), -0.01f);
			
			// Pending markers are green; the finish turns red while it is too close to count,
			// matching the check in SetFinish.
			this.startIndicator.GetComponent<PackedSprite>().SetColor(new Color(0, 1, 0));
		}
		else
		{
			if(this.startIndicator.GetComponent<Renderer>().enabled)
			{
				this.startIndicator.GetComponent<Renderer>().enabled = false;
			}
		}
		if(this.finishGameSpaceX != -1)
		{
			if(!this.finishIndicator.GetComponent<Renderer>().enabled)
			{
				this.finishIndicator.GetComponent<Renderer>().enabled = true;
			}
			this.finishIndicator.transform.position = new Vector3(GameSpace.instance.GetWorldX(finishGameSpaceX), GameSpace.instance.GetWorldY(finishGameSpaceY), -0.01f);
			
			int dx = this.finishGameSpaceX - this.startGameSpaceX;
			int dy = this.finishGameSpaceY - this.startGameSpaceY;
			int dist = dx * dx + dy * dy;
			
			if(dist < MIN_LINE_RANGE * MIN_LINE_RANGE)
			{
				this.finishIndicator.GetComponent<PackedSprite>().SetColor(new Color(1, 0, 0));
			}
			else
			{
				this.finishIndicator.GetComponent<PackedSprite>().SetColor(new Color(0, 1, 0));
			}
		}
		else
		{
			if(this.finishIndicator.GetComponent<Renderer>().enabled)
			{
				this.finishIndicator.GetComponent<Renderer>().enabled = false;
			}
		}
		if(this.deployedStartGameSpaceX != -1)
		{
			if(!this.deployedStartIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedStartIndicator.GetComponent<Renderer>().enabled = true;
			}
			this.deployedStartIndicator.transform.position = new Vector3(GameSpace.instance.GetWorldX(deployedStartGameSpaceX), GameSpace.instance.GetWorldY(deployedStartGameSpaceY), -0.01f);
			
			// The order matters here: this reads the pending markers' visibility, which was just
			// set above. A deployed marker turns white while a new pending point is being placed;
			// otherwise the start is green and the finish a darker green.
			if(this.startIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedStartIndicatorSprite.SetColor(new Color(1, 1, 1));
			}
			else
			{
				this.deployedStartIndicatorSprite.SetColor(new Color(0, 1, 0));
			}
		}
		else
		{
			if(this.deployedStartIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedStartIndicator.GetComponent<Renderer>().enabled = false;
			}
		}
		if(this.deployedFinishGameSpaceX != -1)
		{
			if(!this.deployedFinishIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedFinishIndicator.GetComponent<Renderer>().enabled = true;
			}
			this.deployedFinishIndicator.transform.position = new Vector3(GameSpace.instance.GetWorldX(deployedFinishGameSpaceX), GameSpace.instance.GetWorldY(deployedFinishGameSpaceY), -0.01f);
			
			if(this.finishIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedFinishIndicatorSprite.SetColor(new Color(1, 1, 1));
			}
			else
			{
				this.deployedFinishIndicatorSprite.SetColor(new Color(0, 0.8f, 0f));
			}
		}
		else
		{
			if(this.deployedFinishIndicator.GetComponent<Renderer>().enabled)
			{
				this.deployedFinishIndicator.GetComponent<Renderer>().enabled = false;
			}
		}
		
		// A line is drawn only when its finish marker is visible, so a route with only a start
		// shows no line.
		if(this.finishIndicator.GetComponent<Renderer>().enabled)
		{
			this.dualTargetLine.active = true;
			this.dualTargetLine.points3[0] = new Vector3(GameSpace.instance.GetWorldX(startGameSpaceX), GameSpace.instance.GetWorldY(startGameSpaceY), -0.01f);
			this.dualTargetLine.points3[1] = new Vector3(GameSpace.instance.GetWorldX(finishGameSpaceX), GameSpace.instance.GetWorldY(finishGameSpaceY), -0.01f);
			this.dualTargetLine.Draw3D();
		}
		else
		{
			this.dualTargetLine.active = false;
		}
		
		if(this.deployedFinishIndicator.GetComponent<Renderer>().enabled)
		{
			this.deployedDualTargetLine.active = true;
			this.deployedDualTargetLine.points3[0] = new Vector3(GameSpace.instance.GetWorldX(deployedStartGameSpaceX), GameSpace.instance.GetWorldY(deployedStartGameSpaceY), -0.01f);
			this.deployedDualTargetLine.points3[1] = new Vector3(GameSpace.instance.GetWorldX(deployedFinishGameSpaceX), GameSpace.instance.GetWorldY(deployedFinishGameSpaceY), -0.01f);
			this.deployedDualTargetLine.Draw3D();
		}
		else
		{
			this.deployedDualTargetLine.active = false;
		}
	}
	
	#region xml
	public override XmlElement GetXMLRoot(XmlNode doc)
	{
		return XMLHelper.WriteNode(doc, "LandingPad");
	}
	
	public override XmlNode WriteXML(XmlNode doc) 
    {
		XmlNode node = base.WriteXML(doc);

    	// Both routes and autoLaunch are saved. Fade alpha and selection are not, so loaded
    	// markers start from alpha 0 until hovered.
    	XMLHelper.WriteNode(node, "sGSX", this.startGameSpaceX);
		XMLHelper.WriteNode(node, "sGSY", this.startGameSpaceY);
		XMLHelper.WriteNode(node, "fGSX", this.finishGameSpaceX);
		XMLHelper.WriteNode(node, "fGSY", this.finishGameSpaceY);
		
		XMLHelper.WriteNode(node, "dSGSX", this.deployedStartGameSpaceX);
		XMLHelper.WriteNode(node, "dSGSY", this.deployedStartGameSpaceY);
		XMLHelper.WriteNode(node, "dFGSX", this.deployedFinishGameSpaceX);
		XMLHelper.WriteNode(node, "dFGSY", this.deployedFinishGameSpaceY);
		XMLHelper.WriteNode(node, "al", this.autoLaunch);

		return node;
    }
	
	public override void ReadXML(XmlNode node)
	{
		base.ReadXML(node);
		
		this.startGameSpaceX = XMLHelper.ReadIntNode(node, "sGSX");
		this.startGameSpaceY = XMLHelper.ReadIntNode(node, "sGSY");
		this.finishGameSpaceX = XMLHelper.ReadIntNode(node, "fGSX");
		this.finishGameSpaceY = XMLHelper.ReadIntNode(node, "fGSY");
		
		this.deployedStartGameSpaceX = XMLHelper.ReadIntNode(node, "dSGSX");
		this.deployedStartGameSpaceY = XMLHelper.ReadIntNode(node, "dSGSY");
		this.deployedFinishGameSpaceX = XMLHelper.ReadIntNode(node, "dFGSX");
		this.deployedFinishGameSpaceY = XMLHelper.ReadIntNode(node, "dFGSY");
		
		this.autoLaunch = XMLHelper.ReadBoolNode(node, "al");
		
		// Redraws the markers for the loaded routes; it does not relaunch the aircraft.
		this.ShowIndicators();
	}
	#endregion
}
