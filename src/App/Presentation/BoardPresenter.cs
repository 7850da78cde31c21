using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Input;
using App.Clock;
using App.Events;
using App.Licensing;
using Common.Dialogs;
using Common.Support.Formats;

namespace App.Presentation
{
    /// <summary>
    /// The main window: its Activated, Deactivated and TimerTick events drive the presenter.
    /// </summary>
    internal interface IMainWindow
    {
        event CompletionCallback Activated;

        event CompletionCallback Deactivated;

        event CompletionCallback TimerTick;
    }

    /// <summary>
    /// A document kept between runs: OpenStream returns null while none was saved.
    /// </summary>
    internal interface IDocumentStreams
    {
        Stream OpenStream();

        Stream SaveStream();
    }

    /// <summary>
    /// Presenter of the main window: owns the match, follows it as an observer and drives the
    /// board, the clocks, the status line and the commands of the menu.
    /// </summary>
    internal class BoardPresenter : NotifyBase, IGameView
    {
        private const int ParametersKey = 1;
        private const int RotatedKey = 2;
        private const int ShowLastMoveKey = 3;
        private const int ShowPossibleMovesKey = 4;
        private const int ShowTicksKey = 5;
        private const int SoundsKey = 6;
        private const int LanguageKey = 7;
        private static readonly TimeSpan HintTime = TimeSpan.FromSeconds(1);

        private readonly IPresenterFactory _views;
        private IBoardView _view;
        private IMessageDialog _dialogs;
        private IOpenFileService _openFile;
        private ISaveFileService _saveFile;
        private IDocumentStreams _lastGame;
        private IDocumentStreams _settingsStreams;
        private IDispatcher _dispatcher;
        private Match _match;
        private EnginePlayer _hintEngine;
        private readonly DictionaryNode _settings;
        private TrialInfo _trial;
        private GameParametersPresenter _parameters;
        private ActionSequence _lastMove;
        private PlayerColor _turn;
        private bool _isOver = true;
        private bool _isRotated;
        private bool _isBlackInBottom;
        private bool _showLastMove = true;
        private bool _showPossibleMoves = true;
        private bool _showTicks = true;
        private bool _sounds = true;
        private TimeSpan _whiteTimer;
        private TimeSpan _blackTimer;
        private bool _whiteTimerState;
        private bool _blackTimerState;
        private string _gameStatus = string.Empty;
        private IRelayCommand _newGameCommand;
        private IRelayCommand _openGameCommand;
        private IRelayCommand _saveGameCommand;
        private IRelayCommand _undoCommand;
        private IRelayCommand _requestHintCommand;
        private IRelayCommand _offerDrawCommand;
        private IRelayCommand _rotateBoardCommand;
        private IRelayCommand _settingsCommand;
        private IRelayCommand _aboutCommand;

        public BoardPresenter(IPresenterFactory views, DictionaryNode settings)
        {
            _views = views;
            _settings = settings;
        }

        /// <summary>Reads the saved settings; none yet gives empty ones.</summary>
        public static DictionaryNode ReadSettings(IDocumentStreams settings)
        {
            return ReadDocument(settings) as DictionaryNode ?? new DictionaryNode();
        }

        public string ProgramTitle
        {
            get { return AssemblyInfo.GetProduct(typeof(BoardPresenter).Assembly); }
        }

        /// <summary>The settings kept between runs.</summary>
        public DictionaryNode Settings
        {
            get { return _settings; }
        }

        /// <summary>The languages the program has texts for: English and each culture shipped beside it.</summary>
        public IList<CultureInfo> Languages
        {
            get
            {
                List<CultureInfo> languages = new List<CultureInfo> { CultureInfo.GetCultureInfo("en") };
                foreach (string folder in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
                {
                    if (File.Exists(Path.Combine(folder, typeof(BoardPresenter).Assembly.GetName().Name + ".resources.dll")))
                    {
                        languages.Add(CultureInfo.GetCultureInfo(Path.GetFileName(folder)));
                    }
                }
                return languages;
            }
        }

        /// <summary>Uses the language kept in the settings for the texts of this run.</summary>
        public void ApplyLanguage()
        {
            if (_settings.ContainsKey(LanguageKey))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(NodeConverter.ToString(_settings[LanguageKey]));
            }
        }

        /// <summary>
        /// Shows the registration form while the program is in trial; false when the trial has
        /// ended and no key was accepted, so the program must end.
        /// </summary>
        public bool PassTrial()
        {
            if (TrialManager.IsRegistered(_settings))
            {
                return true;
            }
            _trial = new TrialInfo(_settings);
            _views.CreatePresenter(_trial).GetResult();
            return !_trial.EndTrial || TrialManager.IsRegistered(_settings);
        }

        /// <summary>
        /// Joins the presenter to its board, its dialogs, its documents and the dispatcher of the
        /// user interface, and creates the match that plays on that board and the parameters,
        /// whose level names are read once, in the language in use.
        /// </summary>
        public void Attach(IBoardView view, IMessageDialog dialogs, IOpenFileService openFile, ISaveFileService saveFile,
            IDocumentStreams lastGame, IDocumentStreams settings, IDispatcher dispatcher)
        {
            _view = view;
            _dialogs = dialogs;
            _openFile = openFile;
            _saveFile = saveFile;
            _lastGame = lastGame;
            _settingsStreams = settings;
            _dispatcher = dispatcher;
            EngineCatalog.Instance.Dispatcher = dispatcher;
            _match = new Match(new ComputerPlayerFactory(view, dialogs), EngineCatalog.Instance, dispatcher);
            _parameters = new GameParametersPresenter(RuleType.Checkers);
            ApplyBoardOptions();
        }

        /// <summary>
        /// Loads the settings and the last game, or starts a new game when there is none or it
        /// cannot be read.
        /// </summary>
        public void Activate()
        {
            if (_settings.ContainsKey(ParametersKey))
            {
                _parameters.SetNode(_settings[ParametersKey]);
                IsRotated = GetFlag(RotatedKey, _isRotated);
                ShowLastMove = GetFlag(ShowLastMoveKey, _showLastMove);
                ShowPossibleMoves = GetFlag(ShowPossibleMovesKey, _showPossibleMoves);
                ShowTicks = GetFlag(ShowTicksKey, _showTicks);
                Sounds = GetFlag(SoundsKey, _sounds);
            }
            try
            {
                IPersistable game = ReadDocument(_lastGame);
                if (game != null)
                {
                    LoadGame(game);
                    return;
                }
            }
            catch (Exception)
            {
                // A last game that cannot be read is dropped for a new game.
            }
            StartNewGame();
        }

        /// <summary>Saves the game as it stands, and the settings.</summary>
        public void Deactivate()
        {
            if (_match.AreAllPlayersSet())
            {
                WriteDocument(_lastGame, _match.GetNode());
            }
            _settings[ParametersKey] = _parameters.GetNode();
            _settings[RotatedKey] = NodeConverter.ToNode(_isRotated);
            _settings[ShowLastMoveKey] = NodeConverter.ToNode(_showLastMove);
            _settings[ShowPossibleMovesKey] = NodeConverter.ToNode(_showPossibleMoves);
            _settings[ShowTicksKey] = NodeConverter.ToNode(_showTicks);
            _settings[SoundsKey] = NodeConverter.ToNode(_sounds);
            WriteDocument(_settingsStreams, _settings);
        }

        /// <summary>Runs the clock of the side to move.</summary>
        public void Tick()
        {
            _match.HandleClockExpired();
        }

        #region Bound properties

        public TimeSpan WhiteTimer
        {
            get { return _whiteTimer; }
            private set { SetField(ref _whiteTimer, value, "WhiteTimer"); }
        }

        public TimeSpan BlackTimer
        {
            get { return _blackTimer; }
            private set { SetField(ref _blackTimer, value, "BlackTimer"); }
        }

        /// <summary>Whether White's time is running short.</summary>
        public bool WhiteTimerState
        {
            get { return _whiteTimerState; }
            private set { SetField(ref _whiteTimerState, value, "WhiteTimerState"); }
        }

        /// <summary>Whether Black's time is running short.</summary>
        public bool BlackTimerState
        {
            get { return _blackTimerState; }
            private set { SetField(ref _blackTimerState, value, "BlackTimerState"); }
        }

        public string LastMove
        {
            get { return _lastMove == null ? string.Empty : _lastMove.GetNotation(); }
        }

        public string GameStatus
        {
            get { return _gameStatus; }
            private set { SetField(ref _gameStatus, value, "GameStatus"); }
        }

        public bool IsWhiteMoving
        {
            get { return !_isOver && _turn == PlayerColor.White; }
        }

        public bool IsBlackMoving
        {
            get { return !_isOver && _turn == PlayerColor.Black; }
        }

        /// <summary>Whether the user turned the board round.</summary>
        public bool IsRotated
        {
            get { return _isRotated; }
            set
            {
                if (SetField(ref _isRotated, value, "IsRotated"))
                {
                    ApplyBoardOptions();
                }
            }
        }

        /// <summary>Whether Black sits at the foot of the board: so it does while a human plays it.</summary>
        public bool IsBlackInBottom
        {
            get { return _isBlackInBottom; }
            private set
            {
                if (SetField(ref _isBlackInBottom, value, "IsBlackInBottom"))
                {
                    ApplyBoardOptions();
                }
            }
        }

        public bool ShowLastMove
        {
            get { return _showLastMove; }
            set { SetField(ref _showLastMove, value, "ShowLastMove"); }
        }

        public bool ShowPossibleMoves
        {
            get { return _showPossibleMoves; }
            set
            {
                if (SetField(ref _showPossibleMoves, value, "ShowPossibleMoves"))
                {
                    ApplyBoardOptions();
                }
            }
        }

        public bool ShowTicks
        {
            get { return _showTicks; }
            set
            {
                if (SetField(ref _showTicks, value, "ShowTicks"))
                {
                    ApplyBoardOptions();
                }
            }
        }

        public bool Sounds
        {
            get { return _sounds; }
            set
            {
                if (SetField(ref _sounds, value, "Sounds"))
                {
                    ApplyBoardOptions();
                }
            }
        }

        /// <summary>The parameters the next new game is played with.</summary>
        public GameParametersPresenter Parameters
        {
            get { return _parameters; }
        }

        #endregion

        #region Commands

        /// <summary>Shows the parameters dialog; OK starts a new game with them.</summary>
        public IRelayCommand NewGameCommand
        {
            get
            {
                return _newGameCommand ?? (_newGameCommand = new RelayCommand(() =>
                {
                    GameParametersPresenter parameters = new GameParametersPresenter(_parameters.RulesType);
                    parameters.SetNode(_parameters.GetNode());
                    if (_views.CreatePresenter(parameters).GetResult() == FileDialogResult.Accepted)
                    {
                        _parameters = parameters;
                        StartNewGame();
                    }
                }, null));
            }
        }

        /// <summary>Shows the parameters dialog; OK keeps them for the next new game.</summary>
        public IRelayCommand SettingsCommand
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(() =>
                {
                    SettingsPresenter settings = new SettingsPresenter(_parameters.RulesType);
                    settings.SetNode(_parameters.GetNode());
                    if (_views.CreatePresenter(settings).GetResult() == FileDialogResult.Accepted)
                    {
                        _parameters.SetNode(settings.GetNode());
                    }
                }, null));
            }
        }

        public IRelayCommand OpenGameCommand
        {
            get
            {
                return _openGameCommand ?? (_openGameCommand = new RelayCommand(() =>
                {
                    try
                    {
                        using (Stream stream = _openFile.OpenFile(FileFilters))
                        {
                            if (stream != null)
                            {
                                LoadGame(new NodeStreamSerializer(stream).Exit());
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        _dialogs.ShowError(error);
                    }
                }, null));
            }
        }

        public IRelayCommand SaveGameCommand
        {
            get
            {
                return _saveGameCommand ?? (_saveGameCommand = new RelayCommand(() =>
                {
                    try
                    {
                        using (Stream stream = _saveFile.SaveFile(FileFilters[(int)_match.GameKind], string.Empty))
                        {
                            if (stream != null)
                            {
                                _match.GetNode().Save(new NodeStreamSerializer(stream));
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        _dialogs.ShowError(error);
                    }
                }, () => _match.AreAllPlayersSet()));
            }
        }

        /// <summary>Takes back the last move of the player on the board, with the reply to it.</summary>
        public IRelayCommand UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = new RelayCommand(() => _match.Undo(),
                    () => !_isOver && !_match.IsBusy && HasHumanMoved));
            }
        }

        /// <summary>Asks the engine for the best move of the side to move and shows it on the board.</summary>
        public IRelayCommand RequestHintCommand
        {
            get
            {
                return _requestHintCommand ?? (_requestHintCommand = new RelayCommand(() =>
                {
                    _hintEngine.RequestHint(HintTime, move => _view.ShowMove(move));
                }, () => IsHumanToMove));
            }
        }

        /// <summary>Offers a draw from the player on the board to the other side.</summary>
        public IRelayCommand OfferDrawCommand
        {
            get
            {
                return _offerDrawCommand ?? (_offerDrawCommand = new RelayCommand(() => _match.OfferDraw(_turn),
                    () => IsHumanToMove && _match.IsReadyForMove));
            }
        }

        /// <summary>Keeps the chosen language for the next start.</summary>
        public IRelayCommand CreateLanguageCommand(CultureInfo language)
        {
            return new RelayCommand(() =>
            {
                _settings[LanguageKey] = NodeConverter.ToNode(language.Name);
                _dialogs.ShowInfo(LocalizedStrings.NewLanguageWillActivateAfterRestart, LocalizedStrings.Notification);
            }, null);
        }

        public IRelayCommand AboutCommand
        {
            get
            {
                return _aboutCommand ?? (_aboutCommand = new RelayCommand(
                    () => _views.CreatePresenter(new AboutPresenter(_views, _trial, _settings)).GetResult(), null));
            }
        }

        public IRelayCommand RotateBoardCommand
        {
            get { return _rotateBoardCommand ?? (_rotateBoardCommand = new RelayCommand(() => IsRotated = !IsRotated, null)); }
        }

        public IRelayCommand ShowLastMoveCommand
        {
            get { return new RelayCommand(() => ShowLastMove = !ShowLastMove, null); }
        }

        public IRelayCommand ShowPossibleMovesCommand
        {
            get { return new RelayCommand(() => ShowPossibleMoves = !ShowPossibleMoves, null); }
        }

        public IRelayCommand ShowTicksCommand
        {
            get { return new RelayCommand(() => ShowTicks = !ShowTicks, null); }
        }

        public IRelayCommand SoundsCommand
        {
            get { return new RelayCommand(() => Sounds = !Sounds, null); }
        }

        #endregion

        #region IGameView Members

        public void ReportTimeout(PlayerColor color, TimeSpan time, TimeControlKind kind)
        {
            ShowTime(color, time, kind);
        }

        public void ReportDrawDeclined(PlayerColor color)
        {
            _dialogs.ShowInfo(LocalizedStrings.DrawHasBeenRejected, LocalizedStrings.Notification);
        }

        public void SetupBoard(Square size, bool rotated, BoardShift shift, PlayerColor color)
        {
            IsBlackInBottom = _match.IsHuman(PlayerColor.Black);
            _view.ResetBoard();
            _view.SetSize(size);
            _view.Shift(shift);
            SetTimers(default(PlayerClocks));
            _lastMove = null;
            RaisePropertyChanged("LastMove");
            SetTurn(color, 0);
        }

        public void SetTurn(PlayerColor color, int moveNumber)
        {
            _isOver = false;
            _turn = color;
            RaisePropertyChanged("IsWhiteMoving");
            RaisePropertyChanged("IsBlackMoving");
        }

        public void ApplyMove(ActionSequence move, TimeSpan time, PlayerClocks clocks, CompletionCallback completed)
        {
            _lastMove = move;
            _turn = ColorUtil.Opponent(_turn);
            RaisePropertyChanged("LastMove");
            GameStatus = move.Comment ?? string.Empty;
            SetTimers(clocks);
            _view.AnimateMove(move, ShowLastMoveThen(move, completed));
        }

        /// <summary>Once the board is drawn, marks the given last move if Show Last Move is on, then goes on.</summary>
        private CompletionCallback ShowLastMoveThen(ActionSequence lastMove, CompletionCallback completed)
        {
            return () =>
            {
                if (_showLastMove)
                {
                    _view.ShowMove(lastMove);
                }
                completed();
            };
        }

        public void UndoMove(ActionSequence move, CompletionCallback completed)
        {
            ActionSequence[] history = _match.Moves;
            _lastMove = history.Length > 0 ? history[history.Length - 1] : null;
            _turn = ColorUtil.Opponent(_turn);
            RaisePropertyChanged("LastMove");
            GameStatus = string.Empty;
            _view.AnimateTakeBack(move, ShowLastMoveThen(_lastMove ?? new ActionSequence(), completed));
        }

        public void EndGame(GameState state, GameEndType endType, int moveNumber, PlayerClocks clocks)
        {
            _isOver = true;
            RaisePropertyChanged("IsWhiteMoving");
            RaisePropertyChanged("IsBlackMoving");
            SetTimers(clocks);
            string text = DescribeEnd(state.Status, endType);
            GameStatus = string.IsNullOrEmpty(state.Message) ? text : state.Message + " " + text;
            _dialogs.ShowInfo(GameStatus, LocalizedStrings.Notification);
        }

        public void ClearBoard()
        {
            _view.ClearHighlights();
        }

        public void SetTimers(PlayerClocks clocks)
        {
            ShowTime(PlayerColor.White, clocks[PlayerColor.White], TimeControlKind.None);
            ShowTime(PlayerColor.Black, clocks[PlayerColor.Black], TimeControlKind.None);
        }

        public void LoadHistory(ActionSequence[] history)
        {
            _lastMove = history.Length > 0 ? history[history.Length - 1] : null;
            RaisePropertyChanged("LastMove");
            if (_showLastMove && _lastMove != null)
            {
                _view.ShowMove(_lastMove);
            }
        }

        #endregion

        private FileFilter[] FileFilters
        {
            get
            {
                return new FileFilter[]
                {
                    new FileFilter(Draughts.Checkers.Strings.CheckersFiles, ".checkers"),
                    new FileFilter(Draughts.Checkers.Strings.GiveawayCheckersFiles, ".giveaway"),
                };
            }
        }

        private bool IsHumanToMove
        {
            get { return !_isOver && _match.AreAllPlayersSet() && _match.IsHuman(_turn) && !_match.IsBusy; }
        }

        /// <summary>
        /// Moves alternate, so the last one was made by the side not to move and, with two or
        /// more, both sides have moved.
        /// </summary>
        private bool HasHumanMoved
        {
            get
            {
                int count = _match.Moves.Length;
                return count > 1 || (count == 1 && _match.IsHuman(ColorUtil.Opponent(_turn)));
            }
        }

        /// <summary>Starts a new game with the current parameters.</summary>
        private void StartNewGame()
        {
            _match.StopGame();
            _match.StartGame(_parameters.RulesType);
            PlayerColor human = _parameters.HumanColor;
            PlayerColor other = ColorUtil.Opponent(human);
            _match.SetController(human, PlayerType.Human);
            _match.SetController(other, _parameters.IsOpponentComputer ? PlayerType.Computer : PlayerType.Human);
            if (_parameters.IsBlitz)
            {
                _match.SetLimit(human, LimitType.Time, _parameters.BlitzTime);
                _match.SetLimit(other, LimitType.Time, _parameters.BlitzTime);
            }
            else
            {
                _match.SetLimit(human, LimitType.Nodes, TimeSpan.Zero);
                _match.SetLimit(other, _parameters.IsOpponentComputer ? LimitType.Depth : LimitType.Nodes,
                    _parameters.ComputerLevelTimePerMove);
            }
            GameStatus = string.Empty;
            _match.AddObserver(this);
            AddHintEngine();
            _match.ResetGame();
            _match.Restart();
        }

        /// <summary>
        /// Goes on with a saved match: a new one, followed from the start, reads it and so tells
        /// its observers the board, the clocks, the history and where the game stands; a game
        /// saved stopped, neither over nor waiting for a move, is resumed.
        /// </summary>
        private void LoadGame(IPersistable game)
        {
            _match.StopGame();
            _match = new Match(new ComputerPlayerFactory(_view, _dialogs), EngineCatalog.Instance, _dispatcher);
            GameStatus = string.Empty;
            _match.AddObserver(this);
            _match.SetNode(game);
            if (!_isOver && !_match.IsWaiting)
            {
                _match.Resume();
            }
            AddHintEngine();
        }

        /// <summary>Sets an engine beside the match, following its game, to answer the hints.</summary>
        private void AddHintEngine()
        {
            _hintEngine = (EnginePlayer)EngineCatalog.Instance.CreatePlayer(_match.GameKind);
            _match.AddObserver(_hintEngine);
            _hintEngine.LoadHistory(_match.Moves);
        }

        private void ShowTime(PlayerColor color, TimeSpan used, TimeControlKind kind)
        {
            TimeSpan limit = _match.GetBlitzTime(color);
            TimeSpan shown = limit > TimeSpan.Zero ? limit - used : used;
            if (shown < TimeSpan.Zero)
            {
                shown = TimeSpan.Zero;
            }
            if (color == PlayerColor.White)
            {
                WhiteTimer = shown;
                WhiteTimerState = kind != TimeControlKind.None;
            }
            else
            {
                BlackTimer = shown;
                BlackTimerState = kind != TimeControlKind.None;
            }
        }

        /// <summary>
        /// GameOver is a win of Black and Timeout a win of White; a game ended by the clock is
        /// marked Resigned, one given up is marked Drawn.
        /// </summary>
        private static string DescribeEnd(MoveStatus status, GameEndType endType)
        {
            if (status == MoveStatus.Abandoned)
            {
                return LocalizedStrings.Draw;
            }
            bool blackWon = status == MoveStatus.GameOver;
            switch (endType)
            {
                case GameEndType.Resigned:
                    return blackWon ? LocalizedStrings.WhiteTimeIsOver : LocalizedStrings.BlackTimeIsOver;
                case GameEndType.Drawn:
                    return blackWon ? LocalizedStrings.WhiteGivesUp : LocalizedStrings.BlackGivesUp;
                default:
                    return blackWon ? LocalizedStrings.BlackHasWon : LocalizedStrings.WhiteHasWon;
            }
        }

        private void ApplyBoardOptions()
        {
            // Black starts at the foot of the unturned board, and the clocks start with Black's
            // at the top: so the board is turned unless exactly one of the two turns it.
            _view.IsFlipped = _isRotated == _isBlackInBottom;
            _view.ShowPossibleMoves = _showPossibleMoves;
            _view.ShowCoordinateLabels = _showTicks;
            _view.PlaySounds = _sounds;
        }

        private bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private bool GetFlag(int key, bool fallback)
        {
            return _settings.ContainsKey(key) ? NodeConverter.GetBool(_settings[key]) : fallback;
        }

        private static IPersistable ReadDocument(IDocumentStreams document)
        {
            using (Stream stream = document.OpenStream())
            {
                return stream == null ? null : new NodeStreamSerializer(stream).Exit();
            }
        }

        private static void WriteDocument(IDocumentStreams document, IPersistable node)
        {
            using (Stream stream = document.SaveStream())
            {
                node.Save(new NodeStreamSerializer(stream));
            }
        }
    }
}
