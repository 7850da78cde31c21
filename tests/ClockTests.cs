/*
 * Checks ChessClock and Match timing with real sleeps rather than a fake time source, so each
 * timed assertion keeps a margin below the time slept. The ChessClock tests cover how elapsed time
 * is charged on Tick, which time rule each LimitType selects, how each rule turns time into a
 * TimeControlKind, and a save and reload through NodeStreamSerializer. The Match tests start a
 * checkers match over a still game and recording fakes, call HandleClockExpired directly, and
 * compare the strings the view and the players recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using App.Clock;
using App.Clock.Timing;
using App.Events;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    public class ClockTests
    {
        /// <summary>
        /// Gives both sides the same limit type and allowance, so a test that starts either side
        /// has it judged by the same rule.
        /// </summary>
        private static ChessClock Clock(LimitType limit, TimeSpan allowance)
        {
            var clock = new ChessClock();
            clock.SetClock(PlayerColor.Black, limit, allowance);
            clock.SetClock(PlayerColor.White, limit, allowance);
            return clock;
        }

        /// <summary>
        /// Builds a per-side record of time already used; tests assign it to Times to put a side
        /// deep into its allowance without sleeping.
        /// </summary>
        private static PlayerClocks Used(TimeSpan black, TimeSpan white)
        {
            var used = default(PlayerClocks);
            used[PlayerColor.Black] = black;
            used[PlayerColor.White] = white;
            return used;
        }

        [Fact]
        public void TimeUsedIsChargedToTheSideToMoveOnly()
        {
            var clock = Clock(LimitType.Time, TimeSpan.FromMinutes(10));

            clock.Start(PlayerColor.White);
            Thread.Sleep(60);
            clock.Tick();
            TimeSpan white = clock[PlayerColor.White];

            // The time is read after Tick; the 50 ms floor leaves 10 ms below the 60 ms slept to
            // absorb coarse timer resolution.
            Assert.True(white >= TimeSpan.FromMilliseconds(50), white.ToString());
            Assert.Equal(TimeSpan.Zero, clock[PlayerColor.Black]);

            // Starting Black switches the running side, and White's figure must then stay exactly
            // as it was read.
            clock.Start(PlayerColor.Black);
            Thread.Sleep(60);
            clock.Tick();
            clock.Stop();
            // The sleep and Tick after Stop check that a stopped clock charges no one;
            // ActiveTimeUsed must still report Black, the side started last.
            Thread.Sleep(20);
            clock.Tick();

            Assert.True(clock[PlayerColor.Black] >= TimeSpan.FromMilliseconds(50));
            Assert.True(clock[PlayerColor.Black] < TimeSpan.FromMilliseconds(1000));
            Assert.Equal(white, clock[PlayerColor.White]);
            Assert.Equal(clock[PlayerColor.Black], clock.ActiveTimeUsed);
        }

        /// <summary>
        /// These pairings are the ones the other tests rely on when they pick a LimitType to get a
        /// particular rule.
        /// </summary>
        [Fact]
        public void LimitTypesChooseTheirTimeRules()
        {
            Assert.IsType<TimeLeftRule>(ClockStateRegistry.Instance.Create(LimitType.Depth));
            Assert.IsType<IncrementTimeRule>(ClockStateRegistry.Instance.Create(LimitType.Time));
            Assert.IsType<NoTimeRule>(ClockStateRegistry.Instance.Create(LimitType.Nodes));
        }

        /// <summary>
        /// With a 10 s allowance the kinds rise with the length of the turn; the 10.4 s and 10.6 s
        /// cases bracket the point just past the allowance where Increment gives way to Delay.
        /// </summary>
        [Theory]
        [InlineData(6.0, (int)TimeControlKind.None)]
        [InlineData(7.5, (int)TimeControlKind.PerMove)]
        [InlineData(8.5, (int)TimeControlKind.PerGame)]
        [InlineData(9.5, (int)TimeControlKind.Increment)]
        [InlineData(10.4, (int)TimeControlKind.Increment)]
        [InlineData(10.6, (int)TimeControlKind.Delay)]
        public void TimeLeftRuleJudgesTheTimeOfTheTurn(double turnSeconds, int expected)
        {
            var clock = Clock(LimitType.Depth, TimeSpan.FromSeconds(10));
            // The side's whole time used does not count under this rule, only the turn's.
            clock.Times = Used(TimeSpan.FromHours(1), TimeSpan.Zero);
            clock.Start(PlayerColor.Black);

            Assert.Equal((TimeControlKind)expected, clock.GetStatus(PlayerColor.Black, TimeSpan.FromSeconds(turnSeconds)));
        }

        /// <summary>
        /// Against a 600 s allowance the used times leave 240, 150, 90 and 30 s and finally 1 s
        /// over, giving None, PerMove, PerGame, Increment and Delay; the turn time passed is zero,
        /// so only the side's total counts.
        /// </summary>
        [Theory]
        [InlineData(360, (int)TimeControlKind.None)]
        [InlineData(450, (int)TimeControlKind.PerMove)]
        [InlineData(510, (int)TimeControlKind.PerGame)]
        [InlineData(570, (int)TimeControlKind.Increment)]
        [InlineData(601, (int)TimeControlKind.Delay)]
        public void IncrementTimeRuleJudgesTheWholeTimeOfTheSide(int usedSeconds, int expected)
        {
            var clock = Clock(LimitType.Time, TimeSpan.FromMinutes(10));
            clock.Times = Used(TimeSpan.FromSeconds(usedSeconds), TimeSpan.Zero);

            clock.Start(PlayerColor.Black);
            Assert.Equal((TimeControlKind)expected, clock.GetStatus(PlayerColor.Black, TimeSpan.Zero));

            // The other side's time is its own: White has used nothing.
            clock.Start(PlayerColor.White);
            Assert.Equal(TimeControlKind.None, clock.GetStatus(PlayerColor.White, TimeSpan.Zero));
        }

        [Fact]
        public void NoTimeRuleNeverRunsOut()
        {
            // Even five hours used against a one-second allowance must give None from both
            // GetStatus and Tick, and the rule reports zero time left.
            var clock = Clock(LimitType.Nodes, TimeSpan.FromSeconds(1));
            clock.Times = Used(TimeSpan.FromHours(5), TimeSpan.FromHours(5));
            clock.Start(PlayerColor.Black);

            Assert.Equal(TimeControlKind.None, clock.GetStatus(PlayerColor.Black, TimeSpan.FromHours(1)));
            Assert.Equal(TimeControlKind.None, clock.Tick());
            Assert.Equal(TimeSpan.Zero, clock.GetTimeLeft(PlayerColor.Black));
        }

        [Fact]
        public void ClockIsSavedAndRestoredWithItsRules()
        {
            var clock = new ChessClock();
            // The sides get different rules so the reload has to bring back each side's own rule,
            // not one shared setting.
            clock.SetClock(PlayerColor.Black, LimitType.Depth, TimeSpan.FromSeconds(5));
            clock.SetClock(PlayerColor.White, LimitType.Time, TimeSpan.FromMinutes(3));
            clock.Times = Used(TimeSpan.FromSeconds(12), TimeSpan.FromSeconds(170));
            clock.Start(PlayerColor.White);

            var stream = new MemoryStream();
            // The node is written to a memory stream and read back from a copy of its bytes, so
            // the second clock sees only what was serialized.
            clock.GetNode().Save(new NodeStreamSerializer(stream));
            var read = new ChessClock();
            read.SetNode(new NodeStreamSerializer(new MemoryStream(stream.ToArray())).Exit());

            Assert.True(read.IsRunning);
            Assert.Equal(PlayerColor.White, read.ActiveColor);
            Assert.Equal(TimeSpan.FromSeconds(12), read[PlayerColor.Black]);
            // GetTimeLeft reports the allowance set for the side, not what remains of it: Black
            // has used 12 s yet reports 5 s, and White reports 3 min with 170 s used.
            Assert.Equal(TimeSpan.FromSeconds(5), read.GetTimeLeft(PlayerColor.Black));
            Assert.Equal(TimeSpan.FromMinutes(3), read.GetTimeLeft(PlayerColor.White));
            // White has 10 s of 180 s left: its per-game rule came back with it.
            Assert.Equal(TimeControlKind.Increment, read.GetStatus(PlayerColor.White, TimeSpan.Zero));
        }

        [Theory]
        [InlineData((int)LimitType.Depth)]
        [InlineData((int)LimitType.Time)]
        public void MatchEndsTheGameWhenTheSideToMoveRunsOutOfTime(int limit)
        {
            var view = new RecordingView();
            Match match = StartedMatch((LimitType)limit, TimeSpan.FromMilliseconds(50), view);

            // 800 ms is far past the 50 ms allowance under either rule: under Depth the turn alone
            // exceeds it, under Time the side's whole use does, so both cases report Delay.
            Thread.Sleep(800);
            match.HandleClockExpired();

            // The timeout comes first, then the end with Timeout and Resigned; each
            // RecordingPlayer is a view as well and must receive both.
            Assert.Equal(new[] { "timeout Black Delay", "end Timeout Resigned" }, view.Calls);
            foreach (RecordingPlayer player in Players(match))
            {
                Assert.Contains("timeout Black Delay", player.Calls);
                Assert.Contains("end Timeout Resigned", player.Calls);
            }
            Assert.False(match.IsWaiting);

            // The clock has stopped: later ticks report nothing more.
            match.HandleClockExpired();
            Assert.Equal(2, view.Calls.Count);
        }

        [Fact]
        public void UntimedMatchGoesOn()
        {
            var view = new RecordingView();
            Match match = StartedMatch(LimitType.Nodes, TimeSpan.FromMilliseconds(50), view);

            Thread.Sleep(100);
            // Under Nodes the timeout is still reported on each expiry check, with kind None, and
            // the match keeps waiting for Black's move.
            match.HandleClockExpired();

            Assert.Equal(new[] { "timeout Black None" }, view.Calls);
            Assert.True(match.IsWaiting);
        }

        [Fact]
        public void MatchIsSavedAndRestoredWithItsClock()
        {
            Match match = StartedMatch(LimitType.Time, TimeSpan.FromMinutes(5), new RecordingView());
            Thread.Sleep(30);
            // After 30 ms of a 5 min allowance the expiry check reports None for Black, and the
            // match is then saved while its clock runs.
            match.HandleClockExpired();

            var stream = new MemoryStream();
            match.GetNode().Save(new NodeStreamSerializer(stream));
            // The reloaded match is built with new factories rather than sharing the first
            // match's.
            var read = new Match(new PlayerFactory(), new GameFactory());
            read.SetNode(new NodeStreamSerializer(new MemoryStream(stream.ToArray())).Exit());

            Assert.True(read.Equals(match));
            Assert.Equal(PlayerType.Human, read.GetController(PlayerColor.White));
            Assert.True(read.IsWaiting);
            // The restored clock runs on for Black under the same per-game rule.
            var view = new RecordingView();
            read.AddObserver(view);
            read.HandleClockExpired();
            Assert.Equal(new[] { "timeout Black None" }, view.Calls);
        }

        /// <summary>
        /// Starts a match waiting on Black, with both sides human, the same limit and allowance,
        /// and the view registered; the view's calls are cleared so a test sees only what follows.
        /// </summary>
        private static Match StartedMatch(LimitType limit, TimeSpan allowance, RecordingView view)
        {
            var match = new Match(new PlayerFactory(), new GameFactory());
            match.StartGame(RuleType.Checkers);
            match.SetController(PlayerColor.Black, PlayerType.Human);
            match.SetController(PlayerColor.White, PlayerType.Human);
            match.SetLimit(PlayerColor.Black, limit, allowance);
            match.SetLimit(PlayerColor.White, limit, allowance);
            match.AddObserver(view);
            // Restart asks Black for a move; the player starts its clock as a board player does.
            match.Restart();
            view.Calls.Clear();
            Assert.True(match.IsWaiting);
            return match;
        }

        /// <summary>
        /// The casts hold because PlayerFactory hands out a RecordingPlayer for every player type,
        /// Human included.
        /// </summary>
        private static RecordingPlayer[] Players(Match match)
        {
            return new[] { (RecordingPlayer)match.GetPlayer(PlayerColor.Black), (RecordingPlayer)match.GetPlayer(PlayerColor.White) };
        }

        /// <summary>
        /// Records only timeouts and game ends, as short strings of their arguments; ApplyMove and
        /// UndoMove run their completion callback at once, and the other members do nothing.
        /// </summary>
        private class RecordingView : IGameView
        {
            public readonly List<string> Calls = new List<string>();

            public void ReportTimeout(PlayerColor color, TimeSpan time, TimeControlKind kind) { Calls.Add("timeout " + color + " " + kind); }
            public void EndGame(GameState state, GameEndType endType, int moveNumber, PlayerClocks clocks) { Calls.Add("end " + state.Status + " " + endType); }
            public void ReportDrawDeclined(PlayerColor color) { }
            public void SetupBoard(Square size, bool rotated, BoardShift shift, PlayerColor color) { }
            public void SetTurn(PlayerColor color, int moveNumber) { }
            public void ApplyMove(ActionSequence move, TimeSpan time, PlayerClocks clocks, CompletionCallback completed) { completed(); }
            public void UndoMove(ActionSequence move, CompletionCallback completed) { completed(); }
            public void ClearBoard() { }
            public void SetTimers(PlayerClocks clocks) { }
            public void LoadHistory(ActionSequence[] history) { }
        }

        private class RecordingPlayer : RecordingView, IComputerPlayer
        {
            private PlayerColor color;

            public PlayerColor Color { get { return color; } set { color = value; } }
            public bool IsThinking { get { return false; } }
            /// <summary>
            /// Computing a move only starts the move timer and never answers, so the match stays
            /// waiting on this side.
            /// </summary>
            public void ComputeMove(MoveList moves, PlayerClocks clocks, int moveNumber, IMoveTimeLog timeLog) { timeLog.StartClock(); }
            public void SetDrawAcceptor(IDrawResponder responder) { }
            public void SetLimit(LimitType limit, TimeSpan time) { }
            public IPersistable GetNode() { return new DictionaryNode(); }
            public void SetNode(IPersistable node) { }
        }

        private class PlayerFactory : IComputerPlayerFactory
        {
            /// <summary>
            /// Ignores the rules and the player type: every seat gets a RecordingPlayer of the
            /// requested color.
            /// </summary>
            public IComputerPlayer CreatePlayer(RuleType rules, PlayerType playerType, PlayerColor color) { return new RecordingPlayer { Color = color }; }
            public void ReleasePlayer(IComputerPlayer player) { }
        }

        private class GameFactory : IGameFactory
        {
            /// <summary>
            /// Every rule type gets a StillGame, whose position and state never change.
            /// </summary>
            public IGame CreateGame(RuleType rules) { return new StillGame(); }
        }

        /// <summary>
        /// A game that never changes: Black to move, the game going on.
        /// </summary>
        private class StillGame : IGame
        {
            public int TotalMoves { get { return 1; } }
            public bool HasHistory { get { return false; } }
            public ActionSequence[] History { get { return new ActionSequence[0]; } }
            public void ClearHistory() { }
            public GameSnapshot Snapshot { get { return new GameSnapshot { Size = new Square(8, 8), Position = new BoardShift(), Color = PlayerColor.Black, State = State }; } }
            public int MoveNumber { get { return 0; } }
            public void Shift(BoardShift shift, PlayerColor player) { }
            public void CheckPosition(BoardShift shift, PlayerColor player) { }
            public ActionSequence TakeBackMove() { return new ActionSequence(); }
            public PlayerColor CurrentPlayer { get { return PlayerColor.Black; } }
            public GameState State { get { return new GameState(MoveStatus.Illegal, null); } }
            public GameState ApplyMoveTime(int index, TimeSpan elapsed) { return State; }
            public MoveList Moves { get { return new MoveList(PlayerColor.Black, 1); } }
            public IPersistable GetNode() { return new DictionaryNode(); }
            public void SetNode(IPersistable node) { }
        }
    }
}
