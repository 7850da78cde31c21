/*
 * Keeps the time each side has used and asks that side's time control what it means.
 * ClockStateRegistry builds a control for a limit, and SetClock installs one per colour. Start
 * begins a turn for a colour. Each Tick while running adds the time since the previous tick to the
 * active side's total and returns its control's verdict on the turn and total time. GetNode and
 * SetNode save and restore this state.
 */
using System;
using App.Clock.Timing;
using App.Events;
using Common.Support.Formats;

namespace App.Clock
{
	/// <summary>
	/// GetNode and SetNode pass Instance.Save and Instance.Restore to persist the per-colour
	/// controls through this registry.
	/// </summary>
	class ClockStateRegistry : TypeRegistry<LimitType, ITimeControl>
	{
		public ClockStateRegistry()
		{
			Register<TimeLeftRule>(LimitType.Depth);
			Register<IncrementTimeRule>(LimitType.Time);
			Register<NoTimeRule>(LimitType.Nodes);
		}

		public static readonly ClockStateRegistry Instance = new ClockStateRegistry();
	}

    class ChessClock : INodeSlot
	{
		/// <summary>
		/// Keys of the saved dictionary; a changed value would no longer match earlier saves.
		/// </summary>
		const int ColorKey = 1;
		const int RunningKey = 2;
		const int TickKey = 3;
		const int TurnStartKey = 4;
		const int TimesKey = 5;
		const int ControlsKey = 6;

		PlayerColor activeColor;
		bool running;
        DateTime lastTick;
        DateTime turnStart;
        PlayerClocks times;
		/// <summary>
		/// Indexed by (int)PlayerColor; an entry stays null until SetClock or SetNode fills it.
		/// </summary>
		ITimeControl[] controls;

		public ChessClock()
		{
			activeColor = PlayerColor.Black;
			controls = new ITimeControl[2];
            times = default(PlayerClocks);
		}

		public void SetClock(PlayerColor color, LimitType selection, TimeSpan interval)
		{
			// Replaces any earlier control of that colour and gives the new one interval as its
			// allowance.
			var control = controls[(int)color] = ClockStateRegistry.Instance.Create(selection);
			control.RemainingTime = interval;
		}

		public TimeSpan ActiveTimeUsed
		{
			get { return times[activeColor]; }
		}

		public PlayerColor ActiveColor
		{
			get { return activeColor; }
		}

		public TimeSpan GetTimeLeft(PlayerColor color)
		{
			return controls[(int)color].RemainingTime;
		}

		/// <summary>
		/// The whole time of a colour's Blitz control (LimitType.Time), counted down on its clock;
		/// zero for the computer's time per move, no time control or none set.
		/// </summary>
		public TimeSpan GetBlitzTime(PlayerColor color)
		{
			return controls[(int)color] is IncrementTimeRule ? GetTimeLeft(color) : TimeSpan.Zero;
		}

		public void Start(PlayerColor color)
		{
		    // Both stamps are taken at the same instant, so the first Tick charges only time since
		    // Start.
		    lastTick = turnStart = DateTime.Now;
			activeColor = color;
			running = true;
		}

		public bool IsRunning
		{
			get { return running; }
		}

		public void Stop()
		{
			running = false;
		}

		public PlayerClocks Times
		{
			get { return times; }
			set { times = value; }
		}

		public void Reset()
		{
		    running = false;
            // Only the used times go back; controls and the active colour stay as set.
            times.Reset();
		}

        public TimeSpan this[PlayerColor color] { get { return times[color]; } }

        public TimeControlKind Tick()
		{
			if (running)
			{
			    var now = DateTime.Now;
				// With lastTick 2 s ago and turnStart 7 s ago, the active side is charged 2 s and
				// its control is asked about a 7 s turn.
				times[activeColor] += now - lastTick;
                lastTick = now;
				return GetStatus(activeColor, now - turnStart);
			}
			else
			{
                // A stopped clock charges nothing and reports as if the turn had just begun.
                return GetStatus(activeColor, new TimeSpan());
			}
		}

		public TimeControlKind GetStatus(PlayerColor color, TimeSpan timeTaken)
		{
			// The verdict comes from the active side's control: None when it has none or it is
			// untimed.
			if (controls[(int)activeColor] == null || !controls[(int)activeColor].IsTimed)
				return TimeControlKind.None;

            return controls[(int)activeColor].GetControlKind(timeTaken, times[activeColor]);
		}

		/// <summary>
		/// lastTick is not saved; SetNode restarts the turn and the tick at now, so time spent
		/// while saved is charged to nobody.
		/// </summary>
		public IPersistable GetNode()
		{
            return new DictionaryNode
                   {
                       {ColorKey, NodeConverter.ToNode((int) this.activeColor)},
                       {RunningKey, NodeConverter.ToNode(this.running)},
                       {TurnStartKey, NodeConverter.ToNode(this.turnStart)},
                       {TimesKey, NodeConverter.ToNode(this.times)},
                       {ControlsKey, NodeConverter.ToNode(controls, ClockStateRegistry.Instance.Save)},
                   };
		}

		public void SetNode(IPersistable node)
		{
            var values = NodeConverter.Cast<DictionaryNode>(node);
            this.activeColor = (PlayerColor)NodeConverter.GetInt(values[ColorKey]);
            this.running = NodeConverter.GetBool(values[RunningKey]);
		    this.turnStart = NodeConverter.GetDateTime(values[TurnStartKey]);
            this.times = NodeConverter.ReadObject<PlayerClocks>(values[TimesKey]);
            NodeConverter.FillArray(controls, values[ControlsKey], ClockStateRegistry.Instance.Restore);
            if (this.running)
                this.lastTick = this.turnStart = DateTime.Now;
		}
	}
}
