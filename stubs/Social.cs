// Stand-in for the platform leaderboard and its sign-in (the engine's Social API): no service is reached;
// each reported score is kept on a local board and the report succeeds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		// Board id to the last score reported on it.
		public static readonly Dictionary<string, long> localBoard = new Dictionary<string, long>();

		//---------------------------
		public static void ReportScore( long score, string board, Action<bool> callback )
		{
			localBoard[board] = score;
			callback( true );
		}
	}
}
