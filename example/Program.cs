/*
 * Builds a GameHost, runs Start and one zero-length frame, then works through the home, formation,
 * gear and stamina screens in a fixed order. After each action it prints what the panels now show.
 * Escape steps back out of whatever the previous action opened before the next screen is reached.
 * The static helpers tap, panel and the print methods all use s_host, so Main must set it before
 * any of them run.
 */
using System;
using System.IO;
using UnityEngine;

// Starts the game on a save folder (the sample save beside the program when none is given), works the four
// screens as a player would and prints what each shows.
public static class Program
{
	/// <summary>
	/// Set once by Main and read by every helper below.
	/// </summary>
	private static GameHost s_host;

	//---------------------------
	public static void Main( string[] args )
	{
		// The first argument, when given, is the save folder.
		s_host = new GameHost( 0 < args.Length ? args[0] : Path.Combine( AppContext.BaseDirectory, "save" ) );
		s_host.Start();
		// One zero-length frame after Start lets Update run once before anything is printed.
		s_host.Frame( 0f );
		UIManager uiManager = SBehaviourSingleton<UIManager>.Inst;

		UIMainHomePanel home = s_host._HomePanel;
		printHome();
		// The first unit node's first child is the placed model. Its touch handlers are on the
		// child named root, which is what the tap must hit.
		GameObject model = home._unitNodeList[0].GetChild( 0 ).FindChild( "root" ).gameObject;
		s_host.Tap( model );
		Console.WriteLine( "> tap the front left model: track 1 plays \"{0}\"", model.GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent( 1 ).animationName );
		s_host.Hold( model );
		Console.WriteLine( "> hold it: unit info panel shown {0}, unit {1}", panel<UIUnitInfoPopUpPanel>().gameObject.activeSelf, panel<UIUnitInfoPopUpPanel>()._UnitDataID );
		// Escape goes in as a one-frame key press, here to back out of the panel the hold opened.
		s_host.Key( KeyCode.Escape );
		tap( home, "OnClickAD" );
		Console.WriteLine( "> AD icon: popup shown {0}, step {1} {2}, gold reward {3}, lua reward {4}, value {5}", home._ADMenuPopupNode.activeSelf,
			home._ADMenuPopupCurStepLabel.text, home._ADMenuPopupMaxStepLabel.text, home._ADMenuPopupRewardGoldIcon.gameObject.activeSelf,
			home._ADMenuPopupRewardLuaIcon.gameObject.activeSelf, home._ADMenuPopupRewardValueLabel.text );
		tap( home, "OnClickPlayADReawrdVideo" );
		// Frame time passes in a single step after the video is requested. ADManager measures its
		// cooldown against unscaledTime, which this step advances.
		s_host.Frame( 3.1f );
		Console.WriteLine( "> play the video, 3 s later: gold {0}, AD cooldown {1} {2}, tip \"{3}\"", s_host._MainPanel._GoldLabel.text,
			home._ADLeftTimeLabel.text, home._ADMenuIcon.color, home._TipTextLabel.text );
		tap( home, "OnClickFormation" );

		UIFormationPanel formation = s_host._FormationPanel;
		printFormation();
		// Setting the value calls OnCardScrollChanged through the onChange hook that GameHost set.
		formation._CardScrollBar.value = 0.5f;
		Console.WriteLine( "> scroll bar to 0.5: card {0} / {1}, centre {2}", formation._CardScrollCurCountLabel.text, formation._CardScrollMaxCountLabel.text,
			GameHost.Find( formation._CardNode.transform, "BigHeroCard_3/CardName" ).GetComponent<UILabel>().text );
		// The centre card is BigHeroCard_3, index 2 in GameHost's arc, and its drag handlers are
		// on HeroFrame.
		GameObject centreCard = GameHost.Find( formation._CardNode.transform, "BigHeroCard_3/HeroFrame" );
		// The drag runs from the card's screen position to the back right slot's, in GameHost's
		// DRAG_STEP_COUNT steps.
		s_host.Drag( centreCard, GameHost.ScreenPos( centreCard ), GameHost.ScreenPos( formation._BackRightFormationUnitNode ) );
		Console.WriteLine( "> drag the centre card onto the back right slot:" );
		printFormation();
		tap( formation, "OnClickFormationFrontLevelup" );
		Console.WriteLine( "> front level up: {0}, gold {1}", formation._FormationFrontLevelLabel.text, World.Inst.GetUser().Gold );
		tap( formation, "OnClickFormationBackLevelup" );
		Console.WriteLine( "> back level up: message \"{0}\"", panel<UIConfirmPanel>()._MessageLabel.text );
		// Two one-frame Escapes in a row; the print after them shows which of home and formation
		// ends up shown.
		s_host.Key( KeyCode.Escape );
		s_host.Key( KeyCode.Escape );
		Console.WriteLine( "> Back twice: home shown {0}, formation shown {1}", home.gameObject.activeSelf, formation.gameObject.activeSelf );

		// The gear screen is opened directly through UIManager rather than from a home button.
		UIMainGearPanel gear = uiManager.OpenPopUpPanel<UIMainGearPanel>();
		printGear();
		GameObject weapon = GameHost.Find( gear._GearNode, "Weapon/BlankCard" );
		s_host.Tap( weapon );
		Console.WriteLine( "> tap the weapon slot: select popup of {0}", gear._UIGearSelectPopUp._GearType );
		s_host.Key( KeyCode.Escape );
		// Press and Frame are called separately instead of Hold, so the tooltip can be read while
		// the press is still down; Release is sent only after that.
		s_host.Press( weapon );
		s_host.Frame( UIAction.HOLD_TIME );
		UIGearTooltip tooltip = SBehaviourSingleton<UIGearTooltip>.Inst;
		Console.WriteLine( "> hold it: tooltip {0} {1} {2} at {3}", tooltip._NameLabel.text, tooltip._RankIcon.spriteName, tooltip._EnchantCountLabel.text, tooltip.transform.position );
		s_host.Release( weapon );
		Console.WriteLine( "> release: tooltip shown {0}", tooltip.gameObject.activeSelf );
		// Sumon is the holder of the summon slot; the effect check below uses the same holder for
		// eGearType.Summon.
		s_host.Tap( GameHost.Find( gear._GearNode, "Sumon/Btn/Btn_Promote" ) );
		Console.WriteLine( "> promote: promotion popup of {0}", gear._UIGearPromotionPopUp._Gear.GetDTGear().Name );
		gear.PlayPromotionGearEffect( eGearType.Summon );
		// The spawned effect is the first child of that holder's EffectNode.
		Console.WriteLine( "> promotion effect on the summon slot: {0}", GameHost.Find( gear._GearNode, "Sumon/EffectNode" ).transform.GetChild( 0 ).gameObject.name );
		s_host.Key( KeyCode.Escape );
		// The picker is moved right first, then Hero1 is tapped, whatever unit it now shows.
		tap( gear, "OnClickUnitMoveRight" );
		s_host.Tap( GameHost.Find( gear._UnitNode, "Hero1" ) );
		Console.WriteLine( "> picker right, pick its first unit:" );
		printGear();
		s_host.Key( KeyCode.Escape );
		Console.WriteLine( "> Back: gear screen shown {0}, new gear markers {1}", gear.gameObject.activeSelf, World.Inst.GetUser().AcquireNewGearList.Count );

		UIStaminaRecoverPanel stamina = uiManager.OpenPopUpPanel<UIStaminaRecoverPanel>();
		Console.WriteLine( "== Stamina recovery ==\ngold cost {0}, no potion {1}, too little gold {2}", stamina._StaminaGoldCost.text,
			stamina._NotEnoughPotionObj.activeSelf, stamina._NotEnoughGoldObj.activeSelf );
		tap( stamina, "OnClickStaminaRecoverByPotion" );
		Console.WriteLine( "> recover by potion: stamina {0}, potions left {1}, popup shown {2}", s_host._MainPanel._StaminaLabel.text,
			World.Inst.GetUser().GetItem( 1 ).GetCount(), stamina.gameObject.activeSelf );
		// Opened again before the gold recovery is tapped.
		uiManager.OpenPopUpPanel<UIStaminaRecoverPanel>();
		tap( stamina, "OnClickStaminaRecoverByGold" );
		Console.WriteLine( "> recover by gold: stamina {0}, gold {1}", s_host._MainPanel._StaminaLabel.text, s_host._MainPanel._GoldLabel.text );
		s_host.Destroy();
	}
	//---------------------------
	private static void tap( Component panel, string buttonName )
	{
		// GameHost names each button after its handler, so the handler name also works as the
		// path.
		s_host.Tap( GameHost.Find( panel, buttonName ) );
	}
	//---------------------------
	// The panel of type T under the UIManager.
	private static T panel<T>() where T : UIBasePanel
	{
		// Includes inactive objects because the popups stay hidden until opened. It takes the
		// first match; GameHost creates one object per type.
		return SBehaviourSingleton<UIManager>.Inst.gameObject.GetComponentsInChildren<T>( true )[0];
	}
	//---------------------------
	private static void printHome()
	{
		UIMainHomePanel home = s_host._HomePanel;
		UIMainPanel main = s_host._MainPanel;
		Console.WriteLine( "== Home ==\ngold {0}, lua {1}, stamina {2}", main._GoldLabel.text, main._LuaLabel.text, main._StaminaLabel.text );
		for( int i = 0; i < home._unitNodeList.Length; ++i )
		{
			Transform node = home._unitNodeList[i];
			// Empty unit nodes are skipped; a filled node's first child is its model.
			if( 0 < node.childCount )
			{
				Transform model = node.GetChild( 0 );
				Console.WriteLine( "slot {0}: model {1}, sorting {2}, z {3}, turned {4}", i, model.gameObject.name,
					model.FindChild( "root" ).GetComponent<Renderer>().sortingOrder, model.localPosition.z, 0.5f < Math.Abs( model.localRotation.y ) );
			}
		}
		Console.WriteLine( "new unit {0}, new achievement {1}, new card book {2}\ntip \"{3}\"\nAD {4} {5}\nleaderboard power {6}",
			home._NewUnitIconNode.activeSelf, home._HasNewAchievementNode.activeSelf, home._HasNewCardBookNode.activeSelf, home._TipTextLabel.text,
			home._ADLeftTimeLabel.text, home._ADMenuIcon.color, Social.localBoard[User.LEADERBOARD_POWER] );
	}
	//---------------------------
	private static void printFormation()
	{
		UIFormationPanel formation = s_host._FormationPanel;
		Console.WriteLine( "== Formation ==" );
		for( int i = 1; i <= UIFormationPanel.UNIT_VISIBLE_CARD_COUNT; ++i )
		{
			Transform card = formation._CardNode.transform.FindChild( "BigHeroCard_" + i );
			// Only active cards are printed.
			if( card.gameObject.activeSelf )
			{
				Console.WriteLine( "card {0}: {1} {2} {3} {4}{5}{6}", i, card.FindChild( "CardName" ).GetComponent<UILabel>().text,
					card.FindChild( "CardLevel" ).GetComponent<UILabel>().text, card.FindChild( "HeroImage" ).GetComponent<UITexture>().mainTexture.name,
					card.FindChild( "AttributeIcon" ).GetComponent<UISprite>().spriteName,
					GameHost.Find( card, "HeroCondition/txt_batched" ).activeInHierarchy ? " [placed]" : "",
					GameHost.Find( card, "HeroCondition/txt_Exploration" ).activeInHierarchy ? " [exploring]" : "" );
			}
		}
		Console.WriteLine( "centre: power {0}, HP {1}, ATT {2}, DEF {3}", formation._SelectedCardPower.text, formation._SelectedCardHP.text,
			formation._SelectedCardATT.text, formation._SelectedCardDEF.text );
		GameObject[] slots = { formation._FrontLeftFormationUnitNode, formation._FrontRightFormationUnitNode,
			formation._BackLeftFormationUnitNode, formation._BackRightFormationUnitNode };
		foreach( GameObject slot in slots )
		{
			UISprite icon = slot.transform.FindChild( "SmallHeroCard" ).GetComponent<UISprite>();
			// A slot reads as empty when its small card sprite is disabled.
			Console.WriteLine( "{0}: {1}", slot.name, icon.enabled ? icon.spriteName + " " + slot.transform.FindChild( "CardLevel" ).GetComponent<UILabel>().text : "empty" );
		}
		Console.WriteLine( "total power {0}\nfront {1} bonus {2} ({3} a level) level up {4} gold\nback {5} bonus {6} ({7} a level) level up {8} gold",
			formation._FormationTotalPower.text, formation._FormationFrontLevelLabel.text, formation._FormationFrontBonusLabel.text,
			formation._FormationFrontAddBonusLabel.text, formation._FormationFrontLevelupGoldLabel.text, formation._FormationBackLevelLabel.text,
			formation._FormationBackBonusLabel.text, formation._FormationBackAddBonusLabel.text, formation._FormationBackLevelupGoldLabel.text );
	}
	//---------------------------
	private static void printGear()
	{
		UIMainGearPanel gear = s_host._GearPanel;
		Console.WriteLine( "== Gear ==\nessences fire {0}, water {1}, wood {2}, metal {3}, earth {4}", gear._EssenceFireLabel.text, gear._EssenceWaterLabel.text,
			gear._EssenceWoodLabel.text, gear._EssenceMetalLabel.text, gear._EssenceEarthLabel.text );
		for( int i = 0; i < gear._GearNode.childCount; ++i )
		{
			Transform holder = gear._GearNode.GetChild( i );
			Transform card = holder.FindChild( "GearCard" );
			string button = "none";
			// Goes through the four children of Btn in the order Upgrade, Promote, Compose,
			// Complete, and the last active one wins. If Btn_Upgrade and Btn_Compose are both
			// active, button reads Btn_Compose; if none is active, it stays none.
			for( int b = 0; b < 4; ++b )
			{
				button = GameHost.Find( holder, "Btn" ).transform.GetChild( b ).gameObject.activeSelf ? GameHost.Find( holder, "Btn" ).transform.GetChild( b ).gameObject.name : button;
			}
			Console.WriteLine( "{0}: {1}", holder.gameObject.name, card.gameObject.activeSelf ? string.Format( "{0} {1} {2}, button {3}",
				card.FindChild( "GearCard" ).GetComponent<UISprite>().spriteName, card.FindChild( "GradeIcon" ).GetComponent<UISprite>().spriteName,
				card.FindChild( "upgradecount" ).GetComponent<UILabel>().text, button ) : "empty" );
		}
		string picker = "";
		for( int i = 0; i < gear._UnitNode.childCount; ++i )
		{
			Transform hero = gear._UnitNode.GetChild( i );
			UISprite icon = hero.FindChild( "Icon" ).GetComponent<UISprite>();
			// An entry gets a * when its icon's red channel is exactly 1. Inactive entries add
			// nothing.
			picker += hero.gameObject.activeSelf ? string.Format( " {0}{1} {2}", icon.spriteName, 1f == icon.color.r ? "*" : "",
				hero.FindChild( "Level" ).GetComponent<UILabel>().text ) : "";
		}
		// The preview is the first child of _SelectedUnitPrefabNode.
		Console.WriteLine( "picker (* selected):{0}\npreview model {1}", picker, gear._SelectedUnitPrefabNode.GetChild( 0 ).gameObject.name );
	}
}
