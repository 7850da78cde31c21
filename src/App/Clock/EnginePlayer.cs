#region Using Directives

using System;
using System.Threading;
using App.Clock.Timing;
using App.Events;
using Checkers;
using Checkers.Rules;
using Common.Support.Formats;
using EngineSearch = App.Clock.GameSearch<Checkers.Bitboard, Checkers.Bitboard, Checkers.Rules.MoveList<Checkers.Bitboard>, Checkers.MaterialEvaluator, App.Clock.IRuleEngine<Checkers.Bitboard, Checkers.Bitboard, Checkers.Rules.MoveList<Checkers.Bitboard>>>;

#endregion

namespace App.Clock
{
    /// <summary>
    /// The computer player. It keeps its own copy of the game, following it through the IGameView
    /// calls. On ComputeMove it searches the position with GameSearch on a worker thread, within
    /// the time its limit and its clock allow, and answers on the dispatcher's thread with the
    /// index of the chosen move. A new board, a move, an undo, the end of the game or the release
    /// of the board stops the search and drops its answer.
    /// </summary>
    internal class EnginePlayer : IComputerPlayer
    {
        #region Constants

        // Keys of the stored state
        private const Int32 LimitKey = 1;
        private const Int32 TimeKey = 2;
        #endregion

        #region Private fields

        private readonly RuleType m_rules;
        private readonly GameRules<Bitboard, AmericanCheckersRules> m_game;
        private readonly MaterialEvaluator m_evaluator;
        private readonly IDispatcher m_dispatcher;

        private LimitType m_limit;
        private TimeSpan m_time;
        private ITimeBudget m_budget;

        // The search whose answer is awaited and the flag that cancels it, null while idle
        private EngineSearch m_search;
        private CancellationFlag m_cancel;

        #endregion

        public EnginePlayer(RuleType rules, GameRules<Bitboard, AmericanCheckersRules> game, MaterialEvaluator evaluator, IDispatcher dispatcher)
        {
            m_rules = rules;
            m_game = game;
            m_evaluator = evaluator;
            m_dispatcher = dispatcher;
            SetLimit(LimitType.Depth, TimeSpan.FromSeconds(1));
        }

        public PlayerColor Color
        {
            get;
            set;
        }

        /// <summary>
        /// Always true: on undo Match then takes back the engine's reply together with the move
        /// before it, so that its opponent is to move again.
        /// </summary>
        public Boolean IsThinking
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// LimitType.Time gives the whole game's time, spread over the moves by CurvedDelayRule;
        /// any other limit gives the time of each move.
        /// </summary>
        public void SetLimit(LimitType limit, TimeSpan time)
        {
            m_limit = limit;
            m_time = time;
            m_budget = limit == LimitType.Time ? (ITimeBudget)new CurvedDelayRule(time) : new FixedDelayRule(time);
        }

        public void ComputeMove(MoveList moves, PlayerClocks clocks, Int32 moveNumber, IMoveTimeLog timeLog)
        {
            timeLog.StartClock();
            TimeSpan used = clocks[Color];
            Think(m_budget.ComputeBudget(moveNumber, used), m_budget.ComputeMaximum(used), (index, duration) =>
            {
                // Match tells every player of a move but the one who made it.
                m_game.ApplyMove(index);
                timeLog.RecordDuration(index, duration);
            });
        }

        /// <summary>
        /// Searches the best move of the side to move for about the given time and passes it to
        /// answer, on the dispatcher's thread. Like a move, the hint is dropped when the game
        /// changes first.
        /// </summary>
        public void RequestHint(TimeSpan limit, Action<ActionSequence> answer)
        {
            Think(limit, limit, (index, duration) => answer(m_game.Moves[index]));
        }

        /// <summary>
        /// Accepts a draw unless the engine is ahead on material.
        /// </summary>
        public void SetDrawAcceptor(IDrawResponder responder)
        {
            Int32 score = m_evaluator.Evaluate(Color, m_game.CurrentBoard, default(Bitboard));
            if ((Color == PlayerColor.Black ? score : -score) <= 0)
            {
                responder.AcceptDraw();
                return;
            }
            responder.DeclineDraw();
        }

        #region IGameView members

        public void SetupBoard(Square size, Boolean rotated, BoardShift shift, PlayerColor color)
        {
            StopThinking();
            m_game.Shift(shift, color);
        }

        public void LoadHistory(ActionSequence[] history)
        {
            m_game.LoadHistory(history);
        }

        public void ApplyMove(ActionSequence move, TimeSpan time, PlayerClocks clocks, CompletionCallback completed)
        {
            StopThinking();
            m_game.ApplyMove(m_game.Moves.IndexOfMove(move));
            completed();
        }

        public void UndoMove(ActionSequence move, CompletionCallback completed)
        {
            StopThinking();
            m_game.TakeBackMove();
            completed();
        }

        public void EndGame(GameState state, GameEndType endType, Int32 moveNumber, PlayerClocks clocks)
        {
            StopThinking();
        }

        public void ClearBoard()
        {
            StopThinking();
        }

        public void SetTurn(PlayerColor color, Int32 moveNumber)
        {
        }

        public void SetTimers(PlayerClocks clocks)
        {
        }

        public void ReportTimeout(PlayerColor color, TimeSpan time, TimeControlKind kind)
        {
        }

        public void ReportDrawDeclined(PlayerColor color)
        {
        }

        #endregion

        #region INodeSlot members

        public IPersistable GetNode()
        {
            return new DictionaryNode
            {
                { LimitKey, NodeConverter.ToNode((Int32)m_limit) },
                { TimeKey, NodeConverter.ToNode(m_time) }
            };
        }

        public void SetNode(IPersistable node)
        {
            DictionaryNode values = NodeConverter.Cast<DictionaryNode>(node);
            SetLimit((LimitType)NodeConverter.GetInt(values[LimitKey]), NodeConverter.GetTimeSpan(values[TimeKey]));
        }

        #endregion

        /// <summary>
        /// Searches a copy of the game on a worker thread, so that the game itself may change
        /// meanwhile; the answer is given only if this is still the awaited search.
        /// </summary>
        private void Think(TimeSpan limit, TimeSpan maximum, Action<Int32, TimeSpan> answer)
        {
            StopThinking();
            GameRules<Bitboard, AmericanCheckersRules> game = EngineCatalog.CreateRules(m_rules);
            game.SetNode(m_game.GetNode());
            EngineSearch search = new EngineSearch(game, m_evaluator);
            CancellationFlag cancel = new CancellationFlag();
            m_search = search;
            m_cancel = cancel;
            DateTime start = DateTime.Now;
            Thread worker = new Thread(() =>
            {
                Bitboard move = search.Search(game.CurrentPlayer, game.CurrentBoard, game.TotalMoves, limit, maximum, cancel);
                Int32 index;
                using (Checkers.Rules.MoveList<Bitboard> moves = game.GetMoveIterator(game.CurrentPlayer, game.CurrentBoard))
                {
                    index = moves.IndexOf(move);
                }
                m_dispatcher.Dispatch(() =>
                {
                    if (m_cancel != cancel)
                    {
                        return;
                    }
                    m_search = null;
                    m_cancel = null;
                    answer(index, DateTime.Now - start);
                });
            });
            worker.IsBackground = true;
            worker.Start();
        }

        private void StopThinking()
        {
            if (m_cancel != null)
            {
                // The flag also stops a search that has not yet started on its thread.
                m_cancel.Finish();
                m_search.Stop();
                m_search = null;
                m_cancel = null;
            }
        }
    }
}
