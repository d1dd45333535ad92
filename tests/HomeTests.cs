/*
 * Drives the home panel through the shared test host and asserts on what it shows and sends. The
 * opening state comes from the fixture's save: three units in the formation, 9000 gold, and some
 * new-content flags set. Frames, taps and holds are simulated through the host. Panel fields are
 * then read directly. The leaderboard, ad manager and event manager are shared singletons, so each
 * test only relies on state it sets itself or that the fixture gives it.
 */
using System;
using System.Linq;
using UnityEngine;
using Spine.Unity;
using Xunit;

public class HomeTests : GameTest
{
	/// <summary>
	/// Read through the host each time, so it always refers to the panel instance the host
	/// currently owns.
	/// </summary>
	private UIMainHomePanel home { get { return _host._HomePanel; } }

	/// <summary>
	/// Each slot node holds one spawned unit, and its "root" child carries the Renderer and
	/// SkeletonAnimation the tests inspect.
	/// </summary>
	private GameObject model( int slot )
	{
		return home._unitNodeList[slot].GetChild( 0 ).FindChild( "root" ).gameObject;
	}

	[Fact]
	public void OpenPlacesModelsShowsMarkersAndTipAndReportsPower()
	{
		Assert.True( home.gameObject.activeSelf );
		for( int i = 0; i < 3; ++i )
		{
			Assert.Equal( 1, home._unitNodeList[i].childCount );
			Transform unitModel = home._unitNodeList[i].GetChild( 0 );
			// The first two slots draw in front: sorting order 20 and z of -1, against 10 and 0
			// for slot 2. Slots 0 and 2 are turned half around, so the absolute y of the rotation
			// quaternion is 1.
			Assert.Equal( 2 > i ? 20 : 10, model( i ).GetComponent<Renderer>().sortingOrder );
			Assert.Equal( 2 > i ? -1f : 0f, unitModel.localPosition.z );
			Assert.Equal( 0 == i % 2 ? 1f : 0f, Math.Abs( unitModel.localRotation.y ), 3 );
		}
		Assert.Equal( "knight", home._unitNodeList[0].GetChild( 0 ).gameObject.name );
		Assert.Equal( 0, home._unitNodeList[3].childCount );
		Assert.True( home._NewUnitIconNode.activeSelf );
		Assert.False( home._HasNewAchievementNode.activeSelf );
		Assert.True( home._HasNewCardBookNode.activeSelf );
		Assert.Contains( home._TipTextLabel.text, DataManager.GetDTTipList().Values.Select( ( tip ) => tip.Text ) );
		// Knight LV.3 348, Archer LV.2 264, Mage LV.4 312
		Assert.Equal( 924, Social.localBoard[User.LEADERBOARD_POWER] );
		Assert.Equal( "9000", _host._MainPanel._GoldLabel.text );
	}

	[Fact]
	public void PowerIsReportedOnlyWhenItChanged()
	{
		// Seeding -1 shows whether the panel reports at all: reopening with an unchanged formation
		// must leave the seed in place.
		Social.localBoard[User.LEADERBOARD_POWER] = -1;
		home.Open();
		Assert.Equal( -1, Social.localBoard[User.LEADERBOARD_POWER] );
		user.GetFormation().RequestRegisterFormationUnit( 0, 2 );
		home.Open();
		Assert.Equal( 612, Social.localBoard[User.LEADERBOARD_POWER] );
	}

	[Fact]
	public void FramesRotateTheTipAndShowTheADCooldown()
	{
		home._TipTextLabel.text = "old";
		// The tip rotates between 2.9 and 3.1 seconds of accumulated frame time, so 2.9 keeps the
		// old text and a further 0.2 replaces it.
		_host.Frame( 2.9f );
		Assert.Equal( "old", home._TipTextLabel.text );
		_host.Frame( 0.2f );
		Assert.NotEqual( "old", home._TipTextLabel.text );
		Assert.Equal( "00:00", home._ADLeftTimeLabel.text );
		Color green = home._ADMenuIcon.color;
		Assert.Equal( new[] { 20f / 255f, 220f / 255f, 120f / 255f }, new[] { green.r, green.g, green.b } );

		SBehaviourSingleton<ADManager>.Inst.PlayRewardVideo();
		// After a video, 175.5 s of a five-minute cooldown leave 124.5 s, which is shown rounded
		// up as "02:05".
		_host.Frame( 175.5f );
		Assert.Equal( "02:05", home._ADLeftTimeLabel.text );

		GameOption.Inst.GetOptionData().gameTipDisplayOn = false;
		// A step value of 10 matches the popup's "/ 10" maximum, so the cooldown label empties and
		// the icon turns gray.
		SBehaviourSingleton<ADManager>.Inst.RewardStepValue = 10;
		_host.Frame( 3.1f );
		Assert.False( home._TipNode.activeSelf );
		Assert.Equal( "", home._ADLeftTimeLabel.text );
		Assert.Equal( Color.gray.r, home._ADMenuIcon.color.r );
	}

	[Fact]
	public void ADPopupShowsTheStepAndPlayingGivesTheReward()
	{
		tap( home, "OnClickAD" );
		Assert.True( home._ADMenuPopupNode.activeSelf );
		Assert.Equal( "1", home._ADMenuPopupCurStepLabel.text );
		Assert.Equal( "/ 10", home._ADMenuPopupMaxStepLabel.text );
		Assert.True( home._ADMenuPopupRewardGoldIcon.gameObject.activeSelf );
		Assert.False( home._ADMenuPopupRewardLuaIcon.gameObject.activeSelf );
		Assert.Equal( "100", home._ADMenuPopupRewardValueLabel.text );

		tap( home, "OnClickPlayADReawrdVideo" );
		Assert.False( home._ADMenuPopupNode.activeSelf );
		// The first step pays 100 gold: 9000 + 100 = 9100, reflected on the main panel's label at
		// once.
		Assert.Equal( 9100, user.Gold );
		Assert.Equal( "9100", _host._MainPanel._GoldLabel.text );
		Assert.Equal( 1, SBehaviourSingleton<ADManager>.Inst.RewardStepValue );
		_host.Frame( 0f );
		Assert.Equal( "05:00", home._ADLeftTimeLabel.text );

		tap( home, "OnClickAD" );
		// While the cooldown runs, tapping the AD button does not open the popup.
		Assert.False( home._ADMenuPopupNode.activeSelf );
		_host.Frame( ADManager.REWARD_VIDEO_COOLTIME );
		tap( home, "OnClickAD" );
		// Once the cooldown has passed, the next step offers the other reward icon instead of
		// gold.
		Assert.True( home._ADMenuPopupRewardLuaIcon.gameObject.activeSelf );
	}

	[Fact]
	public void TapPlaysReactAndHoldOpensUnitInfo()
	{
		// A tap only plays the one-shot "react" animation on track 1. Holding the same model is
		// what opens the unit info popup.
		_host.Tap( model( 1 ) );
		Spine.TrackEntry entry = model( 1 ).GetComponent<SkeletonAnimation>().state.GetCurrent( 1 );
		Assert.Equal( "react", entry.animationName );
		Assert.False( entry.loop );
		Assert.False( panel<UIUnitInfoPopUpPanel>().gameObject.activeSelf );

		_host.Hold( model( 1 ) );
		Assert.True( panel<UIUnitInfoPopUpPanel>().gameObject.activeSelf );
		Assert.Equal( 102, panel<UIUnitInfoPopUpPanel>()._UnitDataID );
	}

	[Fact]
	public void ButtonsSwitchOrOpenPanelsAndEventsRefreshMarkers()
	{
		user.Achievement.HasNew = true;
		SSingleton<EventManager>.Inst.SendUIEvent( new UIEvent( UIEventCmd.ChangeAchievement ) );
		Assert.True( home._HasNewAchievementNode.activeSelf );

		tap( home, "OnClickAchievement" );
		tap( home, "OnClickCardBook" );
		tap( home, "OnClickGoogleMenu" );
		tap( home, "OnClickGameOption" );
		_host.Hold( home._TipNode );
		Assert.True( panel<UIAchievementPanel>().gameObject.activeSelf );
		Assert.True( panel<UICardBookPanel>().gameObject.activeSelf );
		Assert.True( panel<UIGoogleMenuPanel>().gameObject.activeSelf );
		Assert.True( panel<UIGameOptionPanel>().gameObject.activeSelf );
		Assert.True( panel<UIAllTipPanel>().gameObject.activeSelf );

		tap( home, "OnClickFormation" );
		// Opening the formation clears the new-unit flag along with its marker.
		Assert.False( user.IsAcquireNewUnit() );
		Assert.False( home._NewUnitIconNode.activeSelf );
		Assert.False( home.gameObject.activeSelf );
		Assert.True( _host._FormationPanel.gameObject.activeSelf );

		// closed, the home panel no longer hears events
		user.Achievement.HasNew = false;
		SSingleton<EventManager>.Inst.SendUIEvent( new UIEvent( UIEventCmd.CompleteAchievement ) );
		Assert.True( home._HasNewAchievementNode.activeSelf );
	}

	[Fact]
	public void NoSaveStartsANewPlayerWithAnEmptyHome()
	{
		// Starting with no save gives a new player an empty formation and zero gold.
		start( null );
		Assert.Equal( 0, home._unitNodeList[0].childCount );
		Assert.Equal( "0", _host._MainPanel._GoldLabel.text );
		uiManager.OpenPopUpPanel<UIMainGearPanel>();
		Assert.Equal( "", _host._GearPanel._EssenceFireLabel.text );
	}
}
