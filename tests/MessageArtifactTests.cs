/*
 * Tests an artifact that rises off the ground once it is connected to a command node while armed
 * and enabled. On arrival it shows a message dialog, pauses the game and removes itself.
 * Artifact() places one with the dialog prefab set, steps a frame, and fills in the messages on
 * the dialog then found in mdm. The static MessageDialogManager.messageDialogManagerShowing flag
 * lets only one dialog show at a time, and an arriving artifact waits on it.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;


public class MessageArtifactTests : SceneTest
{
	private MessageArtifactManager Artifact()
	{
		MessageArtifactManager artifact = this.Place<MessageArtifactManager>(new GameObject("MessageArtifact"), 30, 30);
		artifact.messageDialogPrefab = this.dialogPrefab;
		Frames(1);
		// mdm exists only after the first frame, so the messages are set after it.
		artifact.mdm.messages = new string[] { "first", "second" };
		return artifact;
	}
	
	private void Connect(MessageArtifactManager artifact)
	{
		// Connecting only assigns primaryCommandNode; the artifact acts on it in its next frame
		// and sets it back to null.
		artifact.primaryCommandNode = this.Place<UnitManager>(new GameObject(UnitSettings.UNIT_COMMANDNODE), 20, 20);
	}
	
	private static int Dialogs()
	{
		// Counts dialogs by the panel's child count, so hidden dialogs count as well as shown
		// ones.
		return UberFind.Find("UI Root (2D)", "MessageDialogPanel").transform.childCount;
	}
	
	[Fact]
	public void GameUpdate_ConnectedArmedAndEnabled_RisesWithOneBlastoffAndATrailEachTick()
	{
		MessageArtifactManager artifact = this.Artifact();
		this.Connect(artifact);
		Frames(1);
		Assert.True(artifact.ascendingToOrbit);
		Assert.Null(artifact.primaryCommandNode);
		// One move trail is made per frame of ascent, one after the first frame and six after five
		// more, while the blastoff sound plays once.
		Assert.Single(Named("MoveTrail(Clone)"));
		
		Frames(5);
		Assert.Equal(6, Named("MoveTrail(Clone)").Count);
		Assert.Equal(new List<string> { "blastoff" }, AudioController.played);
		Assert.True(artifact.transform.position.y > this.World(30, 30).y);
	}
	
	[Fact]
	public void GameUpdate_NotConnectedDisarmedOrDisabled_StaysOnTheGround()
	{
		MessageArtifactManager alone = this.Artifact();
		MessageArtifactManager disarmed = this.Artifact();
		MessageArtifactManager disabled = this.Artifact();
		this.Connect(disarmed);
		this.Connect(disabled);
		disarmed.armed = false;
		disabled.enabled = false;
		// Each artifact lacks one condition: no command node, disarmed, or disabled.
		Frames(3);
		
		Assert.False(alone.ascendingToOrbit || disarmed.ascendingToOrbit || disabled.ascendingToOrbit);
		Assert.Empty(AudioController.played);
	}
	
	[Fact]
	public void Arrival_ShowsTheDialogPausesAndRemovesTheArtifact()
	{
		MessageArtifactManager artifact = this.Artifact();
		this.Connect(artifact);
		// 200 frames is long enough for the ascent to finish.
		Frames(200);
		
		Assert.True(MessageDialogManager.messageDialogManagerShowing);
		Assert.True(artifact.mdm.gameObject.active);
		Assert.Equal("first\nsecond", artifact.mdm.GetComponent<UILabel>().text);
		Assert.Equal("MessageDialogPanel", artifact.mdm.transform.parent.gameObject.name);
		Assert.True(this.gameSpace.paused);
		Assert.True(artifact.destroyed);
		Assert.Empty(this.gameSpace.messageArtifacts);
		Assert.DoesNotContain(artifact.gameObject, GameObject.scene);
	}
	
	[Fact]
	public void Arrival_WhileAnotherDialogShows_WaitsAliveUntilItCloses()
	{
		MessageDialogManager.messageDialogManagerShowing = true;
		MessageArtifactManager artifact = this.Artifact();
		this.Connect(artifact);
		Frames(200);
		// While another dialog shows, even DestroyUnit leaves the artifact alive and listed in
		// messageArtifacts, with its dialog hidden.
		artifact.DestroyUnit(true, 1, false);
		
		Assert.False(artifact.destroyed);
		Assert.Contains(artifact, this.gameSpace.messageArtifacts);
		Assert.False(artifact.mdm.gameObject.active);
		Assert.False(this.gameSpace.paused);
		
		MessageDialogManager.messageDialogManagerShowing = false;
		// Once the flag clears, one frame is enough to show the dialog, pause the game and destroy
		// the artifact.
		Frames(1);
		Assert.True(artifact.mdm.gameObject.active);
		Assert.True(this.gameSpace.paused);
		Assert.True(artifact.destroyed);
	}
	
	[Fact]
	public void SaveAndLoad_KeepMessagesAndArrivalWithOneDialog()
	{
		MessageDialogManager.messageDialogManagerShowing = true;
		MessageArtifactManager saved = this.Artifact();
		this.Connect(saved);
		Frames(200);
		XmlNode node = saved.WriteXML(new XmlDocument());
		Assert.Equal("MessageArtifact", node.Name);
		// The saved node records aior as True once the artifact has arrived and is waiting.
		Assert.Equal("True", node.SelectSingleNode("aior").InnerText);
		
		// The saved artifact shows its dialog and is closed, leaving the loaded one to wait.
		MessageDialogManager.messageDialogManagerShowing = false;
		Frames(1);
		saved.mdm.Hide();
		this.gameSpace.paused = false;
		
		MessageArtifactManager loaded = this.Place<MessageArtifactManager>(new GameObject("MessageArtifact"), 0, 0);
		loaded.messageDialogPrefab = this.dialogPrefab;
		// ReadXML creates the loaded artifact's dialog with the saved messages at once, so the
		// panel holds two dialogs before any frame.
		loaded.ReadXML(node);
		MessageDialogManager dialog = loaded.mdm;
		Assert.Equal(new string[] { "first", "second" }, dialog.messages);
		Assert.Equal(2, Dialogs());
		
		// On the next frame the loaded artifact shows that same dialog instead of making a third,
		// and then is destroyed.
		Frames(1);
		Assert.Same(dialog, loaded.mdm);
		Assert.Equal(2, Dialogs());
		Assert.True(dialog.gameObject.active);
		Assert.True(loaded.destroyed);
	}
}
