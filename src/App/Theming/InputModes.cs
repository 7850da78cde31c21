using System;
using System.Collections.Generic;
using App.Clock;

namespace App.Theming
{
    /// <summary>
    /// The board takes no input: no move is asked for.
    /// </summary>
    internal class IdleInputMode : IDragHandler
    {
        public void DragTo(Square square)
        {
        }
    }

    /// <summary>
    /// A move is asked for and no piece is picked yet: a press on a piece that can move picks it
    /// up, and the select mode takes over.
    /// </summary>
    internal class MoveInputMode : IDragHandler
    {
        private readonly BoardView view;
        private MoveList moves;

        public MoveInputMode(BoardView view)
        {
            this.view = view;
        }

        public void SetMoves(MoveList moves)
        {
            this.moves = moves;
        }

        public void DragTo(Square square)
        {
            if (moves.MovesFrom(square).Count == 0)
                return;
            view.SelectInputMode.Pick(square);
            view.CurrentInputMode = view.SelectInputMode;
        }
    }

    /// <summary>
    /// A piece is picked (StartSquare): the squares its moves land on light up next to the other
    /// pieces that can move. A press on a landing square, or a drag released on it, keeps the
    /// moves that pass through every square chosen so far; once one is left, or one ends here and
    /// lands only on chosen squares, BoardView raises MoveSelected with its index. So where several
    /// moves share start and target, a press on a square that only one of them lands on picks it.
    /// A press on another piece that can move picks that one instead.
    /// </summary>
    internal class SelectInputMode : IDragHandler
    {
        private readonly BoardView view;
        private MoveList moves;
        private readonly List<int> candidates = new List<int>();
        private readonly List<Square> chosen = new List<Square>();

        public SelectInputMode(BoardView view)
        {
            this.view = view;
        }

        public Square StartSquare { get; private set; }

        /// <summary>
        /// This mode draws nothing of its own, so it keeps no theme.
        /// </summary>
        public void ApplyTheme(IBoardTheme theme)
        {
        }

        public void SetMoves(MoveList moves)
        {
            this.moves = moves;
        }

        internal void Pick(Square square)
        {
            StartSquare = square;
            chosen.Clear();
            candidates.Clear();
            for (int i = 0; i < moves.Count; i++)
                if (moves[i].FindSourceSquare() == square)
                    candidates.Add(i);
            view.ClearSelection();
            view.SelectSquare(square);
            ShowHints();
        }

        public void DragTo(Square square)
        {
            if (!candidates.Exists(i => Landings(moves[i]).Contains(square)) || chosen.Contains(square))
            {
                if (moves.MovesFrom(square).Count != 0)
                    Pick(square);
                return;
            }
            chosen.Add(square);
            candidates.RemoveAll(i => !Landings(moves[i]).Contains(square));
            int done = candidates.FindIndex(i => moves[i].FindTargetSquare() == square && Landings(moves[i]).TrueForAll(chosen.Contains));
            if (candidates.Count == 1)
                done = 0;
            if (done < 0)
            {
                view.SelectSquare(square);
                ShowHints();
                return;
            }
            view.ClearHighlights();
            view.CurrentInputMode = view.IdleInputMode;
            view.RaiseMoveSelected(candidates[done], DateTime.Now - view.SetupTime);
        }

        /// <summary>
        /// Lights the pieces that can move and the squares the remaining moves land on that are not
        /// chosen yet.
        /// </summary>
        private void ShowHints()
        {
            view.ClearHints();
            foreach (ActionSequence move in moves)
                AddHint(move.FindSourceSquare());
            foreach (int i in candidates)
                foreach (Square square in Landings(moves[i]))
                    if (!chosen.Contains(square))
                        AddHint(square);
        }

        private void AddHint(Square square)
        {
            if (view.AddHint(square))
                view.InvalidateSquare(square);
        }

        /// <summary>
        /// The squares the moving piece lands on, one per step, in order.
        /// </summary>
        private static List<Square> Landings(ActionSequence move)
        {
            List<Square> squares = new List<Square>();
            foreach (BoardAction action in move)
                if (action.Kind == PieceType.Ghost)
                    squares.Add(action.To);
            return squares;
        }
    }
}
