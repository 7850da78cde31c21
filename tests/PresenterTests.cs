/*
 * Drives the main board presenter end to end on a real board control, pumping the Windows Forms
 * message loop until expected states appear. The dialogs, the last-game and settings documents and
 * the presenter views are recorders: Dialogs logs each message and returns a stream the test sets,
 * Document keeps a stream's bytes once it is disposed, and Views answers each shown presenter with
 * a function chosen by its type. Start builds and activates a presenter from the stored settings,
 * Offered waits for each new list of playable moves, and Play clicks one. Several tests save a
 * game, edit its nodes and load it again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Base;
using App.Clock;
using App.Controls;
using App.Presentation;
using App.Theming;
using Common.Dialogs;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The main presenter as Main joins it: the real Match, engine and BoardView, with the dialogs,
    /// the documents and the views of the presenters stood in for.
    /// </summary>
    public class PresenterTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with empty documents and
        /// no answers.
        /// </summary>
        private readonly ViewTests.Board board = new ViewTests.Board();
        private readonly Dialogs dialogs = new Dialogs();
        private readonly Document lastGame = new Document();
        private readonly Document settings = new Document();
        private readonly Views views = new Views();
        private BoardPresenter presenter;
        /// <summary>
        /// The move list returned by the last Offered call; the next call waits for a different
        /// list.
        /// </summary>
        private MoveList offered;

        public PresenterTests()
        {
            // Reading Handle creates the board's window handle before any test uses the board.
            IntPtr handle = board.Handle;
        }

        public void Dispose()
        {
            board.Dispose();
        }

        private BoardPresenter Start(Action<GameParametersPresenter> parameters = null)
        {
            // Starts from the saved settings; when a callback is given, entry 1 of that node is
            // replaced by the parameters the callback sets.
            var node = BoardPresenter.ReadSettings(settings);
            if (parameters != null)
            {
                var chosen = new GameParametersPresenter(RuleType.Checkers);
                parameters(chosen);
                node[1] = chosen.GetNode();
            }
            presenter = new BoardPresenter(views, node);
            // Dialogs serves as the message, open-file and save-file service; the same two
            // documents are read again by a later Start in the same test.
            presenter.Attach(board, dialogs, dialogs, dialogs, lastGame, settings, new DispatcherAdapter(board));
            presenter.Activate();
            return presenter;
        }

        private static void RunUntil(Func<bool> done, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Pumps pending window messages every 5 ms so dispatched answers run on this thread;
            // after 10 s by default, the final assert fails the test instead of leaving it
            // hanging.
            while (!done() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>The moves the board offers the player on it, once it offers others than before.</summary>
        private MoveList Offered()
        {
            MoveList moves = null;
            // Reads the private moves field of the move input mode by reflection. A list counts
            // only when the board is in that mode and the list is a different object from the one
            // last returned, so each call waits for the next turn.
            RunUntil(() => board.CurrentInputMode == board.MoveInputMode
                && (moves = (MoveList)typeof(MoveInputMode).GetField("moves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board.MoveInputMode)) != null && !ReferenceEquals(moves, offered));
            return offered = moves;
        }

        private void Play(ActionSequence move)
        {
            // A move is entered as two clicks: its source square, then its target.
            board.Click(move.FindSourceSquare().File, move.FindSourceSquare().Rank);
            board.Click(move.FindTargetSquare().File, move.FindTargetSquare().Rank);
        }

        private static void Level0(GameParametersPresenter parameters)
        {
            parameters.ComputerLevel = 0;
        }

        [Fact]
        public void StartShowsTheStartingBoardAndTheComputerOpens()
        {
            Start(Level0);

            // Reads the view's private position; 24 pieces is the full starting set.
            Assert.Equal(24, ((BoardShift)typeof(BoardView).GetField("position", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board)).WhiteCount
                + ((BoardShift)typeof(BoardView).GetField("position", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board)).BlackCount);
            Assert.True(presenter.IsWhiteMoving);
            // Offered waits until the board gives the human, black, its 7 opening moves; by then
            // the computer's opening is the last move.
            Assert.Equal(7, Offered().Count);
            Assert.NotEqual(string.Empty, presenter.LastMove);
            Assert.True(presenter.IsBlackMoving);
        }

        [Theory]
        [InlineData((int)RuleType.Checkers)]
        [InlineData((int)RuleType.GiveawayCheckers)]
        public void MoveOnTheBoardIsAnsweredByTheComputer(int rules)
        {
            Start(p => { p.RulesType = (RuleType)rules; p.HumanColor = PlayerColor.White; Level0(p); });
            ActionSequence mine = Offered()[0];

            Play(mine);

            // Waits for the computer's reply: a last move that is neither empty nor the human's
            // own.
            RunUntil(() => presenter.LastMove != mine.GetNotation() && presenter.LastMove != string.Empty);
            Offered();
            Assert.True(presenter.IsWhiteMoving);
            // Dialogs records errors and warnings too, so an empty log means the exchange raised
            // none.
            Assert.Empty(dialogs.Messages);
        }

        [Fact]
        public void TwoHumansTakeTurnsOnOneBoard()
        {
            // Secondary makes the opponent a second human on the same board, so each Offered call
            // is the next side's turn.
            Start(p => p.OpponentType = PresenterMode.Secondary);
            ActionSequence first = Offered()[0];
            Play(first);
            RunUntil(() => presenter.IsBlackMoving);
            ActionSequence second = Offered()[0];

            Play(second);

            RunUntil(() => presenter.IsWhiteMoving);
            Assert.Equal(second.GetNotation(), presenter.LastMove);
        }

        [Fact]
        public void NewGameDialogAppliesItsParametersOnOkOnly()
        {
            Start(Level0);
            Offered();
            string opening = presenter.LastMove;
            // The answer edits the dialog's presenter but cancels, so the colour change must not
            // reach the game and no new game starts.
            views.Answers[typeof(GameParametersPresenter)] = o =>
            {
                ((GameParametersPresenter)o).HumanColor = PlayerColor.White;
                return FileDialogResult.Cancelled;
            };
            presenter.NewGameCommand.Execute();
            Assert.Equal(PlayerColor.Black, presenter.Parameters.HumanColor);
            Assert.Equal(opening, presenter.LastMove);

            // Accepted: giveaway rules, human plays white, time control on with blitz index 0.
            views.Answers[typeof(GameParametersPresenter)] = o =>
            {
                var parameters = (GameParametersPresenter)o;
                parameters.RulesType = RuleType.GiveawayCheckers;
                parameters.HumanColor = PlayerColor.White;
                parameters.TimeControl = ToggleState.On;
                parameters.BlitzTimeIndex = 0;
                return FileDialogResult.Accepted;
            };
            presenter.NewGameCommand.Execute();

            Assert.Equal(RuleType.GiveawayCheckers, presenter.Parameters.RulesType);
            // A new game with the human as white has no move yet.
            Assert.Equal(string.Empty, presenter.LastMove);
            Assert.True(presenter.IsWhiteMoving);
            // Blitz index 0 gives each side one minute.
            Assert.Equal(TimeSpan.FromMinutes(1), presenter.WhiteTimer);
            // The board is drawn flipped exactly when black is not at the bottom.
            Assert.False(board.IsFlipped == presenter.IsBlackInBottom);
            Play(Offered()[0]);
            Offered();
            // Two moves: the human's and the computer's reply.
            Assert.Equal(2, PlayedMoves());
        }

        [Fact]
        public void UndoTakesBackTheMoveAndTheReply()
        {
            Start(p => { p.HumanColor = PlayerColor.White; Level0(p); });
            ActionSequence mine = Offered()[0];
            Play(mine);
            RunUntil(() => presenter.IsWhiteMoving && presenter.LastMove != mine.GetNotation());
            string reply = presenter.LastMove;
            ActionSequence second = Offered()[0];
            // This is the view's own list, so it reflects later changes; the ToList copy keeps the
            // highlights seen after the computer's reply.
            var highlights = (List<Square>)typeof(BoardView).GetField("highlights", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
            List<Square> replied = highlights.ToList();
            Play(second);
            RunUntil(() => presenter.IsWhiteMoving && presenter.LastMove != second.GetNotation() && presenter.LastMove != reply);
            Offered();

            // One undo takes back the human's second move together with the reply to it, returning
            // to the position after the first reply.
            presenter.UndoCommand.Execute();

            Offered();
            Assert.Equal(reply, presenter.LastMove);
            Assert.Equal(replied, highlights);
            presenter.UndoCommand.Execute();
            // The second undo reaches the starting position, after which there is nothing left to
            // undo.
            RunUntil(() => presenter.LastMove == string.Empty && presenter.IsWhiteMoving);
            Assert.Equal(7, Offered().Count);
            Assert.Empty(highlights);
            Assert.False(presenter.UndoCommand.CanExecute());
        }

        [Fact]
        public void HintShowsTheEnginesMoveOnTheBoard()
        {
            Start(p => { p.HumanColor = PlayerColor.White; Level0(p); });
            MoveList moves = Offered();
            var highlights = (List<Square>)typeof(BoardView).GetField("highlights", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);

            presenter.RequestHintCommand.Execute();

            // The two highlighted squares are the hinted move's source and target.
            RunUntil(() => highlights.Count == 2);
            Assert.Contains(moves, m => highlights.Contains(m.FindSourceSquare()) && highlights.Contains(m.FindTargetSquare()));
        }

        [Fact]
        public void DrawOfferIsAnsweredByTheOtherSide()
        {
            Start(p => { p.HumanColor = PlayerColor.White; Level0(p); });
            Offered();
            // Against the computer the offer is settled at once: the only message is Draw, and the
            // game ends drawn.
            presenter.OfferDrawCommand.Execute();
            Assert.Equal(new[] { LocalizedStrings.Draw }, dialogs.Messages);
            Assert.Equal(LocalizedStrings.Draw, presenter.GameStatus);

            dialogs.Messages.Clear();
            views.Answers[typeof(GameParametersPresenter)] = o =>
            {
                ((GameParametersPresenter)o).OpponentType = PresenterMode.Secondary;
                return FileDialogResult.Accepted;
            };
            presenter.NewGameCommand.Execute();
            Offered();
            presenter.OfferDrawCommand.Execute();
            // Against a second human the offer is put as a question; Dialogs.Confirm always
            // answers no, so the offer is rejected.
            Assert.Equal(new[] { LocalizedStrings.HumanWhiteOffersDraw, LocalizedStrings.DrawHasBeenRejected }, dialogs.Messages);
            // The offer text opens with the name the parameters dialog shows for white.
            Assert.StartsWith(SideInTheDialog(PlayerColor.White), dialogs.Messages[0]);
        }

        [Fact]
        public void FlagFallEndsTheGame()
        {
            Start(p => { p.TimeControl = ToggleState.On; p.BlitzTimeIndex = 0; });
            Offered();
            // Deactivate writes the game into lastGame; the test reads it back, edits it and
            // stores it again before a second Start loads it.
            presenter.Deactivate();
            var saved = (DictionaryNode)new NodeStreamSerializer(new MemoryStream(lastGame.Data)).Exit();
            var times = new PlayerClocks();
            // Black, the side to move after the computer's opening, is set to 59.9 s under the
            // one-minute control; the same clocks node goes into entry 3 and into entry 5 of entry
            // 7.
            times[PlayerColor.Black] = TimeSpan.FromSeconds(59.9);
            saved[3] = times.GetNode();
            ((DictionaryNode)saved[7])[5] = times.GetNode();
            lastGame.Data = Bytes(saved);
            Start();

            // Each pass advances the clocks with Tick until the flag fall shows a message.
            RunUntil(() => { presenter.Tick(); return dialogs.Messages.Count > 0; });

            Assert.Equal(new[] { LocalizedStrings.BlackTimeIsOver }, dialogs.Messages);
            Assert.StartsWith(SideInTheDialog(PlayerColor.Black), dialogs.Messages[0]);
            Assert.Equal(TimeSpan.Zero, presenter.BlackTimer);
            // Once a flag falls, neither side is to move.
            Assert.False(presenter.IsBlackMoving || presenter.IsWhiteMoving);
        }

        [Fact]
        public void TakingTheLastPieceWinsTheGame()
        {
            // A match built directly, with both sides human, is saved as the last game so that
            // Start opens this position: black c3 against white d4, black to move.
            Match match = new Match(new TestPlayers(EngineCatalog.Instance), EngineCatalog.Instance);
            match.StartGame(RuleType.Checkers);
            match.SetController(PlayerColor.Black, PlayerType.Human);
            match.SetController(PlayerColor.White, PlayerType.Human);
            match.SetPosition(RulesTests.Position("c3", "d4"), PlayerColor.Black);
            match.Restart();
            lastGame.Data = Bytes(match.GetNode());
            Start();

            // The test expects the first offered move, which takes white's only piece, to end the
            // game.
            Play(Offered()[0]);

            RunUntil(() => dialogs.Messages.Count > 0);
            Assert.Equal(new[] { LocalizedStrings.BlackHasWon }, dialogs.Messages);
            Assert.Equal(LocalizedStrings.BlackHasWon, presenter.GameStatus);
        }

        [Fact]
        public void SavedGameOpensAgain()
        {
            Start(Level0);
            RunUntil(() => presenter.IsBlackMoving);
            string opening = presenter.LastMove;
            // SaveFile hands out this stream; its bytes are copied with ToArray, which a
            // MemoryStream allows even after it is closed.
            var file = new MemoryStream();
            dialogs.File = file;
            presenter.SaveGameCommand.Execute();
            views.Answers[typeof(GameParametersPresenter)] = o => FileDialogResult.Accepted;
            presenter.NewGameCommand.Execute();
            // Waits until the last move differs from the saved one, so that opening the file
            // visibly restores it.
            RunUntil(() => presenter.LastMove != opening);

            dialogs.File = new MemoryStream(file.ToArray());
            presenter.OpenGameCommand.Execute();

            Assert.Equal(opening, presenter.LastMove);
            Assert.True(presenter.IsBlackMoving);
            Assert.Equal(7, Offered().Count);

            views.Answers[typeof(GameParametersPresenter)] = o =>
            {
                ((GameParametersPresenter)o).TimeControl = ToggleState.On;
                ((GameParametersPresenter)o).BlitzTimeIndex = 0;
                return FileDialogResult.Accepted;
            };
            // Opening the file again after a timed new game checks that the loaded game keeps its
            // own setting of no time control.
            presenter.NewGameCommand.Execute();
            dialogs.File = new MemoryStream(file.ToArray());
            presenter.OpenGameCommand.Execute();

            // The game has no time control: its clocks show the time used, not a minute less it.
            Assert.True(presenter.BlackTimer < TimeSpan.FromSeconds(30) && presenter.WhiteTimer < TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void GameSavedWhileTheComputerThinksGoesOnWithoutChargingTheTimeBetween()
        {
            Start(Level0);
            views.Answers[typeof(GameParametersPresenter)] = o => FileDialogResult.Accepted;
            // The accepted new game leaves the computer about to move, and the game is saved at
            // once.
            presenter.NewGameCommand.Execute();
            var file = new MemoryStream();
            dialogs.File = file;
            presenter.SaveGameCommand.Execute();
            var saved = (DictionaryNode)new NodeStreamSerializer(new MemoryStream(file.ToArray())).Exit();
            ((DictionaryNode)saved[7])[4] = NodeConverter.ToNode(DateTime.Now.AddHours(-1));
            dialogs.File = new MemoryStream(Bytes(saved));
            presenter.OpenGameCommand.Execute();

            presenter.Tick();

            Assert.Equal(7, Offered().Count);
            Assert.True(presenter.IsBlackMoving);
            Assert.Empty(dialogs.Messages);
        }

        [Fact]
        public void LastGameAndBoardOptionsAreKeptBetweenRuns()
        {
            Start(Level0);
            RunUntil(() => presenter.IsBlackMoving);
            string opening = presenter.LastMove;
            // Each command toggles one option; the asserts below show that rotation was off and
            // the other four were on before.
            presenter.RotateBoardCommand.Execute();
            presenter.ShowPossibleMovesCommand.Execute();
            presenter.ShowTicksCommand.Execute();
            presenter.SoundsCommand.Execute();
            presenter.ShowLastMoveCommand.Execute();
            // Deactivate writes both the last game and the settings, which the next Start reads.
            presenter.Deactivate();

            Start();

            Assert.Equal(opening, presenter.LastMove);
            Assert.True(presenter.IsBlackMoving);
            Assert.True(presenter.IsRotated && board.IsFlipped);
            Assert.False(presenter.ShowLastMove || board.ShowPossibleMoves || board.ShowCoordinateLabels || board.PlaySounds);
        }

        [Fact]
        public void UnreadableLastGameGivesANewGame()
        {
            // Bytes that cannot be read as a saved game.
            lastGame.Data = new byte[] { 10, 1, 0, 0, 0, 1, 0, 0, 0, 99 };

            Start(p => { p.HumanColor = PlayerColor.White; Level0(p); });

            // Start falls back to a new game: white, the human, gets its opening moves and no
            // error is shown.
            Assert.Equal(7, Offered().Count);
            Assert.Empty(dialogs.Messages);
        }

        [Fact]
        public void ExitFromTheMenuSavesTheGame()
        {
            // The real game form from the factory shows this presenter; Application.Run below
            // drives a real message loop.
            var form = (GameForm)PresenterViewFactory.Factories.CreatePresenter(presenter = new BoardPresenter(views, new DictionaryNode()));
            presenter.Attach(board, dialogs, dialogs, dialogs, lastGame, settings, new DispatcherAdapter(board));
            IMainWindow window = form;
            window.Activated += presenter.Activate;
            window.Deactivated += presenter.Deactivate;
            // BeginInvoke posts a click on the fourth item of the first menu, to run after
            // activation; the test relies on that click ending Application.Run and on Deactivate
            // writing both documents.
            window.Activated += () => form.BeginInvoke(new MethodInvoker(form.Menu.MenuItems[0].MenuItems[3].PerformClick));

            Application.Run(form);

            Assert.NotNull(lastGame.Data);
            Assert.NotNull(settings.Data);
        }

        [Fact]
        public void ChosenLanguageIsKeptAndUsedFromTheNextStart()
        {
            Start();
            CultureInfo russian = presenter.Languages.Single(language => language.Name == "ru");
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            string english = StringResources.GameFormNewGame;

            presenter.CreateLanguageCommand(russian).Execute();

            Assert.Equal(new[] { LocalizedStrings.NewLanguageWillActivateAfterRestart }, dialogs.Messages);
            try
            {
                // A fresh presenter built from the saved settings applies the chosen language to
                // the thread's UI culture, which resource lookups use.
                new BoardPresenter(views, presenter.Settings).ApplyLanguage();
                Assert.NotEqual(english, StringResources.GameFormNewGame);
            }
            finally
            {
                // Restores the UI culture so that later tests on this thread see their usual
                // strings.
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        /// <summary>The name the parameters dialog gives the side of this colour.</summary>
        private static string SideInTheDialog(PlayerColor color)
        {
            using (var form = new GameParametersForm(new GameParametersPresenter(RuleType.Checkers)))
            {
                form.ApplyResources();
                // Searches all nested controls for the colour group and takes the radio button
                // whose Payload equals the colour.
                return form.Controls.Find("gpColor", true)[0].Controls.OfType<SelectRadioButton>().Single(radio => color.Equals(radio.Payload)).Text;
            }
        }

        /// <summary>The number of moves in the game as Save game writes it.</summary>
        private int PlayedMoves()
        {
            var file = new MemoryStream();
            dialogs.File = file;
            presenter.SaveGameCommand.Execute();
            // Entry 2 of the saved root holds the game; the list in that game's entry 3 has one
            // element for each played move.
            var game = (DictionaryNode)((DictionaryNode)new NodeStreamSerializer(new MemoryStream(file.ToArray())).Exit())[2];
            return ((ListNode)game[3]).Count;
        }

        private static byte[] Bytes(IPersistable node)
        {
            var stream = new MemoryStream();
            // Serializes the node into memory and returns the bytes.
            node.Save(new NodeStreamSerializer(stream));
            return stream.ToArray();
        }

        internal class Dialogs : IMessageDialog, IOpenFileService, ISaveFileService
        {
            public readonly List<string> Messages = new List<string>();
            public Stream File;

            public void ShowInfo(string text, string caption) { Messages.Add(text); }
            /// <summary>
            /// Records the question and always declines.
            /// </summary>
            public bool Confirm(string text, string caption) { Messages.Add(text); return false; }
            public void ShowError(Exception error) { Messages.Add(error.Message); }
            public void ShowWarning(string text) { Messages.Add(text); }
            /// <summary>
            /// Open and save both return File, which the test sets before each command.
            /// </summary>
            public Stream OpenFile(IEnumerable<FileFilter> filters) { return File; }
            public Stream SaveFile(FileFilter filter, string fileName) { return File; }
        }

        internal class Document : IDocumentStreams
        {
            public byte[] Data;

            /// <summary>
            /// Returns null while nothing has been saved.
            /// </summary>
            public Stream OpenStream() { return Data == null ? null : new MemoryStream(Data); }
            public Stream SaveStream() { return new Saving(this); }

            private class Saving : MemoryStream
            {
                private readonly Document document;
                public Saving(Document document) { this.document = document; }
                /// <summary>
                /// Data is set only when the writer disposes the stream, so a save is visible only
                /// after its stream is closed.
                /// </summary>
                protected override void Dispose(bool disposing) { document.Data = ToArray(); base.Dispose(disposing); }
            }
        }

        /// <summary>Shows no window: each presenter is answered by the action set for its type.</summary>
        internal class Views : IPresenterFactory
        {
            public readonly Dictionary<Type, Func<object, FileDialogResult>> Answers = new Dictionary<Type, Func<object, FileDialogResult>>();

            /// <summary>
            /// The answer is looked up by the presenter's runtime type when GetResult is called,
            /// not when the view is made, so tests can set answers later; a type with no entry
            /// makes the dictionary throw KeyNotFoundException.
            /// </summary>
            public IPresenter CreatePresenter(object presenter) { return new Answer(() => Answers[presenter.GetType()](presenter)); }

            private class Answer : IPresenter
            {
                private readonly Func<FileDialogResult> result;
                public Answer(Func<FileDialogResult> result) { this.result = result; }
                public FileDialogResult GetResult() { return result(); }
                public void Reset() { }
            }
        }
    }
}
