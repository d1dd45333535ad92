/*
 * Each popup shows by activating its GameObject and hides by deactivating it, so being shown and
 * being active are the same state. The Show methods store the gear, gear type or unit before
 * activating, and the panel shows that value. The gear tooltip is a single shared instance that
 * the static Show fills from the gear's data and places beside a sprite. The empty panel classes
 * exist only to be opened by type.
 */
using UnityEngine;

// Shown = active.
public class UIPopUpBase : MonoBehaviour
{
	//---------------------------
	public void Hide()
	{
		gameObject.SetActive( false );
	}
	//---------------------------
	public void OnClickHide()
	{
		Hide();
	}
}

public class UIGearPopUpBase : UIPopUpBase
{
	public Gear _Gear;

	//---------------------------
	public void Show( Gear gear )
	{
		// The gear is stored before the popup is activated, so the panel is never active with the
		// previous gear still set.
		_Gear = gear;
		gameObject.SetActive( true );
	}
}

public class UIGearEnchantPopUp : UIGearPopUpBase
{
}

public class UIGearPromotionPopUp : UIGearPopUpBase
{
}

public class UIGearComposePopUp : UIGearPopUpBase
{
}

public class UIGearSelectPopUp : UIPopUpBase
{
	public eGearType _GearType;

	//---------------------------
	public void Show( eGearType gearType )
	{
		_GearType = gearType;
		gameObject.SetActive( true );
	}
}

public class UIGearOptionPopUp : UIPopUpBase
{
	//---------------------------
	public void Show()
	{
		gameObject.SetActive( true );
	}
}

public class UIUnitUpgradePopUp : UIPopUpBase
{
	public Unit _Unit;
	public bool _IsPropertyTab;

	//---------------------------
	public void Show( Unit unit )
	{
		_Unit = unit;
		// Every plain Show starts on the first tab, even if the popup was last left on the
		// property tab.
		_IsPropertyTab = false;
		gameObject.SetActive( true );
	}
	//---------------------------
	public void ShowProperty( Unit unit )
	{
		// Show always sets the tab flag back to false, so the flag has to be set after the call.
		Show( unit );
		_IsPropertyTab = true;
	}
}

// The gear's name, rank and enchant count beside its icon.
public class UIGearTooltip : SBehaviourSingleton<UIGearTooltip>
{
	/// <summary>
	/// The tooltip is placed 120 world units to the right of the sprite it is shown for.
	/// </summary>
	public static readonly Vector3 OFFSET = new Vector3( 120f, 0f, 0f );

	public UILabel _NameLabel;
	public UISprite _RankIcon;
	public UILabel _EnchantCountLabel;

	//---------------------------
	public static void Show( UISprite at, Gear gear )
	{
		// Inst is the one shared tooltip, so a second Show overwrites and moves the tooltip
		// already on screen.
		UIGearTooltip tooltip = Inst;
		DTGear dtGear = gear.GetDTGear();
		tooltip._NameLabel.text = dtGear.Name;
		tooltip._RankIcon.spriteName = ContentsHelper.GetGearRankIcon( dtGear.Rank );
		// An enchant count of 2 gives "+2", and 0 gives "+0".
		tooltip._EnchantCountLabel.text = string.Format( "+{0}", gear.GetEnchantCount() );
		tooltip.transform.position = at.transform.position + OFFSET;
		tooltip.gameObject.SetActive( true );
	}
	//---------------------------
	public static void Hide()
	{
		Inst.gameObject.SetActive( false );
	}
}

// Panels opened by type whose content lies outside these screens.
public class UIAchievementPanel : UIBasePanel { }
public class UICardBookPanel : UIBasePanel { }
public class UIGoogleMenuPanel : UIBasePanel { }
public class UIGameOptionPanel : UIBasePanel { }
public class UIAllTipPanel : UIBasePanel { }
public class UIHelpGearPanel : UIBasePanel { }
public class UIHelpHeroPanel : UIBasePanel { }

public class UIUnitInfoPopUpPanel : UIBasePanel
{
	public int _UnitDataID;

	//---------------------------
	public override void Open( params object[] args )
	{
		// The first argument has to be a boxed int. Any other type fails the cast, and an empty
		// args array throws on the index.
		_UnitDataID = (int)args[0];
	}
}
