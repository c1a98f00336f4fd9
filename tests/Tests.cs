/*
 * Drives the example scene through Example.Start and Example.Play and checks host play: NPCs
 * placed and wandering, player movement, server objects mirrored to their copies with and without
 * prediction, vomit flight and lifetime, damage and death. Each test begins with Example.Start,
 * which resets the engine's static scene, and the assembly attribute turns off parallel runs
 * because all tests share that state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
	static T[] All<T>(bool server) where T : NetworkBehaviour =>
		Object.FindObjectsOfType<T>().Where(b => b.isServer == server).ToArray();

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual}");

	[Fact]
	public void HostStartsWithNpcRowLocalPlayerAndCount()
	{
		Example.Start(true);
		// No frame has run yet, so the 30 server NPCs still stand in a row along z from 0 to 29.
		Assert.Equal(Enumerable.Range(0, 30).Select(z => new Vector3(0, 0, z)), All<Netcode_NPC>(true).Select(n => n.transform.position));
		Assert.Equal(30, All<Netcode_NPC>(false).Length);
		Assert.True(All<Netcode_Player>(true).Single().isLocalPlayer);
		Assert.Equal("1", Example.text.text);
	}

	[Fact]
	public void JoiningPlayerIsCountedAndRemote()
	{
		Example.Start(true);
		Example.Play("join");
		Assert.Equal("2", Example.text.text);
		var joined = All<Netcode_Player>(true)[1];
		// The joined player is not the local player, so its input behaviours are expected to be
		// off.
		Assert.False(joined.GetComponent<CharacterTransmitter>().enabled || joined.GetComponent<CharacterHitman>().enabled);
		var messenger = new GameObject("Messenger").AddComponent<Netcode_GameManagerMessenger>();
		messenger.totalPlayersText = messenger.gameObject.AddComponent<UnityEngine.UI.Text>();
		NetworkServer.Spawn(messenger.gameObject);
		messenger.CmdSetTotalPlayers(3);
		// Six frames of 1/60 s add up to the default 0.1 s send interval, which is enough for one
		// sync of the copy.
		Example.Play("*6");
		Assert.Equal("3", All<Netcode_GameManagerMessenger>(false)[0].totalPlayersText.text);
	}

	[Fact]
	public void QuitStopsTheNetwork()
	{
		Example.Start(true);
		Example.Play("");
		Application.Quit();
		Assert.False(Example.manager.isNetworkActive);
	}

	[Fact]
	public void NpcWandersOnServerAndItsCopyStandsWhereSent()
	{
		Example.Start(false);
		var npc = All<Netcode_NPC>(true)[0];
		var copy = All<Netcode_NPC>(false)[0];
		Example.Play("*7");
		var sent = npc.transform.position;
		Example.Play("*2");
		Assert.NotEqual(Vector3.zero, sent);
		Assert.False(copy.GetComponent<NPC_Brain>().enabled);
		Assert.Equal(sent, copy.transform.position);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void NpcCopyMovesBetweenUpdatesOnlyWithPredict(bool predict)
	{
		Example.Start(predict);
		Example.Play("*11");
		var copy = All<Netcode_NPC>(false)[0].transform;
		var before = copy.position;
		Example.Play("");
		Assert.Equal(predict, copy.position != before);
		All<Netcode_NPC>(true)[0].GetComponent<NPC_Brain>().enabled = false;
		Example.Play("*9");
		// With its brain off, the server NPC stands still, and nine frames later the copy is
		// within 0.01 of it whether or not prediction is on.
		Near(All<Netcode_NPC>(true)[0].transform.position, copy.position);
	}

	[Fact]
	public void LocalPlayerMovesWithCameraAndSpawnPoints()
	{
		Example.Start(true);
		var player = All<Netcode_Player>(true)[0];
		Example.Play("0 1 *30");
		Example.Play("1 0 *30");
		// Start 1 is (5, 0, 0); at speed 5, each 30-frame half moves 2.5 units, forward then
		// right, giving (7.5, 0, 2.5), and the camera point adds 0.5 in y; the melee point is 1.5
		// ahead, so its z is 4.
		Near(new Vector3(7.5f, 0.5f, 2.5f), Camera.main.transform.position);
		Near(new Vector3(7.5f, 0.5f, 4), player.vomitPositionMelee.position);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void PlayerCopyInterpolatesWithPredictAndSnapsWithout(bool predict)
	{
		Example.Start(predict);
		var copy = All<Netcode_Player>(false)[0].transform;
		Example.Play("0 1 *13");
		var before = copy.position;
		Example.Play("0 1");
		Assert.Equal(predict, copy.position != before);
		Example.Play("*20");
		Near(All<Netcode_Player>(true)[0].transform.position, copy.position);
	}

	[Fact]
	public void MeleeIsSlowAndShortRangeIsFastAndLonger()
	{
		Example.Start(true);
		var player = All<Netcode_Player>(true)[0];
		Example.Play("Fire1");
		var melee = All<Netcode_Vomito>(true).Single();
		Assert.Contains(player.GetComponent<AudioSource>().clip, player.GetComponent<CharacterTransmitter>().audios);
		Example.Play("");
		// The melee vomit spawns at VomitMelee, (5, 0.5, 1.5), and the next frame's physics step
		// at 2 units/s adds 2/60 in z.
		Near(new Vector3(5, 0.5f, 1.5f + 2 / 60f), melee.transform.position);
		Example.Play("*30");
		Example.Play("Fire2");
		var range = All<Netcode_Vomito>(true).Single();
		Example.Play("");
		Near(new Vector3(5, 0.5f, 2 + 10 / 60f), range.transform.position);
		Example.Play("*60");
		// After 61 frames the range vomit is still inside its 1.5 s (90-frame) life, while the
		// melee one has passed its 0.5 s; 30 more frames end the range one too.
		Assert.True(range && !melee);
		Example.Play("*30");
		Assert.False(range);
	}

	[Fact]
	public void VomitCopyFollowsWithoutPhysicsAndHidesParticlesNearOrigin()
	{
		Example.Start(true);
		Example.Play("Fire2");
		Example.Play("");
		var copy = All<Netcode_Vomito>(false).Single();
		Assert.Equal(Vector3.zero, copy.transform.position);
		Assert.False(copy.particles.gameObject.activeSelf || copy.vomito.enabled || copy.col.enabled);
		// Without a Rigidbody, the copy is never moved by Engine physics, only by syncs.
		Assert.Null(copy.GetComponent<Rigidbody>());
		Example.Play("");
		var sent = All<Netcode_Vomito>(true).Single().transform.position;
		Example.Play("");
		Assert.Equal(sent, copy.transform.position);
		Assert.True(copy.particles.gameObject.activeSelf);
	}

	[Fact]
	public void VomitWithoutPrefabOnlyPrints()
	{
		Example.Start(true);
		All<Netcode_Player>(true)[0].GetComponent<Netcode_Vomit>().vomitObject = null;
		var output = new StringWriter();
		System.Console.SetOut(output);
		Example.Play("Fire1 Fire2");
		// Split yields one more part than the number of matches, so this counts the message once
		// per button.
		Assert.Equal(2, output.ToString().Split("prefab de VOMITO").Length - 1);
		Assert.Empty(Object.FindObjectsOfType<Netcode_Vomito>());
	}

	[Fact]
	public void OwnMeleeVomitsHurtUntilDeath()
	{
		Example.Start(true);
		var player = All<Netcode_Player>(true)[0];
		var health = player.GetComponent<Netcode_Health>();
		Example.Play("Fire1");
		Example.Play("0 1 *20");
		// Each vomit deals the prefab's 50 damage, so two hits take 100 health to 0; after that
		// the camera is unparented, the game-over plane is shown and the player is removed.
		Assert.Equal(50, health.healtPoints);
		Example.Play("Fire1");
		Example.Play("0 1 *20");
		Assert.Equal(0, health.healtPoints);
		Assert.Null(Camera.main.transform.parent);
		Assert.True(Example.gameOverPlane.activeSelf);
		Assert.Empty(Object.FindObjectsOfType<Netcode_Player>());
	}

	[Fact]
	public void CollisionWithDamageDataHurtsAndPlainTouchDoesNot()
	{
		Example.Start(true);
		Example.Play("join");
		var players = All<Netcode_Player>(true).Select(p => p.GetComponent<Netcode_Health>()).ToArray();
		players[1].gameObject.AddComponent<Netcode_DamageData>().damageAmout = 30;
		Example.Play("0 1 *60");
		// The host walks from Start 1 toward the joined player at Start 2; contact sends
		// OnCollisionEnter only on the first touching frame, so the host loses 30 once, and the
		// host carries no damage data, so the joined player keeps 100.
		Assert.Equal(new[] { 70, 100 }, players.Select(h => h.healtPoints));
	}
}
