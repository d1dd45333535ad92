// Stand-in for the Unity engine (UnityEngine): the members the game calls, doing their work in plain .NET.
// A scene is an object tree built in code; the host runs Awake, Start and Update through SendMessage.
// World positions add the parents' local positions and leave rotation and scale out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool _destroyed;

		//---------------------------
		internal virtual bool isDestroyed()
		{
			return _destroyed;
		}
		//---------------------------
		// Like the engine, a destroyed object compares equal to null.
		public static bool operator ==( Object a, Object b )
		{
			bool aNull = ReferenceEquals( a, null ) || a.isDestroyed();
			bool bNull = ReferenceEquals( b, null ) || b.isDestroyed();
			return ( aNull || bNull ) ? ( aNull && bNull ) : ReferenceEquals( a, b );
		}
		//---------------------------
		public static bool operator !=( Object a, Object b )
		{
			return !( a == b );
		}
		//---------------------------
		// Takes the object out of its parent and destroys it with all its children.
		public static void Destroy( Object obj )
		{
			GameObject gameObject = (GameObject)obj;
			gameObject.transform.SetParent( null );
			gameObject.markDestroyed();
		}
		//---------------------------
		// Copies a prefab's object tree with its components.
		public static GameObject Instantiate( GameObject original )
		{
			return original.clone();
		}
		//---------------------------
		// Inactive objects are searched too.
		public static T FindObjectOfType<T>() where T : class
		{
			foreach( GameObject gameObject in GameObject.s_liveList )
			{
				T component = gameObject.GetComponent<T>();
				if( null != component )
				{
					return component;
				}
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_liveList = new List<GameObject>();

		public readonly Transform transform;
		private bool _active = true;
		private List<Component> _componentList = new List<Component>();

		//---------------------------
		public GameObject( string name )
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			_componentList.Add( transform );
			s_liveList.Add( this );
		}
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && ( null == transform.parent || transform.parent.gameObject.activeInHierarchy ); } }
		//---------------------------
		// Turning an object on runs OnEnable of the behaviours that become active with it.
		public void SetActive( bool value )
		{
			bool wasActive = activeInHierarchy;
			_active = value;
			if( !wasActive && activeInHierarchy )
			{
				foreach( Transform child in GetComponentsInChildren<Transform>() )
				{
					child.gameObject.SendMessage( "OnEnable" );
				}
			}
		}
		//---------------------------
		public T GetComponent<T>() where T : class
		{
			foreach( Component component in _componentList )
			{
				if( component is T )
				{
					return component as T;
				}
			}
			return null;
		}
		//---------------------------
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent( typeof(T) );
		}
		//---------------------------
		public Component AddComponent( Type type )
		{
			Component component = (Component)Activator.CreateInstance( type );
			component.gameObject = this;
			_componentList.Add( component );
			return component;
		}
		//---------------------------
		// This object first, then its children in order; inactive ones only when asked.
		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) where T : class
		{
			List<T> list = new List<T>();
			collect( list, includeInactive );
			return list.ToArray();
		}
		//---------------------------
		private void collect<T>( List<T> list, bool includeInactive ) where T : class
		{
			if( !includeInactive && !activeInHierarchy )
			{
				return;
			}
			foreach( Component component in _componentList )
			{
				if( component is T )
				{
					list.Add( component as T );
				}
			}
			for( int i = 0; i < transform.childCount; ++i )
			{
				transform.GetChild( i ).gameObject.collect( list, includeInactive );
			}
		}
		//---------------------------
		// Calls the named method, public or not, on every behaviour of this object; value is passed
		// to a method that takes one parameter.
		public void SendMessage( string methodName, object value = null )
		{
			foreach( Component component in _componentList.ToArray() )
			{
				MethodInfo method = component is MonoBehaviour ? component.GetType().GetMethod( methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) : null;
				if( null != method )
				{
					object[] args = 0 == method.GetParameters().Length ? null : new object[] { value };
					method.Invoke( component, BindingFlags.DoNotWrapExceptions, null, args, null );
				}
			}
		}
		//---------------------------
		internal GameObject clone()
		{
			GameObject copy = new GameObject( name );
			copy._active = _active;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.localRotation = transform.localRotation;
			foreach( Component component in _componentList )
			{
				if( component != transform )
				{
					Component componentCopy = component.copy();
					componentCopy.gameObject = copy;
					copy._componentList.Add( componentCopy );
				}
			}
			for( int i = 0; i < transform.childCount; ++i )
			{
				transform.GetChild( i ).gameObject.clone().transform.SetParent( copy.transform );
			}
			return copy;
		}
		//---------------------------
		internal void markDestroyed()
		{
			_destroyed = true;
			s_liveList.Remove( this );
			for( int i = 0; i < transform.childCount; ++i )
			{
				transform.GetChild( i ).gameObject.markDestroyed();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		//---------------------------
		internal override bool isDestroyed()
		{
			return _destroyed || ReferenceEquals( gameObject, null ) || gameObject._destroyed;
		}
		//---------------------------
		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
		//---------------------------
		internal Component copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		private Transform _parent;
		private List<Transform> _childList = new List<Transform>();

		public Transform parent { get { return _parent; } }
		public int childCount { get { return _childList.Count; } }
		public Vector3 position
		{
			get { return ReferenceEquals( _parent, null ) ? localPosition : _parent.position + localPosition; }
			set { localPosition = ReferenceEquals( _parent, null ) ? value : value - _parent.position; }
		}
		//---------------------------
		public Transform GetChild( int index )
		{
			return _childList[index];
		}
		//---------------------------
		public void SetParent( Transform parent )
		{
			if( !ReferenceEquals( _parent, null ) )
			{
				_parent._childList.Remove( this );
			}
			_parent = parent;
			if( !ReferenceEquals( parent, null ) )
			{
				parent._childList.Add( this );
			}
		}
		//---------------------------
		// A direct child by its name, or null.
		public Transform FindChild( string name )
		{
			return _childList.Find( ( child ) => child.gameObject.name == name );
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
	}

	public class Texture : Object
	{
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		private static Dictionary<string, Object> s_assetDic = new Dictionary<string, Object>();

		//---------------------------
		// The host registers the assets that the editor would have imported (placeholder art).
		public static void Register( string path, Object asset )
		{
			s_assetDic[path] = asset;
		}
		//---------------------------
		// A registered asset, else a text file (.json) under the Resources folder beside the program.
		public static T Load<T>( string path ) where T : Object
		{
			Object asset;
			if( s_assetDic.TryGetValue( path, out asset ) )
			{
				return asset as T;
			}
			string file = Path.Combine( AppContext.BaseDirectory, "Resources", path + ".json" );
			if( typeof(T) != typeof(TextAsset) || !File.Exists( file ) )
			{
				return null;
			}
			return new TextAsset { name = path, text = File.ReadAllText( file ) } as T;
		}
	}

	public static class Time
	{
		// Advanced by the host's frames.
		public static float unscaledDeltaTime;
		public static float unscaledTime;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode
	{
		Escape,
	}

	public static class Input
	{
		// Keys pressed in this frame, set by the host.
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		//---------------------------
		public static bool GetKeyDown( KeyCode key )
		{
			return keysDown.Contains( key );
		}
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();

		//---------------------------
		// The upper bound is left out.
		public static int Range( int min, int max )
		{
			return s_random.Next( min, max );
		}
	}

	public static class Mathf
	{
		//---------------------------
		public static float Clamp01( float value )
		{
			return Math.Clamp( value, 0f, 1f );
		}
		//---------------------------
		// Halves round to the even number, as in the engine.
		public static int RoundToInt( float value )
		{
			return (int)Math.Round( value );
		}
	}

	public static class JsonUtility
	{
		private static JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

		//---------------------------
		// Public fields are read, as the engine's serializer does.
		public static T FromJson<T>( string json )
		{
			return JsonSerializer.Deserialize<T>( json, s_options );
		}
	}
}
