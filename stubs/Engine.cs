// Stand-in for the Unity engine, enough to play the project's scripts here; Engine.RunFrame runs one frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
	internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	public string name;
	internal bool destroyed;

	public static implicit operator bool(Object obj) => (object)obj != null && !obj.destroyed;

	public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
	{
		var map = new Dictionary<Object, Object>();
		foreach (var g in original.tree)
		{
			var c = (GameObject)g.MemberwiseClone();
			map[g] = c;
			c.components = g.components.ConvertAll(k => (Component)(map[k] = (Object)k.MemberwiseClone()));
		}
		foreach (var o in map.Values)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(members | BindingFlags.DeclaredOnly))
					if (f.GetValue(o) is Object v && map.TryGetValue(v, out var copy))
						f.SetValue(o, copy);
			if (o is Transform transform)
				transform.children = transform.children.Select(x => (Transform)map[x]).ToList();
		}
		var root = (GameObject)map[original];
		root.transform.parentT = null;
		root.transform.position = position;
		root.transform.rotation = rotation;
		var objects = map.Values.OfType<GameObject>().ToList();
		Engine.scene.AddRange(objects);
		foreach (var g in objects)
			g.Send("Awake");
		return root;
	}

	/// <summary>
	/// Destroys at once, removing the object from the scene, unlike Unity, which waits until the
	/// end of the frame.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (obj is Component component)
		{
			component.gameObject.components.Remove(component);
			component.destroyed = true;
		}
		if (obj is GameObject gameObject)
			foreach (var g in gameObject.tree.ToList())
			{
				g.destroyed = true;
				g.components.ForEach(k => k.destroyed = true);
				Engine.scene.Remove(g);
			}
	}

	public static T[] FindObjectsOfType<T>() where T : Object =>
		Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
	internal List<Component> components = new List<Component>();
	internal bool remote;
	public Transform transform;
	public bool activeSelf { get; private set; } = true;
	internal bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
	internal IEnumerable<GameObject> tree => transform.children.SelectMany(c => c.gameObject.tree).Prepend(this);

	public GameObject(string name)
	{
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.scene.Add(this);
	}

	public T AddComponent<T>() where T : Component, new()
	{
		var component = new T { gameObject = this };
		components.Add(component);
		(component as MonoBehaviour)?.Send("Awake");
		return component;
	}

	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

	public void SetActive(bool value) => activeSelf = value;

	internal void Send(string message, params object[] args)
	{
		foreach (var b in components.OfType<MonoBehaviour>().ToList())
			b.Send(message, args);
	}
}

public class Component : Object
{
	public GameObject gameObject;
	public Transform transform => gameObject.transform;

	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
	internal bool started;

	public static void print(object message) => Console.WriteLine(message);

	internal void Send(string message, params object[] args) =>
		GetType().GetMethod(message, members)?.Invoke(this, args);
}

public class Transform : Component
{
	internal Transform parentT;
	internal List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion localRotation;

	public Vector3 position
	{
		get => parentT ? parentT.position + parentT.rotation.Rotate(localPosition) : localPosition;
		set => localPosition = parentT ? parentT.rotation.Rotate(value - parentT.position, true) : value;
	}

	public Quaternion rotation
	{
		get => parentT ? Quaternion.Euler(parentT.rotation.eulerAngles + localRotation.eulerAngles) : localRotation;
		set => localRotation = parentT ? Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles) : value;
	}

	public Transform parent
	{
		get => parentT;
		set
		{
			var p = position;
			var r = rotation;
			parentT?.children.Remove(this);
			parentT = value;
			value?.children.Add(this);
			position = p;
			rotation = r;
		}
	}

	public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

	public Vector3 TransformDirection(Vector3 direction) => rotation.Rotate(direction);
}

public struct Vector3
{
	public float x, y, z;

	public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public static Vector3 zero => default;
	public static Vector3 forward => new Vector3(0, 0, 1);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	/// <summary>
	/// Exact equality, unlike Unity, whose == on Vector3 also accepts nearly equal vectors.
	/// </summary>
	public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

	public static float Distance(Vector3 a, Vector3 b)
	{
		var d = a - b;
		return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
	}

	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

// Holds Euler angles in degrees, turned about x, then y (z is left alone).
public struct Quaternion
{
	public Vector3 eulerAngles;

	public static Quaternion identity => default;

	public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
	public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));

	internal Vector3 Rotate(Vector3 v, bool inverse = false)
	{
		float x = eulerAngles.x * MathF.PI / 180, y = eulerAngles.y * MathF.PI / 180;
		return inverse ? Pitch(Yaw(v, -y), -x) : Yaw(Pitch(v, x), y);
	}

	static Vector3 Pitch(Vector3 v, float a) =>
		new Vector3(v.x, v.y * MathF.Cos(a) - v.z * MathF.Sin(a), v.y * MathF.Sin(a) + v.z * MathF.Cos(a));

	static Vector3 Yaw(Vector3 v, float a) =>
		new Vector3(v.x * MathF.Cos(a) + v.z * MathF.Sin(a), v.y, v.z * MathF.Cos(a) - v.x * MathF.Sin(a));
}

public static class Mathf
{
	public static float DeltaAngle(float current, float target)
	{
		var d = ((target - current) % 360 + 360) % 360;
		return d > 180 ? d - 360 : d;
	}
}

public static class Random
{
	/// <summary>
	/// Seeded with a fixed value, so runs repeat; Unity seeds its generator differently on each
	/// start.
	/// </summary>
	static System.Random random = new System.Random(1);

	public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time
{
	/// <summary>
	/// A fixed 1/60 s every frame, unlike Unity, where deltaTime is the measured length of the last
	/// frame.
	/// </summary>
	public static readonly float deltaTime = 1 / 60f;
	public static float realtimeSinceStartup { get; internal set; }
}

public static class Input
{
	public static Dictionary<string, float> axes = new Dictionary<string, float>();
	public static HashSet<string> buttonsDown = new HashSet<string>();

	public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
	public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
}

public static class Application
{
	/// <summary>
	/// Only sends OnApplicationQuit to behaviours and leaves the process running, unlike Unity,
	/// which ends the player.
	/// </summary>
	public static void Quit()
	{
		foreach (var b in Engine.Behaviours())
			b.Send("OnApplicationQuit");
	}
}

public class Camera : Behaviour
{
	/// <summary>
	/// The first camera of any tag, unlike Unity, which needs the MainCamera tag.
	/// </summary>
	public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
}

public class Rigidbody : Component
{
	public Vector3 velocity;
}

public class Collider : Behaviour
{
	public bool isTrigger;
	public float radius = 0.5f;
}

public class Collision
{
	public Collider collider;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
	public AudioClip clip;

	/// <summary>
	/// Sets clip and prints the clip's name; Unity's PlayOneShot plays the sound and leaves clip
	/// unchanged.
	/// </summary>
	public void PlayOneShot(AudioClip clip)
	{
		this.clip = clip;
		Console.WriteLine("sound " + clip.name);
	}
}

public class ParticleSystem : Component { }

public class MeshRenderer : Component { }

public static class Engine
{
	internal static List<GameObject> scene = new List<GameObject>();
	static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

	public static void Reset()
	{
		scene.Clear();
		touching.Clear();
		Networking.NetworkServer.copies.Clear();
	}

	public static void Prefab(GameObject prefab) => scene.RemoveAll(prefab.tree.Contains);

	internal static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

	public static void RunFrame()
	{
		Time.realtimeSinceStartup += Time.deltaTime;
		foreach (var b in Behaviours())
			if (b && b.enabled && !b.started)
			{
				b.started = true;
				b.Send("Start");
			}
		Physics();
		foreach (var b in Behaviours())
			if (b && b.enabled && b.started)
				b.Send("Update");
		Networking.NetworkServer.Sync();
	}

	/// <summary>
	/// Moves bodies by velocity once a frame before Update, with no gravity, and tests each
	/// collider as a sphere of its radius; Unity steps physics on its fixed timestep and gives
	/// Collider no radius.
	/// </summary>
	static void Physics()
	{
		foreach (var body in Server<Rigidbody>())
			body.transform.position += body.velocity * Time.deltaTime;
		var colliders = Server<Collider>().Where(c => c.enabled).ToList();
		var now = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < colliders.Count; i++)
			for (int j = i + 1; j < colliders.Count; j++)
			{
				Collider a = colliders[i], b = colliders[j];
				if (!a || !b || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
					continue;
				now.Add((a, b));
				if (touching.Contains((a, b)))
					continue;
				if (a.isTrigger || b.isTrigger)
				{
					a.gameObject.Send("OnTriggerEnter", b);
					b.gameObject.Send("OnTriggerEnter", a);
				}
				else
				{
					a.gameObject.Send("OnCollisionEnter", new Collision { collider = b });
					b.gameObject.Send("OnCollisionEnter", new Collision { collider = a });
				}
			}
		touching = now;
	}

	static IEnumerable<T> Server<T>() where T : Component => Object.FindObjectsOfType<T>().Where(c => !c.gameObject.remote);
}
