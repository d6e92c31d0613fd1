// Stand-in for the game engine (UnityEngine), a host that no registry serves and that is not rebuilt:
// only what the scripts, the example and the tests call, with the engine's part (objects, components,
// Awake/Start/OnDestroy) done plainly. No scene loading, frame loop, physics, rendering or editor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int lastInstanceId;
		private readonly int instanceId = ++lastInstanceId;
		private bool destroyed;

		public string name { get; set; }

		public int GetInstanceID()
		{
			return this.instanceId;
		}

		// False for null and for a destroyed object, as the engine answers.
		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.destroyed;
		}

		/// <summary>
		/// Destruction takes effect at once in this stub, so the object tests false right after
		/// this call, unlike the engine, which defers it until after the current frame's update.
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
			if (obj is GameObject gameObject)
			{
				foreach (var component in gameObject.components)
					Destroy(component);
			}
			else if (obj is MonoBehaviour behaviour)
			{
				behaviour.Call("OnDestroy");
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			this.transform = AddComponent<Transform>();
		}

		/// <summary>
		/// Only Awake runs here. Start runs only when a caller sends it, as the example does,
		/// unlike the engine, which calls Start itself before the first frame update.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this, name = this.name };
			this.components.Add(component);
			(component as MonoBehaviour)?.Call("Awake");
			return component;
		}

		public T GetComponent<T>()
		{
			return this.components.OfType<T>().FirstOrDefault();
		}

		public void SendMessage(string methodName)
		{
			foreach (var behaviour in this.components.OfType<MonoBehaviour>().ToList())
				behaviour.Call(methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return this.gameObject.transform; } }

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return this.gameObject.components.OfType<T>().ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var current = this.transform; current != null; current = current.parent)
			{
				var component = current.GetComponent<T>();
				if (component != null)
					return component;
			}
			return default;
		}
	}

	public class Transform : Component
	{
		public Transform parent { get; set; }
	}

	public class MonoBehaviour : Component
	{
		// The engine calls Awake, Start and OnDestroy whether they are public or private.
		internal void Call(string methodName)
		{
			GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}

	public class Collider : Component
	{
	}

	public class MeshFilter : Component
	{
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials { get; set; }
	}

	public class ParticleSystem : Component
	{
	}

	public class Material : Object
	{
	}

	public struct Color
	{
	}

	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class DisallowMultipleComponent : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent)
		{
		}
	}
}
