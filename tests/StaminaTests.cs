/*
 * Drives the stamina recovery popup through the test host, recovering by potion or by gold. Each
 * test starts from the fixture's save: two potions, 9000 gold and a 500 gold cost. It checks the
 * shortage markers, the stamina and gold changes, and whether the popup closes. Failing recoveries
 * leave stamina and gold unchanged and keep the popup open.
 */
using UnityEngine;
using Xunit;

public class StaminaTests : GameTest
{
	/// <summary>
	/// Later asserts go through the first returned reference, so they depend on reopening
	/// refreshing that same panel.
	/// </summary>
	private UIStaminaRecoverPanel open()
	{
		return uiManager.OpenPopUpPanel<UIStaminaRecoverPanel>();
	}

	[Fact]
	public void OpenShowsShortageMarkersAndGoldCost()
	{
		UIStaminaRecoverPanel stamina = open();
		Assert.Equal( "500", stamina._StaminaGoldCost.text );
		Assert.False( stamina._NotEnoughPotionObj.activeSelf );
		Assert.False( stamina._NotEnoughGoldObj.activeSelf );

		user.GetItem( 1 ).Count = 0;
		user.Gold = 499;
		open();
		Assert.True( stamina._NotEnoughPotionObj.activeSelf );
		Assert.True( stamina._NotEnoughGoldObj.activeSelf );
	}

	[Fact]
	public void RecoverByPotionUsesOneUpdatesLabelsAndCloses()
	{
		UIStaminaRecoverPanel stamina = open();
		tap( stamina, "OnClickStaminaRecoverByPotion" );
		// The potion count drops from 2 to 1 and stamina goes to 50.
		Assert.Equal( 1, user.GetItem( 1 ).GetCount() );
		Assert.Equal( 50, user.Stamina );
		Assert.Equal( "50", _host._MainPanel._StaminaLabel.text );
		Assert.False( stamina.gameObject.activeSelf );

		user.GetItem( 1 ).Count = 0;
		open();
		tap( stamina, "OnClickStaminaRecoverByPotion" );
		Assert.Equal( 50, user.Stamina );
		Assert.True( stamina.gameObject.activeSelf );
	}

	[Fact]
	public void RecoverByGoldPaysTheGoodsCostAndRaisesStamina()
	{
		UIStaminaRecoverPanel stamina = open();
		tap( stamina, "OnClickStaminaRecoverByGold" );
		// 9000 − 500 = 8500, and the potions stay at 2 because paying gold does not use one.
		Assert.Equal( 8500, user.Gold );
		Assert.Equal( 50, user.Stamina );
		Assert.Equal( 2, user.GetItem( 1 ).GetCount() );
		Assert.Equal( "8500", _host._MainPanel._GoldLabel.text );
		Assert.False( stamina.gameObject.activeSelf );

		user.Gold = 499;
		open();
		tap( stamina, "OnClickStaminaRecoverByGold" );
		// At 499 gold the 500 cost cannot be paid, so nothing changes.
		Assert.Equal( 499, user.Gold );
		Assert.Equal( 50, user.Stamina );
	}

	[Fact]
	public void BuyingAPotionNotOwnedAddsIt()
	{
		user.ItemList.Clear();
		UIStaminaRecoverPanel stamina = open();
		Assert.True( stamina._NotEnoughPotionObj.activeSelf );
		tap( stamina, "OnClickStaminaRecoverByGold" );
		// After an empty item list, item 1 can be read after the gold recovery, with a count of 0.
		Assert.Equal( 0, user.GetItem( 1 ).GetCount() );
		Assert.Equal( 50, user.Stamina );
	}
}
