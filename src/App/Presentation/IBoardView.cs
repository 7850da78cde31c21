using System;
using App.Clock;
using App.Events;

namespace App.Presentation
{
    /// <summary>
    /// The board as the presenters drive it: set-up, animated moves and take-backs, highlights,
    /// display flags, and the moves offered to the player on the board.
    /// </summary>
    internal interface IBoardView
    {
        /// <summary>
        /// Raised with the index, in the list given to SetMoveList, of the move the player made.
        /// </summary>
        event EventHandler<MoveEventArgs> MoveSelected;

        void SetMoveList(MoveList moves);

        void ClearHighlights();

        void ResetBoard();

        void SetSize(Square size);

        void Shift(BoardShift shift);

        void PlacePiece(Square square, BoardUnit unit);

        void RemovePiece(Square square);

        void ShowMove(ActionSequence sequence);

        void AnimateMove(ActionSequence sequence, CompletionCallback callback);

        void AnimateTakeBack(ActionSequence sequence, CompletionCallback callback);

        bool IsFlipped { get; set; }

        bool IsInteractive { get; set; }

        bool ShowPossibleMoves { get; set; }

        bool PlaySounds { get; set; }

        bool ShowCoordinateLabels { get; set; }

        bool ShowSquareNumbers { get; set; }

        string Caption { get; set; }
    }
}
