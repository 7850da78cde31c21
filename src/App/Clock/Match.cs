/*
 * Runs a game between two players and any number of observers. StartGame creates the game through
 * the factory, and SetController creates a player for each color. RequestMove asks the current
 * player to compute a move, passing this object. RecordDuration, called with a move index and
 * duration, charges the time, applies the move, broadcasts it to the other player and the
 * observers, and then calls SetState. SetState requests the next move while the status is Illegal
 * and notifies everyone when the game ends. Broadcasts complete through counted callbacks, and
 * calls arriving meanwhile are deferred until they finish.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using App.Events;
using Common.Support.Formats;

#endregion

namespace App.Clock
{
    internal class Match : IMoveTimeLog, IDrawResponder, INodeSlot, IEquatable<Match>
    {
        #region Public fields

        /// <summary>
        /// The time limit reported while no game has been created
        /// </summary>
        public const Int32 DefaultTimeLimit = 32;
        #endregion

        #region Constants

        // Key of the suspended flag in the stored state
        private const Int32 SuspendedKey = 10;
        #endregion

        #region Private fields

        // Manager fields

        private IGame m_game;

        /// <summary>
        /// Both arrays have two entries indexed by (int)PlayerColor; one player instance may fill
        /// both slots.
        /// </summary>
        private IComputerPlayer[] m_players;
        private PlayerType[] m_playerTypes;

        private List<IGameView> m_observers;
        /// <summary>
        /// Per-color accumulated time. ResetGame and ResetDisplacement reset it, and it is pushed
        /// into m_clock after each move.
        /// </summary>
        private PlayerClocks m_clockTimes;
        /// <summary>
        /// The move list taken at the last RequestMove; CurrentColor and RecordDuration's index
        /// lookup both read it.
        /// </summary>
        private MoveList m_moves;

        /// <summary>
        /// Set once a player has been asked for a move; cleared when a move is recorded or the game
        /// stops, suspends or ends.
        /// </summary>
        private Boolean m_waiting;

        private IComputerPlayerFactory m_playerFactory;
        private IGameFactory m_gameFactory;

        // Timing

        private ChessClock m_clock;

        // State

        private GameState m_state;
        /// <summary>
        /// Passed to every EndGame call; ConcludeForColor sets it before changing the state.
        /// </summary>
        private GameEndType m_endType;
        private RuleType m_rules;
        private IDispatcher m_dispatcher;

        // Draw offers

        private PlayerColor m_drawOfferer;
        private Boolean m_drawOffered;

        private Boolean m_suspended;

        // Set while a move duration is being recorded
        private volatile Boolean m_recordingMove;

        /// <summary>
        /// Null except between BeginDeferring and FlushDeferred; while it is non-null, Defer queues
        /// callbacks here instead of running them.
        /// </summary>
        private List<CompletionCallback> m_deferedTimerCallbacks;

        #endregion

        #region Initialization/destruction code
        public Match(IComputerPlayerFactory playerFactory, IGameFactory gameFactory)
            : this(playerFactory, gameFactory, NullObjects.Instance)
        {

        }

        public Match(IComputerPlayerFactory playerFactory, IGameFactory gameFactory, IDispatcher dispatcher)
        {
            m_playerFactory = playerFactory;
            m_gameFactory = gameFactory;
            m_dispatcher = dispatcher;

            m_observers = new List<IGameView>();
            m_clock = new ChessClock();
            m_players = new IComputerPlayer[2];
            m_playerTypes = new PlayerType[2];
            m_state = new GameState(MoveStatus.Ok, null);
            m_endType = GameEndType.Normal;
            m_clockTimes = default(PlayerClocks);
        }

        /// <summary>
        /// Starts a new game with the specified rules
        /// </summary>
        /// <param name="rules"></param>
        public void StartGame(RuleType rules)
        {
            // A game waiting on a move is stopped first, which, when both players are set,
            // releases them and clears the observers; any players still set carry over to the new
            // game.
            if (m_waiting)
            {
                StopGame();
            }
            m_rules = rules;
            m_game = m_gameFactory.CreateGame(rules);
        }
        #endregion

        #region Game members

        public RuleType GameKind
        {
            get
            {
                return m_rules;
            }
        }

        public void SetController(PlayerColor color, PlayerType type)
        {
            Int32 index = (Int32)color;
            // The previous player for this color goes back to the factory before the replacement
            // is created for the current GameKind and shown the board.
            if (m_players[index] != null)
            {
                m_playerFactory.ReleasePlayer(m_players[index]);
            }
            m_playerTypes[index] = type;
            m_players[index] = m_playerFactory.CreatePlayer(GameKind, type, color);
            SyncObserver(m_players[index]);
        }

        public PlayerType GetController(PlayerColor color)
        {
            return m_playerTypes[(Int32)color];
        }

        public Int32 TurnNumber
        {
            get
            {
                return GetGame().TotalMoves;
            }
        }

        public String DescribeMove(ActionSequence move)
        {
            return String.Empty;
        }

        public Boolean CanAcceptMove
        {
            get
            {
                if (m_game == null)
                {
                    return false;
                }
                // Requires a game with history, and no undo or move recording in progress.
                return m_game.HasHistory && !IsBusy && !m_recordingMove;
            }
        }

        public IComputerPlayer GetPlayer(PlayerColor color)
        {
            IComputerPlayer player = m_players[(Int32)color];
            if (player == null)
            {
                throw new ArgumentException("Specify player for all colors", "color");
            }
            return player;
        }

        public void RefreshPlayer(PlayerColor color)
        {
            // Brings a player up to date: board first, then clock times, then the game's history.
            IComputerPlayer player = GetPlayer(color);
            SyncObserver(player);
            player.SetTimers(ClockTimes);
            player.LoadHistory(GetGame().History);
        }

        public PlayerClocks ClockTimes
        {
            get
            {
                return m_clockTimes;
            }
        }

        public void ResetGame()
        {
            m_clockTimes.Reset();
            m_clock.Reset();
            GetGame().ClearHistory();
        }

        public BoardShift Position
        {
            get
            {
                return GetGame().Snapshot.Position;
            }
        }

        /// <summary>
        /// Reports the game's MoveNumber once a game exists, otherwise DefaultTimeLimit.
        /// </summary>
        public Int32 TimeLimit
        {
            get
            {
                if (m_game != null)
                {
                    return m_game.MoveNumber;
                }
                return DefaultTimeLimit;
            }
        }

        /// <summary>The Blitz time of the colour by the match's own clock; zero where it has none.</summary>
        public TimeSpan GetBlitzTime(PlayerColor color)
        {
            return m_clock.GetBlitzTime(color);
        }

        public void SetPosition(BoardShift shift, PlayerColor color)
        {
            GetGame().Shift(shift, color);
        }

        protected void CheckPosition(BoardShift shift, PlayerColor color)
        {
            GetGame().CheckPosition(shift, color);
        }

        /// <summary>
        /// ResetDisplacement then zeroes the clock times, re-sends the board to everyone and
        /// applies the snapshot's state.
        /// </summary>
        public void Restart()
        {
            m_state = new GameState(MoveStatus.Illegal, null);
            m_drawOffered = false;
            ResetDisplacement();
        }

        /// <summary>
        /// Takes one move back from the game and broadcasts it; when there is no move to take back,
        /// it returns without running onComplete. BeginDeferring holds any calls deferred during
        /// the broadcast until onComplete has run.
        /// </summary>
        private void UndoLastMove(CompletionCallback onComplete)
        {
            ActionSequence move = GetGame().TakeBackMove();
            if (move.IsEmpty)
            {
                return;
            }
            BeginDeferring();
            UndoMoveForAll(move, () => FlushDeferred(onComplete));
        }

        public Boolean IsBusy
        {
            get;
            private set;
        }

        /// <summary>
        /// Deferred if a broadcast is running. If the player to move is thinking after the first
        /// take-back, a second move is taken back. The next move is requested and IsBusy cleared
        /// only after the last broadcast completes.
        /// </summary>
        public void Undo()
        {
            IsBusy = true;
            Defer(() => UndoLastMove(() =>
            {
                if (GetPlayer(GetGame().CurrentPlayer).IsThinking)
                {
                    UndoLastMove(() =>
                    {
                        RequestMove();
                        IsBusy = false;
                    });
                    return;
                }
                RequestMove();
                IsBusy = false;
            }));
        }

        public void AddObserver(IGameView view)
        {
            m_observers.Add(view);
            SyncObserver(view);
        }

        public PlayerColor CurrentColor
        {
            get
            {
                return m_moves.SideToMove;
            }
        }

        public Boolean IsWaiting
        {
            get
            {
                return m_waiting;
            }
        }

        protected virtual void OnTimeChecked()
        {
            HandleClockExpired();
        }

        public void HandleClockExpired()
        {
            // Does nothing unless a game, both players and a running clock exist. Otherwise it
            // ticks the clock, reports the active color's used time to everyone and ends the game
            // on a Delay result.
            if (!AreAllPlayersSet() || !m_clock.IsRunning)
            {
                return;
            }
            TimeControlKind kind = m_clock.Tick();
            TimeSpan timeUsed = m_clock.ActiveTimeUsed;
            PlayerColor color = m_clock.ActiveColor;
            NotifyClock(color, timeUsed, kind);
            EndIfTimedOut(kind);
        }

        protected Boolean EndIfTimedOut(TimeControlKind kind)
        {
            // Only TimeControlKind.Delay ends the game, concluding for the current color with end
            // type Resigned; the return value tells RequestMove not to ask for a move.
            Boolean flag = kind == TimeControlKind.Delay;
            if (flag)
            {
                ConcludeForColor(CurrentColor, GameEndType.Resigned);
            }
            return flag;
        }

        /// <summary>
        /// Calls the specified delegate for both players and then for all observers
        /// </summary>
        /// <param name="action"></param>
        protected void ForEachParticipant(Action<IGameView> action)
        {
            for (Int32 i = 0; i < 2; i++)
            {
                // GetPlayer throws when a color has no player, so both must be set.
                action.Invoke(GetPlayer((PlayerColor)i));
            }
            foreach (IGameView view in m_observers)
            {
                action.Invoke(view);
            }
        }

        /// <summary>
        /// Calls the specified delegate for all observers and then for both players
        /// </summary>
        /// <param name="action"></param>
        protected void ForEachParticipantReversed(Action<IGameView> action)
        {
            foreach (IGameView v in m_observers)
            {
                action.Invoke(v);
            }
            for (Int32 i = 0; i < 2; i++)
            {
                action.Invoke(GetPlayer((PlayerColor)i));
            }
        }

        protected void NotifyClock(PlayerColor color, TimeSpan time, TimeControlKind kind)
        {
            ForEachParticipant(delegate(IGameView e)
            {
                e.ReportTimeout(color, time, kind);
            });
        }

        public void Resign(PlayerColor player)
        {
            ConcludeForColor(player, GameEndType.Drawn);
        }

        public void OfferDraw(PlayerColor color)
        {
            // The opponent receives this object to accept or decline. IsReadyForMove stays false
            // until RequestMove or Restart clears the flag.
            m_drawOfferer = color;
            m_drawOffered = true;
            GetPlayer(ColorUtil.Opponent(color)).SetDrawAcceptor(this);
        }

        public Boolean IsReadyForMove
        {
            get
            {
                return IsWaiting && !m_drawOffered;
            }
        }

        public void AcceptDraw()
        {
            // Abandoned is one of the ending statuses, so SetState stops the clock and notifies
            // everyone.
            SetState(new GameState(MoveStatus.Abandoned, null));
        }

        public void DeclineDraw()
        {
            // Observers hear of the refusal first, then each player whose color is not the
            // offerer's.
            foreach (IGameView view in m_observers)
            {
                view.ReportDrawDeclined(m_drawOfferer);
            }
            foreach (IComputerPlayer player in m_players)
            {
                if (player.Color != m_drawOfferer)
                {
                    player.ReportDrawDeclined(m_drawOfferer);
                }
            }
        }

        public void ConcludeForColor(PlayerColor color, GameEndType endType)
        {
            // m_endType and m_waiting are set before SetState so the EndGame notifications carry
            // the end type. Black maps to status Timeout, White to GameOver, and any other value
            // throws.
            m_endType = endType;
            m_waiting = false;
            switch (color)
            {
                case PlayerColor.Black:
                    SetState(new GameState(MoveStatus.Timeout, null));
                    return;
                case PlayerColor.White:
                    SetState(new GameState(MoveStatus.GameOver, null));
                    return;
                default:
                    throw new ArgumentException("color");
            }
        }

        public void StopGame()
        {
            // This is a no-op without a game and both players. Otherwise the clock stops,
            // participants clear their boards, players are released and observers are removed.
            if (!AreAllPlayersSet())
            {
                return;
            }
            Suspend();
            Teardown();
        }

        public void Suspend()
        {
            m_clock.Stop();
            m_suspended = true;
            m_waiting = false;
            StopAll();
        }

        public void Resume()
        {
            m_suspended = false;
            // Re-applies the game's own state, which requests a move again if play was still going
            // on.
            SetState(GetGame().State);
        }

        public void Teardown()
        {
            ReleasePlayers();
            m_observers.Clear();
        }

        public Boolean IsHuman(PlayerColor color)
        {
            return m_playerTypes[(Int32)color] == PlayerType.Human;
        }

        /// <summary>
        /// Indicates whether a game exists and a player has been set for each color
        /// </summary>
        public Boolean AreAllPlayersSet()
        {
            if (m_game == null)
            {
                return false;
            }
            for (Int32 i = 0; i < 2; i++)
            {
                if (m_players[i] == null)
                {
                    return false;
                }
            }

            return true;
        }

        public void SetLimit(PlayerColor color, LimitType limit, TimeSpan time)
        {
            // The limit goes to the player before the match clock, so a missing player throws and
            // leaves the clock unchanged.
            GetPlayer(color).SetLimit(limit, time);
            m_clock.SetClock(color, limit, time);
        }

        public void StartClock()
        {
            if (!AreAllPlayersSet())
            {
                return;
            }
            // Starts timing for CurrentColor, which comes from the last RequestMove's move list.
            m_clock.Start(CurrentColor);
            NotifyTurnChanged(CurrentColor);
        }

        public void RecordDuration(Int32 index, TimeSpan duration)
        {
            // Set at once so CanAcceptMove turns false before the deferred, dispatched work runs;
            // that work clears it first.
            m_recordingMove = true;
            Defer(() =>
            {
                m_dispatcher.Dispatch(() =>
                {
                    m_recordingMove = false;
                    if (!AreAllPlayersSet())
                    {
                        return;
                    }
                    m_waiting = false;
                    ActionSequence move = m_moves[index];
                    // Charges the move to the current color. If the sum passes the clock's own
                    // figure, the sum is stored and checked. With 60 s used, a 5 s move and a
                    // clock at 63 s, the total of 65 s is kept and may end the game. If the clock
                    // shows 70 s, 70 s is kept instead.
                    TimeSpan total = m_clockTimes[CurrentColor] + duration;
                    if (total > m_clock[CurrentColor])
                    {
                        m_clockTimes[CurrentColor] = total;
                        m_clock.Times = m_clockTimes;
                        TimeControlKind kind = m_clock.GetStatus(CurrentColor, duration);
                        NotifyClock(CurrentColor, total, kind);
                        EndIfTimedOut(kind);
                    }
                    else
                    {
                        m_clockTimes[CurrentColor] = m_clock[CurrentColor];
                    }
                    // The game applies the timing and returns the resulting state; any message is
                    // appended to the move's comment, separated by a space.
                    GameState gameState = GetGame().ApplyMoveTime(index, duration);
                    if (!String.IsNullOrEmpty(gameState.Message))
                    {
                        move.Comment = String.IsNullOrEmpty(move.Comment) ? gameState.Message : move.Comment + " " + gameState.Message;
                    }
                    // Deferred calls are held until every participant has applied the move; then
                    // SetState runs first and the held calls run after it.
                    BeginDeferring();
                    ApplyMoveToAll(index, move, duration, () =>
                    {
                        FlushDeferred(() => SetState(gameState));
                    });
                });
            });
        }

        private void BeginDeferring()
        {
            m_deferedTimerCallbacks = new List<CompletionCallback>();
        }

        /// <summary>
        /// Must follow BeginDeferring, since it reads that list. The field is cleared before any
        /// call so that Defer runs callbacks immediately from here on. first runs before the queued
        /// callbacks, which run in the order they were deferred.
        /// </summary>
        private void FlushDeferred(CompletionCallback first)
        {
            List<CompletionCallback> callbacks = m_deferedTimerCallbacks;
            m_deferedTimerCallbacks = null;
            first.Invoke();
            for (Int32 i = 0; i < callbacks.Count; i++)
            {
                callbacks[i].Invoke();
            }
        }

        private void Defer(CompletionCallback callback)
        {
            if (m_deferedTimerCallbacks != null)
            {
                m_deferedTimerCallbacks.Add(callback);
                return;
            }
            callback.Invoke();
        }

        public void RequestMove()
        {
            // A clock past its limit ends the game here, and no move is requested.
            if (EndIfTimedOut(m_clock.Tick()))
            {
                return;
            }
            m_drawOffered = false;
            m_moves = GetGame().Moves;
            GetPlayer(CurrentColor).ComputeMove(m_moves, m_clockTimes, TurnNumber, this);
            m_waiting = true;
        }

        public ActionSequence[] Moves
        {
            get
            {
                return GetGame().History;
            }
        }

        protected IGame GetGame()
        {
            return m_game;
        }

        protected void SyncObserver(IGameView view)
        {
            // A no-op before a game exists, so SetController and AddObserver can run first.
            if (m_game == null)
            {
                return;
            }
            GameSnapshot snapshot = GetGame().Snapshot;
            view.SetupBoard(snapshot.Size, snapshot.IsDisplaced, snapshot.Position, snapshot.Color);
        }

        protected void ResetDisplacement()
        {
            GameSnapshot snapshot = GetGame().Snapshot;
            // Clock times are zeroed, every participant gets the board again, and the snapshot's
            // state is applied, which may request a move.
            m_clockTimes = default(PlayerClocks);
            ForEachParticipant(delegate(IGameView s)
            {
                s.SetupBoard(snapshot.Size, snapshot.IsDisplaced, snapshot.Position, snapshot.Color);
            });
            SetState(snapshot.State);
        }

        protected void NotifyTurnChanged(PlayerColor color)
        {
            foreach (IGameView view in m_observers)
            {
                view.SetTurn(color, TurnNumber);
            }
            // Observers are told of every turn; a player is told only when the turn belongs to the
            // other color.
            for (Int32 i = 0; i < 2; i++)
            {
                PlayerColor other = (PlayerColor)i;
                if (color != other)
                {
                    GetPlayer(other).SetTurn(color, TurnNumber);
                }
            }
        }

        protected void ApplyMoveToAll(Int32 index, ActionSequence move, TimeSpan duration, CompletionCallback onComplete)
        {
            // pending starts at 1 so onComplete cannot fire while participants are still being
            // sent the move; the closing completeOne call removes that extra count. With one other
            // player and two observers, pending reaches 4, and onComplete runs on the last of the
            // four decrements.
            Int32 pending = 1;
            CompletionCallback completeOne = () =>
            {
                pending--;
                if (pending == 0)
                {
                    onComplete.Invoke();
                }
            };
            m_clock.Stop();
            m_clock.Times = m_clockTimes;
            // The mover is skipped. The inner while checks whether the same instance already
            // appeared at a lower index, so each distinct player is sent the move once.
            IComputerPlayer mover = m_players[(Int32)CurrentColor];
            for (Int32 i = 0; i < 2; i++)
            {
                IComputerPlayer player = m_players[i];
                if (player == mover)
                {
                    continue;
                }
                Int32 j = 0;
                while (j < i && player != m_players[j])
                {
                    j++;
                }
                if (j == i)
                {
                    pending++;
                    player.ApplyMove(move, duration, m_clockTimes, completeOne);
                }
            }
            foreach (IGameView view in m_observers)
            {
                pending++;
                view.ApplyMove(move, duration, m_clockTimes, completeOne);
            }
            completeOne.Invoke();
        }

        protected void UndoMoveForAll(ActionSequence move, CompletionCallback onComplete)
        {
            Int32 pending = 1;
            CompletionCallback completeOne = () =>
            {
                pending--;
                if (pending == 0)
                {
                    onComplete.Invoke();
                }
            };
            // Unlike ApplyMoveToAll, both players take part, again with each distinct instance
            // reached once.
            for (Int32 i = 0; i < 2; i++)
            {
                IComputerPlayer player = m_players[i];
                Int32 j = 0;
                while (j < i && player != m_players[j])
                {
                    j++;
                }
                if (j == i)
                {
                    pending++;
                    player.UndoMove(move, completeOne);
                }
            }
            foreach (IGameView view in m_observers)
            {
                pending++;
                view.UndoMove(move, completeOne);
            }
            completeOne.Invoke();
        }

        /// <summary>
        /// Sets the game to the specified GameState
        /// </summary>
        protected void SetState(GameState state)
        {
            m_state = state;
            // Illegal means play goes on, so the next move is requested. GameOver, Timeout and
            // Abandoned stop the clock, copy its times back, and send EndGame to both players and
            // then the observers. Any other status is only stored.
            switch (state.Status)
            {
                case MoveStatus.Illegal:
                    RequestMove();
                    return;
                case MoveStatus.GameOver:
                case MoveStatus.Timeout:
                case MoveStatus.Abandoned:
                    m_clock.Stop();
                    m_clockTimes = m_clock.Times;
                    for (Int32 i = 0; i < 2; i++)
                    {
                        GetPlayer((PlayerColor)i).EndGame(state, m_endType, TurnNumber, m_clock.Times);
                    }
                    foreach (IGameView view in m_observers)
                    {
                        view.EndGame(state, m_endType, TurnNumber, m_clock.Times);
                    }
                    m_waiting = false;
                    return;
                default:
                    return;
            }
        }

        protected void ReleasePlayers()
        {
            for (Int32 i = 0; i < 2; i++)
            {
                // Each slot is handed back to the factory and cleared, so AreAllPlayersSet is
                // false afterwards.
                m_playerFactory.ReleasePlayer(m_players[i]);
                m_players[i] = null;
            }
        }

        protected void StopAll()
        {
            for (Int32 i = 0; i < 2; i++)
            {
                GetPlayer((PlayerColor)i).ClearBoard();
            }
            foreach (IGameView view in m_observers)
            {
                view.ClearBoard();
            }
        }

        #endregion

        #region INodeSlot members

        public IPersistable GetNode()
        {
            // The keys here must match those SetNode reads; each players entry holds the type
            // under 1 and the player's state under 2.
            ListNode players = new ListNode();
            for (Int32 i = 0; i < m_playerTypes.Length; i++)
            {
                players.Add(new DictionaryNode
                {
                    { 1, NodeConverter.ToNode((Int32)m_playerTypes[i]) },
                    { 2, NodeConverter.ToNode(m_players[i]) }
                });
            }
            return new DictionaryNode
            {
                { 1, NodeConverter.ToNode((Int32)m_rules) },
                { 2, NodeConverter.ToNode(m_game) },
                { 3, NodeConverter.ToNode(m_clockTimes) },
                { 4, players },
                { 5, NodeConverter.ToNode(m_drawOffered) },
                { 6, NodeConverter.ToNode((Int32)m_drawOfferer) },
                { 7, NodeConverter.ToNode(m_clock) },
                { 8, NodeConverter.ToNode(m_state) },
                { 9, NodeConverter.ToNode((Int32)m_endType) },
                { SuspendedKey, NodeConverter.ToNode(m_suspended) }
            };
        }

        public void SetNode(IPersistable node)
        {
            // Stops the running game first. The game is recreated from its rules before its state
            // is loaded. Players are rebuilt by SetController and given their stored state, and
            // every participant is then resynchronised with board, times and history.
            StopGame();
            DictionaryNode values = NodeConverter.Cast<DictionaryNode>(node);
            m_rules = (RuleType)NodeConverter.GetInt(values[1]);
            m_game = m_gameFactory.CreateGame(m_rules);
            m_game.SetNode(values[2]);
            m_clockTimes = NodeConverter.ReadObject<PlayerClocks>(values[3]);
            m_drawOffered = NodeConverter.GetBool(values[5]);
            m_drawOfferer = (PlayerColor)NodeConverter.GetInt(values[6]);
            m_clock = NodeConverter.ReadObject<ChessClock>(values[7]);
            m_state = NodeConverter.ReadObject<GameState>(values[8]);
            m_endType = (GameEndType)NodeConverter.GetInt(values[9]);
            m_suspended = NodeConverter.GetBool(values[SuspendedKey]);
            ListNode players = NodeConverter.Cast<ListNode>(values[4]);
            for (Int32 i = 0; i < players.Count; i++)
            {
                DictionaryNode entry = NodeConverter.Cast<DictionaryNode>(players[i]);
                PlayerColor color = (PlayerColor)i;
                SetController(color, (PlayerType)NodeConverter.GetInt(entry[1]));
                m_players[i].SetNode(entry[2]);
            }
            ForEachParticipantReversed(delegate(IGameView v)
            {
                SyncObserver(v);
                v.SetTimers(ClockTimes);
                v.LoadHistory(m_game.History);
            });
            // A match saved while suspended during play stays idle until Resume. Any other saved
            // state is applied, so an ended game re-notifies and a live one requests a move.
            if (!m_suspended || m_state.Status != MoveStatus.Illegal)
            {
                SetState(m_state);
            }
        }

        #endregion

        #region IEquatable members

        public Boolean Equals(Match other)
        {
            if (other == null)
            {
                return false;
            }
            // Players compare by runtime type only; GetPlayer throws when either match lacks a
            // player.
            for (Int32 i = 0; i < 2; i++)
            {
                IComputerPlayer mine = GetPlayer((PlayerColor)i);
                IComputerPlayer theirs = other.GetPlayer((PlayerColor)i);
                if (!mine.GetType().Equals(theirs.GetType()))
                {
                    return false;
                }
            }
            if (Moves.Length != other.Moves.Length)
            {
                return false;
            }
            for (Int32 i = 0; i < Moves.Length; i++)
            {
                // Histories compare element by element with the != operator.
                if (Moves[i] != other.Moves[i])
                {
                    return false;
                }
            }
            if (TurnNumber != other.TurnNumber)
            {
                return false;
            }
            if (m_suspended != other.m_suspended)
            {
                return false;
            }
            // The side to move counts only when the match is not suspended.
            if (!m_suspended && CurrentColor != other.CurrentColor)
            {
                return false;
            }
            if (CanAcceptMove != other.CanAcceptMove)
            {
                return false;
            }
            if (IsReadyForMove != other.IsReadyForMove)
            {
                return false;
            }
            if (IsWaiting != other.IsWaiting)
            {
                return false;
            }
            if (GameKind != other.GameKind)
            {
                return false;
            }
            if (!ClockTimes.Equals(other.ClockTimes))
            {
                return false;
            }
            if (Position != other.Position)
            {
                return false;
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Holds what SyncObserver and ResetDisplacement pass to SetupBoard, plus the state
    /// ResetDisplacement applies.
    /// </summary>
    internal class GameSnapshot
    {
        public BoardShift Position
        {
            get;
            set;
        }

        public Square Size
        {
            get;
            set;
        }

        public Boolean IsDisplaced
        {
            get;
            set;
        }

        public PlayerColor Color
        {
            get;
            set;
        }

        public GameState State
        {
            get;
            set;
        }

        public GameSnapshot()
        {

        }
    }
}
