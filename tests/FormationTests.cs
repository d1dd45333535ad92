/*
 * Checks the formation screen against the save written by GameTest: the card carousel, the centred
 * unit's stats, the four slots, the front and back levels, and the unit popups. Each test drives
 * the real panels through GameHost with taps, drags, holds and key presses, then reads labels,
 * sprites and the live formation array. Cards BigHeroCard_1 to 5 form the carousel, with card 3 in
 * the centre.
 */
using UnityEngine;
using Xunit;

public class FormationTests : GameTest
{
	private UIFormationPanel formation { get { return _host._FormationPanel; } }

	/// <summary>
	/// This runs after the GameTest constructor has started the game, so the formation panel is
	/// opened from the home panel.
	/// </summary>
	public FormationTests()
	{
		tap( _host._HomePanel, "OnClickFormation" );
	}

	private Transform card( int number )
	{
		return formation._CardNode.transform.FindChild( "BigHeroCard_" + number );
	}

	private GameObject slot( int index )
	{
		// The order matches the indices of Formation.UnitList: front left, front right, back left,
		// back right.
		return new[] { formation._FrontLeftFormationUnitNode, formation._FrontRightFormationUnitNode,
			formation._BackLeftFormationUnitNode, formation._BackRightFormationUnitNode }[index];
	}

	private void dragCard( int number, int slotIndex )
	{
		GameObject frame = find( card( number ), "HeroFrame" );
		_host.Drag( frame, GameHost.ScreenPos( frame ), GameHost.ScreenPos( slot( slotIndex ) ) );
	}

	[Fact]
	public void OpenShowsCardsCentreStatsSlotsAndLevels()
	{
		// The centre card shows the first of the seven units, so there is nothing to show on the
		// two cards to its left.
		Assert.False( card( 1 ).gameObject.activeSelf );
		Assert.False( card( 2 ).gameObject.activeSelf );
		Assert.Equal( new[] { "Knight", "Archer", "Mage" }, new[] { text( card( 3 ), "CardName" ), text( card( 4 ), "CardName" ), text( card( 5 ), "CardName" ) } );
		Assert.Equal( "LV.3", text( card( 3 ), "CardLevel" ) );
		Assert.Equal( "card_knight", find( card( 3 ), "HeroImage" ).GetComponent<UITexture>().mainTexture.name );
		Assert.Equal( "icon_attribute_metal", sprite( card( 3 ), "AttributeIcon" ) );
		Assert.True( shown( card( 3 ), "HeroCondition/txt_batched" ) );
		Assert.False( shown( card( 3 ), "HeroCondition/txt_Exploration" ) );
		// The knight is level 3. Its power 348 is 1440 / 10 + 108 + 96, traced through
		// Unit.GetUnitPower.
		Assert.Equal( new[] { "348", "1440", "108", "96" }, new[] { formation._SelectedCardPower.text, formation._SelectedCardHP.text,
			formation._SelectedCardATT.text, formation._SelectedCardDEF.text } );
		Assert.Equal( "icon_mage", sprite( slot( 2 ).transform, "SmallHeroCard" ) );
		Assert.Equal( "LV.4", text( slot( 2 ).transform, "CardLevel" ) );
		Assert.False( find( slot( 3 ).transform, "SmallHeroCard" ).GetComponent<UISprite>().enabled );
		Assert.Equal( "924", formation._FormationTotalPower.text );
		// The front is at level 2, so the bonus is 2 × 2.0% = 4.0%. The next level adds another
		// 2.0%, and the price is 2 × 1000 = 2000. The back is at level 5: 5 × 1.5% = 7.5%, and 5 ×
		// 800 = 4000.
		Assert.Equal( new[] { "LV.2", "+4.0%", "+2.0%", "2000" }, new[] { formation._FormationFrontLevelLabel.text,
			formation._FormationFrontBonusLabel.text, formation._FormationFrontAddBonusLabel.text, formation._FormationFrontLevelupGoldLabel.text } );
		Assert.Equal( new[] { "LV.5", "+7.5%", "+1.5%", "4000" }, new[] { formation._FormationBackLevelLabel.text,
			formation._FormationBackBonusLabel.text, formation._FormationBackAddBonusLabel.text, formation._FormationBackLevelupGoldLabel.text } );
		Assert.Equal( "1", formation._CardScrollCurCountLabel.text );
		Assert.Equal( "7", formation._CardScrollMaxCountLabel.text );
	}

	[Fact]
	public void ScrollBarAndHorizontalDragMoveTheCarousel()
	{
		// A value of 0.5 across seven units lands on the 4th: 0.5 × 6 + 1 = 4. That puts the
		// priest in the centre.
		formation._CardScrollBar.value = 0.5f;
		Assert.Equal( "4", formation._CardScrollCurCountLabel.text );
		Assert.Equal( "Priest", text( card( 3 ), "CardName" ) );

		Vector3 start = GameHost.ScreenPos( formation._CardNode );
		// A drag of 130 to the left moves the carousel one card on, to unit 105. That unit is
		// listed as exploring in the save.
		_host.Drag( formation._CardNode, start, start - new Vector3( 130f, 0f, 0f ) );
		Assert.Equal( "5", formation._CardScrollCurCountLabel.text );
		Assert.Equal( "Rogue", text( card( 3 ), "CardName" ) );
		Assert.True( shown( card( 3 ), "HeroCondition/txt_Exploration" ) );
		// The scroll bar follows the centred card: (5 − 1) / 6.
		Assert.Equal( 4f / 6f, formation._CardScrollBar.value, 4 );
		Assert.Equal( "UI_Wheel", SBehaviourSingleton<SoundManager>.Inst._LastSoundName );
		// The card to the left of centre sits one spacing of 220 away.
		Assert.Equal( -220f, card( 2 ).localPosition.x, 3 );

		formation._CardScrollBar.value = 0f;
		// At the first card, a drag to the right cannot go any further.
		_host.Drag( formation._CardNode, start, start + new Vector3( 300f, 0f, 0f ) );
		Assert.Equal( "1", formation._CardScrollCurCountLabel.text );
	}

	[Fact]
	public void DraggingPlacesMovesAndRemovesFormationUnits()
	{
		// This is the live array, so the later assertions see every change the drags make.
		int[] units = user.GetFormation().GetFormationUnitList();
		formation._CardScrollBar.value = 0.5f;
		// Card 4 is the exploring unit 105 and card 2 is 103, which is already placed. Both are
		// refused, so slot 3 stays empty.
		dragCard( 4, 3 );
		dragCard( 2, 3 );
		Assert.Equal( new[] { 101, 102, 103, 0 }, units );
		dragCard( 3, 3 );
		Assert.Equal( new[] { 101, 102, 103, 104 }, units );
		Assert.Equal( "icon_priest", sprite( slot( 3 ).transform, "SmallHeroCard" ) );
		Assert.True( shown( card( 3 ), "HeroCondition/txt_batched" ) );

		// Dragging slot 0 onto slot 1 swaps the two units, as RequestRegisterFormationUnit does.
		_host.Drag( slot( 0 ), GameHost.ScreenPos( slot( 0 ) ), GameHost.ScreenPos( slot( 1 ) ) );
		Assert.Equal( new[] { 102, 101, 103, 104 }, units );
		Assert.Equal( "icon_archer", sprite( slot( 0 ).transform, "SmallHeroCard" ) );
		// Dropping a unit away from every slot empties its slot and hides the drag cursor.
		_host.Drag( slot( 3 ), GameHost.ScreenPos( slot( 3 ) ), new Vector3( 5f, 700f, 0f ) );
		Assert.Equal( new[] { 102, 101, 103, 0 }, units );
		Assert.False( find( slot( 3 ).transform, "SmallHeroCard" ).GetComponent<UISprite>().enabled );
		Assert.False( formation._DragCursor.activeSelf );
		// An empty slot has nothing to drag, so the formation stays as it was.
		_host.Drag( slot( 3 ), GameHost.ScreenPos( slot( 3 ) ), GameHost.ScreenPos( slot( 2 ) ) );
		Assert.Equal( new[] { 102, 101, 103, 0 }, units );

		// Holding a card or a slot opens the unit info popup for that unit's id.
		_host.Hold( find( card( 3 ), "HeroFrame" ) );
		Assert.Equal( 104, panel<UIUnitInfoPopUpPanel>()._UnitDataID );
		_host.Hold( slot( 1 ) );
		Assert.Equal( 101, panel<UIUnitInfoPopUpPanel>()._UnitDataID );
	}

	[Fact]
	public void LevelupPaysOrShowsWhyNot()
	{
		// 9000 − 2000 leaves 7000. At level 3 the bonus is 6.0% and the next price is 3000.
		tap( formation, "OnClickFormationFrontLevelup" );
		Assert.Equal( 7000, user.Gold );
		Assert.Equal( new[] { "LV.3", "+6.0%", "3000" }, new[] { formation._FormationFrontLevelLabel.text,
			formation._FormationFrontBonusLabel.text, formation._FormationFrontLevelupGoldLabel.text } );
		Assert.False( panel<UIConfirmPanel>().gameObject.activeSelf );

		// The back is already at level 5, which is the save's account level, so the level-up is
		// refused with a message.
		tap( formation, "OnClickFormationBackLevelup" );
		Assert.Equal( "txt_lackAccountLevel", panel<UIConfirmPanel>()._MessageLabel.text );
		Assert.Equal( 5, user.GetFormation().GetBackLevel() );

		// 2999 is one short of the 3000 price, so neither the level nor the gold changes.
		user.Gold = 2999;
		tap( formation, "OnClickFormationFrontLevelup" );
		Assert.Equal( "txt_lackfund", panel<UIConfirmPanel>()._MessageLabel.text );
		Assert.Equal( 3, user.GetFormation().GetFrontLevel() );
		Assert.Equal( 2999, user.Gold );
	}

	[Fact]
	public void BackClosesTheUpgradePopupThenReturnsHome()
	{
		// Opening the panel with a unit id shows the upgrade popup on its property tab.
		formation.Open( 103 );
		Assert.True( formation._UIUnitUpgradePopUp._IsPropertyTab );
		Assert.Equal( 103, formation._UIUnitUpgradePopUp._Unit.GetDataID() );
		// The first Escape closes only the popup and leaves the panel open.
		_host.Key( KeyCode.Escape );
		Assert.False( formation._UIUnitUpgradePopUp.gameObject.activeSelf );
		Assert.True( formation.gameObject.activeSelf );

		// The button shows the centred card's unit, the knight 101.
		tap( formation, "OnClickUnitUpgrade" );
		Assert.Equal( 101, formation._UIUnitUpgradePopUp._Unit.GetDataID() );
		_host.Key( KeyCode.Escape );
		_host.Key( KeyCode.Escape );
		Assert.False( formation.gameObject.activeSelf );
		Assert.True( _host._HomePanel.gameObject.activeSelf );
		// On the home panel, Escape leaves home shown.
		_host.Key( KeyCode.Escape );
		Assert.True( _host._HomePanel.gameObject.activeSelf );
	}
}
