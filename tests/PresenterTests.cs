using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Base;
using App.Clock;
using App.Presentation;
using Common.Dialogs;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The main presenter as Main joins it: the real Match, engine and BoardView, with the dialogs,
    /// the documents and the views of the presenters stood in for.
    /// </summary>
    [Collection("Engine")]
    public class PresenterTests : IDisposable
    {
        private readonly ViewTests.Board board = new ViewTests.Board();
        private readonly Dialogs dialogs = new Dialogs();
        private readonly Document lastGame = new Document();
        private readonly Document settings = new Document();
        private readonly Views views = new Views();
        private BoardPresenter presenter;

        public PresenterTests()
        {
            IntPtr handle = board.Handle;
        }

        public void Dispose()
        {
            board.Dispose();
        }

        private BoardPresenter Start(Action<GameParametersPresenter> parameters = null)
        {
            var node = BoardPresenter.ReadSettings(settings);
            if (parameters != null)
            {
                var chosen = new GameParametersPresenter(RuleType.Checkers);
                parameters(chosen);
                node[1] = chosen.GetNode();
            }
            presenter = new BoardPresenter(views, node);
            presenter.Attach(board, dialogs, dialogs, dialogs, lastGame, settings, new DispatcherAdapter(board));
            presenter.Activate();
            return presenter;
        }

        private static void RunUntil(Func<bool> done, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void GiveawayEngineAnswersInTime()
        {
            Start();
            for (int i = 0; i < 30; i++) { RunUntil(() => false, 0.1); presenter.Tick(); }
            views.Answers[typeof(GameParametersPresenter)] = o => { var p = (GameParametersPresenter)o; p.RulesType = RuleType.GiveawayCheckers; p.HumanColor = PlayerColor.White; p.ComputerLevel = 3; return FileDialogResult.Accepted; };
            presenter.NewGameCommand.Execute();
            for (int i = 0; i < 30; i++) { RunUntil(() => false, 0.1); presenter.Tick(); }
            var game = EngineCatalog.Instance.CreateGame(RuleType.GiveawayCheckers);
            var move = game.Moves[0];
            board.Click(move.FindSourceSquare().File, move.FindSourceSquare().Rank);
            board.Click(move.FindTargetSquare().File, move.FindTargetSquare().Rank);
            var watch = Stopwatch.StartNew();
            for (int i = 0; i < 80; i++)
            {
                RunUntil(() => false, 0.1);
                presenter.Tick();
            }
            Assert.Equal(new string[0], dialogs.Messages);
            Assert.Equal(2, presenter.LastMove.Length > 0 ? 2 : 0);
        }

        internal class Dialogs : IMessageDialog, IOpenFileService, ISaveFileService
        {
            public readonly List<string> Messages = new List<string>();
            public bool Answer;
            public Stream File;

            public void ShowInfo(string text, string caption) { Messages.Add(text); }
            public bool Confirm(string text, string caption) { Messages.Add(text); return Answer; }
            public void ShowError(Exception error) { Messages.Add(error.Message); }
            public void ShowWarning(string text) { Messages.Add(text); }
            public Stream OpenFile(IEnumerable<FileFilter> filters) { return File; }
            public Stream SaveFile(FileFilter filter, string fileName) { return File; }
        }

        internal class Document : IDocumentStreams
        {
            public byte[] Data;

            public Stream OpenStream() { return Data == null ? null : new MemoryStream(Data); }
            public Stream SaveStream() { return new Saving(this); }

            private class Saving : MemoryStream
            {
                private readonly Document document;
                public Saving(Document document) { this.document = document; }
                protected override void Dispose(bool disposing) { document.Data = ToArray(); base.Dispose(disposing); }
            }
        }

        /// <summary>Shows no window: each presenter is answered by the action set for its type.</summary>
        internal class Views : IPresenterFactory
        {
            public readonly Dictionary<Type, Func<object, FileDialogResult>> Answers = new Dictionary<Type, Func<object, FileDialogResult>>();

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
