/*
 * A time control with a stored remaining time, ten minutes by default, and a fixed 30-second
 * increment. GetControlKind grades accumulated time against the remaining time, and the node
 * stores only RemainingTime.
 */
using App.Clock.Timing;
using Common.Support.Formats;

namespace App.Clock.Timing
{
	class IncrementTimeRule : ITimeControl, INodeSlot
	{
		const int RemainingTimeKey = 1;

		public IncrementTimeRule()
		{
			RemainingTime = new System.TimeSpan(0, 10, 0);
		}
        
		public System.TimeSpan RemainingTime { get; set; }

		public System.TimeSpan IncrementTime
		{
			get { return new System.TimeSpan(0, 0, 30); }
		}

		public bool IsTimed
		{
			get { return true; }
		}

		public TimeControlKind GetControlKind(System.TimeSpan timeUsed, System.TimeSpan totalUsed)
		{
	        // Measured against totalUsed, the clock's accumulated time for the player, rather than
	        // timeUsed.
	        var leftSeconds = (RemainingTime - totalUsed).TotalSeconds;
            // Overrunning by more than half a second gives Delay; otherwise the fraction left
            // picks the kind. With 600 s and 480 s used, the fraction left is 0.2, which is not
            // below 0.2 but is below 0.3, so the result is PerMove.
            if (leftSeconds < -0.5)
                return TimeControlKind.Delay;

            var percentage = leftSeconds / RemainingTime.TotalSeconds;
            if (percentage < 0.1)
                return TimeControlKind.Increment;

            if (percentage < 0.2)
                return TimeControlKind.PerGame;

            if (percentage < 0.3)
                return TimeControlKind.PerMove;

            return TimeControlKind.None;
		}

		public IPersistable GetNode()
		{
			return new DictionaryNode { { RemainingTimeKey, NodeConverter.ToNode(RemainingTime) } };
		}

		public void SetNode(IPersistable node)
		{
			var dic = NodeConverter.Cast<DictionaryNode>(node);
			this.RemainingTime = NodeConverter.GetTimeSpan(dic[RemainingTimeKey]);
		}

	}
}
