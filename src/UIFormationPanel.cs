/*
 * Drives the formation screen. A five-card carousel browses the user's unit list around a center
 * card, and four slots show the units placed in the formation. Open resets drag state and redraws
 * through updateUnitCard, updateFormation and the scroll helpers. Horizontal drags rotate the
 * carousel through rotateCard, downward drags from a card carry a cursor icon to a slot, and drags
 * from a slot move that unit. _moveUnitCardIndex is the shared state: the scroll bar, the count
 * label, the stats labels and the upgrade button all read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIFormationPanel : UIBasePanel 
{
	/// <summary>
	/// Cached references into one carousel card, filled in Awake by child name; unit is the unit
	/// currently drawn on it, or null while the card is hidden.
	/// </summary>
	public struct UnitCardHolder
	{
		public GameObject holder;
		public UITexture unitCardImg;
		public UILabel unitLevelLabel;
		public UILabel unitNameLabel;
		public UISprite attributeIcon;		// 속성 아이콘
		public UISprite attackStyleIcon;		// 공격 방식 아이콘
		public UIAction uiAction;

		public GameObject conditionNode;
		public GameObject batchedNode;			// 배치중
		public GameObject exploreNode;			// 탐색중
		public Unit unit;
	}

	/// <summary>
	/// Resting transform of one carousel card, captured in Awake; rotateCard interpolates between
	/// neighbouring entries and updateUnitCard snaps cards back to them.
	/// </summary>
	public struct InitCardTranInfo
	{
		public Vector3 localPos;
		public Vector3 localScale;
		public Quaternion localRotation;
	}

	/// <summary>
	/// References into one formation slot; holder is also the object compared against raycast hits
	/// and drag sources to turn them into a slot index.
	/// </summary>
	public struct FormationUnitHolder
	{
		public GameObject holder;
		public UISprite unitIcon;
		public UISprite attackStyleIcon;
		public UILabel unitLevel;
		public Unit unit;
	}

	/// <summary>
	/// Mode picked by the first decisive sample of a carousel drag and kept until
	/// OnDragCompleteCallBack sets it back to None.
	/// </summary>
	public enum eDragType
	{
		None,
		Card_Move,
		Card_Register
	}

	public UIUnitUpgradePopUp _UIUnitUpgradePopUp;

	public GameObject _CardNode;
	public GameObject _DragCursor;

	public GameObject _FrontLeftFormationUnitNode;
	public GameObject _FrontRightFormationUnitNode;
	public GameObject _BackLeftFormationUnitNode;
	public GameObject _BackRightFormationUnitNode;

	public UIScrollBar _CardScrollBar;
	public UILabel _CardScrollCurCountLabel;
	public UILabel _CardScrollMaxCountLabel;

	public UILabel _FormationTotalPower;
	public UILabel _FormationFrontAddBonusLabel;
	public UILabel _FormationFrontBonusLabel;
	public UILabel _FormationFrontLevelLabel;
	public UILabel _FormationFrontLevelupGoldLabel;
	public UILabel _FormationBackAddBonusLabel;
	public UILabel _FormationBackBonusLabel;
	public UILabel _FormationBackLevelLabel;
	public UILabel _FormationBackLevelupGoldLabel;

	public UILabel _SelectedCardPower;
	public UILabel _SelectedCardHP;
	public UILabel _SelectedCardATT;
	public UILabel _SelectedCardDEF;

	private UnitCardHolder[] _unitCardHolderList = new UnitCardHolder[UNIT_VISIBLE_CARD_COUNT];
	private InitCardTranInfo[] _initCardTranInfoList = new InitCardTranInfo[UNIT_VISIBLE_CARD_COUNT];
	private FormationUnitHolder[] _formationUnitHolderList = new FormationUnitHolder[FORMATION_UNIT_COUNT];
	/// <summary>
	/// Index into the user's unit list of the unit shown on the center card, holder 2; cards 0..4
	/// show this index -2..+2.
	/// </summary>
	private int _moveUnitCardIndex = 0;			// 현재 선택된 UI Card 아래 Unit 인덱스
	private eDragType _dragType = eDragType.None;
	/// <summary>
	/// Data id of the unit being dragged toward a slot, 0 when idle; OnDragUnitCompleteCallBack
	/// passes 0 to RequestRegisterFormationUnit when a slot drag lands nowhere.
	/// </summary>
	private int _dragUnitDataId = 0;
	/// <summary>
	/// Slot a formation drag started from, -1 when none; OnDragUnitCompleteCallBack does nothing
	/// while it is negative.
	/// </summary>
	private int _dragUnitFormationIndex = -1;		// form Drag
	/// <summary>
	/// Drag x offset from drag start at the previous sample; rotateCard treats 0 as the first
	/// sample of a new drag.
	/// </summary>
	private float _lastDragPosX = 0.0f;
	/// <summary>
	/// Fractional carousel offset in card steps, where 100 pixels of drag is one step; positive
	/// while dragging right.
	/// </summary>
	private float _accumulateLerpValue = 0.0f;
	/// <summary>
	/// The center card is index 2, which updateUnitCard's i-2 offset and the holder [2] stats
	/// lookup both assume.
	/// </summary>
	public const int UNIT_VISIBLE_CARD_COUNT = 5;
	public const int FORMATION_UNIT_COUNT = 4;

	private void Awake()
	{
		for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
		{
			// Card children are named BigHeroCard_1 to BigHeroCard_5 while the array is 0-based,
			// hence i+1.
			_unitCardHolderList[i].holder = _CardNode.transform.FindChild(string.Format("BigHeroCard_{0}", i+1)).gameObject;
			Transform cardTran = _unitCardHolderList[i].holder.transform;
			_unitCardHolderList[i].unitCardImg = cardTran.FindChild ("HeroImage").gameObject.GetComponent<UITexture>();
			_unitCardHolderList[i].unitLevelLabel = cardTran.FindChild ("CardLevel").gameObject.GetComponent<UILabel>();
			_unitCardHolderList[i].unitNameLabel = cardTran.FindChild ("CardName").gameObject.GetComponent<UILabel>();
			_unitCardHolderList[i].attributeIcon = cardTran.FindChild ("AttributeIcon").gameObject.GetComponent<UISprite>();
			_unitCardHolderList[i].attackStyleIcon = cardTran.FindChild ("AttributeIcon2").gameObject.GetComponent<UISprite>();
			_unitCardHolderList[i].uiAction = cardTran.FindChild ("HeroFrame").gameObject.GetComponent<UIAction>();

			_unitCardHolderList[i].conditionNode = cardTran.FindChild ("HeroCondition").gameObject;
			_unitCardHolderList[i].batchedNode = _unitCardHolderList[i].conditionNode.transform.FindChild ("txt_batched").gameObject;
			_unitCardHolderList[i].exploreNode = _unitCardHolderList[i].conditionNode.transform.FindChild ("txt_Exploration").gameObject;
			_unitCardHolderList[i].unit = null;

			// init setting
			_initCardTranInfoList[i].localPos = cardTran.localPosition;
			_initCardTranInfoList[i].localScale = cardTran.localScale;
			_initCardTranInfoList[i].localRotation = cardTran.localRotation;
		}
			
		// formation unit 
		bindFormationUnitHolder (_FrontLeftFormationUnitNode, "FrontLeftCard", 0);
		bindFormationUnitHolder (_FrontRightFormationUnitNode, "FrontRightCard", 1);
		bindFormationUnitHolder (_BackLeftFormationUnitNode, "BackLeftCard", 2);
		bindFormationUnitHolder (_BackRightFormationUnitNode, "BackRightCard", 3);
	}

	/// <summary>
	/// Fills slot index from the given node's children. Awake fixes front left 0, front right 1,
	/// back left 2 and back right 3, the same indices used with GetFormationUnit and
	/// RequestRegisterFormationUnit.
	/// </summary>
	private void bindFormationUnitHolder(GameObject holder, string holderName, int index)
	{
		_formationUnitHolderList[index].holder = holder;
		Transform holderTran = _formationUnitHolderList[index].holder.transform;
		_formationUnitHolderList[index].unitIcon = holderTran.FindChild ("SmallHeroCard").GetComponent<UISprite>();
		_formationUnitHolderList[index].attackStyleIcon = holderTran.FindChild ("AttriuteIcon").GetComponent<UISprite>();
		_formationUnitHolderList[index].unitLevel = holderTran.FindChild ("CardLevel").GetComponent<UILabel>();
		_formationUnitHolderList[index].unit = null;
	}

	public override void Open() 
	{
		// Registered here and removed in Close, so FormationLevelup events reach the panel only
		// while it is open.
		SSingleton<EventManager>.Inst.AddUIEventHandler (ProcessUIEventHandler);
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();

		// Every reopen starts centered on the first unit with no drag in progress.
		_lastDragPosX = 0.0f;
		_accumulateLerpValue = 0.0f;
		_moveUnitCardIndex = 0;
		_dragType = eDragType.None;
		_dragUnitDataId = 0;
		_dragUnitFormationIndex = -1;

		_DragCursor.SetActive (false);
		// One step per unit lets the scroll bar value snap to unit positions.
		_CardScrollBar.numberOfSteps = curUnitList.Count;

		updateUnitCard ();
		updateFormation ();
		updateCardScrollBar ();
		updateCardScrollLabel ();

		_UIUnitUpgradePopUp.Hide ();
	}

	public override void Open(params object[] args)
	{
		// args[0] must be a boxed int unit data id; an unknown id leaves the panel opened as the
		// plain Open does, without the property view.
		Open ();

		// param
		int unitDataID = (int)args [0];
		Unit curUnit = World.Inst.GetUser ().GetUnit (unitDataID);
		if (curUnit == null)
			return;

		_UIUnitUpgradePopUp.ShowProperty (curUnit);
	}

	public override void Close() 
	{
		SSingleton<EventManager>.Inst.RemoveUIEventHandler (ProcessUIEventHandler);
	}

	private void updateUnitCard()
	{
		// Redraws the five carousel cards around _moveUnitCardIndex and the stats of the center
		// card.
		Log.Debug (LogModule.UIFormation, "UIFormationPanel::updateUnitCard");
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();
		Formation curFormation = user.GetFormation ();
		int[] curFormationUnitList = curFormation.GetFormationUnitList ();
		List<ExploreRuinStageInfo> exploreRuinStageInfoList = user.GetExploreRuinStageInfoList ();

		for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
		{
			int unitIndex = _moveUnitCardIndex + (i-2);

			Transform cardTran = _unitCardHolderList [i].holder.transform;
			// Snapping back to the rest pose first undoes any partial rotation left by rotateCard.
			cardTran.localPosition = _initCardTranInfoList [i].localPos;
			cardTran.localScale = _initCardTranInfoList [i].localScale;
			cardTran.localRotation = _initCardTranInfoList [i].localRotation;

			// With index 0, cards 0 and 1 map to -2 and -1 and are hidden; near the list end the
			// last cards are hidden the same way.
			if (curUnitList.Count <= unitIndex || unitIndex < 0)
			{
				_unitCardHolderList[i].holder.SetActive (false);
				_unitCardHolderList[i].unit = null;
				continue;
			}

			Unit curUnit = curUnitList [unitIndex];
			DTUnit dtCurUnit = DataManager.GetDTUnit (curUnit.GetDataID ());
			_unitCardHolderList[i].holder.SetActive (true);
			_unitCardHolderList[i].unitCardImg.mainTexture = SBehaviourSingleton<GameManager>.Inst.LoadUnitCardTexture (dtCurUnit.Image);
			_unitCardHolderList[i].unitLevelLabel.text = string.Format("LV.{0}", curUnit.GetLevel());
			_unitCardHolderList[i].unitNameLabel.text = dtCurUnit.UnitName;
			_unitCardHolderList [i].unit = curUnit;
			_unitCardHolderList [i].attributeIcon.spriteName = ContentsHelper.GetAttributeIcon (dtCurUnit.Attribute);
			_unitCardHolderList [i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon (dtCurUnit.AttackStyle);

			// Formation entries are compared with the unit's data id. A placed unit shows the
			// batched tag, and only units not placed are checked against the exploration list, so
			// a unit in both shows batched.
			if (ContainerHelper.IsCondition (curFormationUnitList, delegate(int formationUnit) {
				return formationUnit == dtCurUnit.ID;
			})) {
				_unitCardHolderList [i].conditionNode.SetActive (true);
				_unitCardHolderList [i].batchedNode.SetActive (true);
				_unitCardHolderList [i].exploreNode.SetActive (false);
			} else if(ContainerHelper.IsCondition(exploreRuinStageInfoList, delegate(ExploreRuinStageInfo exploreInfo) {
				return exploreInfo.unitDataID == dtCurUnit.ID;
			})) {
				_unitCardHolderList [i].conditionNode.SetActive (true);
				_unitCardHolderList [i].batchedNode.SetActive (false);
				_unitCardHolderList [i].exploreNode.SetActive (true);
			} else {
				_unitCardHolderList [i].conditionNode.SetActive (false);
				_unitCardHolderList [i].batchedNode.SetActive (false);
				_unitCardHolderList [i].exploreNode.SetActive (false);
			}
		}

		// Without a center unit the stats labels keep their previous text.
		if (_unitCardHolderList [2].unit == null)
			return;

		// update unit status
		Stat status = new Stat ();
		status.InitializeUnitStat (_unitCardHolderList [2].unit);
		_SelectedCardPower.text = _unitCardHolderList [2].unit.GetUnitPower().ToString();
		_SelectedCardHP.text = status.HPMAX.ToString();
		_SelectedCardATT.text = status.ATT.ToString();
		_SelectedCardDEF.text = status.DEF.ToString();
	}

	private void updateCardScrollBar()
	{
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();

		if (curUnitList == null || curUnitList.Count <= 1)
			return;

		// Maps the center index onto 0..1: with 5 units the step is 0.25, so index 3 gives 0.75.
		// Lists of zero or one unit return early, which also avoids dividing by zero.
		float scrollStep = 1.0f / (curUnitList.Count-1);

		float curVal = _moveUnitCardIndex * scrollStep;
		if (curVal > 1.0f)
			curVal = 1.0f;
		_CardScrollBar.value = curVal;
	}

	private void updateCardScrollLabel()
	{
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();

		// Shown as a 1-based position against the total count.
		_CardScrollCurCountLabel.text = (_moveUnitCardIndex+1).ToString ();				// plus 1
		_CardScrollMaxCountLabel.text = curUnitList.Count.ToString ();
	}

	private void updateFormation()
	{
		// Redraws the four slots from the Formation and sums the power of filled slots into the
		// total label.
		User user = World.Inst.GetUser ();
		Formation curFormation = user.GetFormation ();

		int totalFormationPower = 0;
		for(int i=0; i<FORMATION_UNIT_COUNT; ++i)
		{
			Unit formationUnit = curFormation.GetFormationUnit (i);
			// An empty slot hides its widgets but keeps the holder active, so it stays a drag
			// source and raycast target.
			if(formationUnit == null)
			{
				_formationUnitHolderList[i].unitIcon.enabled = false;
				_formationUnitHolderList [i].attackStyleIcon.enabled = false;
				_formationUnitHolderList [i].unitLevel.enabled = false;
				_formationUnitHolderList [i].unit = null;
				continue;
			}

			_formationUnitHolderList[i].unitIcon.enabled = true;
			_formationUnitHolderList [i].attackStyleIcon.enabled = true;
			_formationUnitHolderList [i].unitLevel.enabled = true;

			DTUnit dtUnit = DataManager.GetDTUnit(formationUnit.GetDataID());
			_formationUnitHolderList[i].unit = formationUnit;
			_formationUnitHolderList[i].unitIcon.spriteName = dtUnit.Icon;
			_formationUnitHolderList [i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon (dtUnit.AttackStyle);
			_formationUnitHolderList[i].unitLevel.text = string.Format("LV.{0}", formationUnit.GetLevel());
			totalFormationPower += formationUnit.GetUnitPower ();
		}
		_FormationTotalPower.text = totalFormationPower.ToString ();

		// formation level
		DTUnitFormation frontDtUnitFormation = DataManager.GetUnitFormation (eUnitFormationType.Front);
		DTUnitFormation backDtUnitFormation = DataManager.GetUnitFormation (eUnitFormationType.Back);

		// Bonus values are fractions shown as percentages with one decimal, e.g. 0.05 shows +5.0%.
		_FormationFrontLevelLabel.text = string.Format("LV.{0}", curFormation.GetFrontLevel());
		_FormationFrontAddBonusLabel.text = string.Format ("+{0:F1}%", frontDtUnitFormation.ValueRise * 100.0f);
		_FormationFrontBonusLabel.text = string.Format ("+{0:F1}%", curFormation.GetFrontBonus () * 100.0f);
		_FormationFrontLevelupGoldLabel.text = curFormation.GetNeedFrontLevelupGold ().ToString ();

		_FormationBackLevelLabel.text = string.Format("LV.{0}", curFormation.GetBackLevel());
		_FormationBackAddBonusLabel.text = string.Format ("+{0:F1}%", backDtUnitFormation.ValueRise * 100.0f);
		_FormationBackBonusLabel.text = string.Format ("+{0:F1}%", curFormation.GetBackBonus () * 100.0f);
		_FormationBackLevelupGoldLabel.text = curFormation.GetNeedBackLevelupGold ().ToString ();
	}

	// handler event
	public void OnCardScrollChanged()
	{
		// Inverse of updateCardScrollBar: the value divided by the step, rounded to the nearest
		// unit. With 5 units a value of 0.6 gives 2.4, so index 2. The bar itself is not rewritten
		// here.
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();

		if (curUnitList == null || curUnitList.Count <= 1)
			return;

		float scrollStep = 1.0f / (curUnitList.Count-1);

		Log.Debug (LogModule.UIFormation, "UIFormationPanel::OnCardScrollChanged {0} {1} {2} {3}", _CardScrollBar.value, scrollStep, (_CardScrollBar.value/scrollStep), Mathf.RoundToInt(_CardScrollBar.value/scrollStep));
		_moveUnitCardIndex = Mathf.RoundToInt(_CardScrollBar.value / scrollStep);
		updateUnitCard ();
		updateCardScrollLabel ();
	}

	public void OnDragCallBack(UIActionDragInfo dragInfo)
	{
		// Called for each drag sample from a card or the card area. The first decisive sample
		// picks the mode; later samples only follow it.
		Vector3 dragVec = dragInfo.dragPos - dragInfo.dragStartPos;

		if (_dragType == eDragType.None) 
		{
			// Mostly horizontal motion means Card_Move. Equal |x| and |y| falls to the next test,
			// and zero motion picks nothing.
			if(Math.Abs(dragVec.y) < Math.Abs(dragVec.x))
				_dragType = eDragType.Card_Move;
			else if(dragVec.y < 0.0f && dragInfo.uiAction.gameObject != _CardNode)
			{
				// find unit
				Unit unit = null;
				for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
				{
					if(_unitCardHolderList[i].uiAction == dragInfo.uiAction)
					{
						unit = _unitCardHolderList [i].unit;
						break;
					}
				}

				// An empty card or a unit the formation refuses leaves the mode at None, so the
				// next sample is tested again.
				if(unit == null)
					return;

				Formation user_formation = World.Inst.GetUser().GetFormation();
				if(!user_formation.CheckRegisterFormationUnit(unit.GetDataID()))
					return;

				_dragType = eDragType.Card_Register;
				DTUnit dtUnit = DataManager.GetDTUnit(unit.GetDataID());
				_dragUnitDataId = unit.GetDataID();
				_DragCursor.SetActive(true);
				_DragCursor.GetComponent<UISprite>().spriteName = dtUnit.Icon;
			}
		}

		switch(_dragType)
		{
		case eDragType.Card_Move:
			rotateCard (dragVec);
			break;
		case eDragType.Card_Register:
			Vector3 cursorWVec = dragInfo.dragPos;
			// Screen pixels become 0..1 viewport coordinates, clamped to keep the cursor on
			// screen; z passes through as viewport depth for the UI camera.
			cursorWVec.x = Mathf.Clamp01(cursorWVec.x / Screen.width);
			cursorWVec.y = Mathf.Clamp01(cursorWVec.y / Screen.height);
			_DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(cursorWVec);
			break;
		}
	}

	public void OnDragCompleteCallBack(UIActionDragInfo dragInfo)
	{
		// Ends a carousel drag. In every mode, None included, drag state is then cleared and the
		// cards are redrawn back at rest.
		User user = World.Inst.GetUser ();
		switch (_dragType) 
		{
		case eDragType.Card_Move:
			{
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");
				List<Unit> curUnitList = user.GetUnitList ();

				// A leftover offset past half a step commits one more step within the list bounds;
				// e.g. -0.6 moves to the next unit, 0.4 stays.
				if(_accumulateLerpValue < -0.5f && _moveUnitCardIndex < curUnitList.Count - 1)
					_moveUnitCardIndex++;
				else if(0.5f < _accumulateLerpValue && 0 < _moveUnitCardIndex)
					_moveUnitCardIndex--;
				break;
			}
		case eDragType.Card_Register :
			{
				RaycastHit hit ;
				Camera cam = UICamera.mainCamera;
				Ray ray = cam.ScreenPointToRay(dragInfo.dragPos);
				// Only a hit on a slot holder registers the dragged unit; any other hit or a miss
				// only clears the drag.
				if(Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					for(int i=0; i<_formationUnitHolderList.Length; ++i)
					{
						if(_formationUnitHolderList[i].holder == hit.collider.gameObject)
						{
							Formation user_formation = user.GetFormation();
							user_formation.RequestRegisterFormationUnit(_dragUnitDataId, i);
							updateFormation();
							break;
						}
					}
				}

				break;
			}
		}

		// clear
		_DragCursor.SetActive (false);
		_lastDragPosX = 0.0f;
		_accumulateLerpValue = 0.0f;
		_dragType = eDragType.None;
		_dragUnitDataId = 0;

		updateUnitCard ();
		updateCardScrollBar ();
		updateCardScrollLabel ();
		Log.Debug (LogModule.UIFormation, "UIFormationPanel::OnDragCompleteCallBack complete");
	}

	public void OnDragUnitCallBack(UIActionDragInfo dragInfo)
	{
		// find formation unit
		Unit unit = null;
		for(int i=0; i<FORMATION_UNIT_COUNT; ++i)
		{
			if(_formationUnitHolderList[i].holder == dragInfo.uiAction.gameObject)
			{
				unit = _formationUnitHolderList [i].unit;
				// A slot with no unit sets -1 here, so the completion handler ignores this drag.
				_dragUnitFormationIndex = unit == null ? -1 : i;
				break;
			}
		}

		if(unit == null)
			return;

		DTUnit dtUnit = DataManager.GetDTUnit(unit.GetDataID());
		_dragUnitDataId = unit.GetDataID();
		_DragCursor.SetActive(true);
		_DragCursor.GetComponent<UISprite>().spriteName = dtUnit.Icon;

		Vector3 cursorWVec = dragInfo.dragPos;
		cursorWVec.x = Mathf.Clamp01(cursorWVec.x / Screen.width);
		cursorWVec.y = Mathf.Clamp01(cursorWVec.y / Screen.height);
		_DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(cursorWVec);
	}

	public void OnDragUnitCompleteCallBack(UIActionDragInfo dragInfo)
	{
		// Ends a slot drag. Releasing over any slot, the source slot included, registers the unit
		// there; releasing anywhere else registers data id 0 at the source slot.
		if (_dragUnitFormationIndex < 0)
			return;

		User user = World.Inst.GetUser ();
		Formation user_formation = user.GetFormation ();
		RaycastHit hit ;
		Camera cam = UICamera.mainCamera;
		Ray ray = cam.ScreenPointToRay(dragInfo.dragPos);

		bool moveSuccess = false;
		if(Physics.Raycast(ray, out hit, float.PositiveInfinity))
		{
			for(int i=0; i<_formationUnitHolderList.Length; ++i)
			{
				if(_formationUnitHolderList[i].holder == hit.collider.gameObject)
				{
					moveSuccess = true;
					user_formation.RequestRegisterFormationUnit(_dragUnitDataId, i);
					break;
				}
			}
		}

		if(!moveSuccess)
		{
			user_formation.RequestRegisterFormationUnit(0, _dragUnitFormationIndex);
		}

		// clear
		updateFormation ();
		_DragCursor.SetActive (false);
		_dragUnitDataId = 0;
		_dragUnitFormationIndex = -1;

		Log.Debug (LogModule.UIFormation, "UIFormationPanel::OnDragUnitCompleteCallBack complete");
	}

	private void rotateCard(Vector3 dragVec)
	{
		// Turns drag distance into a fractional card offset and poses the cards between rest
		// transforms. Only the change since the last sample is added, so the offset follows total
		// drag.
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();

		float dragGapX = dragVec.x - _lastDragPosX;
		// On the first sample the offset left by an earlier drag is dropped. A later sample
		// landing exactly on x 0 is also taken as a restart.
		if(_lastDragPosX == 0.0f)
			_accumulateLerpValue = 0.0f;
		_lastDragPosX = dragVec.x;

		float lerpValue = dragGapX / 100.0f;
		_accumulateLerpValue += lerpValue;

		// check
		if(_accumulateLerpValue < -0.5f && curUnitList.Count - 1 <= _moveUnitCardIndex)
			_accumulateLerpValue = -0.5f;
		else if(0.5f < _accumulateLerpValue && _moveUnitCardIndex <= 0)
			_accumulateLerpValue = 0.5f;

		Log.Debug (LogModule.UIFormation, "UIFormationPanel::rotateCard {0}", _accumulateLerpValue);
		// A whole step moves the center index one unit (a right drag goes back, a left drag goes
		// forward), drops the integer part and redraws, e.g. 1.3 becomes 0.3 with the index one
		// lower.
		if (1.0f <= Math.Abs (_accumulateLerpValue)) 
		{
			if(0.0f < _accumulateLerpValue)
			{
				_accumulateLerpValue -= (int)_accumulateLerpValue;
				_moveUnitCardIndex--;
			}
			else
			{
				_accumulateLerpValue += (int)(-_accumulateLerpValue);
				_moveUnitCardIndex++;
			}

			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");
			updateUnitCard ();
			updateCardScrollBar ();
			updateCardScrollLabel ();
		}

		// Positive offset: card i moves from its rest pose toward card i+1's. The last card has no
		// i+1, so it reuses the 3-to-4 segment at t+1, starting at pose 4 and extrapolating past
		// it; the unclamped calls allow this.
		if (0.0f < _accumulateLerpValue) 
		{
			for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
			{
				float t = _accumulateLerpValue;
				int index = i;
				if(index == UNIT_VISIBLE_CARD_COUNT-1)
				{
					index = UNIT_VISIBLE_CARD_COUNT-2;
					t += 1.0f;
				}

				Transform cardTran = _unitCardHolderList [i].holder.transform;
				cardTran.localPosition = Vector3.SlerpUnclamped (_initCardTranInfoList [index].localPos, _initCardTranInfoList [index+1].localPos, t);
				cardTran.localScale = Vector3.LerpUnclamped (_initCardTranInfoList [index].localScale, _initCardTranInfoList [index+1].localScale, t);
				cardTran.localRotation = Quaternion.SlerpUnclamped (_initCardTranInfoList [index].localRotation, _initCardTranInfoList [index+1].localRotation, t);
			}
		}
		else 
		{
			for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
			{
				// Zero or negative offset mirrors this toward card i-1, with card 0 extrapolating
				// along the 1-to-0 segment.
				float t = -_accumulateLerpValue;
				int index = i;
				if(index == 0)
				{
					index = 1;
					t += 1.0f;
				}

				Transform cardTran = _unitCardHolderList [i].holder.transform;
				cardTran.localPosition = Vector3.SlerpUnclamped (_initCardTranInfoList [index].localPos, _initCardTranInfoList [index-1].localPos, t);
				cardTran.localScale = Vector3.LerpUnclamped (_initCardTranInfoList [index].localScale, _initCardTranInfoList [index-1].localScale, t);
				cardTran.localRotation = Quaternion.SlerpUnclamped (_initCardTranInfoList [index].localRotation, _initCardTranInfoList [index-1].localRotation, t);
			}
		}
	}

	// Event
	public void OnClickFormationFrontLevelup()
	{
		User user = World.Inst.GetUser ();
		Formation user_formation = user.GetFormation ();

		// Gold is checked before the level cap, and only the first failing check shows its popup.
		// The labels are redrawn when a FormationLevelup UI event arrives, not here.
		if (user.Gold < user_formation.GetNeedFrontLevelupGold ()) 
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm (eConfirmType.Confirm, "txt_lackfund");
			return;
		}

		if (user_formation.GetLimitFormationLevel () <= user_formation.GetFrontLevel ()) {
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm (eConfirmType.Confirm, "txt_lackAccountLevel");
			return;
		}

		user_formation.RequestLevelupFront ();
	}

	public void OnClickFormationBackLevelup()
	{
		User user = World.Inst.GetUser ();
		Formation user_formation = user.GetFormation ();

		// Same checks as the front level-up, applied to the back level and its cost.
		if (user.Gold < user_formation.GetNeedBackLevelupGold ()) 
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm (eConfirmType.Confirm, "txt_lackfund");
			return;
		}

		if(user_formation.GetLimitFormationLevel() <= user_formation.GetBackLevel())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm (eConfirmType.Confirm, "txt_lackAccountLevel");
			return;
		}

		user_formation.RequestLevelupBack ();
	}

	public void OnHoldUnit(UIAction uiAction)
	{
		// unit
		int selectUnitIndex = -1;
		for(int i=0; i<UNIT_VISIBLE_CARD_COUNT; ++i)
		{
			if(_unitCardHolderList[i].uiAction == uiAction)
			{
				selectUnitIndex = i;
				break;
			}
		}
		if(selectUnitIndex == -1)
			return;

		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(_unitCardHolderList[selectUnitIndex].unit.GetDataID());
	}

	public void OnHoldFormationUnit(UIAction uiAction)
	{
		// A long press on a slot opens the same popup for that slot's unit; an empty slot does
		// nothing.
		Unit unit = null;
		for(int i=0; i<FORMATION_UNIT_COUNT; ++i)
		{
			if(_formationUnitHolderList[i].holder == uiAction.gameObject)
			{
				unit = _formationUnitHolderList[i].unit;
				break;
			}
		}

		if(unit == null)
			return;

		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(unit.GetDataID());
	}

	public void OnClickTip()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIHelpHeroPanel>();
	}

	public void OnClickUnitUpgrade()
	{
		User user = World.Inst.GetUser ();
		List<Unit> curUnitList = user.GetUnitList ();
		// The unit is read straight from the list at the center index, not from the card holder.
		_UIUnitUpgradePopUp.Show (curUnitList [_moveUnitCardIndex]);
	}

	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		// Only FormationLevelup is handled: it redraws slots and levels and plays the upgrade
		// sound.
		switch(uiEvent.cmd)
		{
		case UIEventCmd.FormationLevelup:
			updateFormation();
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearUpgraded");
			break;
		}
	}

	public void UpdateContents()
	{
		// Redraws cards and formation without touching the scroll bar or drag state.
		updateUnitCard ();
		updateFormation ();
	}

	public void OnClickBack()
	{
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.ShowMainHomePanel ();
	}

	public override bool ProcessEscapeEvent()
	{
		// Escape first hides the upgrade popup if it is shown, otherwise returns home, and it
		// always reports the event as handled.
		if (_UIUnitUpgradePopUp.gameObject.activeSelf) 
		{
			_UIUnitUpgradePopUp.OnClickHide ();
			return true;
		}

		OnClickBack ();
		return true;
	}
}
