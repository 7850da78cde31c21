using System;
using App.Events;
using Common.Support.Formats;

namespace App.Clock
{
    /// <summary>
    /// A game in progress as Match drives it: its position, history, side to move and state.
    /// </summary>
    internal interface IGame : INodeSlot
    {
        /// <summary>Full-move number, starting at 1.</summary>
        int TotalMoves { get; }

        /// <summary>True once a move has been recorded.</summary>
        bool HasHistory { get; }

        /// <summary>The moves played, oldest first.</summary>
        ActionSequence[] History { get; }

        /// <summary>Goes back to the initial position.</summary>
        void ClearHistory();

        /// <summary>The board as the views set it up.</summary>
        GameSnapshot Snapshot { get; }

        /// <summary>The number of pieces on the initial board.</summary>
        int MoveNumber { get; }

        /// <summary>Sets up a position with the given side to move.</summary>
        void Shift(BoardShift shift, PlayerColor player);

        /// <summary>Checks a position that is about to be set up; throws RuleViolationException.</summary>
        void CheckPosition(BoardShift shift, PlayerColor player);

        /// <summary>Takes back the last move and returns it (an empty sequence when there is none).</summary>
        ActionSequence TakeBackMove();

        PlayerColor CurrentPlayer { get; }

        GameState State { get; }

        /// <summary>Plays the move with this index in Moves and returns the new state.</summary>
        GameState ApplyMoveTime(int index, TimeSpan elapsed);

        /// <summary>The legal moves of the side to move.</summary>
        MoveList Moves { get; }
    }

    /// <summary>
    /// Marks a game played on boards of type TBoard with moves of type TMove.
    /// </summary>
    internal interface IBoardRules<TBoard, TMove>
    {
    }

    /// <summary>
    /// A board that makes and unmakes moves of type TMove and converts to and from a BoardShift.
    /// </summary>
    internal interface IBoardOperations<TMove>
    {
        void MakeMove(PlayerColor color, TMove move);

        void UnmakeMove(PlayerColor color, TMove move);

        BoardShift GetShift();

        /// <summary>Files and ranks of the board.</summary>
        Square GetSize();

        void Shift(BoardShift shift);
    }

    /// <summary>
    /// The rules as the search asks them: the state of a position, its moves and their notation.
    /// </summary>
    internal interface IRuleEngine<TBoard, TMove, TIterator>
        where TIterator : IMoveIterator<TMove>
    {
        /// <summary>The cheap state check: Illegal while the game goes on.</summary>
        MoveStatus GetQuickStatus(PlayerColor player, TBoard board, int ply);

        /// <summary>The full state check, with the repetition rule.</summary>
        GameState EvaluateState(TBoard board, PlayerColor player, int ply);

        TIterator GetMoveIterator(PlayerColor player, TBoard board);

        /// <summary>The result when the side to move has no move.</summary>
        MoveStatus GetNoMoveStatus(PlayerColor player, TBoard board);

        string FormatMove(PlayerColor player, TBoard board, int ply, TMove move);
    }

    /// <summary>
    /// The moves of one position, walked once.
    /// </summary>
    internal interface IMoveIterator<TMove> : IDisposable
    {
        /// <summary>True when the position has no move.</summary>
        bool IsEmpty { get; }

        /// <summary>True when the position has exactly one move.</summary>
        bool HasSingleMove { get; }

        bool TryNext(out TMove move);
    }

    /// <summary>
    /// The evaluator that GameSearch takes: scores a position and decides how deep to go on.
    /// </summary>
    internal interface ISearchEngine<TBoard, TMove>
    {
        /// <summary>The score of the board for the side to move, after lastMove.</summary>
        short Evaluate(PlayerColor player, TBoard board, TMove lastMove);

        /// <summary>What each ply takes off the score of a won or lost game.</summary>
        int PlyPenalty { get; }

        /// <summary>The remaining depth below a move, given the depth above it.</summary>
        int GetNextDepth(int depth, PlayerColor player, ref TBoard board, bool singleMove, short alpha);
    }

    /// <summary>
    /// What a search reports while it runs.
    /// </summary>
    internal interface IBoardGeometry
    {
        /// <summary>Moves searched.</summary>
        int MovesSearched { get; }

        /// <summary>Current depth.</summary>
        int Depth { get; }

        /// <summary>Transposition table hits, in percent.</summary>
        int TableHitRate { get; }

        /// <summary>Score of the best line.</summary>
        int Score { get; }

        /// <summary>The best line.</summary>
        string Notation { get; }
    }

    /// <summary>
    /// An observer of a match: a view, or a player.
    /// </summary>
    internal interface IGameView
    {
        void ReportTimeout(PlayerColor color, TimeSpan time, TimeControlKind kind);

        void ReportDrawDeclined(PlayerColor color);

        void SetupBoard(Square size, bool rotated, BoardShift shift, PlayerColor color);

        void SetTurn(PlayerColor color, int moveNumber);

        void ApplyMove(ActionSequence move, TimeSpan time, PlayerClocks clocks, CompletionCallback completed);

        void UndoMove(ActionSequence move, CompletionCallback completed);

        void EndGame(GameState state, GameEndType endType, int moveNumber, PlayerClocks clocks);

        void ClearBoard();

        void SetTimers(PlayerClocks clocks);

        void LoadHistory(ActionSequence[] history);
    }

    /// <summary>
    /// A player of one side: it is asked for a move and answers through IMoveTimeLog.
    /// </summary>
    internal interface IComputerPlayer : IGameView, INodeSlot
    {
        PlayerColor Color { get; set; }

        void ComputeMove(MoveList moves, PlayerClocks clocks, int moveNumber, IMoveTimeLog timeLog);

        bool IsThinking { get; }

        /// <summary>Asks the player to accept or decline the opponent's draw offer.</summary>
        void SetDrawAcceptor(IDrawResponder responder);

        void SetLimit(LimitType limit, TimeSpan time);
    }

    internal interface IComputerPlayerFactory
    {
        IComputerPlayer CreatePlayer(RuleType rules, PlayerType playerType, PlayerColor color);

        void ReleasePlayer(IComputerPlayer player);
    }

    internal interface IGameFactory
    {
        IGame CreateGame(RuleType rules);
    }

    /// <summary>
    /// Receives a player's answer: the index of the chosen move and the time it took.
    /// </summary>
    internal interface IMoveTimeLog
    {
        void RecordDuration(int index, TimeSpan duration);

        /// <summary>Starts the clock of the side to move.</summary>
        void StartClock();
    }

    /// <summary>
    /// Receives the answer to a draw offer.
    /// </summary>
    internal interface IDrawResponder
    {
        void AcceptDraw();

        void DeclineDraw();
    }

    /// <summary>
    /// A time rule of one side: its allowance and what it reports for the time used.
    /// </summary>
    internal interface ITimeControl : INodeSlot
    {
        TimeSpan RemainingTime { get; set; }

        TimeSpan IncrementTime { get; }

        bool IsTimed { get; }

        /// <summary>timeUsed is the current turn's time, totalUsed the side's whole time used.</summary>
        TimeControlKind GetControlKind(TimeSpan timeUsed, TimeSpan totalUsed);
    }

    /// <summary>
    /// How much time the engine may spend on its next move.
    /// </summary>
    internal interface ITimeBudget
    {
        TimeSpan ComputeBudget(int nextMove, TimeSpan timeUsed);

        TimeSpan ComputeMaximum(TimeSpan timeUsed);
    }

    /// <summary>
    /// A running search timer; disposing it stops it.
    /// </summary>
    internal interface IClockSession : IDisposable
    {
        /// <summary>True while another search iteration is worth starting.</summary>
        bool IsActive();
    }
}
