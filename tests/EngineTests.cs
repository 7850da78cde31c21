/*
 * Tests the checkers engine in real time through an EngineCatalog whose dispatcher is a queue
 * owned by the test. Whatever the engine dispatches waits in that queue until the test calls
 * RunUntil. RunUntil runs callbacks on the test's thread until a condition holds or a timeout
 * passes, so answers land only at points the test chooses. The tests check the move played, a
 * hint, keeping a time budget, and that an undo discards an answer still on its way.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using App.Clock;
using App.Events;
using Xunit;

// The engine's tests measure time, and Mono's forms keep one message queue a thread: the tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    public class EngineTests
    {
        // White to move: c5 takes the king on d4 for nothing; g7 takes f6 and the king takes back.
        private const string Black = "Kd4 c3 f6", White = "c5 g7 h8";

        private readonly UiThread ui = new UiThread();
        private readonly EngineCatalog catalog;

        public EngineTests()
        {
            // Setting the dispatcher routes everything the catalog's engines dispatch into the
            // test queue.
            catalog = new EngineCatalog { Dispatcher = ui };
        }

        [Fact]
        public void EngineTakesTheFreeKing()
        {
            Match match = NewMatch(PlayerType.Human, PlayerType.Computer, TimeSpan.FromMilliseconds(300));
            match.SetPosition(RulesTests.Position(Black, White), PlayerColor.White);
            match.Restart();

            // The move arrives only through a dispatched callback, so nothing is played until the
            // queue is run.
            ui.RunUntil(() => match.Moves.Length == 1, TimeSpan.FromSeconds(5));

            ActionSequence played = match.Moves[0];
            Assert.Equal(RulesTests.Square("c5"), played.FindSourceSquare());
            // Jumping from c5 over the king on d4 lands on e3.
            Assert.Equal(RulesTests.Square("e3"), played.FindTargetSquare());
            Assert.Equal(PlayerColor.Black, match.CurrentColor);
        }

        [Fact]
        public void HintNamesTheMoveThatTakesTheKing()
        {
            var engine = (EnginePlayer)catalog.CreatePlayer(RuleType.Checkers);
            engine.SetupBoard(new Square(8, 8), false, RulesTests.Position(Black, White), PlayerColor.White);
            ActionSequence hint = null;

            // The callback stores the hint; RunUntil keeps running queued callbacks until it is
            // set or five seconds pass.
            engine.RequestHint(TimeSpan.FromMilliseconds(200), move => hint = move);
            ui.RunUntil(() => hint != null, TimeSpan.FromSeconds(5));

            Assert.Equal(RulesTests.Square("e3"), hint.FindTargetSquare());
        }

        [Fact]
        public void SearchKeepsItsBudget()
        {
            TimeSpan budget = TimeSpan.FromMilliseconds(400);
            IComputerPlayer engine = catalog.CreatePlayer(RuleType.Checkers);
            engine.Color = PlayerColor.White;
            engine.SetLimit(LimitType.Depth, budget);
            var log = new TimeLog();

            Stopwatch watch = Stopwatch.StartNew();
            engine.ComputeMove(EngineCatalog.Instance.CreateGame(RuleType.Checkers).Moves, default(PlayerClocks), 1, log);
            // Waits up to ten budgets, 4 s here, so a slow search fails the elapsed-time check
            // below instead of hanging the test.
            ui.RunUntil(() => log.Index >= 0, TimeSpan.FromTicks(budget.Ticks * 10));
            watch.Stop();

            // Index stays -1 until RecordDuration is called, so a value from 0 to 6 shows that a
            // move was logged.
            Assert.InRange(log.Index, 0, 6);
            // With a 400 ms budget, the whole call may take at most 1000 ms, which is 2.5 budgets.
            Assert.True(watch.Elapsed.Ticks < budget.Ticks * 5 / 2, watch.Elapsed.ToString());
        }

        [Fact]
        public void UndoWhileTheEngineThinksDropsItsAnswer()
        {
            Match match = NewMatch(PlayerType.Computer, PlayerType.Human, TimeSpan.FromMilliseconds(100));
            match.Restart();
            ((TestHuman)match.GetPlayer(PlayerColor.White)).Play(0);
            ui.RunUntil(() => match.Moves.Length == 1, TimeSpan.FromSeconds(5));

            match.Undo();
            // Runs every callback dispatched during one full second, giving any late answer from
            // the dropped search time to come back before the checks.
            ui.RunUntil(() => false, TimeSpan.FromSeconds(1));

            Assert.Empty(match.Moves);
            Assert.Equal(PlayerColor.White, match.CurrentColor);
            Assert.NotNull(((TestHuman)match.GetPlayer(PlayerColor.White)).Pending);
        }

        /// <summary>
        /// Builds a checkers match that dispatches to the test queue, sets who controls each side
        /// and gives both sides the same limit.
        /// </summary>
        private Match NewMatch(PlayerType black, PlayerType white, TimeSpan limit)
        {
            var match = new Match(new TestPlayers(catalog), catalog, ui);
            match.StartGame(RuleType.Checkers);
            match.SetController(PlayerColor.Black, black);
            match.SetController(PlayerColor.White, white);
            match.SetLimit(PlayerColor.Black, LimitType.Depth, limit);
            match.SetLimit(PlayerColor.White, LimitType.Depth, limit);
            return match;
        }

        /// <summary>
        /// Stands for the UI thread: what is dispatched runs when the test lets it.
        /// </summary>
        private class UiThread : IDispatcher
        {
            private readonly BlockingCollection<ActionCallback> queue = new BlockingCollection<ActionCallback>();

            public void Dispatch(ActionCallback callback)
            {
                queue.Add(callback);
            }

            /// <summary>
            /// Each wait for the next callback is capped by the time left; for example, after 2 s
            /// of a 5 s timeout it waits at most 3 s. The loop stops once done is true or nothing
            /// arrives in time. After the timeout, TryTake waits zero and only takes callbacks
            /// already queued.
            /// </summary>
            public void RunUntil(Func<bool> done, TimeSpan timeout)
            {
                Stopwatch watch = Stopwatch.StartNew();
                ActionCallback callback;
                while (!done() && queue.TryTake(out callback, timeout - watch.Elapsed > TimeSpan.Zero ? timeout - watch.Elapsed : TimeSpan.Zero))
                {
                    callback();
                }
            }
        }

        private class TimeLog : IMoveTimeLog
        {
            /// <summary>
            /// Stays -1 until the engine reports a move duration.
            /// </summary>
            public int Index = -1;

            public void RecordDuration(int index, TimeSpan duration) { Index = index; }
            public void StartClock() { }
        }
    }
}
