/*
 * Holds the player's state as JsonUtility reads it from the save, with the game rules that act on
 * it: item use, purchases, formation slots and levels, unit power and gear checks. World owns the
 * single User, and the other classes reach it through World.Inst.GetUser(). Units and gear store
 * only data ids and look up their static data through DataManager on each call. Changes to the
 * formation and to loading send UI events through EventManager, so the screens can refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class World : SSingleton<World>
{
	public const string SAVE_FILE_NAME = "save.json";

	/// <summary>
	/// Starting with a new User means GetUser never returns null, even before LoadFile runs.
	/// </summary>
	private User _user = new User();

	//---------------------------
	public User GetUser()
	{
		return _user;
	}
	//---------------------------
	// Reads the player from the save under persistentDataPath (a new player when there is none).
	public void LoadFile()
	{
		string path = Path.Combine( Application.persistentDataPath, SAVE_FILE_NAME );
		// Loading replaces the whole User object, so a reference taken from GetUser before this
		// point keeps pointing at the old player.
		_user = File.Exists( path ) ? JsonUtility.FromJson<User>( File.ReadAllText( path ) ) : new User();
		// The event is sent even when no save existed. It is sent after _user has been replaced,
		// so listeners read the new player.
		SSingleton<EventManager>.Inst.SendUIEvent( new UIEvent( UIEventCmd.LoadFileFromCloudOk ) );
	}
}

public class GameOption : SSingleton<GameOption>
{
	public class OptionData
	{
		public bool gameTipDisplayOn = true;
	}

	private OptionData _optionData = new OptionData();

	//---------------------------
	public OptionData GetOptionData()
	{
		return _optionData;
	}
}

// The player, as the save holds it.
public class User
{
	/// <summary>
	/// This is the leaderboard id passed to Social.ReportScore.
	/// </summary>
	public const string LEADERBOARD_POWER = "leaderboard_power";

	public int Gold;
	public int Lua;
	public int Stamina;
	/// <summary>
	/// The account level caps the formation's front and back levels (see GetLimitFormationLevel).
	/// </summary>
	public int AccountLevel = 1;
	public int EssenceFire;
	public int EssenceWater;
	public int EssenceWood;
	public int EssenceMetal;
	public int EssenceEarth;
	public bool AcquireNewUnit;
	public bool AcquireNewGear;
	public List<int> AcquireNewGearList = new List<int>();
	/// <summary>
	/// It is compared with the summed formation power, so an unchanged power sends no report.
	/// </summary>
	public long LeaderBoardPower;		// the power last reported
	public List<Item> ItemList = new List<Item>();
	public List<Unit> UnitList = new List<Unit>();
	public Formation Formation = new Formation();
	public Achievement Achievement = new Achievement();
	public CardBook CardBook = new CardBook();
	/// <summary>
	/// A unit listed here is out exploring, and Formation refuses to place it.
	/// </summary>
	public List<ExploreRuinStageInfo> ExploreRuinStageInfoList = new List<ExploreRuinStageInfo>();

	//---------------------------
	// null when not owned
	public Item GetItem( int id )
	{
		// List.Find returns the first match, so if the list holds an id twice, only the first
		// entry is counted or changed.
		return ItemList.Find( ( item ) => item.ID == id );
	}
	//---------------------------
	public void RequestUseItem( int id )
	{
		Item item = GetItem( id );
		// A missing item or a count of zero does nothing, so Count never goes below zero here.
		if( null == item || item.Count <= 0 )
		{
			return;
		}
		// The count is spent before the effect is applied. Only a stamina potion changes another
		// field here.
		item.Count--;
		DTItem dtItem = DataManager.GetDTItem( id );
		if( eItemType.StaminaPotion == dtItem.ItemType )
		{
			Stamina += dtItem.StaminaValue;
		}
	}
	//---------------------------
	public void RequestBuyGoods( int goodsId, int count )
	{
		DTGoods dtGoods = DataManager.GetDTGoodsList()[goodsId];
		// The total cost is the unit cost times count: 100 gold and count 3 take 300.
		Gold -= dtGoods.CostGold * count;
		foreach( int itemId in dtGoods.RewardItemList )
		{
			Item item = GetItem( itemId );
			if( null == item )
			{
				// A reward that is not owned yet is added at count 0 and then raised, so each id
				// appears in ItemList once.
				item = new Item { ID = itemId };
				ItemList.Add( item );
			}
			item.Count += count;
		}
	}
	//---------------------------
	// Reports the formation's power to the leaderboard when it changed since the last report.
	public void CheckAndReqLeaderBoardPower()
	{
		int power = 0;
		for( int i = 0; i < Formation.SLOT_COUNT; ++i )
		{
			Unit unit = Formation.GetFormationUnit( i );
			power += null == unit ? 0 : unit.GetUnitPower();
		}
		if( power == LeaderBoardPower )
		{
			return;
		}
		// ReportScore works asynchronously. LeaderBoardPower changes only in the success callback,
		// so after a failed report the next check sends again.
		Social.ReportScore( power, LEADERBOARD_POWER, ( success ) =>
		{
			if( success )
			{
				LeaderBoardPower = power;
			}
		} );
	}
	//---------------------------
	public Formation GetFormation()
	{
		return Formation;
	}
	//---------------------------
	public bool IsAcquireNewUnit()
	{
		return AcquireNewUnit;
	}
	//---------------------------
	public void ResetAcquireNewUnit()
	{
		AcquireNewUnit = false;
	}
	//---------------------------
	public void ClearAcquireNewGearList()
	{
		AcquireNewGearList.Clear();
	}
	//---------------------------
	public void ResetAcquireNewGear()
	{
		AcquireNewGear = false;
	}
	//---------------------------
	public Achievement GetAchievement()
	{
		return Achievement;
	}
	//---------------------------
	public CardBook GetCardBook()
	{
		return CardBook;
	}
	//---------------------------
	public List<Unit> GetUnitList()
	{
		return UnitList;
	}
	//---------------------------
	// null when not owned
	public Unit GetUnit( int dataId )
	{
		// Returns the first unit with this data id, or null.
		return UnitList.Find( ( unit ) => unit.DataID == dataId );
	}
	//---------------------------
	public List<ExploreRuinStageInfo> GetExploreRuinStageInfoList()
	{
		return ExploreRuinStageInfoList;
	}
}

public class Item
{
	public int ID;
	public int Count;

	//---------------------------
	public int GetCount()
	{
		return Count;
	}
}

public class Unit
{
	public int DataID;
	public int Level = 1;
	public List<Gear> GearList = new List<Gear>();

	//---------------------------
	public int GetDataID()
	{
		return DataID;
	}
	//---------------------------
	public DTUnit GetDTUnit()
	{
		// The data is looked up through DataManager on every call and is not cached on the unit.
		return DataManager.GetDTUnit( DataID );
	}
	//---------------------------
	public int GetLevel()
	{
		return Level;
	}
	//---------------------------
	// null when that slot is empty
	public Gear GetEquipGear( eGearType gearType )
	{
		// Each call looks up the static data of every piece of gear until one of the requested
		// type is found.
		return GearList.Find( ( gear ) => gear.GetDTGear().GearType == gearType );
	}
	//---------------------------
	public int GetUnitPower()
	{
		Stat stat = new Stat();
		stat.InitializeUnitStat( this );
		// Integer division drops the remainder of HP. HPMAX 1440, ATT 108 and DEF 96 give 144 +
		// 108 + 96 = 348.
		return stat.HPMAX / 10 + stat.ATT + stat.DEF;
	}
}

public class Gear
{
	public int DataID;
	public int EnchantCount;

	//---------------------------
	public DTGear GetDTGear()
	{
		return DataManager.GetDTGear( DataID );
	}
	//---------------------------
	public int GetEnchantCount()
	{
		return EnchantCount;
	}
	//---------------------------
	public bool IsMaxEnchant()
	{
		// A count at or above MaxEnchant counts as maxed.
		return GetDTGear().MaxEnchant <= EnchantCount;
	}
	//---------------------------
	public bool CanPromotion()
	{
		// A PromotionGearID of 0 means the gear has no promotion target. CanCompose treats
		// ComposeGearID the same way.
		return 0 != GetDTGear().PromotionGearID;
	}
	//---------------------------
	public bool CanCompose()
	{
		return 0 != GetDTGear().ComposeGearID;
	}
}

public class Stat
{
	public int HPMAX;
	public int ATT;
	public int DEF;

	//---------------------------
	// Each level past the first adds a tenth of the base value.
	public void InitializeUnitStat( Unit unit )
	{
		DTUnit dtUnit = unit.GetDTUnit();
		// Level 1 gives rise 10 (the base value) and level 3 gives rise 12. The multiplication
		// happens before the division, so a base HP of 1200 at level 3 gives 1200 * 12 / 10 =
		// 1440.
		int rise = 9 + unit.GetLevel();
		HPMAX = dtUnit.HP * rise / 10;
		ATT = dtUnit.ATT * rise / 10;
		DEF = dtUnit.DEF * rise / 10;
	}
}

public class Formation
{
	public const int SLOT_COUNT = 4;

	// Unit data ids by slot: 0 front left, 1 front right, 2 back left, 3 back right; 0 is empty.
	public int[] UnitList = new int[SLOT_COUNT];
	public int FrontLevel = 1;
	public int BackLevel = 1;

	//---------------------------
	public int[] GetFormationUnitList()
	{
		return UnitList;
	}
	//---------------------------
	// null when the slot is empty
	public Unit GetFormationUnit( int slot )
	{
		// The result is also null when the id is set but the user does not own that unit.
		return 0 == UnitList[slot] ? null : World.Inst.GetUser().GetUnit( UnitList[slot] );
	}
	//---------------------------
	// A unit already placed or out exploring can't be registered.
	public bool CheckRegisterFormationUnit( int dataId )
	{
		// Array.IndexOf returns -1 when the id is not there, so any index of 0 or more means the
		// unit is already placed.
		if( 0 <= Array.IndexOf( UnitList, dataId ) )
		{
			return false;
		}
		// This check is separate from RequestRegisterFormationUnit, which places the unit without
		// calling it.
		return !World.Inst.GetUser().GetExploreRuinStageInfoList().Exists( ( info ) => info.unitDataID == dataId );
	}
	//---------------------------
	// 0 empties the slot; a unit placed in another slot moves, and the two swap.
	public void RequestRegisterFormationUnit( int dataId, int slot )
	{
		// A dataId of 0 skips the search, so only the target slot is emptied.
		int prevSlot = 0 == dataId ? -1 : Array.IndexOf( UnitList, dataId );
		if( 0 <= prevSlot )
		{
			// Example: with [101, 102, 103, 104], registering 101 in slot 1 finds prevSlot 0,
			// writes 102 into slot 0 and then 101 into slot 1, giving [102, 101, 103, 104]. When
			// prevSlot equals slot, both writes store the same id.
			UnitList[prevSlot] = UnitList[slot];
		}
		UnitList[slot] = dataId;
	}
	//---------------------------
	public int GetFrontLevel()
	{
		return FrontLevel;
	}
	//---------------------------
	public int GetBackLevel()
	{
		return BackLevel;
	}
	//---------------------------
	public float GetFrontBonus()
	{
		// The bonus grows linearly: level 2 with a ValueRise of 2 gives 4.
		return FrontLevel * DataManager.GetUnitFormation( eUnitFormationType.Front ).ValueRise;
	}
	//---------------------------
	public float GetBackBonus()
	{
		return BackLevel * DataManager.GetUnitFormation( eUnitFormationType.Back ).ValueRise;
	}
	//---------------------------
	public int GetNeedFrontLevelupGold()
	{
		// The price uses the current level: level 2 with a LevelupGold of 1000 costs 2000.
		return FrontLevel * DataManager.GetUnitFormation( eUnitFormationType.Front ).LevelupGold;
	}
	//---------------------------
	public int GetNeedBackLevelupGold()
	{
		return BackLevel * DataManager.GetUnitFormation( eUnitFormationType.Back ).LevelupGold;
	}
	//---------------------------
	// The front and back levels can't pass the account level.
	public int GetLimitFormationLevel()
	{
		return World.Inst.GetUser().AccountLevel;
	}
	//---------------------------
	public void RequestLevelupFront()
	{
		// The gold is taken before the level rises, so the price is the one for the level being
		// left.
		World.Inst.GetUser().Gold -= GetNeedFrontLevelupGold();
		FrontLevel++;
		// The event is sent after the change, so listeners read the new level and the new price.
		SSingleton<EventManager>.Inst.SendUIEvent( new UIEvent( UIEventCmd.FormationLevelup ) );
	}
	//---------------------------
	public void RequestLevelupBack()
	{
		World.Inst.GetUser().Gold -= GetNeedBackLevelupGold();
		BackLevel++;
		SSingleton<EventManager>.Inst.SendUIEvent( new UIEvent( UIEventCmd.FormationLevelup ) );
	}
}

public class Achievement
{
	public bool HasNew;

	//---------------------------
	public bool IsHasNewAchievement()
	{
		return HasNew;
	}
}

public class CardBook
{
	public bool HasNew;

	//---------------------------
	public bool IsHasNewCardBook()
	{
		return HasNew;
	}
}

public class ExploreRuinStageInfo
{
	public int unitDataID;
}
