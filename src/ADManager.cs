/*
 * Counts the reward videos that have paid out and when the next may play. A reward is paid only
 * when the video finishes; then the step advances, the cooldown starts and the main panel
 * refreshes.
 */
using System;
using UnityEngine;

// Reward videos: one step a video, each step's reward from DTADReward, then a cooldown.
public class ADManager : SBehaviourSingleton<ADManager>
{
	public const float REWARD_VIDEO_COOLTIME = 300f;

	public int RewardStepValue;			// steps taken
	private float _nextPlayTime;

	//---------------------------
	public bool CanPlayRewardVideo()
	{
		// The next step is RewardStepValue + 1, so after two videos a step 3 row must exist. This
		// check does not look at the cooldown.
		return null != DataManager.GetDTADReward( RewardStepValue + 1 ) && RewardVideo.IsReady();
	}
	//---------------------------
	// whole seconds of cooldown left
	public int GetPlayRewardVideoLeftTime()
	{
		// 12.2 seconds left gives 13. Max keeps the result at 0 before the first video and after
		// the cooldown ends.
		return Math.Max( 0, (int)Math.Ceiling( _nextPlayTime - Time.unscaledTime ) );
	}
	//---------------------------
	public void PlayRewardVideo()
	{
		RewardVideo.Show( ( finished ) =>
		{
			if( false == finished )
			{
				return;
			}
			DTADReward dtReward = DataManager.GetDTADReward( RewardStepValue + 1 );
			User user = World.Inst.GetUser();
			if( eADRewardType.Gold == dtReward.RewardType )
			{
				user.Gold += dtReward.RewardValue;
			}
			else
			{
				user.Lua += dtReward.RewardValue;
			}
			RewardStepValue++;
			_nextPlayTime = Time.unscaledTime + REWARD_VIDEO_COOLTIME;
			SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
		} );
	}
}
