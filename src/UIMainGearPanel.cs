/*
 * Shows the gear slots of one selected unit, a scrollable strip of up to five unit picker slots,
 * the user's five essence counts and a model of the selected unit. Awake binds named scene
 * children into GearHolder and UnitHolder structs once. Open resets the selection and scroll
 * offset, then refreshes essence, gear slots, picker and model in turn. All refreshes and button
 * handlers share _selectedUnitDataId and _moveUnitIndex. Handlers find the slot by matching the
 * sender's gameObject against the bound objects, then open a popup for that slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainGearPanel : UIBasePanel
{
	/// <summary>
	/// Four gear slots, matching the four bindGearHolder calls in Awake and the four cases in
	/// getGearTypeByIndex.
	/// </summary>
	public const int MAX_GEAR_COUNT		= 4;
	/// <summary>
	/// Number of picker slots visible at once; longer unit lists are scrolled through
	/// _moveUnitIndex.
	/// </summary>
	public const int MAX_UNIT_COUNT		= 5;


	public Transform 	_GearNode;
	public Transform 	_UnitNode;
	public Transform 	_SelectedUnitPrefabNode;

	public UILabel		_EssenceFireLabel;
	public UILabel		_EssenceWaterLabel;
	public UILabel		_EssenceWoodLabel;
	public UILabel		_EssenceMetalLabel;
	public UILabel		_EssenceEarthLabel;

	public UIGearSelectPopUp	_UIGearSelectPopUp;
	public UIGearEnchantPopUp	_UIGearEnchantPopUp;
	public UIGearPromotionPopUp _UIGearPromotionPopUp;
	public UIGearComposePopUp 	_UIGearComposePopUp;
	public UIGearOptionPopUp	_UIGearOptionPopUp;

	/// <summary>
	/// Scene references for one gear slot plus the gear last drawn in it. Because this is a struct,
	/// its fields are set through _gearHolderList[index]; writing to a local copy would leave the
	/// array unchanged.
	/// </summary>
	public struct GearHolder
	{
		public GameObject 	holder;				// 기어를 장착하기위해 미동작하는 박스 오브젝트
		public GameObject	gearIconHolder;		// 기어 아이콘 정보를 가지고 있는 박스 오브젝트
		public GameObject	uiActionObj;		// 기어를 터치하기 위한 버튼 오브젝트
		public UISprite		gearIcon;			// 기어 아이콘
		public UISprite		rankIcon;			// 기어 등급 아이콘
		public UILabel		enchantCountLabel;	// 기어 강화 횟수 라벨

		// 버튼 상태들
		public GameObject	enchantBtnHolder;		// 강화 버튼
		public GameObject	promoteBtnHolder;		// 진급 버튼
		public GameObject	composeBtnHolder;		// 합성 버튼
		public GameObject	completeBtnHolder;		// 완료

		public Transform	promotionEffect;

		public Gear			gear;
	}
	/// <summary>
	/// Scene references for one picker slot; unit is null while the slot lies past the end of the
	/// unit list.
	/// </summary>
	public struct UnitHolder
	{
		public GameObject 	holder;			// 터치용 UI 오브젝트
		public UISprite		unitIcon;		// 유닛 아이콘
		public UILabel		unitLevel;		// 유닛 레벨 라벨
		public UISprite		attackStyleIcon;// 공격 스타일 아이콘
		public Unit			unit;			// 유닛 정보
	}

	/// <summary>
	/// Indexed by slot order 0..3, the same order used by bindGearHolder in Awake and by
	/// getGearTypeByIndex.
	/// </summary>
	private GearHolder[] _gearHolderList = new GearHolder[MAX_GEAR_COUNT];
	/// <summary>
	/// One entry per visible picker slot.
	/// </summary>
	private UnitHolder[] _unitHolderList = new UnitHolder[MAX_UNIT_COUNT];

	/// <summary>
	/// Data ID of the unit whose gear is shown. It is an ID rather than a list index, so it stays
	/// valid while the picker scrolls, and picker highlighting compares IDs against it.
	/// </summary>
	private int			_selectedUnitDataId;
	private GameObject	_selectedUnitPrefab;
	/// <summary>
	/// List index of the unit shown in picker slot 0; the scroll handlers keep it between 0 and
	/// Count - MAX_UNIT_COUNT.
	/// </summary>
	private int			_moveUnitIndex;

	/// <summary>
	/// Pooled promote effect that is currently shown, if any; it is returned to the pool before
	/// another is popped or when gear slots are redrawn.
	/// </summary>
	private PoolObject 		_promoteEffectObject;

	//-------------
	void Awake()
	{
		// Slot order must match getGearTypeByIndex: 0 Weapon, 1 Summon, 2 Pet, 3 Rune; the strings
		// are the child names under _GearNode.
		bindGearHolder( 0, "Weapon" );
		bindGearHolder( 1, "Sumon" );
		bindGearHolder( 2, "MingMing" );
		bindGearHolder( 3, "Rune" );

		for( int i=0; i<MAX_UNIT_COUNT; ++i )
		{
			
			// Picker slots are children named from 1 upward, so slot i binds "Hero{i+1}"; for
			// example, i = 0 binds Hero1.
			_unitHolderList[i].holder 		= _UnitNode.FindChild(string.Format("Hero{0}", i + 1)).gameObject;
			Transform holderTrans 			= _unitHolderList[i].holder.transform;
			_unitHolderList[i].unitIcon		= holderTrans.FindChild( "Icon" ).gameObject.GetComponent<UISprite>();
			_unitHolderList[i].unitLevel	= holderTrans.FindChild( "Level" ).gameObject.GetComponent<UILabel>();
			_unitHolderList[i].attackStyleIcon = holderTrans.FindChild( "AttributeIcon" ).gameObject.GetComponent<UISprite>();
			_unitHolderList[i].unit			= null;
		}
	}
		
	// UIBasePanel
	//----------------------------------
	public override void Open()
	{
		User user 					= World.Inst.GetUser();
		List<Unit> unitList			= user.GetUnitList();
		// A null or empty unit list returns before any state is set, so nothing is refreshed.
		if( null == unitList || unitList.Count < 1)
		{
			Log.Error( LogModule.UIMainCard, "UIMainGearPanel::Open Error : Invalid Unit " );
			return;
		}

		// The plain Open selects the first unit and scrolls the picker to its start.
		_moveUnitIndex				= 0;
		_selectedUnitDataId		= unitList[0].GetDataID();

		// Every popup is hidden so that reopening the panel never shows a popup left over from
		// before.
		_UIGearSelectPopUp.Hide();
		_UIGearEnchantPopUp.Hide();
		_UIGearPromotionPopUp.Hide();
		_UIGearComposePopUp.Hide();
		_UIGearOptionPopUp.Hide();

		// The gear slots and the model read _selectedUnitDataId, so it must be set before these
		// calls.
		updateEssence();
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	// UIBasePanel
	//----------------------------------
	public override void Open( params System.Object[] args )
	{
		_moveUnitIndex				= 0;

		// args[0] must be a boxed int data ID; any other type makes this cast throw.
		_selectedUnitDataId		= (int)args[0];
		int selectedUnitIndex		= -1;
		User user 					= World.Inst.GetUser();
		List<Unit> unitList			= user.GetUnitList();
		// Finds the selected unit's list position so that the picker can be scrolled to show it.
		for( int i=0; i<unitList.Count; ++i )
		{
			if( _selectedUnitDataId == unitList[i].GetDataID() )
			{
				selectedUnitIndex = i;
				break;
			}
		}
		// Units in the first five positions leave the offset at 0; a later unit becomes the last
		// visible slot. Example: index 7 gives offset 7 - 5 + 1 = 3, so slots show indexes 3 to 7.
		// An ID that is not found keeps -1 and offset 0.
		if( -1 != selectedUnitIndex &&
			MAX_UNIT_COUNT <= selectedUnitIndex )
		{
			_moveUnitIndex			= selectedUnitIndex - MAX_UNIT_COUNT + 1;
		}
		_UIGearSelectPopUp.Hide();
		_UIGearEnchantPopUp.Hide();
		_UIGearPromotionPopUp.Hide();
		_UIGearComposePopUp.Hide();
		_UIGearOptionPopUp.Hide();

		updateEssence();
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	// UIBasePanel
	//----------------------------------
	public override void Close()
	{ 
		
		// Leaving the panel clears the user's new-gear markers.
		World.Inst.GetUser().ClearAcquireNewGearList();
		World.Inst.GetUser().ResetAcquireNewGear();
	}

	/// <summary>
	/// Finds the children under _GearNode by holderName: BlankCard is the touch target that the
	/// click and hold handlers compare against, EffectNode parents the promote effect, GearCard
	/// holds the icon, grade and count, and Btn holds the four state buttons.
	/// </summary>
	private void bindGearHolder( int index, string holderName )
	{
		_gearHolderList[index].holder 		= _GearNode.FindChild(holderName).gameObject;
		Transform holderTrans 				= _gearHolderList[index].holder.transform;

		_gearHolderList[index].uiActionObj	= holderTrans.FindChild("BlankCard").gameObject;
		_gearHolderList[index].promotionEffect = holderTrans.FindChild( "EffectNode" );

		_gearHolderList[index].gearIconHolder = holderTrans.FindChild("GearCard").gameObject;
		Transform cardTrans 				= _gearHolderList[index].gearIconHolder.transform;
		// The icon sprite is a child also named "GearCard" inside the outer GearCard object.
		_gearHolderList[index].gearIcon 	= cardTrans.FindChild( "GearCard" ).gameObject.GetComponent<UISprite>();
		_gearHolderList[index].rankIcon		= cardTrans.FindChild( "GradeIcon" ).gameObject.GetComponent<UISprite>();
		_gearHolderList[index].enchantCountLabel = cardTrans.FindChild( "upgradecount" ).gameObject.GetComponent<UILabel>();


		Transform btnTrans					= holderTrans.FindChild( "Btn" );
		_gearHolderList[index].enchantBtnHolder			= btnTrans.FindChild( "Btn_Upgrade" ).gameObject;
		_gearHolderList[index].promoteBtnHolder  		= btnTrans.FindChild( "Btn_Promote" ).gameObject;
		_gearHolderList[index].composeBtnHolder  		= btnTrans.FindChild( "Btn_Compose" ).gameObject;
		_gearHolderList[index].completeBtnHolder  		= btnTrans.FindChild( "Btn_Complete" ).gameObject;

		_gearHolderList[index].gear = null;
	}

	//----------------------------------
	// EssenceUI 업데이트
	//----------------------------------
	private void updateEssence()
	{
		User user = World.Inst.GetUser();

		_EssenceFireLabel.text	= string.Format( "{0}", user.EssenceFire );
		_EssenceWaterLabel.text	= string.Format( "{0}", user.EssenceWater );
		_EssenceWoodLabel.text	= string.Format( "{0}", user.EssenceWood );
		_EssenceMetalLabel.text	= string.Format( "{0}", user.EssenceMetal );
		_EssenceEarthLabel.text	= string.Format( "{0}", user.EssenceEarth );
	}
	//----------------------------------
	// 인덱스 에 매칭되는 GearType 정보
	//----------------------------------
	private eGearType getGearTypeByIndex( int index )
	{
		// Maps a slot index to a gear type; any index outside 0 to 3 falls back to Weapon.
		switch( index )
		{
		case 0:
			return eGearType.Weapon;
		case 1:
			return eGearType.Summon;
		case 2:
			return eGearType.Pet;
		case 3:
			return eGearType.Rune;
		}

		return eGearType.Weapon;
	}
	//----------------------------------
	// 타입(eGearType) 에 매칭하는 인덱스 정보
	//----------------------------------
	private int getIndexByGearType( eGearType gearType )
	{
		// Reverse of getGearTypeByIndex; a type without a case maps to slot 0.
		switch( gearType )
		{
		case eGearType.Weapon:
			return 0;

		case eGearType.Summon:
			return 1;

		case eGearType.Pet:
			return 2;

		case eGearType.Rune:
			return 3;
		}
		return 0;
	}
	//----------------------------------
	// 기어홀더 UI 업데이트
	//----------------------------------
	private void updateGearHolder()
	{
		User user = World.Inst.GetUser();
		Unit unit = user.GetUnit( _selectedUnitDataId );

		// The effect is removed before redrawing, so switching unit or refreshing leaves no effect
		// on a slot.
		hidePromoteEffect();
		for( int i=0; i<_gearHolderList.Length; ++i )
		{
			// unit must not be null here; _selectedUnitDataId is expected to always name an owned
			// unit.
			Gear gear = unit.GetEquipGear( getGearTypeByIndex( i ) );
			if( null == gear )
			{
				// An empty slot hides its card and all four buttons.
				_gearHolderList[i].gearIconHolder.SetActive( false );

				_gearHolderList[i].enchantBtnHolder.SetActive( false );
				_gearHolderList[i].promoteBtnHolder.SetActive( false );
				_gearHolderList[i].composeBtnHolder.SetActive( false );
				_gearHolderList[i].completeBtnHolder.SetActive( false );
				_gearHolderList[i].gear							= null;
			}
			else
			{
				DTGear dtGear									= gear.GetDTGear();
				_gearHolderList[i].gearIconHolder.SetActive( true );
				_gearHolderList[i].gearIcon.spriteName 			= dtGear.Icon;
				_gearHolderList[i].rankIcon.spriteName 			= ContentsHelper.GetGearRankIcon( dtGear.Rank );
				// Shows the enchant count with a plus sign; for example, 3 becomes "+3".
				_gearHolderList[i].enchantCountLabel.text 		= string.Format( "+{0}", gear.GetEnchantCount() );

				// Exactly one button shows, in priority order: enchant while not maxed, then
				// promote, then compose, otherwise complete. For example, a maxed gear that cannot
				// be promoted but can be composed shows only the compose button.
				if( false == gear.IsMaxEnchant() )
				{
					_gearHolderList[i].enchantBtnHolder.SetActive( true );
					_gearHolderList[i].promoteBtnHolder.SetActive( false );
					_gearHolderList[i].composeBtnHolder.SetActive( false );
					_gearHolderList[i].completeBtnHolder.SetActive( false );
				}
				else if( true == gear.CanPromotion() )
				{
					_gearHolderList[i].enchantBtnHolder.SetActive( false );
					_gearHolderList[i].promoteBtnHolder.SetActive( true );
					_gearHolderList[i].composeBtnHolder.SetActive( false );
					_gearHolderList[i].completeBtnHolder.SetActive( false );
				}
				else if( true == gear.CanCompose() )
				{
					_gearHolderList[i].enchantBtnHolder.SetActive( false );
					_gearHolderList[i].promoteBtnHolder.SetActive( false );
					_gearHolderList[i].composeBtnHolder.SetActive( true );
					_gearHolderList[i].completeBtnHolder.SetActive( false );
				}
				else
				{
					_gearHolderList[i].enchantBtnHolder.SetActive( false );
					_gearHolderList[i].promoteBtnHolder.SetActive( false );
					_gearHolderList[i].composeBtnHolder.SetActive( false );
					_gearHolderList[i].completeBtnHolder.SetActive( true );
				}
				// An empty slot clears gear above, so OnHoldGearIcon shows no tooltip for it.
				_gearHolderList[i].gear							= gear;
			}
		}
	}
	//----------------------------------
	// 유닛홀더 UI 업데이트
	//----------------------------------
	private void updateUnitHolder()
	{
		User user					= World.Inst.GetUser();
		List<Unit> unitList			= user.GetUnitList();
		if( null == unitList )
		{
			Log.Error( LogModule.UIMainCard, "UIMainGearPanel::updateUnitHolder Error : Invalid UnitList" );
			return;
		}

		// Slot i shows list entry i + _moveUnitIndex. Example: with offset 2 and 6 units, slots 0
		// to 3 show indexes 2 to 5, and slot 4 (index 6) is hidden.
		for( int i=0; i<MAX_UNIT_COUNT; ++i )
		{
			int unitListIndex = i + _moveUnitIndex;
			if( unitList.Count <= unitListIndex )
			{
				_unitHolderList[i].holder.SetActive( false );
				_unitHolderList[i].unit				= null;
			}
			else
			{
				_unitHolderList[i].holder.SetActive( true );

				// The selected unit is drawn in full white and every other visible unit in gray,
				// matched by data ID.
				if( unitList[unitListIndex].GetDataID() == _selectedUnitDataId )
				{
					_unitHolderList[i].unitIcon.color			= Color.white;
					_unitHolderList[i].unitLevel.color			= Color.white;
					_unitHolderList[i].attackStyleIcon.color	= Color.white;
				}
				else
				{
					_unitHolderList[i].unitIcon.color			= Color.gray;
					_unitHolderList[i].unitLevel.color			= Color.gray;
					_unitHolderList[i].attackStyleIcon.color	= Color.gray;
				}

				DTUnit dtUnit								= unitList[unitListIndex].GetDTUnit();


				_unitHolderList[i].unit						= unitList[unitListIndex];
				_unitHolderList[i].unitIcon.spriteName		= dtUnit.Icon;
				_unitHolderList[i].unitLevel.text			= string.Format( "LV.{0}", unitList[unitListIndex].GetLevel() );
				_unitHolderList[i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon( dtUnit.AttackStyle );
			}
		}
	}
	private void updateSelectedUnitPrefab()
	{
		// The previous model is destroyed first, so only one selected-unit model exists under the
		// node.
		if( null != _selectedUnitPrefab )
		{
			GameObject.Destroy( _selectedUnitPrefab);
		}

		User user 			= World.Inst.GetUser();
		Unit unit			= user.GetUnit( _selectedUnitDataId );
		// The prefab path comes from the unit's table data, under the Resources folder
		// "character/".
		GameObject prefab	= Resources.Load<GameObject>( "character/" + unit.GetDTUnit().Prefab );
		_selectedUnitPrefab	= GameObjectHelper.AddChild( _SelectedUnitPrefabNode, prefab );

		Renderer[] renderers = _selectedUnitPrefab.GetComponentsInChildren<Renderer>();
		// Every renderer in the spawned model gets sortingOrder 10.
		int renderValue	= 10;
		ContainerHelper.EachList<Renderer>( renderers, (render) => { render.sortingOrder = renderValue; } );
	}
	//----------------------------------
	// 기어
	//----------------------------------
	public void OnClickGearIcon( UIAction uiAction )
	{
		int index			= -1;
		// Finds the slot whose BlankCard raised the event; a sender that matches no slot is
		// ignored.
		for( int i=0; i<_gearHolderList.Length; ++i )
		{
			if( _gearHolderList[i].uiActionObj == uiAction.gameObject )
			{
				index		= i;
				break;
			}
		}
		if( -1 == index )
		{
			return;
		}

		// GearSelectPopUp 호출
		_UIGearSelectPopUp.Show( getGearTypeByIndex( index ) );
	}
	//----------------------------------
	// 기어 아이콘으로 팝업 호출
	//----------------------------------
	public void OnHoldGearIcon( UIAction uiAction )
	{
		
		// The tooltip shows only for a slot that holds gear; the loop stops at the first match
		// either way.
		for( int i=0; i<_gearHolderList.Length; ++i )
		{
			if( _gearHolderList[i].uiActionObj == uiAction.gameObject )
			{
				if( null != _gearHolderList[i].gear )
				{
		            UIGearTooltip.Show(_gearHolderList[i].gearIcon, _gearHolderList[i].gear);
				}
				break;
			}
		}
	}
	//----------------------------------
	// 기어 아이콘 팝업 닫기
	//----------------------------------
	public void OnHoldOutGearIcon( UIAction uiAction )
	{
		// Hides the tooltip whichever slot raised the event.
		UIGearTooltip.Hide();
	}
	//----------------------------------
	// 하단 유닛 선택
	//----------------------------------
	public void OnClickUnitIcon( UIAction uiAction )
	{
		int index			= -1;
		for( int i=0; i<MAX_UNIT_COUNT; ++i )
		{
			if( _unitHolderList[i].holder == uiAction.gameObject )
			{
				index		= i;
				break;
			}
		}
		if( -1 == index )
		{
			return;
		}

		// Tapping the unit that is already selected returns early, which avoids reloading its
		// model.
		int selectUnitDataId = _unitHolderList[index].unit.GetDataID();
		if( _selectedUnitDataId == selectUnitDataId )
		{
			return;
		}

		// Essence is not refreshed here because it does not depend on the selected unit.
		_selectedUnitDataId	= selectUnitDataId;
		updateGearHolder();
		updateUnitHolder();
		updateSelectedUnitPrefab();
	}
	//----------------------------------
	public void OnClickUnitMoveLeft()
	{
		User user	= World.Inst.GetUser();
		// With five or fewer units every unit is already visible, so scrolling does nothing.
		if( MAX_UNIT_COUNT >= user.GetUnitList().Count )
		{
			return;
		}

		// Wraps from the start to the last valid offset; for example, with 8 units, offset 0
		// becomes 8 - 5 = 3.
		if( 0 == _moveUnitIndex )
		{
			_moveUnitIndex = user.GetUnitList().Count - MAX_UNIT_COUNT;
		}
		else
		{
			_moveUnitIndex--;
		}

		// Scrolling only redraws the picker; the selected unit and its gear stay as they are.
		updateUnitHolder();
	}
	//----------------------------------
	public void OnClickUnitMoveRight()
	{
		User user = World.Inst.GetUser();
		if( MAX_UNIT_COUNT >= user.GetUnitList().Count )
		{
			return;
		}


		// Wraps from the last valid offset back to 0; for example, with 8 units, offset 3 becomes
		// 0.
		if( (user.GetUnitList().Count - MAX_UNIT_COUNT) == _moveUnitIndex )
		{
			_moveUnitIndex = 0;
		}
		else
		{
			_moveUnitIndex++;
		}

		updateUnitHolder();
	}
	//----------------------------------
	// 하단유닛 롱프레스 상세정보 팝업
	//----------------------------------
	public void OnHoldUnitIcon(UIAction uiAction)
	{
		int index = -1;
		for(int i=0; i<MAX_UNIT_COUNT; ++i)
		{
			if( _unitHolderList[i].holder == uiAction.gameObject )
			{
				index = i;
				break;
			}
		}
		if(-1 == index)
		{
			return;
		}

		// Opens the unit info panel with the data ID of the unit in the held slot.
		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>( _unitHolderList[index].unit.GetDataID() );
	}

	//----------------------------------
	// 강화 버튼 클릭
	//----------------------------------
	public void OnClickEnchant( UIAction uiAction )
	{
		int index = -1;
		for( int i=0; i<MAX_GEAR_COUNT; ++i )
		{
			if( _gearHolderList[i].enchantBtnHolder == uiAction.gameObject )
			{
				index = i;
				break;
			}
		}
		if( -1 == index )
		{
			return;
		}

		User user 		= World.Inst.GetUser();
		Unit unit 		= user.GetUnit( _selectedUnitDataId );
		// The gear is read from the unit again rather than from the cached holder, so the popup
		// gets the gear that is equipped now.
		Gear gear 		= unit.GetEquipGear( getGearTypeByIndex( index ) );
			
		_UIGearEnchantPopUp.Show( gear );
	}
	//----------------------------------
	// 진급 버튼 클릭
	//----------------------------------
	public void OnClickPromotion( UIAction uiAction )
	{
		int index = -1;
		for( int i=0; i<MAX_GEAR_COUNT; ++i )
		{
			if( _gearHolderList[i].promoteBtnHolder == uiAction.gameObject )
			{
				index = i;
				break;
			}
		}
		if( -1 == index )
		{
			return;
		}

		User user 		= World.Inst.GetUser();
		Unit unit 		= user.GetUnit( _selectedUnitDataId );
		Gear gear 		= unit.GetEquipGear( getGearTypeByIndex( index ) );

		// Same lookup as in OnClickEnchant, keyed by the promote button.
		_UIGearPromotionPopUp.Show( gear );
	}
	//----------------------------------
	// 합성 버튼 클릭
	//----------------------------------
	public void OnClickCompose( UIAction uiAction )
	{
		int index = -1;
		for( int i=0; i<MAX_GEAR_COUNT; ++i )
		{
			if( _gearHolderList[i].composeBtnHolder == uiAction.gameObject )
			{
				index = i;
				break;
			}
		}
		if( -1 == index )
		{
			return;
		}

		User user 		= World.Inst.GetUser();
		Unit unit 		= user.GetUnit( _selectedUnitDataId );
		Gear gear 		= unit.GetEquipGear( getGearTypeByIndex( index ) );

		// Same lookup again, keyed by the compose button.
		_UIGearComposePopUp.Show( gear );
	}
	//----------------------------------
	// 옵션 버튼 클릭
	//----------------------------------
	public void OnClickGearOption()
	{
		_UIGearOptionPopUp.Show();
	}
	//----------------------------------
	// 튜토리얼 팝업 호출
	//----------------------------------
	public void OnClickTip()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIHelpGearPanel>();
	}
	//----------------------------------
	// UIMainPanel 에서 UI리프레쉬 요청
	//----------------------------------
	public void UpdateContents()
	{
		// Refreshes without reloading the model, since the selection does not change here.
		updateEssence();
		updateGearHolder();
		updateUnitHolder();
	}
	//----------------------------------
	// 기어 진급 시 이팩트 처리
	//----------------------------------
	public void PlayPromotionGearEffect( eGearType gearType )
	{
		// Maps the gear type to its slot and shows the effect under that slot's EffectNode.
		showPromoteEffect( _gearHolderList[getIndexByGearType(gearType)].promotionEffect );
	}
	//----------------------------------
	// 선택된 유닛 정보 반환
	//----------------------------------
	public int GetSelectedUnitDataID()
	{
		// Returns the data ID, not the unit's list position.
		return _selectedUnitDataId;
	}

	//----------------------------------
	// UIGearPanel 에서 뒤로 가기 시 처리
	//----------------------------------
	public override bool ProcessEscapeEvent()
	{
		// Back closes the first visible popup in this fixed order, one per press, and returns
		// true; false means no popup was open and the caller handles back.
		if( _UIGearSelectPopUp.gameObject.activeSelf )
		{
			_UIGearSelectPopUp.OnClickHide();
			return true;
		}
		else if( _UIGearEnchantPopUp.gameObject.activeSelf )
		{
			_UIGearEnchantPopUp.OnClickHide();
			return true;
		}
		else if( _UIGearPromotionPopUp.gameObject.activeSelf )
		{
			_UIGearPromotionPopUp.OnClickHide();
			return true;
		}
		else if( _UIGearComposePopUp.gameObject.activeSelf )
		{
			_UIGearComposePopUp.OnClickHide();
			return true;
		}
		else if( _UIGearOptionPopUp.gameObject.activeSelf )
		{
			_UIGearOptionPopUp.OnClickHide();
			return true;
		}

		return false;
	}
	//----------------------------------
	// 기어 진급 이펙트 숨김
	//----------------------------------
	private void hidePromoteEffect()
	{
		if( null != _promoteEffectObject )
		{
			// Returns the effect to the pool and clears the field, so a second call does nothing.
			_promoteEffectObject.Return();
			_promoteEffectObject = null;
		}
	}
	//----------------------------------
	// 기어 진급 이펙트 출력
	//----------------------------------
	private void showPromoteEffect( Transform parent )
	{
		hidePromoteEffect();

		// Pops the effect under the given parent; the hide call above keeps at most one effect
		// alive.
		_promoteEffectObject 		= SBehaviourSingleton<PoolManager>.Inst.Pop( "prefabs/ui/effect/gear_promote_effect", parent );
	}
}
