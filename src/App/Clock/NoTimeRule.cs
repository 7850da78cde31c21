/*
 * A time control that never reports a timeout: remaining and increment times are zero, setting the
 * remaining time is ignored, and it saves as an empty node.
 */
using System;
using Common.Support.Formats;

namespace App.Clock
{
	class NoTimeRule : ITimeControl, INodeSlot
	{
		public TimeSpan RemainingTime
		{
			get { return default(TimeSpan); }
			set { }
		}
        
		public TimeSpan IncrementTime
		{
			get { return new TimeSpan(); }
		}

		public bool IsTimed
		{
			get { return false; }
		}

		public TimeControlKind GetControlKind(TimeSpan timeUsed, TimeSpan totalUsed)
		{
			return TimeControlKind.None;
		}

		public IPersistable GetNode()
		{
            return new EmptyNode();
        }

		public void SetNode(IPersistable node)
		{
		}
	}
}
