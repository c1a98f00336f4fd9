// Does Unity's part: builds the scene in code, starts the host, plays a frame a line and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Example
{
	/// <summary>
	/// Shared with the tests, which read the manager, the player-count text and the game-over plane
	/// after each Start.
	/// </summary>
	public static Netcode_NetworkManager manager;
	public static Text text;
	public static GameObject gameOverPlane;
	static int frame;

	/// <summary>
	/// Sets localPosition after parenting, so the offset is relative to the parent, or is a world
	/// position when parent is null.
	/// </summary>
	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	public static void Start(bool predict)
	{
		// Empties the scene, the contacts and the network copies first, so calling Start again, as
		// each test does, builds a fresh scene.
		Engine.Reset();
		frame = 0;
		Netcode_NPC.predict = Netcode_Player.predict = predict;
		// The plane hangs one unit in front of a new camera, which stays in the scene.
		gameOverPlane = Child("GameOverPlane", new GameObject("Main Camera").AddComponent<Camera>().transform, Vector3.forward);

		var vomit = new GameObject("Vomit");
		var vomito = vomit.AddComponent<Netcode_Vomito>();
		vomito.vomito = vomit.AddComponent<Vomito>();
		vomito.rbody = vomit.AddComponent<Rigidbody>();
		vomito.col = vomit.AddComponent<Collider>();
		// A trigger collider makes Engine.Physics send OnTriggerEnter instead of OnCollisionEnter
		// when the vomit touches something.
		vomito.col.isTrigger = true;
		vomito.particles = Child("Particles", vomit.transform, Vector3.zero).AddComponent<ParticleSystem>();
		vomit.AddComponent<Netcode_DamageData>().damageAmout = 50;

		var player = new GameObject("Player");
		var netPlayer = player.AddComponent<Netcode_Player>();
		netPlayer.speed = 5;
		netPlayer.cameraPosition = Child("CameraPosition", player.transform, new Vector3(0, 0.5f, 0)).transform;
		netPlayer.vomitPositionMelee = Child("VomitMelee", netPlayer.cameraPosition, new Vector3(0, 0, 1.5f)).transform;
		netPlayer.vomitPositionRange = Child("VomitRange", netPlayer.cameraPosition, new Vector3(0, 0, 2)).transform;
		netPlayer.playerMeshGo = Child("Mesh", player.transform, Vector3.zero);
		var health = player.AddComponent<Netcode_Health>();
		health.healtPoints = 100;
		health.netPlayer = netPlayer;
		var vomitter = player.AddComponent<Netcode_Vomit>();
		vomitter.vomitObject = vomit;
		vomitter.vomitSpawnMelee = netPlayer.vomitPositionMelee;
		vomitter.vomitSpawnRange = netPlayer.vomitPositionRange;
		var transmitter = player.AddComponent<CharacterTransmitter>();
		transmitter.audios = new[] { new AudioClip { name = "vomit-1" }, new AudioClip { name = "vomit-2" } };
		transmitter.source = player.AddComponent<AudioSource>();
		player.AddComponent<CharacterHitman>();
		player.AddComponent<Collider>();

		var npc = new GameObject("NPC");
		npc.AddComponent<Netcode_NPC>();
		npc.AddComponent<NPC_Brain>();
		// Engine.Prefab takes each tree out of the scene, so these templates neither run nor show
		// up in searches; only their Instantiate copies do.
		foreach (var prefab in new[] { vomit, player, npc })
			Engine.Prefab(prefab);

		var managers = new GameObject("Managers");
		manager = managers.AddComponent<Netcode_NetworkManager>();
		manager.playerPrefab = player;
		manager.startPositions.Add(Child("Start 1", null, new Vector3(5, 0, 0)).transform);
		manager.startPositions.Add(Child("Start 2", null, new Vector3(5, 0, 5)).transform);
		managers.AddComponent<Netcode_GameManager>().NPC = npc;
		text = new GameObject("Players").AddComponent<Text>();
		managers.AddComponent<Netcode_GameManagerMessenger>().totalPlayersText = text;
		manager.StartHostUI();
	}

	/// <summary>
	/// Each word is a number, a *N repeat count, a button or join; the first two numbers are the
	/// Horizontal and Vertical axes, so "0 1 *30" walks forward for 30 frames and "" plays one idle
	/// frame.
	/// </summary>
	public static void Play(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Two zeros are appended so that axes[0] and axes[1] exist when the line holds fewer than
		// two numbers.
		var axes = words.Where(w => float.TryParse(w, out _)).Select(float.Parse).Concat(new float[2]).ToArray();
		// Only the first *N word counts; with none, one frame is played.
		var times = words.Where(w => w[0] == '*').Select(w => int.Parse(w[1..])).FirstOrDefault(1);
		Input.axes["Horizontal"] = axes[0];
		Input.axes["Vertical"] = axes[1];
		// Buttons stay down for every repeated frame of the line, so "Fire1 *3" presses three
		// times.
		Input.buttonsDown = words.Intersect(new[] { "Fire1", "Fire2" }).ToHashSet();
		for (int i = 0; i < times; i++)
		{
			// join adds a player on each repeated frame, before that frame runs.
			if (words.Contains("join"))
				manager.OnServerAddPlayer(new NetworkConnection(), 0);
			Engine.RunFrame();
			Console.WriteLine(Screen($"frame {++frame}"));
		}
	}

	/// <summary>
	/// Pairs the i-th server object with the i-th client copy in scene order and drops any that are
	/// left without a partner.
	/// </summary>
	static string Pairs<T>(string label, IEnumerable<T> all, Func<T, string> show) where T : NetworkBehaviour =>
		string.Concat(all.Where(b => b.isServer).Zip(all.Where(b => !b.isServer), (s, c) => $" | {label} {show(s)} client {show(c)}"));

	static string Screen(string label)
	{
		var npcs = UnityEngine.Object.FindObjectsOfType<Netcode_NPC>();
		return label
			+ Pairs("player", UnityEngine.Object.FindObjectsOfType<Netcode_Player>(), p => $"{p.transform.position} hp {p.GetComponent<Netcode_Health>().healtPoints}")
			+ $" | npcs {npcs.Count(n => n.isServer)} client {npcs.Count(n => !n.isServer)}"
			+ Pairs("npc 0", npcs.Take(2), n => n.transform.position.ToString())
			+ Pairs("vomit", UnityEngine.Object.FindObjectsOfType<Netcode_Vomito>(), v => v.transform.position.ToString())
			+ $" | text {text.text} | game over {gameOverPlane.activeSelf} | network {manager.isNetworkActive}";
	}

	/// <summary>
	/// --no-predict turns prediction off; lines are played until end of input, then Quit sends
	/// OnApplicationQuit and the final screen is printed.
	/// </summary>
	static void Main(string[] args)
	{
		Start(!args.Contains("--no-predict"));
		for (string line; (line = Console.ReadLine()) != null;)
			Play(line);
		Application.Quit();
		Console.WriteLine(Screen("quit"));
	}
}
