/*
 * Small shared pieces: console logging by module, child creation, list helpers, icon sprite names,
 * an object pool, a sound manager that only records, and card texture loading. PoolManager keeps
 * one stack per resource path. Each PoolObject remembers its stack and pushes itself back onto it
 * when returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LogModule
{
	UIMain,
	UIMainCard,
	UIFormation,
}

public static class Log
{
	//---------------------------
	public static void Debug( LogModule module, string format, params object[] args )
	{
		// Debug goes to standard output and Error to standard error, each prefixed with the module
		// name in brackets.
		Console.WriteLine( "[{0}] {1}", module, string.Format( format, args ) );
	}
	//---------------------------
	public static void Error( LogModule module, string format, params object[] args )
	{
		Console.Error.WriteLine( "[{0}] {1}", module, string.Format( format, args ) );
	}
}

public static class GameObjectHelper
{
	//---------------------------
	// A copy of prefab under parent, at its origin.
	public static GameObject AddChild( Transform parent, GameObject prefab )
	{
		GameObject child = UnityEngine.Object.Instantiate( prefab );
		child.transform.SetParent( parent );
		child.transform.localPosition = Vector3.zero;
		return child;
	}
}

public static class ContainerHelper
{
	//---------------------------
	public static void EachList<T>( T[] list, Action<T> action )
	{
		foreach( T item in list )
		{
			action( item );
		}
	}
	//---------------------------
	// true when any item matches
	public static bool IsCondition<T>( IEnumerable<T> list, Predicate<T> condition )
	{
		foreach( T item in list )
		{
			if( condition( item ) )
			{
				return true;
			}
		}
		return false;
	}
}

// Sprite names of the shared icons.
public static class ContentsHelper
{
	//---------------------------
	public static string GetGearRankIcon( int rank )
	{
		// Rank 3 gives icon_rank_3.
		return "icon_rank_" + rank;
	}
	//---------------------------
	public static string GetAttackStyleIcon( eAttackStyle attackStyle )
	{
		// eAttackStyle.Melee gives icon_attack_melee.
		return "icon_attack_" + attackStyle.ToString().ToLower();
	}
	//---------------------------
	public static string GetAttributeIcon( eAttribute attribute )
	{
		return "icon_attribute_" + attribute.ToString().ToLower();
	}
}

public class PoolManager : SBehaviourSingleton<PoolManager>
{
	private Dictionary<string, Stack<PoolObject>> _poolDic = new Dictionary<string, Stack<PoolObject>>();

	//---------------------------
	// A returned instance of the prefab at path, else a new one, under parent.
	public PoolObject Pop( string path, Transform parent )
	{
		Stack<PoolObject> pool;
		// The first request for a path creates its stack.
		if( false == _poolDic.TryGetValue( path, out pool ) )
		{
			pool = new Stack<PoolObject>();
			_poolDic.Add( path, pool );
		}
		if( 0 == pool.Count )
		{
			// Only a new instance needs its stack set. AddChild loads the prefab and copies it
			// under parent at its origin.
			PoolObject newObject = GameObjectHelper.AddChild( parent, Resources.Load<GameObject>( path ) ).AddComponent<PoolObject>();
			newObject._pool = pool;
			return newObject;
		}
		PoolObject poolObject = pool.Pop();
		// A reused object is moved under the new parent, reset to its origin and shown again,
		// undoing what Return did.
		poolObject.transform.SetParent( parent );
		poolObject.transform.localPosition = Vector3.zero;
		poolObject.gameObject.SetActive( true );
		return poolObject;
	}
}

public class PoolObject : MonoBehaviour
{
	/// <summary>
	/// The stack for the path this object was made from, set by Pop.
	/// </summary>
	internal Stack<PoolObject> _pool;

	//---------------------------
	public void Return()
	{
		gameObject.SetActive( false );
		// Parked hidden under PoolManager, so it leaves the hierarchy it was used in until the
		// next Pop.
		transform.SetParent( SBehaviourSingleton<PoolManager>.Inst.transform );
		_pool.Push( this );
	}
}

// No audio device here: the sound asked for is only kept.
public class SoundManager : SBehaviourSingleton<SoundManager>
{
	public string _LastSoundName;

	//---------------------------
	public void PlaySound( string soundName )
	{
		_LastSoundName = soundName;
	}
}

public class GameManager : SBehaviourSingleton<GameManager>
{
	//---------------------------
	public Texture LoadUnitCardTexture( string image )
	{
		// The same path prefix GameHost registers card textures under.
		return Resources.Load<Texture>( "texture/card/" + image );
	}
}
