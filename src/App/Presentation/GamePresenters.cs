/*
 * Holds the bindable objects behind the game screen: observable lists of pieces and move rows, a
 * move-row item that notifies on change, the game-setup settings, and the player whose moves come
 * from selections on the board. GameParametersPresenter turns two fixed static tables, engine
 * think times and blitz clock lengths, into selectable indexes. It raises a notification for every
 * property derived from a changed field and round-trips its fields through a keyed DictionaryNode.
 * ComputerPlayerFactory picks, per player type, either an engine player from EngineCatalog or a
 * ComputerPlayer tied to the board view. Once ComputeMove hands a ComputerPlayer a move list and
 * time log, it waits for the view's MoveSelected event, records one move's duration and
 * unsubscribes. Undo, game end and board clearing cancel that wait.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App.Clock;
using App.Events;
using Common.Dialogs;
using Common.Support.Formats;

namespace App.Presentation
{
    /// <summary>
    /// Observable list of BoardUnit items; it adds no members and only gives that element type a
    /// concrete class.
    /// </summary>
    internal class PieceCollection : ObservableList<BoardUnit>
    {
    }

    /// <summary>
    /// Observable list of MoveRecord rows, with no members of its own.
    /// </summary>
    internal class MoveRecordList : ObservableList<MoveRecord>
    {
    }

    /// <summary>
    /// One row of the move list: a move number with the text of the first and second move in that
    /// row, raising a change notification for each property. Equality and hashing compare all three
    /// values.
    /// </summary>
    internal class MoveRecord : NotifyBase
    {
        /// <summary>
        /// Names passed to RaisePropertyChanged; each must match the property name it reports, or
        /// bindings on that property stop refreshing.
        /// </summary>
        public const string NumberPropertyName = "Number";

        public const string FirstMovePropertyName = "FirstMove";

        public const string SecondMovePropertyName = "SecondMove";

        private int _number;

        private string _firstMove;

        private string _secondMove;

        /// <summary>
        /// Both move texts start as empty strings rather than null. Because the fields begin null,
        /// each assignment counts as a change and raises its notification. The number stays 0.
        /// </summary>
        public MoveRecord()
        {
            FirstMove = string.Empty;
            SecondMove = string.Empty;
        }

        /// <summary>Номер хода.</summary>
        [ObfuscationAttribute()]
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    RaisePropertyChanged(NumberPropertyName);
                }
            }
        }

        /// <summary>Запись первого хода в строке.</summary>
        [ObfuscationAttribute()]
        public string FirstMove
        {
            get
            {
                return _firstMove;
            }
            set
            {
                // String inequality compares by value, so assigning an equal but separate string
                // raises no notification.
                if (_firstMove != value)
                {
                    _firstMove = value;
                    RaisePropertyChanged(FirstMovePropertyName);
                }
            }
        }

        /// <summary>Запись второго хода в строке.</summary>
        [ObfuscationAttribute()]
        public string SecondMove
        {
            get
            {
                return _secondMove;
            }
            set
            {
                if (_secondMove != value)
                {
                    _secondMove = value;
                    RaisePropertyChanged(SecondMovePropertyName);
                }
            }
        }

        /// <summary>
        /// Two rows are equal when the number and both move texts match by value; null or any
        /// object that is not a MoveRecord is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MoveRecord other = obj as MoveRecord;
            if (other == null)
                return false;
            return other._firstMove == _firstMove && other._number == _number && other._secondMove == _secondMove;
        }

        /// <summary>
        /// XORs the hashes of the non-null move texts with the number, so rows equal under Equals
        /// get equal hashes; a null text adds nothing. Example: number 3 with two empty texts gives
        /// h ^ h ^ 3, and since h ^ h is 0, the hash is 3.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            if (_firstMove != null)
            {
                hash ^= _firstMove.GetHashCode();
            }
            if (_secondMove != null)
            {
                hash ^= _secondMove.GetHashCode();
            }
            hash ^= _number;
            return hash;
        }
    }

    /// <summary>Настройки, связанные с правилами расстановки шашек.</summary>
    internal class GameParametersPresenter : NotifyBase, INodeSlot, IEquatable<GameParametersPresenter>
    {
        /// <summary>
        /// Notification names. IsOpponentComputer, ComputerLevelName, ComputerLevelTimePerMove,
        /// ComputerLevelDescription, BlitzTime, IsComputerLevelSelectable and IsBlitz have no
        /// setter. They are raised from the setters of the fields they are computed from.
        /// </summary>
        public const string RulesTypePropertyName = "RulesType";

        public const string OpponentTypePropertyName = "OpponentType";

        public const string ComputerLevelPropertyName = "ComputerLevel";

        public const string IsOpponentComputerPropertyName = "IsOpponentComputer";

        public const string ComputerLevelNamePropertyName = "ComputerLevelName";

        public const string ComputerLevelTimePerMovePropertyName = "ComputerLevelTimePerMove";

        public const string ComputerLevelDescriptionPropertyName = "ComputerLevelDescription";

        public const string UseOpenningBooksPropertyName = "UseOpenningBooks";

        public const string HumanColorPropertyName = "HumanColor";

        public const string BlitzTimeIndexPropertyName = "BlitzTimeIndex";

        public const string BlitzTimePropertyName = "BlitzTime";

        public const string TimeControlPropertyName = "TimeControl";

        public const string IsComputerLevelSelectablePropertyName = "IsComputerLevelSelectable";

        public const string IsBlitzPropertyName = "IsBlitz";

        /// <summary>
        /// Keys of the saved settings node. Previously saved settings are read by these numbers, so
        /// an existing number must never be reused for another field.
        /// </summary>
        private const int RulesTypeKey = 1;

        private const int OpponentTypeKey = 2;

        private const int HumanColorKey = 3;

        private const int TimeControlKey = 4;

        private const int BlitzTimeIndexKey = 5;

        private const int ComputerLevelKey = 6;

        private const int UseOpenningBooksKey = 7;

        /// <summary>
        /// Engine settings per level, indexed by _computerLevel and filled once by the static
        /// constructor.
        /// </summary>
        private static readonly ComputerLevel[] ComputerLevels;

        /// <summary>
        /// Blitz clock lengths, indexed by _blitzTimeIndex and filled once by the static
        /// constructor.
        /// </summary>
        private static readonly System.TimeSpan[] BlitzTimes;

        /// <summary>Индекс последнего уровня блица.</summary>
        public static readonly int MaxBlitzIndex;

        /// <summary>Индекс последнего уровня безлимитной игры.</summary>
        public static readonly int MaxComputerLevel;

        /// <summary>Выбранные пользователем правила расстановки шашек.</summary>
        private RuleType _rulesType;

        /// <summary>Противник компьютер или человек.</summary>
        private PresenterMode _opponentType;

        /// <summary>Индекс уровня компьютера в списке уровней.</summary>
        private int _computerLevel;

        /// <summary>Использовать базу дебютов компьютера.</summary>
        private bool _useOpenningBooks;

        /// <summary>Цвет игрока-человека.</summary>
        private PlayerColor _humanColor;

        /// <summary>Индекс выбранного времени блица в списке времен блица.</summary>
        private int _blitzTimeIndex;

        /// <summary>Контроль времени в партии (блицпартия или без контроля).</summary>
        private ToggleState _timeControl;

        /// <summary>
        /// Builds both tables before any instance exists and derives each table's last valid index
        /// from its length. Stored indexes refer to positions in these arrays, so inserting or
        /// removing an entry shifts which setting a previously saved index selects.
        /// </summary>
        static GameParametersPresenter()
        {
            // Настройки уровней безлимитной игры
            ComputerLevels = new ComputerLevel[]
            {
                // Уровень 1: пятьдесят миллисекунд
                new ComputerLevel(new System.TimeSpan(0, 0, 0, 0, 50), LocalizedStrings.ComputerLevelBasic, ""),
             // Уровень 2: полсекунды
             new ComputerLevel(new System.TimeSpan(0, 0, 0, 0, 500), LocalizedStrings.ComputerLevelBasic, ""),
             // Уровень 3: секунда
             new ComputerLevel(new System.TimeSpan(0, 0, 1), LocalizedStrings.ComputerLevelBasic, ""),
             // Уровень 4: три секунды
             new ComputerLevel(new System.TimeSpan(0, 0, 3), LocalizedStrings.ComputerLevelIntermediate, ""),
             // Уровень 5: пять секунд
             new ComputerLevel(new System.TimeSpan(0, 0, 5), LocalizedStrings.ComputerLevelIntermediate, ""),
             // Уровень 6: десять секунд
             new ComputerLevel(new System.TimeSpan(0, 0, 10), LocalizedStrings.ComputerLevelIntermediate, ""),
             // Уровень 7: двадцать секунд
             new ComputerLevel(new System.TimeSpan(0, 0, 20), LocalizedStrings.ComputerLevelIntermediate, ""),
             // Уровень 8: тридцать секунд
             new ComputerLevel(new System.TimeSpan(0, 0, 30), LocalizedStrings.ComputerLevelAdvanced, ""),
             // Уровень 9: минута
             new ComputerLevel(new System.TimeSpan(0, 1, 0), LocalizedStrings.ComputerLevelAdvanced, ""),
             // Уровень 10: полторы минуты
             new ComputerLevel(new System.TimeSpan(0, 1, 30), LocalizedStrings.ComputerLevelMaster, "")
            };

            // Настройки уровней блица
            BlitzTimes = new System.TimeSpan[]
            {
                // Уровень 1: одна минута
                new System.TimeSpan(0, 1, 0),
             // Уровень 2: три минуты
             new System.TimeSpan(0, 3, 0),
             // Уровень 3: пять минут
             new System.TimeSpan(0, 5, 0),
             // Уровень 4: семь минут
             new System.TimeSpan(0, 7, 0),
             // Уровень 5: десять минут
             new System.TimeSpan(0, 10, 0),
             // Уровень 6: пятнадцать минут
             new System.TimeSpan(0, 15, 0),
             // Уровень 7: тридцать минут
             new System.TimeSpan(0, 30, 0),
             // Уровень 8: один час
             new System.TimeSpan(1, 0, 0),
             // Уровень 9: полтора часа
             new System.TimeSpan(1, 30, 0),
             // Уровень 10: два часа
             new System.TimeSpan(2, 0, 0)
            };

            // With ten entries in each table, both bounds are 10 - 1 = 9.
            MaxBlitzIndex = BlitzTimes.Length - 1;
            MaxComputerLevel = ComputerLevels.Length - 1;
        }

        /// <summary>
        /// Defaults: computer opponent, human plays Black, no time control, opening books on. Both
        /// indexes start mid-table: the blitz index is 10 / 2 = 5, the 15-minute entry, and the
        /// computer level is 9 / 2 = 4, the five-second level.
        /// </summary>
        public GameParametersPresenter(RuleType rulesType)
        {
            _rulesType = rulesType;
            // Primary is the mode that IsOpponentComputer treats as a computer opponent.
            _opponentType = PresenterMode.Primary;
            _humanColor = PlayerColor.Black;
            _timeControl = ToggleState.Off;

            _blitzTimeIndex = BlitzTimes.Length / 2;
            _computerLevel = MaxComputerLevel / 2;

            _useOpenningBooks = true;
        }

        /// <summary>Выбранные пользователем правила расстановки шашек.</summary>
        [ObfuscationAttribute()]
        public RuleType RulesType
        {
            get
            {
                return _rulesType;
            }
            // Assigns and notifies even when the value is unchanged.
            set
            {
                _rulesType = value;
                base.RaisePropertyChanged(RulesTypePropertyName);
            }
        }

        /// <summary>Противник компьютер или человек.</summary>
        [ObfuscationAttribute()]
        public PresenterMode OpponentType
        {
            get
            {
                return _opponentType;
            }
            // Also raises the two derived flags, because IsOpponentComputer and
            // IsComputerLevelSelectable are computed from this field; without them, bindings would
            // keep the old values.
            set
            {
                _opponentType = value;
                RaisePropertyChanged(OpponentTypePropertyName);
                RaisePropertyChanged(IsOpponentComputerPropertyName);
                RaisePropertyChanged(IsComputerLevelSelectablePropertyName);
            }
        }

        /// <summary>Индекс уровня компьютера в списке уровней.</summary>
        [ObfuscationAttribute()]
        public int ComputerLevel
        {
            get
            {
                return _computerLevel;
            }
            // Takes an index into ComputerLevels, meaningful from 0 to MaxComputerLevel; the value
            // is not checked here, and CurrentComputerLevel throws IndexOutOfRangeException on the
            // first read outside that range. Name, description and time per move all read the
            // entry at this index, so they are raised too.
            set
            {
                _computerLevel = value;
                RaisePropertyChanged(ComputerLevelPropertyName);
                RaisePropertyChanged(ComputerLevelDescriptionPropertyName);
                RaisePropertyChanged(ComputerLevelNamePropertyName);
                RaisePropertyChanged(ComputerLevelTimePerMovePropertyName);
            }
        }

        /// <summary>Возвращает true, если выбранный противник компьютер.</summary>
        [ObfuscationAttribute()]
        public bool IsOpponentComputer
        {
            get
            {
                // Primary means the computer, matching the first entry of OpponentTypeChoices.
                return OpponentType == PresenterMode.Primary;
            }
        }

        /// <summary>Настройки выбранного уровня компьютера.</summary>
        public global::ComputerLevel CurrentComputerLevel
        {
            // Every ComputerLevel* display property reads the table entry through here.
            get
            {
                return ComputerLevels[_computerLevel];
            }
        }

        // Необходим для работы привязки к списку в представлении

        /// <summary>Имя выбранного уровня компьютера.</summary>
        [ObfuscationAttribute()]
        public string ComputerLevelName
        {
            get
            {
                return CurrentComputerLevel.Name;
            }
        }

        // Необходим для работы привязки к списку в представлении

        /// <summary>Время на ход для выбранного уровня компьютера.</summary>
        [ObfuscationAttribute()]
        public System.TimeSpan ComputerLevelTimePerMove
        {
            get
            {
                return CurrentComputerLevel.TimePerMove;
            }
        }

        // Необходим для работы привязки к списку в представлении

        /// <summary>Описание выбранного уровня компьютера.</summary>
        [ObfuscationAttribute()]
        public string ComputerLevelDescription
        {
            get
            {
                return CurrentComputerLevel.Description;
            }
        }

        /// <summary>Использовать базу дебютов компьютера.</summary>
        [ObfuscationAttribute()]
        public bool UseOpenningBooks
        {
            get
            {
                return _useOpenningBooks;
            }
            set
            {
                _useOpenningBooks = value;
                RaisePropertyChanged(UseOpenningBooksPropertyName);
            }
        }

        /// <summary>Цвет игрока-человека.</summary>
        [ObfuscationAttribute()]
        public PlayerColor HumanColor
        {
            get
            {
                return _humanColor;
            }
            set
            {
                _humanColor = value;
                RaisePropertyChanged(HumanColorPropertyName);
            }
        }

        /// <summary>Индекс выбранного времени блица в списке времен блица.</summary>
        [ObfuscationAttribute()]
        public int BlitzTimeIndex
        {
            get
            {
                return _blitzTimeIndex;
            }
            // Notifies only on an actual change, and then also for BlitzTime, which looks up
            // BlitzTimes at this index; meaningful range is 0 to MaxBlitzIndex.
            set
            {
                if (_blitzTimeIndex != value)
                {
                    _blitzTimeIndex = value;
                    RaisePropertyChanged(BlitzTimeIndexPropertyName);
                    RaisePropertyChanged(BlitzTimePropertyName);
                }
            }
        }

        /// <summary>Отображает выбраное время в блице.</summary>
        [ObfuscationAttribute()]
        public System.TimeSpan BlitzTime
        {
            get
            {
                // Example: index 5 gives fifteen minutes, index 9 two hours.
                return BlitzTimes[BlitzTimeIndex];
            }
        }

        /// <summary>Контроль времени в партии (блицпартия или без контроля).</summary>
        [ObfuscationAttribute()]
        public ToggleState TimeControl
        {
            get
            {
                return _timeControl;
            }
            set
            {
                // A change flips IsBlitz and can flip IsComputerLevelSelectable, so both are
                // raised along with TimeControl.
                if (_timeControl != value)
                {
                    _timeControl = value;
                    RaisePropertyChanged(TimeControlPropertyName);
                    RaisePropertyChanged(IsComputerLevelSelectablePropertyName);
                    RaisePropertyChanged(IsBlitzPropertyName);
                }
            }
        }

        /// <summary>
        ///  Возвращает true, если уровень компьютера можно изменить.
        /// </summary>
        /// <remarks>
        /// Уровень можно изменить только если противник компьютер и отключен контроль времени.
        /// </remarks>
        [ObfuscationAttribute()]
        public bool IsComputerLevelSelectable
        {
            get
            {
                // Example: a computer opponent with TimeControl On gives false, as does a human
                // opponent with either time control; only Primary with Off gives true.
                return OpponentType == PresenterMode.Primary && TimeControl == ToggleState.Off;
            }
        }

        /// <summary>Возвращает true, если включен контроль времени (блиц).</summary>
        [ObfuscationAttribute()]
        public bool IsBlitz
        {
            get
            {
                return TimeControl == ToggleState.On;
            }
        }

        /// <summary>Список доступных правил игры в расстановке шашек</summary>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<RuleType, string>> RulesTypeChoices
        {
            get
            {
                // Copies the engine catalog's rule list into a new list on every read, so a caller
                // changing the returned list does not touch the catalog's source.
                return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<RuleType, string>>(EngineCatalog.Instance.GetRules());
            }
        }

        /// <summary>Список возможных типов противника, с которым будет играть текущий пользователь.</summary>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<PresenterMode, string>> OpponentTypeChoices
        {
            get
            {
                // A new two-entry list on every read: Primary labelled computer versus human,
                // Secondary human versus human.
                return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<PresenterMode, string>>()
                {
                   // Компьютер
                   new System.Collections.Generic.KeyValuePair<PresenterMode, string>(PresenterMode.Primary, LocalizedStrings.ComputerVsHuman),
                // Человек
                new System.Collections.Generic.KeyValuePair<PresenterMode, string>(PresenterMode.Secondary, LocalizedStrings.HumanVsHuman)
                };
            }
        }

        /// <summary>Список типов игр с контролем времени или без него.</summary>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<ToggleState, string>> TimeControlChoices
        {
            get
            {
                // Two entries: Off for play without a clock, On for blitz.
                return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ToggleState, string>>()
                {
                   // Безлимитная игра без контроля времени
                   new System.Collections.Generic.KeyValuePair<ToggleState, string>(ToggleState.Off, LocalizedStrings.NoControl),
                // Игра с контролем времени - блиц
                new System.Collections.Generic.KeyValuePair<ToggleState, string>(ToggleState.On, LocalizedStrings.Blitz)
                };
            }
        }

        /// <summary>
        /// Writes each stored field under its fixed key: enums as their int values, the two indexes
        /// as ints, the opening-book flag as a bool. Derived properties are not written, since they
        /// are recomputed from these fields.
        /// </summary>
        public IPersistable GetNode()
        {
            return
                new DictionaryNode
                {
                  { RulesTypeKey, NodeConverter.ToNode((int)_rulesType) },
                  { OpponentTypeKey, NodeConverter.ToNode((int)_opponentType) },
                  { HumanColorKey, NodeConverter.ToNode((int)_humanColor) },
                  { TimeControlKey, NodeConverter.ToNode((int)_timeControl) },
                  { BlitzTimeIndexKey, NodeConverter.ToNode(_blitzTimeIndex) },
                  { ComputerLevelKey, NodeConverter.ToNode(_computerLevel) },
                  { UseOpenningBooksKey, NodeConverter.ToNode(_useOpenningBooks) }
                };
        }

        /// <summary>
        /// Reads back the keys written by GetNode and casts each int to its enum. Fields are
        /// assigned directly, so no change notification is raised. The restored indexes are used as
        /// they are and must lie within the current tables.
        /// </summary>
        public void SetNode(IPersistable node)
        {
            DictionaryNode values = NodeConverter.Cast<DictionaryNode>(node);
            _rulesType = (RuleType)NodeConverter.GetInt(values[RulesTypeKey]);
            _opponentType = (PresenterMode)NodeConverter.GetInt(values[OpponentTypeKey]);
            _humanColor = (PlayerColor)NodeConverter.GetInt(values[HumanColorKey]);
            _timeControl = (ToggleState)NodeConverter.GetInt(values[TimeControlKey]);
            _blitzTimeIndex = NodeConverter.GetInt(values[BlitzTimeIndexKey]);
            _computerLevel = NodeConverter.GetInt(values[ComputerLevelKey]);
            _useOpenningBooks = NodeConverter.GetBool(values[UseOpenningBooksKey]);
        }

        /// <summary>
        /// Compares the seven persisted fields; derived values follow from them, so two instances
        /// equal here show identical settings.
        /// </summary>
        public bool Equals(GameParametersPresenter other)
        {
            return _rulesType == other._rulesType && _opponentType == other._opponentType && _humanColor == other._humanColor && _timeControl == other._timeControl && _blitzTimeIndex == other._blitzTimeIndex && _computerLevel == other._computerLevel && _useOpenningBooks == other._useOpenningBooks;
        }
    }

    /// <summary>Игрок, ходы которого выбираются на доске в представлении.</summary>
    internal class ComputerPlayer : IComputerPlayer, IGameView, INodeSlot
    {
        /// <summary>Модель для представления.</summary>
        private IBoardView _view;

        /// <summary>Сервис диалоговых окон.</summary>
        private IMessageDialog _dialogs;

        /// <summary>Объект, задающий ход игрока.</summary>
        private IMoveTimeLog _timeLog;

        /// <summary>
        /// Stores the board view and dialog service; no event subscription is made until
        /// ComputeMove.
        /// </summary>
        public ComputerPlayer(IBoardView view, IMessageDialog dialogs)
        {
            _view = view;
            _dialogs = dialogs;
        }

        /// <summary>
        /// Ignores selections while no ComputeMove is pending. Otherwise it unsubscribes first, so
        /// one ComputeMove records at most one move. It then passes the selected move and its time
        /// to the log and drops the log.
        /// </summary>
        private void OnMoveSelected(object sender, MoveEventArgs e)
        {
            if (_timeLog == null)
                return;
            _view.MoveSelected -= OnMoveSelected;
            _timeLog.RecordDuration(e.SelectedMove, e.MoveTime);
            _timeLog = null;
        }

        public void ComputeMove(MoveList moves, PlayerClocks clocks, int moveNumber, IMoveTimeLog timeLog)
        {
            // The log is stored and the clock of the side to move started before subscribing and
            // before the moves are shown. A selection raised while the list is being set therefore
            // finds the log ready.
            _timeLog = timeLog;
            _timeLog.StartClock();
            // Each call adds one subscription; OnMoveSelected, UndoMove, EndGame and ClearBoard
            // remove it.
            _view.MoveSelected += OnMoveSelected;
            _view.SetMoveList(moves);
        }

        public PlayerColor Color
        {
            get;
            set;
        }

        /// <summary>
        /// No-op: nothing of this player's state depends on a declined draw.
        /// </summary>
        public void ReportDrawDeclined(PlayerColor color)
        {
        }

        public bool IsThinking
        {
            // Always false: this player computes nothing itself, its move arrives through the
            // view.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a confirmation naming the opposite color as the side offering the draw. Example:
        /// with Color Black the opponent is White, so the White-offers text is used. Confirming
        /// calls AcceptDraw, otherwise DeclineDraw; exactly one of the two is called.
        /// </summary>
        public void SetDrawAcceptor(IDrawResponder responder)
        {
            if (_dialogs.Confirm(ColorUtil.Opponent(Color) == PlayerColor.White ? LocalizedStrings.HumanWhiteOffersDraw : LocalizedStrings.HumanBlackOffersDraw, LocalizedStrings.HumanDraw))
            {
                responder.AcceptDraw();
                return;
            }
            responder.DeclineDraw();
        }

        /// <summary>
        /// No-op: this player keeps no clock or board state of its own.
        /// </summary>
        public void SetLimit(LimitType limit, System.TimeSpan time)
        {
        }

        public void SetTimers(PlayerClocks clocks)
        {
        }

        public void SetupBoard(Square size, bool rotated, BoardShift shift, PlayerColor color)
        {
        }

        public void LoadHistory(ActionSequence[] history)
        {
        }

        public void SetTurn(PlayerColor color, int moveNumber)
        {
        }

        public void ApplyMove(ActionSequence move, System.TimeSpan time, PlayerClocks clocks, CompletionCallback completed)
        {
            // Calls back at once, so the caller continues without waiting on this player.
            completed();
        }

        /// <summary>
        /// Drops any pending log and unsubscribes, so a board selection made after the undo is not
        /// recorded against the move that was taken back; then reports completion.
        /// </summary>
        public void UndoMove(ActionSequence move, CompletionCallback completed)
        {
            _timeLog = null;
            _view.MoveSelected -= OnMoveSelected;
            completed();
        }

        /// <summary>
        /// Cancels a pending selection as UndoMove does, and also clears the view's highlights.
        /// </summary>
        public void EndGame(GameState state, GameEndType endType, int moveNumber, PlayerClocks clocks)
        {
            _timeLog = null;
            _view.MoveSelected -= OnMoveSelected;
            _view.ClearHighlights();
        }

        public void ReportTimeout(PlayerColor color, System.TimeSpan time, TimeControlKind kind)
        {
        }

        public void ClearBoard()
        {
            // A stopped game asks for no move any more: a later selection on the board, meant for
            // the next game's player, must not reach this one.
            _timeLog = null;
            _view.MoveSelected -= OnMoveSelected;
        }

        /// <summary>
        /// Persists nothing: returns an empty node, and SetNode ignores what it is given.
        /// </summary>
        public IPersistable GetNode()
        {
            return new DictionaryNode();
        }

        public void SetNode(IPersistable node)
        {
        }
    }

    /// <summary>Аргумент события "Сделан ход".</summary>
    internal class MoveEventArgs : System.EventArgs
    {

        /// <summary>
        /// The move picked on the board, passed unchanged to IMoveTimeLog.RecordDuration; both
        /// properties are fixed at construction.
        /// </summary>
        public int SelectedMove
        {
            get;
            private set;
        }

        /// <summary>
        /// Time spent on the move, passed alongside SelectedMove to RecordDuration.
        /// </summary>
        public System.TimeSpan MoveTime
        {
            get;
            private set;
        }

        public MoveEventArgs(int selectedMove, System.TimeSpan moveTime)
        {
            SelectedMove = selectedMove;
            MoveTime = moveTime;
        }
    }

    /// <summary>
    /// Creates a player for one side from the rules, the player type and the color.
    /// </summary>
    internal class ComputerPlayerFactory : IComputerPlayerFactory
    {
        /// <summary>Модель для представления.</summary>
        private IBoardView _view;

        /// <summary>Сервис диалоговых окон.</summary>
        private IMessageDialog _dialogs;

        public ComputerPlayerFactory(IBoardView view, IMessageDialog dialogs)
        {
            _view = view;
            _dialogs = dialogs;
        }

        /// <summary>
        /// Computer sides get an engine player for the rules from EngineCatalog. Human sides get a
        /// ComputerPlayer bound to this factory's view, so every human-side player it creates reads
        /// selections from that same view. Any other type throws ArgumentException. The color is
        /// set on the player in both cases.
        /// </summary>
        public IComputerPlayer CreatePlayer(RuleType rules, PlayerType playerType, PlayerColor color)
        {
            switch (playerType)
            {
                case PlayerType.Computer:
                    {
                        IComputerPlayer player = EngineCatalog.Instance.CreatePlayer(rules);
                        player.Color = color;
                        return player;
                    }
                case PlayerType.Human:
                    return new ComputerPlayer(_view, _dialogs) { Color = color };
                default:
                    throw new ArgumentException("player");
            }
        }

        /// <summary>
        /// No-op: this factory keeps no reference to the players it creates.
        /// </summary>
        public void ReleasePlayer(IComputerPlayer player)
        {
        }
    }
}
