/*
 * Checks the checkers engines from EngineCatalog: opening moves, forced captures, multi-jumps,
 * crowning, king steps, end-of-game status under both rule sets, draw by repetition, history
 * clearing, and saving and reloading a whole Match. Most tests use Game, which creates a game for
 * a rule set and loads a position from Position's square lists with a chosen side to move. Moves
 * are picked by their index in the game's MoveList and played with zero time. TestHuman and
 * TestPlayers supply the players a Match asks for moves, so the test chooses each move by index.
 */
using System;
using System.IO;
using App.Clock;
using App.Events;
using Checkers;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    public class RulesTests
    {
        [Fact]
        public void TheDarkSideOpensWithSevenMoves()
        {
            // A fresh checkers game has White as the side to move, with seven moves offered.
            MoveList moves = EngineCatalog.Instance.CreateGame(RuleType.Checkers).Moves;

            Assert.Equal(PlayerColor.White, moves.SideToMove);
            Assert.Equal(7, moves.Count);
        }

        [Fact]
        public void ShownMovesFollowTheOrderOfTheBitMoves()
        {
            // A man and a king that can both capture, the king in two directions, one backwards.
            IGame game = Game(RuleType.Checkers, PlayerColor.Black, "e1 Ke5 a3", "f2 d4 f6 h8");
            // The three moves are the man's jump from e1 over f2 to g3 and the king's jumps from
            // e5 over d4 to c3 and over f6 to g7.
            int count = game.Moves.Count;
            Assert.Equal(3, count);

            for (int i = 0; i < count; i++)
            {
                // The position is loaded again on each pass, so every index starts from the same
                // board. Move i applied to the snapshot through BoardShift.ApplyMove must give the
                // position the game reaches by index i, so the list's order matches the engine's
                // own move order.
                game.Shift(Position("e1 Ke5 a3", "f2 d4 f6 h8"), PlayerColor.Black);
                BoardShift shown = game.Snapshot.Position;
                shown.ApplyMove(game.Moves[i]);
                game.ApplyMoveTime(i, TimeSpan.Zero);
                Assert.True(shown == game.Snapshot.Position, "move " + i + ": " + game.Snapshot.Position);
            }
        }

        [Fact]
        public void OnlyCapturesAreOfferedWhenOneIsOpen()
        {
            // c3 can jump d4 to e5, so g3's plain step is left out, and the capture is written
            // with a colon.
            MoveList moves = Game(RuleType.Checkers, PlayerColor.Black, "c3 g3", "d4 h8").Moves;

            Assert.Equal(1, moves.Count);
            Assert.Equal("c3:e5", moves[0].ToString());
        }

        [Fact]
        public void DoubleJumpIsOneMove()
        {
            // a1 jumps b2 to c3 and then d4 to e5 in a single move, which leaves only White's h8.
            IGame game = Game(RuleType.Checkers, PlayerColor.Black, "a1", "b2 d4 h8");

            Assert.Equal(1, game.Moves.Count);
            game.ApplyMoveTime(0, TimeSpan.Zero);
            Assert.True(Position("e5", "h8") == game.Snapshot.Position);
        }

        [Fact]
        public void ManReachingTheFarRankIsCrownedAndStops()
        {
            // Crowned on d8, the piece could jump e7 as a king, but its move ends there.
            IGame game = Game(RuleType.Checkers, PlayerColor.Black, "b6", "c7 e7");

            // The only move is b6 over c7 to d8, and the turn then passes to White.
            Assert.Equal(1, game.Moves.Count);
            game.ApplyMoveTime(0, TimeSpan.Zero);
            Assert.True(Position("Kd8", "e7") == game.Snapshot.Position);
            Assert.Equal(PlayerColor.White, game.CurrentPlayer);
        }

        [Fact]
        public void KingStepsOneSquareEachWay()
        {
            MoveList moves = Game(RuleType.Checkers, PlayerColor.Black, "Kd4", "h8").Moves;

            // On an open board the king on d4 has four steps, and each target square is reached by
            // exactly one of them.
            Assert.Equal(4, moves.Count);
            foreach (string to in new[] { "c5", "e5", "c3", "e3" })
            {
                Assert.Single(moves.MovesBetween(Square("d4"), Square(to)));
            }
        }

        /// <summary>
        /// In each row the side to move has no pieces or no moves: Black with no men, Black's a1
        /// blocked by b2 with c3 behind it, White with no men, and White's h8 blocked by g7 with f6
        /// behind it. The statuses pass as ints so they fit the attribute, and plain and giveaway
        /// checkers must give swapped statuses for the same position.
        /// </summary>
        [Theory]
        [InlineData("", "h8", (int)PlayerColor.Black, (int)MoveStatus.Timeout, (int)MoveStatus.GameOver)]
        [InlineData("a1", "b2 c3", (int)PlayerColor.Black, (int)MoveStatus.Timeout, (int)MoveStatus.GameOver)]
        [InlineData("a1", "", (int)PlayerColor.White, (int)MoveStatus.GameOver, (int)MoveStatus.Timeout)]
        [InlineData("f6 g7", "h8", (int)PlayerColor.White, (int)MoveStatus.GameOver, (int)MoveStatus.Timeout)]
        public void GiveawayGivesTheOppositeWinner(string black, string white, int toMove, int checkers, int giveaway)
        {
            Assert.Equal((MoveStatus)checkers, Game(RuleType.Checkers, (PlayerColor)toMove, black, white).State.Status);
            Assert.Equal((MoveStatus)giveaway, Game(RuleType.GiveawayCheckers, (PlayerColor)toMove, black, white).State.Status);
        }

        [Fact]
        public void ThirdRepetitionIsADraw()
        {
            // Two kings shuffle between corner squares, and Play picks each move by its from and
            // to squares.
            IGame game = Game(RuleType.Checkers, PlayerColor.Black, "Ka1", "Kh8");
            string[] shuffle = { "a1", "b2", "h8", "g7", "b2", "a1", "g7", "h8" };
            GameState state = null;

            // The index pairs walk the array two entries at a time: i=0 plays a1 to b2, i=1 h8 to
            // g7, i=2 b2 to a1 and i=3 g7 to h8, and from i=4 the modulo starts the cycle again.
            // Illegal is the status each of these ordinary moves returns.
            for (int i = 0; i < 7; i++)
            {
                state = Play(game, shuffle[(2 * i) % 8], shuffle[(2 * i + 1) % 8]);
                Assert.Equal(MoveStatus.Illegal, state.Status);
            }
            // The position before the last move is on the board for the second time.
            Assert.NotNull(state.Message);

            // This eighth move brings back the starting position with Black to move, seen at the
            // start and after the fourth move, so it is the third time and the game ends as
            // Abandoned.
            state = Play(game, "g7", "h8");
            Assert.Equal(MoveStatus.Abandoned, state.Status);
        }

        [Fact]
        public void ClearedGameStartsAgainWithNoMoves()
        {
            IGame game = EngineCatalog.Instance.CreateGame(RuleType.Checkers);
            // Two moves, each taking index 0 of the list then offered.
            game.ApplyMoveTime(0, TimeSpan.Zero);
            game.ApplyMoveTime(0, TimeSpan.Zero);

            // After clearing, the history is empty and the move counter is back at 1, not 0.
            game.ClearHistory();

            Assert.Empty(game.History);
            Assert.Equal(1, game.TotalMoves);
        }

        [Fact]
        public void OnlyTheLandingOnTheFarRankIsCrowned()
        {
            // Two men jump north-east at once: a1 over b2 to c3, d6 over e7 to f8.
            Bitboard board = new Bitboard();
            // A bare Bitboard is loaded, and the sliding generator is called directly for the
            // north-east ray with Black's men, collecting into path through coder and probe.
            board.Shift(Position("a1 d6", "b2 e7"));
            var path = BoardGame.Collections.MoveList<Bitboard>.Create();
            var coder = MoveSequenceCoder<Bitboard>.Create();
            var probe = new Checkers.Rules.ChangeProbe<Bitboard>();

            SlidingMoveGenerator.AddRayMoves(Diagonals.NorthEast, PlayerColor.Black, board.LightPieces, board.DarkPieces, 0u, board.EmptySquares, 0xF0000000u, board,
                new VerticalMoveFunctor<DiagonalPair>(DiagonalPair.Up), ref path, ref coder, ref probe);
            // Decode turns the coder's output into moves in path. After board.UndoMove with the
            // last one, c3 must still hold a man, f8 must hold a king, and both white men must be
            // gone.
            coder.Decode(ref path);

            board.UndoMove(path.Last());
            Assert.True(Position("c3 Kf8", "") == board.GetShift());
        }

        [Fact]
        public void ActionEqualsNullOnlyWhenItIsNull()
        {
            // The capture action only supplies a non-null value; the checks cover == and != with
            // null on either side.
            BoardAction action = BoardAction.Capture(new BoardUnit(PlayerColor.White, Direction.NorthEast), Square("b2"));
            BoardAction none = null;

            Assert.True(none == null);
            Assert.False(action == none);
            Assert.True(none != action);
        }

        [Fact]
        public void MatchIsSavedAfterMovesAndAnUndoAndReadBack()
        {
            // Both sides are set to Human, so TestPlayers gives each a TestHuman, and every move
            // waits for Play.
            var players = new TestPlayers(EngineCatalog.Instance);
            var match = new Match(players, EngineCatalog.Instance);
            match.StartGame(RuleType.Checkers);
            match.SetController(PlayerColor.Black, PlayerType.Human);
            match.SetController(PlayerColor.White, PlayerType.Human);
            match.Restart();
            // Each Play answers the side to move with a move index and two seconds; three moves
            // are played and then one is taken back.
            foreach (int index in new[] { 2, 0, 0 })
            {
                ((TestHuman)match.GetPlayer(match.CurrentColor)).Play(index);
            }
            match.Undo();
            Assert.Equal(2, match.Moves.Length);

            // The match is written to bytes, then read into a new Match built from the same
            // factory and catalog.
            var stream = new MemoryStream();
            match.GetNode().Save(new NodeStreamSerializer(stream));
            var read = new Match(players, EngineCatalog.Instance);
            read.SetNode(new NodeStreamSerializer(new MemoryStream(stream.ToArray())).Exit());

            Assert.True(read.Equals(match));
            // The read match keeps the clock totals and the turn, and White's TestHuman has
            // Pending set again, so the read match asked it for a move.
            Assert.Equal(TimeSpan.FromSeconds(2), read.ClockTimes[PlayerColor.Black]);
            Assert.Equal(TimeSpan.FromSeconds(4), read.ClockTimes[PlayerColor.White]);
            Assert.Equal(PlayerColor.White, read.CurrentColor);
            Assert.NotNull(((TestHuman)read.GetPlayer(PlayerColor.White)).Pending);
        }

        /// <summary>
        /// Creates a game for the rule set, then replaces its position and side to move.
        /// </summary>
        internal static IGame Game(RuleType rules, PlayerColor toMove, string black, string white)
        {
            IGame game = EngineCatalog.Instance.CreateGame(rules);
            game.Shift(Position(black, white), toMove);
            return game;
        }

        /// <summary>
        /// Squares such as "c3" of each side; "K" before a square puts a king there.
        /// </summary>
        internal static BoardShift Position(string black, string white)
        {
            // Black's list is placed first, then White's. A king gets Direction.East and a man
            // Direction.NorthEast, so "Kd8" puts a king on (3, 7). An empty string places nothing
            // because empty entries are dropped.
            var shift = new BoardShift();
            foreach (PlayerColor color in new[] { PlayerColor.Black, PlayerColor.White })
            {
                foreach (string piece in (color == PlayerColor.Black ? black : white).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    bool king = piece[0] == 'K';
                    shift.Place(Square(piece.TrimStart('K')), new BoardUnit(color, king ? Direction.East : Direction.NorthEast, false));
                }
            }
            return shift;
        }

        /// <summary>
        /// Maps a letter and a digit to a zero-based file and rank, so "c3" is (2, 2); only the
        /// first two characters are read.
        /// </summary>
        internal static Square Square(string name)
        {
            return new Square(name[0] - 'a', name[1] - '1');
        }

        private static GameState Play(IGame game, string from, string to)
        {
            // Takes the first move between the two squares and plays it by its index in that same
            // list, with zero time.
            MoveList moves = game.Moves;
            return game.ApplyMoveTime(moves.IndexOfMove(moves.MovesBetween(Square(from), Square(to))[0]), TimeSpan.Zero);
        }
    }

    /// <summary>
    /// A side played by the test: it keeps the request for a move until Play answers it.
    /// </summary>
    internal class TestHuman : IComputerPlayer
    {
        /// <summary>
        /// The time log from the last ComputeMove call, kept until Play, UndoMove or EndGame clears
        /// it.
        /// </summary>
        public IMoveTimeLog Pending;

        public PlayerColor Color { get; set; }
        public bool IsThinking { get { return false; } }

        public void ComputeMove(MoveList moves, PlayerClocks clocks, int moveNumber, IMoveTimeLog timeLog)
        {
            // Starts the clock and keeps the log so the test can answer later through Play.
            timeLog.StartClock();
            Pending = timeLog;
        }

        public void Play(int index)
        {
            // Pending is cleared before RecordDuration, so a new request made to this player while
            // the move is recorded is not wiped out afterwards.
            IMoveTimeLog log = Pending;
            Pending = null;
            log.RecordDuration(index, TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Taking back a move drops any waiting request, and the callback is called at once.
        /// </summary>
        public void UndoMove(ActionSequence move, CompletionCallback completed) { Pending = null; completed(); }
        public void ApplyMove(ActionSequence move, TimeSpan time, PlayerClocks clocks, CompletionCallback completed) { completed(); }
        public void EndGame(GameState state, GameEndType endType, int moveNumber, PlayerClocks clocks) { Pending = null; }
        public void SetDrawAcceptor(IDrawResponder responder) { }
        public void SetLimit(LimitType limit, TimeSpan time) { }
        public void ReportTimeout(PlayerColor color, TimeSpan time, TimeControlKind kind) { }
        public void ReportDrawDeclined(PlayerColor color) { }
        public void SetupBoard(Square size, bool rotated, BoardShift shift, PlayerColor color) { }
        public void SetTurn(PlayerColor color, int moveNumber) { }
        public void ClearBoard() { }
        public void SetTimers(PlayerClocks clocks) { }
        public void LoadHistory(ActionSequence[] history) { }
        /// <summary>
        /// Holds no state of its own, so it saves an empty node.
        /// </summary>
        public IPersistable GetNode() { return new DictionaryNode(); }
        public void SetNode(IPersistable node) { }
    }

    /// <summary>
    /// Gives the engine of the catalog for PlayerType.Computer and a TestHuman otherwise.
    /// </summary>
    internal class TestPlayers : IComputerPlayerFactory
    {
        private readonly EngineCatalog catalog;

        public TestPlayers(EngineCatalog catalog)
        {
            this.catalog = catalog;
        }

        public IComputerPlayer CreatePlayer(RuleType rules, PlayerType playerType, PlayerColor color)
        {
            // Color is set on either kind of player before it is returned.
            IComputerPlayer player = playerType == PlayerType.Computer ? catalog.CreatePlayer(rules) : new TestHuman();
            player.Color = color;
            return player;
        }

        public void ReleasePlayer(IComputerPlayer player) { }
    }
}
