// Stand-in for the ad network's reward video: no ad service is reached; a video is always loaded and each
// one played is reported as watched to the end.
using System;

public static class RewardVideo
{
	//---------------------------
	public static bool IsReady()
	{
		return true;
	}
	//---------------------------
	public static void Show( Action<bool> onFinished )
	{
		onFinished( true );
	}
}
