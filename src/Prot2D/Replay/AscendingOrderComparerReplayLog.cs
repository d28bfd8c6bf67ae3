/*
 * Orders short replay logs by expire time, earliest first, and treats equal expire times as equal.
 */
using System.Collections.Generic;

namespace Prot2D.Replay{
	public class AscendingOrderComparerReplayLog : IComparer<IShortReplayLog> {
		public int Compare(IShortReplayLog x, IShortReplayLog y) {
			if (x.getExpireTime() < y.getExpireTime())
				return -1;
			else if (x.getExpireTime() == y.getExpireTime())
				return 0;
			else
				return 1;
		}
	}	
}
