// Stand-in for the Spine runtime: a skeleton keeps the animation set on each track; nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		public string animationName;
		public bool loop;
	}

	public class AnimationState
	{
		private Dictionary<int, TrackEntry> _trackDic = new Dictionary<int, TrackEntry>();

		//---------------------------
		public TrackEntry SetAnimation( int trackIndex, string animationName, bool loop )
		{
			TrackEntry entry = new TrackEntry { animationName = animationName, loop = loop };
			_trackDic[trackIndex] = entry;
			return entry;
		}
		//---------------------------
		public TrackEntry GetCurrent( int trackIndex )
		{
			TrackEntry entry;
			_trackDic.TryGetValue( trackIndex, out entry );
			return entry;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		private AnimationState _state;

		// Made on first use, so each copy of a model has its own.
		public AnimationState state
		{
			get
			{
				if( null == _state )
				{
					_state = new AnimationState();
				}
				return _state;
			}
		}
	}
}
