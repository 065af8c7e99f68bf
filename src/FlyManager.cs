using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The aircraft of a landing pad. It flies its route to the start, on to the finish when one is
/// set, and back to its pad.
/// </summary>
public class FlyManager : UnitManager
{
	public enum FlyState
	{
		OnPad,
		Flying
	}
	
	// World units flown a game tick.
	private const float FLY_SPEED = 4;
	
	public float health;
	public float MAX_HEALTH = 100;
	
	public bool indicated;
	
	public bool playTakeoffSound = true;
	
	public LandingPadManager landingPadManager;
	
	public FlyState currentState = FlyState.OnPad;
	
	// The world positions still to reach, the next one first.
	private List<Vector3> route = new List<Vector3>();
	
	/// <summary>
	/// Takes the route from start to finish (a finish of -1 is unset) and back to the pad.
	/// </summary>
	public void Fly(int startGameSpaceX, int startGameSpaceY, int finishGameSpaceX, int finishGameSpaceY)
	{
		if(this.currentState == FlyState.OnPad && this.playTakeoffSound)
		{
			AudioController.Play("takeoff");
		}
		
		this.route = new List<Vector3>();
		this.AddToRoute(startGameSpaceX, startGameSpaceY);
		if(finishGameSpaceX != -1)
		{
			this.AddToRoute(finishGameSpaceX, finishGameSpaceY);
		}
		this.AddToRoute(this.landingPadManager.gameSpaceX, this.landingPadManager.gameSpaceY);
		
		this.currentState = FlyState.Flying;
	}
	
	private void AddToRoute(int gameSpaceX, int gameSpaceY)
	{
		this.route.Add(new Vector3(GameSpace.instance.GetWorldX(gameSpaceX), GameSpace.instance.GetWorldY(gameSpaceY), 0));
	}
	
	public override void GameUpdate()
	{
		base.GameUpdate();
		
		if(this.currentState == FlyState.OnPad)
		{
			if(this.landingPadManager.autoLaunch && this.enabled)
			{
				this.landingPadManager.Relaunch();
			}
			return;
		}
		
		Vector3 offset = this.route[0] - this.transform.position;
		float distance = (float)Math.Sqrt(offset.x * offset.x + offset.y * offset.y);
		if(distance <= FLY_SPEED)
		{
			this.transform.position = this.route[0];
			this.route.RemoveAt(0);
			if(this.route.Count == 0)
			{
				this.currentState = FlyState.OnPad;
			}
		}
		else
		{
			this.transform.position = this.transform.position + new Vector3(offset.x * FLY_SPEED / distance, offset.y * FLY_SPEED / distance, 0);
		}
	}
	
	public void DestroyUnit(bool manual)
	{
		this.DestroyUnit(true, 1, manual);
	}
}
