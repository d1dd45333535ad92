/*
 * Recovers stamina either by using an owned stamina potion or by buying one with gold and using
 * it. Open finds the potion item id and the gold shop entry in the data tables. CheckPotion and
 * CheckGold toggle the not-enough warnings and also gate the two click handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStaminaRecoverPanel : UIBasePanel 
{
	public GameObject _NotEnoughPotionObj;  
	public GameObject _NotEnoughGoldObj;  
	public UILabel _StaminaGoldCost;

	/// <summary>
	/// Stamina potion item id; when several items have that type, the last one enumerated is kept.
	/// </summary>
	private int potionID;
	private int potionGoodsID;
	private int goldCost;

	public override void Open()
	{
		Dictionary<int, DTItem> itemList = DataManager.GetDTItemList ();
		foreach (var pair in itemList) 
		{
			eItemType type = pair.Value.ItemType;
			if (type != eItemType.StaminaPotion)
				continue;

			potionID = pair.Value.ID;
		}

		CheckPotion ();
		CheckGold ();

		_StaminaGoldCost.text = goldCost.ToString ();
	}

	public override void Close() 
	{
	}

	private bool CheckPotion()
	{
		User user = World.Inst.GetUser ();
		Item curPotion = user.GetItem (potionID);
		if(curPotion == null || curPotion.GetCount() <= 0)
		{
			_NotEnoughPotionObj.SetActive (true);
			return false;
		}

		_NotEnoughPotionObj.SetActive (false);
		return true;
	}

	private bool CheckGold()
	{
		User user = World.Inst.GetUser ();
		Dictionary<int, DTGoods> goodsList = DataManager.GetDTGoodsList ();

		foreach(var pair in goodsList)
		{
			eGoodsType type = pair.Value.GoodsType;
			if (type != eGoodsType.Potion)
				continue;

			if(pair.Value.RewardItemList.Length > 0)
			{
				DTItem dtItem = DataManager.GetDTItem(pair.Value.RewardItemList[0]);
				if(dtItem != null && dtItem.ItemType == eItemType.StaminaPotion)
				{
					goldCost = pair.Value.CostGold;
					potionGoodsID = pair.Value.ID;
				}
			}
		}

		if(goldCost == 0 || goldCost > user.Gold)
		{
			_NotEnoughGoldObj.SetActive (true);
			return false;
		}

		_NotEnoughGoldObj.SetActive (false);
		return true;
	}
	
	// click event
	public void OnClickStaminaRecoverByPotion() 
	{
		if (!CheckPotion())
			return;

		User user = World.Inst.GetUser ();
		user.RequestUseItem (potionID);
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo ();

		OnClickStaminaRecoverClose ();
	}

	public void OnClickStaminaRecoverByGold() 
	{
		if (!CheckGold ())
			return;

		// Buys one potion, then uses it right away, so this path ends like the potion path.
		User user = World.Inst.GetUser ();
		user.RequestBuyGoods (potionGoodsID, 1);
		user.RequestUseItem (potionID);
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo ();

		OnClickStaminaRecoverClose ();
	}

	public void OnClickStaminaRecoverClose() 
	{
		OnClickCloseBtn ();
	}
}
