/*
 * Checks the gear screen: the essence counts, the four gear slots and their action buttons, the
 * unit picker and its paging, the preview model, the popups and Escape, the hold tooltip and the
 * promotion effect. The state comes from GameTest's save. The knight 101 wears gear 1, 4, 6 and 8,
 * and the archer 102 wears only gear 8. The slot nodes Weapon, Sumon, MingMing and Rune hold the
 * weapon, summon, pet and rune gear.
 */
using UnityEngine;
using Xunit;

public class GearTests : GameTest
{
	private UIMainGearPanel gear { get { return _host._GearPanel; } }

	// The one action button shown on a slot.
	private string button( string slot )
	{
		// The result is null when no button is shown, and "several" when more than one is.
		string shownButton = null;
		foreach( string name in new[] { "Btn_Upgrade", "Btn_Promote", "Btn_Compose", "Btn_Complete" } )
		{
			shownButton = shown( gear._GearNode, slot + "/Btn/" + name ) ? ( null == shownButton ? name : "several" ) : shownButton;
		}
		return shownButton;
	}

	private string picker( int hero )
	{
		return sprite( gear._UnitNode, "Hero" + hero + "/Icon" );
	}

	[Fact]
	public void OpenShowsEssencesSlotsPickerAndPreview()
	{
		// Opening the panel without a unit selects the first unit, the knight, who appears as
		// Hero1.
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		Assert.Equal( new[] { "12", "8", "5", "3", "7" }, new[] { gear._EssenceFireLabel.text, gear._EssenceWaterLabel.text,
			gear._EssenceWoodLabel.text, gear._EssenceMetalLabel.text, gear._EssenceEarthLabel.text } );
		Assert.Equal( "gear_sword_1", sprite( gear._GearNode, "Weapon/GearCard/GearCard" ) );
		Assert.Equal( "icon_rank_1", sprite( gear._GearNode, "Weapon/GearCard/GradeIcon" ) );
		Assert.Equal( "+2", text( gear._GearNode, "Weapon/GearCard/upgradecount" ) );
		// The four slots show the four different buttons, one for each piece of the knight's gear.
		Assert.Equal( "Btn_Upgrade", button( "Weapon" ) );
		Assert.Equal( "Btn_Promote", button( "Sumon" ) );
		Assert.Equal( "Btn_Compose", button( "MingMing" ) );
		Assert.Equal( "Btn_Complete", button( "Rune" ) );
		Assert.Equal( "icon_knight", picker( 1 ) );
		// The selected unit's icon is white and the others are gray.
		Assert.Equal( Color.white.r, find( gear._UnitNode, "Hero1/Icon" ).GetComponent<UISprite>().color.r );
		Assert.Equal( Color.gray.r, find( gear._UnitNode, "Hero2/Icon" ).GetComponent<UISprite>().color.r );
		Assert.Equal( "LV.2", text( gear._UnitNode, "Hero2/Level" ) );
		Assert.Equal( "icon_attack_range", sprite( gear._UnitNode, "Hero2/AttributeIcon" ) );
		Assert.Equal( "knight", gear._SelectedUnitPrefabNode.GetChild( 0 ).gameObject.name );

		// Opening with 107 selects it. The picker pages so that Hero1 is 103 and Hero5 is 107, and
		// the preview holds one model, which has been replaced.
		uiManager.OpenEventPanel<UIMainGearPanel>( 107 );
		Assert.Equal( "icon_mage", picker( 1 ) );
		Assert.Equal( "icon_ranger", picker( 5 ) );
		Assert.Equal( Color.white.r, find( gear._UnitNode, "Hero5/Icon" ).GetComponent<UISprite>().color.r );
		Assert.Equal( 1, gear._SelectedUnitPrefabNode.childCount );
		Assert.Equal( "ranger", gear._SelectedUnitPrefabNode.GetChild( 0 ).gameObject.name );
		// Unit 107 has no gear, so the weapon card is hidden.
		Assert.False( shown( gear._GearNode, "Weapon/GearCard" ) );
	}

	[Fact]
	public void PickingAUnitAndPagingWrapAround()
	{
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		tap( gear._UnitNode, "Hero2" );
		Assert.Equal( 102, gear.GetSelectedUnitDataID() );
		Assert.False( shown( gear._GearNode, "Weapon/GearCard" ) );
		// Gear 8 shows Complete on the knight at enchant 5, but Upgrade on the archer at enchant
		// 1.
		Assert.Equal( "Btn_Upgrade", button( "Rune" ) );
		Assert.Equal( "archer", gear._SelectedUnitPrefabNode.GetChild( 0 ).gameObject.name );

		// Paging goes one unit at a time from start 0 to start 2, the last start that fills five
		// pickers from seven units, and wraps at both ends: left from 0 goes to 2, and right from
		// 2 goes to 0.
		tap( gear, "OnClickUnitMoveLeft" );
		Assert.Equal( "icon_mage", picker( 1 ) );
		tap( gear, "OnClickUnitMoveRight" );
		Assert.Equal( "icon_knight", picker( 1 ) );
		tap( gear, "OnClickUnitMoveRight" );
		Assert.Equal( "icon_archer", picker( 1 ) );
	}

	[Fact]
	public void SlotsButtonsAndBackOpenAndCloseTheirPopups()
	{
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		User owner = user;
		Unit knight = owner.GetUnit( 101 );
		// An empty slot opens the select popup for that slot's gear type.
		tap( gear._GearNode, "Sumon/BlankCard" );
		Assert.Equal( eGearType.Summon, gear._UIGearSelectPopUp._GearType );
		tap( gear._GearNode, "Weapon/Btn/Btn_Upgrade" );
		tap( gear._GearNode, "Sumon/Btn/Btn_Promote" );
		tap( gear._GearNode, "MingMing/Btn/Btn_Compose" );
		tap( gear, "OnClickGearOption" );
		// The popups hold the user's own Gear objects, so Assert.Same passes.
		Assert.Same( knight.GetEquipGear( eGearType.Weapon ), gear._UIGearEnchantPopUp._Gear );
		Assert.Same( knight.GetEquipGear( eGearType.Summon ), gear._UIGearPromotionPopUp._Gear );
		Assert.Same( knight.GetEquipGear( eGearType.Pet ), gear._UIGearComposePopUp._Gear );
		Assert.True( gear._UIGearOptionPopUp.gameObject.activeSelf );

		MonoBehaviour[] popups = { gear._UIGearSelectPopUp, gear._UIGearEnchantPopUp, gear._UIGearPromotionPopUp, gear._UIGearComposePopUp, gear._UIGearOptionPopUp };
		// Each Escape closes one popup, in this array's order, and the option popup stays open
		// until the last press.
		for( int i = 0; i < popups.Length; ++i )
		{
			_host.Key( KeyCode.Escape );
			Assert.False( popups[i].gameObject.activeSelf );
			Assert.Equal( i < popups.Length - 1, popups[popups.Length - 1].gameObject.activeSelf );
		}
		tap( gear, "OnClickTip" );
		Assert.True( panel<UIHelpGearPanel>().gameObject.activeSelf );
		// Escape closes the help panel and leaves the gear panel open.
		_host.Key( KeyCode.Escape );
		Assert.True( gear.gameObject.activeSelf );
		_host.Key( KeyCode.Escape );
		Assert.False( gear.gameObject.activeSelf );
		// Closing the gear panel clears the new-gear list and flag that the save had set.
		Assert.Empty( owner.AcquireNewGearList );
		Assert.False( owner.AcquireNewGear );
	}

	[Fact]
	public void HoldShowsTheTooltipAndAnEmptySlotShowsNone()
	{
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		GameObject weapon = find( gear._GearNode, "Weapon/BlankCard" );
		UIGearTooltip tooltip = SBehaviourSingleton<UIGearTooltip>.Inst;
		_host.Press( weapon );
		// A press held for HOLD_TIME counts as a hold and shows the tooltip, and releasing hides
		// it.
		_host.Frame( UIAction.HOLD_TIME );
		Assert.True( tooltip.gameObject.activeSelf );
		Assert.Equal( "Bronze Sword", tooltip._NameLabel.text );
		Assert.Equal( "+2", tooltip._EnchantCountLabel.text );
		_host.Release( weapon );
		Assert.False( tooltip.gameObject.activeSelf );

		tap( gear._UnitNode, "Hero2" );
		_host.Press( weapon );
		_host.Frame( UIAction.HOLD_TIME );
		// The archer has no weapon, so holding the slot shows nothing.
		Assert.False( tooltip.gameObject.activeSelf );
	}

	[Fact]
	public void PromotionEffectGoesOnItsSlotAndBackToThePool()
	{
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		gear.PlayPromotionGearEffect( eGearType.Pet );
		GameObject effect = find( gear._GearNode, "MingMing/EffectNode" ).transform.GetChild( 0 ).gameObject;
		Assert.Equal( "gear_promote_effect", effect.name );
		gear.PlayPromotionGearEffect( eGearType.Rune );
		// The same effect object moves from the pet slot to the rune slot instead of being created
		// again.
		Assert.Equal( 0, find( gear._GearNode, "MingMing/EffectNode" ).transform.childCount );
		Assert.Same( effect, find( gear._GearNode, "Rune/EffectNode" ).transform.GetChild( 0 ).gameObject );
	}
}
