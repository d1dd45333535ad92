/*
 * Keeps each data table in a dictionary, filled once by Load from the JSON text assets under
 * Resources/data and read through the getters. The row classes mirror the files' fields so
 * JsonUtility can fill them. Lookups return null for a missing key, and every getter needs Load to
 * have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum eItemType { None, StaminaPotion }
public enum eGoodsType { None, Potion }
public enum eADRewardType { Gold, Lua }
public enum eGearType { Weapon, Summon, Pet, Rune }
public enum eUnitFormationType { Front, Back }
public enum eAttribute { Fire, Water, Wood, Metal, Earth }
public enum eAttackStyle { Melee, Range, Magic }

// A data file holds its rows under "rows".
public class DTTable<T>
{
	/// <summary>
	/// JsonUtility maps fields by name, so the file must hold its rows under this exact key.
	/// </summary>
	public T[] rows;
}

public class DTItem
{
	public int ID;
	public eItemType ItemType;
	public int StaminaValue;		// stamina that a potion gives
}

public class DTGoods
{
	public int ID;
	public eGoodsType GoodsType;
	public int[] RewardItemList;
	public int CostGold;
}

public class DTTip
{
	public int ID;
	public string Text;
}

public class DTADReward
{
	public int Step;
	public eADRewardType RewardType;
	public int RewardValue;
}

public class DTUnit
{
	public int ID;
	public string UnitName;
	public string Prefab;
	public string Icon;
	public string Image;
	public eAttribute Attribute;
	public eAttackStyle AttackStyle;
	public int HP;
	public int ATT;
	public int DEF;
}

public class DTGear
{
	public int ID;
	public eGearType GearType;
	public string Name;
	public string Icon;
	public int Rank;
	public int MaxEnchant;
	public int PromotionGearID;		// 0 when it can't be promoted
	public int ComposeGearID;		// 0 when it can't be composed
}

public class DTUnitFormation
{
	public eUnitFormationType FormationType;
	public float ValueRise;			// bonus per level
	public int LevelupGold;			// gold per level for the next level up
}

public static class DataManager
{
	private static Dictionary<int, DTItem> _dtItemList;
	private static Dictionary<int, DTGoods> _dtGoodsList;
	private static Dictionary<int, DTTip> _dtTipList;
	private static Dictionary<int, DTADReward> _dtADRewardList;
	private static Dictionary<int, DTUnit> _dtUnitList;
	private static Dictionary<int, DTGear> _dtGearList;
	private static Dictionary<int, DTUnitFormation> _dtUnitFormationList;

	//---------------------------
	// Loads each table once from Resources/data.
	public static void Load()
	{
		// _dtItemList stands for all the tables: it is set first, so once it is non-null Load
		// returns at once.
		if( null != _dtItemList )
		{
			return;
		}
		_dtItemList = load<DTItem>( "DTItem", ( row ) => row.ID );
		_dtGoodsList = load<DTGoods>( "DTGoods", ( row ) => row.ID );
		_dtTipList = load<DTTip>( "DTTip", ( row ) => row.ID );
		// AD rewards are keyed by Step, and formations by the integer value of their type (Front
		// 0, Back 1), not by an ID.
		_dtADRewardList = load<DTADReward>( "DTADReward", ( row ) => row.Step );
		_dtUnitList = load<DTUnit>( "DTUnit", ( row ) => row.ID );
		_dtGearList = load<DTGear>( "DTGear", ( row ) => row.ID );
		_dtUnitFormationList = load<DTUnitFormation>( "DTUnitFormation", ( row ) => (int)row.FormationType );
	}
	//---------------------------
	private static Dictionary<int, T> load<T>( string tableName, Func<T, int> getKey )
	{
		Dictionary<int, T> table = new Dictionary<int, T>();
		string json = Resources.Load<TextAsset>( "data/" + tableName ).text;
		foreach( T row in JsonUtility.FromJson<DTTable<T>>( json ).rows )
		{
			// Dictionary.Add throws on a repeated key, so two rows with the same key stop the
			// load.
			table.Add( getKey( row ), row );
		}
		return table;
	}
	//---------------------------
	private static T find<T>( Dictionary<int, T> table, int key ) where T : class
	{
		T row;
		// TryGetValue leaves row null on a miss, so an unknown key gives null rather than an
		// exception.
		table.TryGetValue( key, out row );
		return row;
	}
	//---------------------------
	public static Dictionary<int, DTItem> GetDTItemList()
	{
		// Returns the stored dictionary itself, so changes made through it reach every caller.
		return _dtItemList;
	}
	//---------------------------
	public static DTItem GetDTItem( int id )
	{
		return find( _dtItemList, id );
	}
	//---------------------------
	public static Dictionary<int, DTGoods> GetDTGoodsList()
	{
		return _dtGoodsList;
	}
	//---------------------------
	public static Dictionary<int, DTTip> GetDTTipList()
	{
		return _dtTipList;
	}
	//---------------------------
	// null past the last step
	public static DTADReward GetDTADReward( int step )
	{
		return find( _dtADRewardList, step );
	}
	//---------------------------
	public static DTUnit GetDTUnit( int id )
	{
		return find( _dtUnitList, id );
	}
	//---------------------------
	public static DTGear GetDTGear( int id )
	{
		return find( _dtGearList, id );
	}
	//---------------------------
	public static DTUnitFormation GetUnitFormation( eUnitFormationType formationType )
	{
		return find( _dtUnitFormationList, (int)formationType );
	}
}
