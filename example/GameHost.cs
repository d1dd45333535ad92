/*
 * Builds the game scene without a running engine and drives it. The constructor clears the World,
 * EventManager and GameOption singletons, points persistentDataPath at the save folder and adds
 * the managers to one root. It then builds every panel, fills its empty public object and
 * component fields by reflection through wire, and adds the named children and UIAction handlers
 * the panels need. Placeholder art goes into Resources once per process. After construction the
 * caller runs Start once, then Frame to advance time and send Update. Press, Release, Tap, Hold,
 * Drag and Key imitate input by calling SendMessage on the target.
 */
using System;
using System.Reflection;
using UnityEngine;
using Spine.Unity;

// Plays Unity's and NGUI's part for the four screens: lays out the scene that the panels look up (with the
// handler names on each UIAction), registers blank placeholder art, runs Awake, Start and frames, and sends
// touches and keys as NGUI would. Tests and other drivers build the game through it.
public class GameHost
{
	/// <summary>
	/// Number of OnDrag messages that Drag sends between press and release. With 5, each step moves
	/// the touch a fifth of the way, and the last step lands exactly on the end point.
	/// </summary>
	public const int DRAG_STEP_COUNT = 5;
	/// <summary>
	/// Popups that need no children beyond those wire makes. Each one becomes a hidden object named
	/// after its type under the UIManager, so a search by type under UIManager finds exactly one.
	/// </summary>
	public static readonly Type[] BARE_PANEL_TYPES = { typeof(UIConfirmPanel), typeof(UIAchievementPanel), typeof(UICardBookPanel),
		typeof(UIGoogleMenuPanel), typeof(UIGameOptionPanel), typeof(UIAllTipPanel), typeof(UIHelpGearPanel), typeof(UIHelpHeroPanel),
		typeof(UIUnitInfoPopUpPanel) };

	/// <summary>
	/// Static, so the art is registered only once even when several hosts are built in turn. The
	/// registered models are not parented under _Root, so Destroy does not remove them.
	/// </summary>
	private static bool s_artRegistered;

	public GameObject _Root;
	public UIMainPanel _MainPanel;
	public UIMainHomePanel _HomePanel;
	public UIFormationPanel _FormationPanel;
	public UIMainGearPanel _GearPanel;
	public UIStaminaRecoverPanel _StaminaPanel;

	//---------------------------
	// A new scene, whose game reads the save in saveFolder.
	public GameHost( string saveFolder )
	{
		// Done before persistentDataPath changes and before any component is added, so nothing
		// built below sees the singletons as they were before.
		SSingleton<World>.Release();
		SSingleton<EventManager>.Release();
		SSingleton<GameOption>.Release();
		Application.persistentDataPath = saveFolder;
		// Registered before any panel exists or starts, so later Resources loads of unit models,
		// card textures and the promotion effect find them.
		registerArt();

		_Root = new GameObject( "Game" );
		_Root.AddComponent<ADManager>();
		_Root.AddComponent<PoolManager>();
		_Root.AddComponent<SoundManager>();
		_Root.AddComponent<GameManager>();
		// Placed at z -100 so that the panels, built at z 0, lie in front of it.
		UICamera.mainCamera = node( _Root.transform, "UICamera" ).AddComponent<Camera>();
		UICamera.mainCamera.transform.localPosition = new Vector3( 0f, 0f, -100f );

		_MainPanel = node( _Root.transform, "UIMainPanel" ).AddComponent<UIMainPanel>();
		// ADManager reaches the main panel through this field when it refreshes the user info
		// after a reward.
		_Root.AddComponent<GameSceneManager>()._UIMainPanel = _MainPanel;
		// Home and formation are children of the main panel. The gear and stamina panels sit under
		// UIManager, and Program opens them through OpenPopUpPanel.
		_HomePanel = panel<UIMainHomePanel>( _MainPanel.transform );
		_FormationPanel = panel<UIFormationPanel>( _MainPanel.transform );
		Transform uiManager = node( _Root.transform, "UIManager" ).AddComponent<UIManager>().transform;
		_GearPanel = panel<UIMainGearPanel>( uiManager );
		_StaminaPanel = panel<UIStaminaRecoverPanel>( uiManager );
		foreach( Type type in BARE_PANEL_TYPES )
		{
			// AddComponent with a Type returns a Component, so the cast is needed before wire.
			// Each bare panel then starts hidden.
			wire( (MonoBehaviour)node( uiManager, type.Name ).AddComponent( type ) ).gameObject.SetActive( false );
		}
		wire( node( uiManager, "UIGearTooltip" ).AddComponent<UIGearTooltip>() ).gameObject.SetActive( false );
		// These links are set after the panels exist, so wire(_MainPanel) finds them non-null and
		// leaves them alone instead of making empty children for them.
		_MainPanel._UIMainHomePanel = _HomePanel;
		_MainPanel._UIFormationPanel = _FormationPanel;
		_MainPanel._UIMainGearPanel = _GearPanel;
		wire( _MainPanel );

		// The layout runs after wiring because it builds under objects that wire created, such as
		// _TipNode, _CardNode, the formation slots and _GearNode.
		layHome();
		layFormation();
		layGear();
		// The stamina panel gets only its three buttons; wire already made its other fields.
		buttons( _StaminaPanel.transform, "OnClickStaminaRecoverByPotion", "OnClickStaminaRecoverByGold", "OnClickStaminaRecoverClose" );
	}
	//---------------------------
	// One blank model a unit (a child "root" with its skeleton, touch and renderer), its card texture and the
	// promotion effect.
	private static void registerArt()
	{
		if( s_artRegistered )
		{
			return;
		}
		s_artRegistered = true;
		// Reads the DTUnit rows straight from the data file, so it does not depend on
		// DataManager.Load having run. Each row's Prefab becomes both the model's object name and
		// its resource path.
		foreach( DTUnit dtUnit in JsonUtility.FromJson<DTTable<DTUnit>>( Resources.Load<TextAsset>( "data/DTUnit" ).text ).rows )
		{
			GameObject model = new GameObject( dtUnit.Prefab );
			GameObject root = node( model.transform, "root" );
			root.AddComponent<SkeletonAnimation>();
			root.AddComponent<Renderer>();
			// The touch handlers sit on the child root, not on the model object, so a tap on a
			// unit has to target root.
			action( root, "OnClickUnit", "OnHoldUnit" );
			Resources.Register( "character/" + dtUnit.Prefab, model );
			// Card textures are bare Texture objects named after their image, so a printed texture
			// name shows which card image a panel loaded.
			Resources.Register( "texture/card/" + dtUnit.Image, new Texture { name = dtUnit.Image } );
		}
		// The promotion effect is an empty object; only its name shows which effect was spawned.
		Resources.Register( "prefabs/ui/effect/gear_promote_effect", new GameObject( "gear_promote_effect" ) );
	}
	//---------------------------
	private void layHome()
	{
		Transform home = _HomePanel.transform;
		// The array already exists on UIMainHomePanel with its length set. Each element becomes a
		// new child named UnitNode1, UnitNode2 and so on.
		for( int i = 0; i < _HomePanel._unitNodeList.Length; ++i )
		{
			_HomePanel._unitNodeList[i] = node( home, "UnitNode" + ( i + 1 ) ).transform;
		}
		buttons( home, "OnClickFormation", "OnClickAchievement", "OnClickCardBook", "OnClickGoogleMenu", "OnClickGameOption",
			"OnClickAD", "OnClickADMenuClose", "OnClickPlayADReawrdVideo" );
		// The tip node has a hold handler only, with no click handler.
		action( _HomePanel._TipNode, null, "OnHoldTip" );
	}
	//---------------------------
	// Five cards in an arc, the centre one largest; four formation slots with colliders below.
	private void layFormation()
	{
		UIFormationPanel formation = _FormationPanel;
		// The card strip itself handles only drag and drag end; clicks and holds go to each card's
		// HeroFrame.
		action( formation._CardNode, null, null, null, "OnDragCallBack", "OnDragCompleteCallBack" );
		for( int i = 0; i < UIFormationPanel.UNIT_VISIBLE_CARD_COUNT; ++i )
		{
			Transform card = node( formation._CardNode.transform, "BigHeroCard_" + ( i + 1 ) ).transform;
			// For i from 0 to 4, the cards sit at x -440, -220, 0, 220 and 440 and turn -40, -20,
			// 0, 20 and 40 degrees about y. Index 2 keeps scale 1, and the others are 0.8.
			card.localPosition = new Vector3( ( i - 2 ) * 220f, 150f, 0f );
			card.localScale = Vector3.one * ( 2 == i ? 1f : 0.8f );
			card.localRotation = Quaternion.Euler( 0f, ( i - 2 ) * 20f, 0f );
			node( card, "HeroImage" ).AddComponent<UITexture>();
			node( card, "CardLevel" ).AddComponent<UILabel>();
			node( card, "CardName" ).AddComponent<UILabel>();
			node( card, "AttributeIcon" ).AddComponent<UISprite>();
			node( card, "AttributeIcon2" ).AddComponent<UISprite>();
			// The frame has both a hold handler and the strip's drag handlers, so a drag that
			// starts on a card reaches the same drag callbacks.
			action( node( card, "HeroFrame" ), null, "OnHoldUnit", null, "OnDragCallBack", "OnDragCompleteCallBack" );
			Transform condition = node( card, "HeroCondition" ).transform;
			node( condition, "txt_batched" );
			node( condition, "txt_Exploration" );
		}
		formation._DragCursor.AddComponent<UISprite>();
		GameObject[] slots = { formation._FrontLeftFormationUnitNode, formation._FrontRightFormationUnitNode,
			formation._BackLeftFormationUnitNode, formation._BackRightFormationUnitNode };
		for( int i = 0; i < slots.Length; ++i )
		{
			// Even indices go left at x -150 and odd ones right at x 150. Indices 0 and 1 form the
			// front row at y -100, and 2 and 3 the back row at y -280, matching the order front
			// left, front right, back left, back right.
			slots[i].transform.localPosition = new Vector3( 0 == i % 2 ? -150f : 150f, 2 > i ? -100f : -280f, 0f );
			// Each slot gets a 160-unit square collider for a dragged card to land on.
			slots[i].AddComponent<BoxCollider>().size = new Vector3( 160f, 160f, 10f );
			action( slots[i], null, "OnHoldFormationUnit", null, "OnDragUnitCallBack", "OnDragUnitCompleteCallBack" );
			node( slots[i].transform, "SmallHeroCard" ).AddComponent<UISprite>();
			node( slots[i].transform, "AttriuteIcon" ).AddComponent<UISprite>();
			node( slots[i].transform, "CardLevel" ).AddComponent<UILabel>();
		}
		// Hooked by hand, so setting the scroll bar's value, as Program does, calls
		// OnCardScrollChanged.
		formation._CardScrollBar.onChange = formation.OnCardScrollChanged;
		buttons( formation.transform, "OnClickFormationFrontLevelup", "OnClickFormationBackLevelup", "OnClickTip", "OnClickUnitUpgrade", "OnClickBack" );
	}
	//---------------------------
	private void layGear()
	{
		// Holder names stay exactly as spelled here, because Program finds them by path, such as
		// Weapon/BlankCard and Sumon/Btn/Btn_Promote.
		string[] slotNames = { "Weapon", "Sumon", "MingMing", "Rune" };
		for( int i = 0; i < slotNames.Length; ++i )
		{
			Transform holder = node( _GearPanel._GearNode, slotNames[i] ).transform;
			// i*200-300 gives x -300, -100, 100 and 300 for the four holders, all at y 200.
			holder.localPosition = new Vector3( i * 200f - 300f, 200f, 0f );
			action( node( holder, "BlankCard" ), "OnClickGearIcon", "OnHoldGearIcon", "OnHoldOutGearIcon" );
			node( holder, "EffectNode" );
			Transform card = node( holder, "GearCard" ).transform;
			node( card, "GearCard" ).AddComponent<UISprite>();
			node( card, "GradeIcon" ).AddComponent<UISprite>();
			node( card, "upgradecount" ).AddComponent<UILabel>();
			Transform btn = node( holder, "Btn" ).transform;
			action( node( btn, "Btn_Upgrade" ), "OnClickEnchant" );
			action( node( btn, "Btn_Promote" ), "OnClickPromotion" );
			action( node( btn, "Btn_Compose" ), "OnClickCompose" );
			// Btn_Complete gets no UIAction and so no handler.
			node( btn, "Btn_Complete" );
		}
		// Picker entries are numbered from 1, so Hero1 is the first entry and Hero followed by
		// MAX_UNIT_COUNT is the last.
		for( int i = 1; i <= UIMainGearPanel.MAX_UNIT_COUNT; ++i )
		{
			GameObject hero = node( _GearPanel._UnitNode, "Hero" + i );
			action( hero, "OnClickUnitIcon", "OnHoldUnitIcon" );
			node( hero.transform, "Icon" ).AddComponent<UISprite>();
			node( hero.transform, "Level" ).AddComponent<UILabel>();
			node( hero.transform, "AttributeIcon" ).AddComponent<UISprite>();
		}
		buttons( _GearPanel.transform, "OnClickUnitMoveLeft", "OnClickUnitMoveRight", "OnClickGearOption", "OnClickTip" );
	}
	//---------------------------
	private static GameObject node( Transform parent, string name )
	{
		// Nothing is positioned here, so each child starts at its parent's origin until a caller
		// moves it.
		GameObject child = new GameObject( name );
		child.transform.SetParent( parent );
		return child;
	}
	//---------------------------
	private static UIAction action( GameObject target, string onClick, string onHold = null, string onHoldOut = null, string onDrag = null, string onDragEnd = null )
	{
		// Each name is a handler name stored on a new UIAction; a null leaves that gesture without
		// a handler.
		UIAction uiAction = target.AddComponent<UIAction>();
		uiAction._OnClick = onClick;
		uiAction._OnHold = onHold;
		uiAction._OnHoldOut = onHoldOut;
		uiAction._OnDrag = onDrag;
		uiAction._OnDragEnd = onDragEnd;
		return uiAction;
	}
	//---------------------------
	// A button a handler, named after it.
	private static void buttons( Transform parent, params string[] handlerNames )
	{
		foreach( string handlerName in handlerNames )
		{
			// Each button object takes its handler's name, so Find(panel, handlerName) reaches the
			// button.
			action( node( parent, handlerName ), handlerName );
		}
	}
	//---------------------------
	// A hidden panel named after its type, wired.
	private static T panel<T>( Transform parent ) where T : MonoBehaviour
	{
		T panel = wire( node( parent, typeof(T).Name ).AddComponent<T>() );
		panel.gameObject.SetActive( false );
		return panel;
	}
	//---------------------------
	// Gives each unset public object or component field a child named after it (without the "_"), as the
	// scene would.
	private static T wire<T>( T behaviour ) where T : MonoBehaviour
	{
		// Only public instance fields are considered, so non-public fields are never filled.
		foreach( FieldInfo field in behaviour.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public ) )
		{
			Type type = field.FieldType;
			// Skips fields that are already set, such as the main panel's links to its sub-panels.
			// Also skips any field that is neither a GameObject nor a Component, so arrays,
			// strings and numbers are left as they are.
			if( null != field.GetValue( behaviour ) || ( type != typeof(GameObject) && !typeof(Component).IsAssignableFrom( type ) ) )
			{
				continue;
			}
			// A field named _CardNode yields a child named CardNode. TrimStart removes every
			// leading underscore, not just the first.
			GameObject child = node( behaviour.transform, field.Name.TrimStart( '_' ) );
			// A Transform field takes the child's existing transform, because every object already
			// has one. Any other component type is added to the child.
			field.SetValue( behaviour, type == typeof(GameObject) ? child : ( type == typeof(Transform) ? child.transform : (object)child.AddComponent( type ) ) );
		}
		return behaviour;
	}
	//---------------------------
	// The object at a path of child names below from.
	public static GameObject Find( Component from, string path )
	{
		Transform target = from.transform;
		// A path such as BigHeroCard_3/HeroFrame steps first to the direct child BigHeroCard_3,
		// then to that object's child HeroFrame.
		foreach( string name in path.Split( '/' ) )
		{
			target = target.FindChild( name );
		}
		return target.gameObject;
	}
	//---------------------------
	// Awake for every object, then Start for the active ones.
	public void Start()
	{
		// Hidden panels thus run Awake before anything opens them.
		send( "Awake", true );
		send( "Start", false );
	}
	//---------------------------
	public void Frame( float deltaTime )
	{
		// Time is set by hand. unscaledDeltaTime is this step, and unscaledTime adds up the steps;
		// ADManager's cooldown reads unscaledTime.
		Time.unscaledDeltaTime = deltaTime;
		Time.unscaledTime += deltaTime;
		send( "Update", false );
		// A key added by Key counts as down for exactly one Update pass; clearing it here stops it
		// from repeating in the next Frame.
		Input.keysDown.Clear();
	}
	//---------------------------
	private void send( string message, bool includeInactive )
	{
		// There is one Transform per object, so each object under _Root, the root included, gets
		// the message once. Objects outside the root, such as the registered art, get none.
		foreach( Transform target in _Root.GetComponentsInChildren<Transform>( includeInactive ) )
		{
			target.gameObject.SendMessage( message );
		}
	}
	//---------------------------
	public void Destroy()
	{
		UnityEngine.Object.Destroy( _Root );
	}
	//---------------------------
	// Where an object is seen on the screen, in pixels (the camera looks at the screen's centre).
	public static Vector3 ScreenPos( GameObject target )
	{
		Vector3 pos = target.transform.position;
		// With a 1280-pixel-wide screen, world x 0 maps to pixel 640. Screen.width / 2 is integer
		// division, so an odd width rounds down.
		return new Vector3( pos.x + Screen.width / 2, pos.y + Screen.height / 2, 0f );
	}
	//---------------------------
	public void Press( GameObject target )
	{
		// The touch position is set before OnPress, so the handler sees where the press happened.
		UICamera.lastTouchPosition = ScreenPos( target );
		target.SendMessage( "OnPress", true );
	}
	//---------------------------
	public void Release( GameObject target )
	{
		target.SendMessage( "OnPress", false );
	}
	//---------------------------
	public void Tap( GameObject target )
	{
		Press( target );
		Release( target );
		// OnClick comes after the release, the order in which NGUI sends them.
		target.SendMessage( "OnClick" );
	}
	//---------------------------
	// Pressed for the hold time, then released.
	public void Hold( GameObject target )
	{
		Press( target );
		// One Frame of HOLD_TIME runs between press and release, so an Update that watches the
		// press sees the whole hold time pass.
		Frame( UIAction.HOLD_TIME );
		Release( target );
	}
	//---------------------------
	// A drag on target from one screen position to another, in steps.
	public void Drag( GameObject target, Vector3 from, Vector3 to )
	{
		UICamera.lastTouchPosition = from;
		target.SendMessage( "OnPress", true );
		for( int i = 1; i <= DRAG_STEP_COUNT; ++i )
		{
			// Step i puts the touch i/5 of the way along. From x 0 to x 100, the drags report 20,
			// 40, 60, 80 and 100, so no OnDrag fires at the start point.
			UICamera.lastTouchPosition = Vector3.LerpUnclamped( from, to, i / (float)DRAG_STEP_COUNT );
			target.SendMessage( "OnDrag" );
		}
		// Release comes before OnDragEnd, while the touch position still holds the end point.
		target.SendMessage( "OnPress", false );
		target.SendMessage( "OnDragEnd" );
	}
	//---------------------------
	// A key pressed in one frame.
	public void Key( KeyCode key )
	{
		Input.keysDown.Add( key );
		// A zero-length frame, so the key gets one Update pass without time moving on.
		Frame( 0f );
	}
}
