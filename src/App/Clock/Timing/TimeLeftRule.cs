/*
 * A time control with a one-second increment and no default remaining time. It grades the time
 * used on the current move against RemainingTime, and the node stores only RemainingTime.
 */
using App.Clock.Timing;
using Common.Support.Formats;

namespace App.Clock.Timing
{
	class TimeLeftRule : ITimeControl, INodeSlot
	{
		const int RemainingTimeKey = 1;

		public TimeLeftRule() { }
        
		public System.TimeSpan RemainingTime { get; set; }

		public System.TimeSpan IncrementTime
		{
			get { return new System.TimeSpan(0, 0, 1); }
		}

		public bool IsTimed
		{
			get { return true; }
		}

		public TimeControlKind GetControlKind(System.TimeSpan timeUsed, System.TimeSpan totalUsed)
		{
	        var leftSeconds = (RemainingTime - timeUsed).TotalSeconds;
            if (leftSeconds < -0.5)
                return TimeControlKind.Delay;

            // With RemainingTime left at zero, a used time within half a second divides by zero. 0
            // s gives NaN and returns None; 0.3 s gives negative infinity and returns Increment.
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
			return new DictionaryNode { { RemainingTimeKey, NodeConverter.ToNode(this.RemainingTime) } };
		}

		public void SetNode(IPersistable node)
		{
			var dic = NodeConverter.Cast<DictionaryNode>(node);
			this.RemainingTime = NodeConverter.GetTimeSpan(dic[RemainingTimeKey]);
		}
	}

}
