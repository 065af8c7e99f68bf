// Stand-in for the game engine, which cannot run here: the members that the project calls, with
// a scene of live GameObjects, prefab cloning, and GameObject.RunFrame, the host's call that runs
// one frame. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		
		public static void Destroy(Object obj)
		{
			GameObject gameObject = (GameObject)obj;
			foreach(Transform child in gameObject.transform.children.ToArray())
			{
				Destroy(child.gameObject);
			}
			gameObject.transform.parent = null;
			GameObject.scene.Remove(gameObject);
		}
		
		/// <summary>
		/// Clones a GameObject with its components and children, named as the engine names a clone,
		/// then calls Awake on the cloned components.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			List<Component> cloned = new List<Component>();
			GameObject copy = ((GameObject)original).Clone(cloned);
			copy.name = original.name + "(Clone)";
			foreach(Component component in cloned)
			{
				GameObject.Call(component, "Awake");
			}
			return copy;
		}
		
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			return copy;
		}
		
		internal Object Copy()
		{
			return (Object)this.MemberwiseClone();
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		
		public Transform transform
		{
			get { return this.gameObject.transform; }
		}
		
		public T GetComponent<T>() where T : class
		{
			return this.gameObject.GetComponent<T>();
		}
	}
	
	public class Behaviour : Component
	{
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}
	
	public class GameObject : Object
	{
		/// <summary>
		/// Every GameObject not yet destroyed, prefabs included; the host may clear it.
		/// </summary>
		public static readonly List<GameObject> scene = new List<GameObject>();
		
		public bool active = true;
		public readonly Transform transform;
		private readonly List<Component> components = new List<Component>();
		
		public GameObject(string name)
		{
			this.name = name;
			this.transform = this.AddComponent<Transform>();
			scene.Add(this);
		}
		
		internal bool activeInHierarchy
		{
			get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}
		
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			this.components.Add(component);
			Call(component, "Awake");
			return component;
		}
		
		public T GetComponent<T>() where T : class
		{
			return this.components.OfType<T>().FirstOrDefault();
		}
		
		public void SetActiveRecursively(bool state)
		{
			this.active = state;
			foreach(Transform child in this.transform.children)
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}
		
		public static GameObject Find(string name)
		{
			return scene.FirstOrDefault(gameObject => gameObject.name == name && gameObject.activeInHierarchy);
		}
		
		internal GameObject Clone(List<Component> cloned)
		{
			GameObject copy = new GameObject(this.name);
			copy.active = this.active;
			copy.transform.localPosition = this.transform.localPosition;
			copy.transform.localScale = this.transform.localScale;
			foreach(Component component in this.components.Where(component => !(component is Transform)))
			{
				Component clone = (Component)component.Copy();
				clone.gameObject = copy;
				copy.components.Add(clone);
				cloned.Add(clone);
			}
			foreach(Transform child in this.transform.children)
			{
				child.gameObject.Clone(cloned).transform.parent = copy.transform;
			}
			return copy;
		}
		
		internal static void Call(Component component, string message)
		{
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if(method != null)
			{
				method.Invoke(component, null);
			}
		}
		
		/// <summary>
		/// One frame: Start once for each newly active behaviour, then Update, then FixedUpdate, each
		/// on the enabled behaviours of active GameObjects still in the scene.
		/// </summary>
		public static void RunFrame()
		{
			foreach(string message in new string[] { "Start", "Update", "FixedUpdate" })
			{
				foreach(MonoBehaviour behaviour in scene.SelectMany(gameObject => gameObject.components).OfType<MonoBehaviour>().ToList())
				{
					// Start runs once, before the behaviour's first Update.
					bool due = message == "Start" ? !behaviour.started : behaviour.started;
					if(due && behaviour.enabled && behaviour.gameObject.activeInHierarchy && scene.Contains(behaviour.gameObject))
					{
						behaviour.started = true;
						Call(behaviour, message);
					}
				}
			}
		}
	}
	
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		
		public Vector3 position
		{
			get { return this.parentTransform == null ? this.localPosition : this.parentTransform.position + this.localPosition; }
			set { this.localPosition = this.parentTransform == null ? value : value - this.parentTransform.position; }
		}
		
		public Transform parent
		{
			get { return this.parentTransform; }
			set
			{
				if(this.parentTransform != null)
				{
					this.parentTransform.children.Remove(this);
				}
				this.parentTransform = value;
				if(value != null)
				{
					value.children.Add(this);
				}
			}
		}
		
		public int childCount
		{
			get { return this.children.Count; }
		}
		
		public Transform GetChild(int index)
		{
			return this.children[index];
		}
		
		public Transform Find(string name)
		{
			return this.children.Find(child => child.gameObject.name == name);
		}
	}
	
	public class Renderer : Component
	{
		public bool enabled = true;
	}
	
	public class Material : Object
	{
	}
	
	public class Camera : Behaviour
	{
		/// <summary>
		/// The first camera on an active GameObject in the scene.
		/// </summary>
		public static Camera main
		{
			get { return GameObject.scene.Where(gameObject => gameObject.activeInHierarchy).Select(gameObject => gameObject.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
		}
		
		/// <summary>
		/// One screen pixel is one world unit, and the screen's origin is the camera's position.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x + this.transform.position.x, position.y + this.transform.position.y, position.z);
		}
	}
	
	public static class Input
	{
		/// <summary>
		/// The pointer's screen position; set by the host.
		/// </summary>
		public static Vector3 mousePosition;
	}
	
	public static class Mathf
	{
		public static float Round(float f)
		{
			return (float)Math.Round(f);
		}
		
		public static int Abs(int value)
		{
			return Math.Abs(value);
		}
		
		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}
	
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		
		public static readonly Vector3 one = new Vector3(1, 1, 1);
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		
		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}
	
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
		
		public Color(float r, float g, float b) : this(r, g, b, 1)
		{
		}
		
		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
	
	public struct Quaternion
	{
		public static readonly Quaternion identity = new Quaternion();
	}
	
	public static class Resources
	{
		/// <summary>
		/// The assets that the editor would hold, handed in by the host under their names.
		/// </summary>
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		
		/// <summary>
		/// The asset of that name, else a blank placeholder sprite: missing art stays blank.
		/// </summary>
		public static Object Load(string name)
		{
			Object asset;
			if(assets.TryGetValue(name, out asset))
			{
				return asset;
			}
			GameObject placeholder = new GameObject(name);
			placeholder.active = false;
			placeholder.AddComponent<Renderer>();
			placeholder.AddComponent<PackedSprite>();
			return placeholder;
		}
	}
}
