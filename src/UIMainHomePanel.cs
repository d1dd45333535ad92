/*
 * Home screen panel that spawns a model for each formation slot, shows new-content badges, rotates
 * a tip line and drives a reward-video button with a countdown and a reward popup. Open subscribes
 * to UI events and Close unsubscribes; events then rebuild the models or badges. Update lowers the
 * tip timer every frame using unscaled time and refreshes the video button. Each model's UIAction
 * on its "root" child is pointed back at this panel, so a tap plays a reaction and a hold opens
 * the unit info panel.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class UIMainHomePanel : UIBasePanel
{
	/// <summary>
	/// Per-slot model data; unitUIAction is compared against the sender in OnClickUnit and
	/// OnHoldUnit.
	/// </summary>
	public struct UnitPrefabInfo
	{
		public GameObject 			unitPrefab;
		public UIAction				unitUIAction;
		public SkeletonAnimation 	skeletonAnim;
		public DTUnit				dtUnit;
	}

	/// <summary>
	/// Both arrays are indexed together in resetUnitPrefab, so they must have the same length.
	/// </summary>
	public Transform[]				_unitNodeList 			= new Transform[Formation.SLOT_COUNT];

	public GameObject 				_NewUnitIconNode;
	public GameObject 				_HasNewAchievementNode;
	public GameObject 				_HasNewCardBookNode;
	public GameObject				_TipNode;
	public UnitPrefabInfo[]			_unitPrefabInfoList 	= new UnitPrefabInfo[Formation.SLOT_COUNT];
	public UILabel					_TipTextLabel;

	public GameObject				_GoolePlayIcon;
	public GameObject				_GameCenterIcon;

	public UILabel					_ADLeftTimeLabel;
	public UISprite					_ADMenuIcon;

	public GameObject				_ADMenuPopupNode;

	public UILabel					_ADMenuPopupCurStepLabel;
	public UILabel					_ADMenuPopupMaxStepLabel;
	public UISprite					_ADMenuPopupRewardGoldIcon;
	public UISprite					_ADMenuPopupRewardLuaIcon;
	public UILabel					_ADMenuPopupRewardValueLabel;

	/// <summary>
	/// Seconds left before the next tip change; reset to 3 after each change.
	/// </summary>
	private float					_leftTipChangeTime;


	// UIBasePanel
	//---------------------------
	public override void Open()
	{
		// Paired with the removal in Close, so the handler is not left registered after the panel
		// closes.
		SSingleton<EventManager>.Inst.AddUIEventHandler( ProcessUIEventHandler );

		// 강제로 정보 요청
		World.Inst.GetUser().CheckAndReqLeaderBoardPower();

		_GoolePlayIcon.SetActive( true );
		_GameCenterIcon.SetActive( false );
		_ADMenuPopupNode.SetActive(false);

		resetUnitPrefab();
		updateNewIcon();
		updateTip();
		updateADMenu();
		// The timer is set after the first tip is drawn, so the next tip appears 3 seconds after
		// opening.
		_leftTipChangeTime = 3f;
	}
	//---------------------------
	private void Update()
	{
	    // Unscaled time keeps the tips rotating even when Time.timeScale is 0.
	    _leftTipChangeTime -= Time.unscaledDeltaTime;
	    if (_leftTipChangeTime<0f)
    	{
    	    updateTip();
    	    _leftTipChangeTime= 3f;
    	}
	
	    // Runs every frame so that the countdown label stays current.
	    updateADMenu();
	}
	//---------------------------
	// 유닛 UI 가 갱신되다고 콜백되면 유닛 refsh 처리
	//---------------------------
	private void resetUnitPrefab()
	{
		User user 			= World.Inst.GetUser();
		Formation formation = user.GetFormation();

		// 생성된 유닛 제거
		for( int i=0; i<_unitPrefabInfoList.Length; ++i )
		{
			// Destroys the models from the previous build; slots that were empty are skipped.
			if( null != _unitPrefabInfoList[i].unitPrefab )
			{
				GameObject.Destroy( _unitPrefabInfoList[i].unitPrefab );
				_unitPrefabInfoList[i].unitPrefab	= null;
				_unitPrefabInfoList[i].unitUIAction	= null;
				_unitPrefabInfoList[i].dtUnit		= null;
			}
		}

		for( int i=0; i<_unitNodeList.Length; ++i )
		{
			Unit unit	= formation.GetFormationUnit(i);
			if( null == unit )
			{
				// An empty formation position gets no model.
				continue;
			}
			
			GameObject prefab	= Resources.Load<GameObject>( "character/" + unit.GetDTUnit().Prefab );
			_unitPrefabInfoList[i].unitPrefab = GameObjectHelper.AddChild( _unitNodeList[i], prefab );

			Renderer[]  renderers = _unitPrefabInfoList[i].unitPrefab.GetComponentsInChildren<Renderer>();
			int renderValue	= 10;
			// Slots 0 and 1 get sortingOrder 20 and local z -1; the other slots use 10.
			if( 2 > i )
			{
			    renderValue = 20;

                // 0 번째 앞이 되도록 0.01 즉 +일경우 뒷자리로이동
			    _unitPrefabInfoList[i].unitPrefab.transform.localPosition = new Vector3(0f, 0f, -1f);
			}
			ContainerHelper.EachList<Renderer>( renderers, (render) => { render.sortingOrder = renderValue; } );

			// Even slots (0, 2, 4 and so on) are turned 180 degrees about Y, so they face the
			// other way from odd slots.
			if( 0 == (i%2) )
			{
				_unitPrefabInfoList[i].unitPrefab.transform.localRotation = Quaternion.Euler( 0f, 180f, 0f );
			}

			_unitPrefabInfoList[i].skeletonAnim		= _unitPrefabInfoList[i].unitPrefab.transform.FindChild( "root" ).GetComponent<SkeletonAnimation>();
			_unitPrefabInfoList[i].unitUIAction		= _unitPrefabInfoList[i].unitPrefab.transform.FindChild( "root" ).GetComponent<UIAction>();
			// SetParentBase routes this model's tap and hold events to OnClickUnit and OnHoldUnit;
			// a prefab without UIAction is not interactive.
			if( null != _unitPrefabInfoList[i].unitUIAction )
			{
				_unitPrefabInfoList[i].unitUIAction.SetParentBase( this );
			}
			_unitPrefabInfoList[i].dtUnit			= unit.GetDTUnit();

		}
	}
	//---------------------------
	void OnEnable()
	{
		// Rebuilding on enable brings the models back in line with the current formation whenever
		// the panel is reactivated.
		resetUnitPrefab();
	}
	//---------------------------
	public override void Close() 
	{
		SSingleton<EventManager>.Inst.RemoveUIEventHandler( ProcessUIEventHandler );
	}

	// for CallBack interface
	//--------------------------------------
	public void OnClickFormation()
	{
		Log.Debug( LogModule.UIMain, "UIMainHomePanel::OnClickFormation" );

		User user = World.Inst.GetUser();
		// Opening the formation screen clears the new-unit flag and its badge first.
		user.ResetAcquireNewUnit();
		updateNewIcon();

		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.ShowFormationPanel();
	}
	//--------------------------------------
	public void OnClickAchievement()
	{
		Log.Debug( LogModule.UIMain, "UIMainHomePanel::OnClickAchievement" );

		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIAchievementPanel>();
	}
	//--------------------------------------
	public void OnClickCardBook()
	{
		Log.Debug( LogModule.UIMain, "UIMainHomePanel::OnClickCardBook" );

		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UICardBookPanel>();
	}
	//--------------------------------------
	public void OnClickGoogleMenu()
	{
		Log.Debug( LogModule.UIMain, "UIMainHomePanel::OnClickGoogleMenu" );

		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIGoogleMenuPanel>();
	}
	//--------------------------------------
	public void OnClickGameOption()
	{
		Log.Debug( LogModule.UIMain, "UIMainHomePanel::OnClickGameOption" );

		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIGameOptionPanel>();
	}
	//--------------------------------------
	// 새로운 소식이 있는지 체크하여 아이콘 표시(때)
	//--------------------------------------
	private void updateNewIcon()
	{
		User user				= World.Inst.GetUser();
		Achievement achievement = user.GetAchievement();
		CardBook cardBook		= user.GetCardBook();

		// Each badge follows one flag on the user, achievement or card book.
		_NewUnitIconNode.SetActive( user.IsAcquireNewUnit() );
		_HasNewAchievementNode.SetActive( achievement.IsHasNewAchievement() );
		_HasNewCardBookNode.SetActive( cardBook.IsHasNewCardBook() );
	}
	//--------------------------------------
	public void ProcessUIEventHandler( UIEvent uiEvent )
	{
		switch (uiEvent.cmd)
		{
		// A cloud load can replace the formation, so the models are rebuilt; the other listed
		// events only affect badges, and unlisted commands are ignored.
		case UIEventCmd.LoadFileFromCloudOk:
			resetUnitPrefab();
			updateNewIcon();
			break;
		case UIEventCmd.AcquireUnit:
		case UIEventCmd.AcquireCard:
		case UIEventCmd.ChangeAchievement:
		case UIEventCmd.CompleteAchievement:
		case UIEventCmd.CompleteCardBook:
			updateNewIcon();
			break;
		}
	}

	//----------------------------------
	// 클릭 애니 (Hit)
	//----------------------------------
	public void OnClickUnit( UIAction uiAction )
	{
		if( null == uiAction )
		{
			return;
		}

		for(int i=0; i<_unitPrefabInfoList.Length; ++i)
		{
			if( uiAction == _unitPrefabInfoList[i].unitUIAction )
			{
				// Plays "react" once without looping on Spine track 1.
				_unitPrefabInfoList[i].skeletonAnim.state.SetAnimation( 1, "react", false );
				break;
			}
		}
	}

	//----------------------------------
	// 상세 정보 UI 호출
	//----------------------------------
	public void OnHoldUnit( UIAction uiAction )
	{
		if( null == uiAction )
		{
			return;
		}

		for(int i=0; i<_unitPrefabInfoList.Length; ++i)
		{
			if( uiAction == _unitPrefabInfoList[i].unitUIAction )
			{
				// Opens the info panel with the table ID of the unit in that slot.
				SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>( _unitPrefabInfoList[i].dtUnit.ID );
				break;
			}
		}
	}
	// 팁 텍스트
	//-------------------------
	public void updateTip()
	{
	    GameOption.OptionData optionData = GameOption.Inst.GetOptionData();
	
	    // With tips turned off in the options, the node is hidden and no tip is picked.
	    if (optionData.gameTipDisplayOn==false)
	    {
	        _TipNode.SetActive( false );
	        return;
	    }
	    else
	    {
	        _TipNode.SetActive( true );
	    }
	
	
		Dictionary<int, DTTip>	list		= DataManager.GetDTTipList();
    	// Random.Range with ints excludes the maximum, so the result is 1 to Count, and the loop
    	// counts entries until it reaches that number. Example: with 5 tips and random = 3, the
    	// third enumerated tip is shown. An empty list leaves the label unchanged.
    	int random = UnityEngine.Random.Range(1, list.Count + 1);
    	int i=0;
    	foreach( KeyValuePair<int, DTTip> pair in list )
    	{
			i++;
			if (i!=random)
			{
				continue;
			}
			_TipTextLabel.text = pair.Value.Text;
			break;
		}	
	}
	//-------------------------
	public void updateADMenu()
	{
	    // While no video can play, the icon is gray and the countdown is blank.
	    if (false==SBehaviourSingleton<ADManager>.Inst.CanPlayRewardVideo())
	    {
	        _ADMenuIcon.color = Color.gray;
	        _ADLeftTimeLabel.text = string.Empty;
	        return;
	    }
	
	    // Color takes components from 0 to 1, so the byte values are divided by 255.
	    _ADMenuIcon.color = new Color(20f/255f, 220f/255f, 120f/255f);
	
	    int leftTime = SBehaviourSingleton<ADManager>.Inst.GetPlayRewardVideoLeftTime();
	    // A left time of zero or less shows 00:00; otherwise it is split into minutes and seconds,
	    // so 125 becomes 02:05.
	    if (leftTime<=0)
	    {
	        _ADLeftTimeLabel.text = string.Format("{0:D2}:{1:D2}", 0, 0);
	    }
	    else
	    {
    	    int min = (leftTime/60);
    	    int sec = (leftTime%60);
    	    _ADLeftTimeLabel.text = string.Format("{0:D2}:{1:D2}", min, sec);
    	}
	}
	//--------------------------------------
	// Hold
	//--------------------------------------
	public void OnHoldTip()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIAllTipPanel>();
	}
	//--------------------------------------
	public void OnClickAD()
	{
	    // The popup opens only when a video can play and the countdown has finished.
	    if (false==SBehaviourSingleton<ADManager>.Inst.CanPlayRewardVideo())
	    {
	        return;
	    }
	    if (0< SBehaviourSingleton<ADManager>.Inst.GetPlayRewardVideoLeftTime())
	    {
	        return;
	    }
	
	    // The reward shown is for the next step, RewardStepValue + 1; with no table entry for it,
	    // no popup opens.
	    DTADReward adRewardData = DataManager.GetDTADReward( SBehaviourSingleton<ADManager>.Inst.RewardStepValue+1);
	    if (adRewardData==null)
	   {
	        return;
	    }
	
	    _ADMenuPopupNode.SetActive(true);
	
	    _ADMenuPopupCurStepLabel.text = (SBehaviourSingleton<ADManager>.Inst.RewardStepValue+1).ToString();
	    _ADMenuPopupMaxStepLabel.text = "/ " + 10.ToString();
	    _ADMenuPopupRewardGoldIcon.gameObject.SetActive(false);
	    _ADMenuPopupRewardLuaIcon.gameObject.SetActive(false);
	
	    // Both icons are hidden first, and then at most one is shown; other reward types show no
	    // icon.
	    switch( adRewardData.RewardType )
	    {
	    case eADRewardType.Gold:
	        _ADMenuPopupRewardGoldIcon.gameObject.SetActive(true);
	        break;
	
	    case eADRewardType.Lua:
	        _ADMenuPopupRewardLuaIcon.gameObject.SetActive(true);
	        break;
	    }
	
	    _ADMenuPopupRewardValueLabel.text = adRewardData.RewardValue.ToString();
	}
	//--------------------------------------
	public void OnClickADMenuClose()
	{
	    _ADMenuPopupNode.SetActive(false);
	}
	//--------------------------------------
	public void OnClickPlayADReawrdVideo()
	{
	    // The popup closes before the video starts.
	    _ADMenuPopupNode.SetActive(false);
	
	    SBehaviourSingleton<ADManager>.Inst.PlayRewardVideo();
	}
}
