/*
 * Connects a checkers rule set to the game framework by running its move generator with three
 * receivers of one callback interface. ChangeProbe only notes whether any move exists, MoveList
 * keeps each move as a position value holding just the squares it touches, and ChangeWriter turns
 * each move into a displayable ActionSequence. Conversion between the two move forms works by
 * index, so it depends on the rule set producing moves in the same order on each call for the same
 * board and player. EvaluateState reads end-of-game results through the IRuleEngine interface,
 * which is how ReversedGameRules swaps win and loss.
 */
using System;

namespace Checkers.Rules
{
    /// <summary>
    /// Holds one rule set created at construction; each move query reruns its generator from
    /// scratch, so no move list is kept between calls.
    /// </summary>
    internal class GameRules<TPiecePosition, TRuleSet>
        : App.Clock.MoveListBoardGame<TPiecePosition, TPiecePosition>
        , App.Clock.IRuleEngine<TPiecePosition, TPiecePosition, MoveList<TPiecePosition>>
        , App.Clock.IBoardRules<TPiecePosition, TPiecePosition>
        , App.Clock.IGame
        , Common.Support.Formats.INodeSlot
        where TPiecePosition : struct, IBoard<uint, TPiecePosition>, Common.Support.Formats.INodeSlot, IEquatable<TPiecePosition>
        where TRuleSet : IRuleSet<TPiecePosition, uint>, new()
    {
        private readonly TRuleSet ruleSet;

        public GameRules()
        {
            ruleSet = new TRuleSet();
        }

        public override bool CanPass()
        {
            return ruleSet.IsCaptureMandatory;
        }

        /// <summary>
        /// Generates the full list for this board and copies out one entry. An index at or past
        /// Count throws IndexOutOfRangeException. The using block disposes the list, and the
        /// returned struct is a copy, so it stays valid.
        /// </summary>
        protected override TPiecePosition GetBitMove(App.Clock.PlayerColor player, TPiecePosition board, int index)
        {
            using (MoveList<TPiecePosition> moves = GetMoveIterator(player, board))
            {
                if (index >= moves.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                return moves[index];
            }
        }

        /// <summary>
        /// Runs the generator with a ChangeProbe and reports whether it recorded any step, king
        /// step or capture. EvaluateState treats false as the side to move having no move.
        /// </summary>
        protected bool ChangesPosition(App.Clock.PlayerColor player, TPiecePosition board)
        {
            ChangeProbe<TPiecePosition> probe = new ChangeProbe<TPiecePosition>();
            ruleSet.GenerateMoves<ChangeProbe<TPiecePosition>>(player, board, ref probe);
            return probe.IsChanged();
        }

        /// <summary>
        /// The order of checks decides which result wins. A status from GetQuickStatus comes first,
        /// then the no-move case, then the repetition checks. A position seen twice more ends the
        /// game; a position seen once more only attaches a message.
        /// </summary>
        public override App.Clock.GameState EvaluateState(TPiecePosition board, App.Clock.PlayerColor player, int ply)
        {
            App.Clock.IRuleEngine<TPiecePosition, TPiecePosition, MoveList<TPiecePosition>> rules = this;
            App.Clock.MoveStatus status = rules.GetQuickStatus(player, board, ply);
            // Illegal is the quick check's "no verdict" value. Any other status, such as GameOver
            // for a board with no white pieces, ends evaluation with no message.
            if (status != App.Clock.MoveStatus.Illegal)
            {
                return new App.Clock.GameState(status, null);
            }

            // Reached only when the quick check found pieces of both colours; a side with pieces
            // but no generated move gets its result from GetNoMoveStatus.
            if (!ChangesPosition(player, board))
            {
                return new App.Clock.GameState(rules.GetNoMoveStatus(player, board), null);
            }

            if (IsRepetition(board, 1))
            {
                if (IsRepetition(board, 2))
                {
                    return new App.Clock.GameState(App.Clock.MoveStatus.Abandoned, RuleMessages.ThreefoldRepetition);
                }
                return new App.Clock.GameState(App.Clock.MoveStatus.Illegal, RuleMessages.TwofoldRepetition);
            }
            return new App.Clock.GameState(App.Clock.MoveStatus.Illegal, null);
        }

        /// <summary>
        /// Builds display step sequences in the same generation order as GetMoveIterator.
        /// MoveFromBits relies on this to pair an index in one list with an entry in the other.
        /// </summary>
        public override App.Clock.MoveList GetMoveList(App.Clock.PlayerColor player, TPiecePosition board, int ply)
        {
            App.Clock.MoveList moves = new App.Clock.MoveList(player, ply);
            ChangeWriter<TPiecePosition> writer = new ChangeWriter<TPiecePosition>(moves);
            // Each callback appends one sequence to the list the writer holds, so entry i
            // describes the i-th generated move.
            ruleSet.GenerateMoves<ChangeWriter<TPiecePosition>>(player, board, ref writer);
            return moves;
        }

        public override App.Clock.ActionSequence MoveFromBits(App.Clock.PlayerColor player, TPiecePosition board, TPiecePosition next)
        {
            using (MoveList<TPiecePosition> moves = GetMoveIterator(player, board))
            {
                // next has to equal one generated entry. For example, a plain step matches only a
                // value whose piece mask for the player holds exactly its two squares.
                int index = moves.IndexOf(next);
                if (index < 0)
                {
                    throw new Exception("Move does not correspond to the current situation");
                }
                // Regenerates the moves in display form, with ply 0, and takes the entry at the
                // matched index. If the generation order differed, the two lists would pair the
                // wrong moves.
                return GetMoveList(player, board, 0)[index];
            }
        }

        public override TPiecePosition MoveToBits(App.Clock.PlayerColor player, TPiecePosition board, App.Clock.ActionSequence actions)
        {
            TPiecePosition bitMove;
            // Starts from the default position, so the result carries only what ApplyMove writes
            // from the actions.
            bitMove = new TPiecePosition();
            bitMove.ApplyMove(actions);
            return bitMove;
        }

        protected override TPiecePosition CreateInitialBoard()
        {
            return ruleSet.CreateInitialBoard(); // начальная позиция
        }

        protected override App.Clock.PlayerColor InitialPlayer()
        {
            return ruleSet.FirstPlayer; // первый ход
        }

        public override void CheckPosition(App.Clock.BoardShift shift, App.Clock.PlayerColor player)
        {
            // White is checked first, so a shift with no units of either colour reports the
            // missing white unit.
            if (shift.WhiteCount == 0)
            {
                throw new App.Clock.RuleViolationException(RuleMessages.OneWhiteUnitRequired);
            }
            if (shift.BlackCount == 0)
            {
                throw new App.Clock.RuleViolationException(RuleMessages.OneBlackUnitRequired);
            }
        }

        public App.Clock.MoveStatus GetQuickStatus(App.Clock.PlayerColor player, TPiecePosition board, int ply)
        {
            // Black is tested first, so a board with no pieces at all yields Timeout. Player and
            // ply do not affect the result.
            if (!board.HasBlackPieces)
            {
                return App.Clock.MoveStatus.Timeout;
            }
            if (!board.HasWhitePieces)
            {
                return App.Clock.MoveStatus.GameOver;
            }
            return App.Clock.MoveStatus.Illegal;
        }

        public App.Clock.MoveStatus GetNoMoveStatus(App.Clock.PlayerColor player, TPiecePosition board)
        {
            // The stuck side decides the result: White with no move gives GameOver, and any other
            // player gives Timeout.
            if (player == App.Clock.PlayerColor.White)
            {
                return App.Clock.MoveStatus.GameOver;
            }
            return App.Clock.MoveStatus.Timeout;
        }

        public string FormatMove(App.Clock.PlayerColor player, TPiecePosition board, int ply, TPiecePosition next)
        {
            // Throws the same exception as MoveFromBits when next is not a move generated for this
            // board; ply is not used.
            App.Clock.ActionSequence actions = MoveFromBits(player, board, next);
            return actions.GetNotation();
        }

        /// <summary>
        /// The caller owns the returned list and must dispose it, as GetBitMove and MoveFromBits do
        /// with using.
        /// </summary>
        public MoveList<TPiecePosition> GetMoveIterator(App.Clock.PlayerColor player, TPiecePosition board)
        {
            MoveList<TPiecePosition> moves = MoveList<TPiecePosition>.Create();
            // Passed by ref so the generator fills this local struct value itself, not a copy that
            // would be lost on return.
            ruleSet.GenerateMoves<MoveList<TPiecePosition>>(player, board, ref moves);
            return moves;
        }
    }

    /// <summary>
    /// A receiver that only answers whether the generator produced anything. Every callback sets
    /// the same flag, so neither the kind nor the number of moves is kept.
    /// </summary>
    internal class ChangeProbe<TPiecePosition>
        : IBoardFiller<TPiecePosition, uint> where TPiecePosition : struct, IBoard<uint, TPiecePosition>, Common.Support.Formats.INodeSlot, IEquatable<TPiecePosition>
    {
        /// <summary>
        /// Starts false and is never cleared, so one probe answers for one generation run only.
        /// </summary>
        private bool changed;

        public bool IsChanged()
        {
            return this.changed;
        }

        public void RecordStep(App.Clock.PlayerColor player, uint from, uint to, bool promote)
        {
            this.changed = true;
        }

        public void RecordKingStep(App.Clock.PlayerColor player, uint from, uint to)
        {
            this.changed = true;
        }

        public void RecordCapture(App.Clock.PlayerColor player, TPiecePosition board, ref BoardGame.Collections.MoveList<TPiecePosition> path)
        {
            this.changed = true;
        }
    }

    /// <summary>
    /// A value type that is both receiver and iterator: each callback pushes a position holding
    /// only the squares the move touches, and TryNext walks the entries by index from 0.
    /// </summary>
    internal struct MoveList<TPiecePosition>
        : IBoardFiller<TPiecePosition, uint>
        , App.Clock.IMoveIterator<TPiecePosition>
        , IDisposable
        where TPiecePosition : struct, IBoard<uint, TPiecePosition>, Common.Support.Formats.INodeSlot, IEquatable<TPiecePosition>
    {

        // Move list
        private BoardGame.Collections.ArrayStack<TPiecePosition> moves;

        // Used to move through the list
        private int cursor;

        /// <summary>
        /// The cursor starts at -1 so that the first TryNext moves it onto index 0.
        /// </summary>
        public static MoveList<TPiecePosition> Create()
        {
            // Use Create rather than default. Default leaves the stack field unset and the cursor
            // at 0, so TryNext would first return index 1.
            return new MoveList<TPiecePosition>
            {
                moves = new BoardGame.Collections.ArrayStack<TPiecePosition>(Recycler),
                cursor = -1
            };
        }

        public void Dispose()
        {
            // Disposes the stack; GameRules does this through using once it has copied out what it
            // needs.
            moves.Dispose();
        }

        public TPiecePosition this[int index]
        {
            get
            {
                return moves[index];
            }
        }

        public bool HasSingleMove
        {
            get
            {
                return moves.Count == 1;
            }
        }

        public bool TryNext(out TPiecePosition move)
        {
            // Advances before checking. With two entries, the calls return index 0, then index 1,
            // then false with a default move; later calls keep returning false.
            cursor++;
            if (cursor < moves.Count)
            {
                move = moves[cursor];
                return true;
            }
            else
            {
                move = default(TPiecePosition);
                return false;
            }
        }

        public void Reset()
        {
            // Empties the stack and rewinds the cursor so the same list can take a new generation
            // run.
            moves.Clear();
            cursor = -1;
        }

        /// <summary>
        /// MoveFromBits treats a negative result as no match.
        /// </summary>
        public int IndexOf(TPiecePosition move)
        {
            return moves.IndexOf(move); // порядковый номер хода в списке ходов
        }

        public bool IsEmpty
        {
            get
            {
                return moves.IsEmpty();
            }
        }

        public int Count
        {
            get
            {
                return moves.Count; // количество ходов в списке
            }
        }

        public void RecordStep(App.Clock.PlayerColor player, uint from, uint to, bool promote)
        {
            TPiecePosition p;
            p = default(TPiecePosition);
            // The piece mask holds both squares. For example, from = 1u << 9 and to = 1u << 13
            // give (1u << 9) | (1u << 13).
            p.SetPieces(player, from | to);
            if (promote)
            {
                // XOR flips the destination bit in the king mask, marking the square where the
                // piece is promoted.
                p.SetKings(p.GetKingSquares() ^ to);
            }
            moves.Push(p);
        }

        /// <summary>
        /// A king's step is stored with both squares set in the piece mask and in the king mask.
        /// </summary>
        public void RecordKingStep(App.Clock.PlayerColor player, uint from, uint to)
        {
            TPiecePosition p;
            p = default(TPiecePosition);
            p.SetPieces(player, from | to);
            p.SetKings(from | to);
            moves.Push(p);
        }

        /// <summary>
        /// The starting board is not used. The capture path is folded into one entry by applying
        /// UndoMove for each step in order, so a multi-jump capture is one move in the list.
        /// </summary>
        public void RecordCapture(App.Clock.PlayerColor player, TPiecePosition board, ref BoardGame.Collections.MoveList<TPiecePosition> path)
        {
            TPiecePosition result;
            result = default(TPiecePosition);
            for (int i = 0; i < path.Count; i++)
            {
                result.UndoMove(path[i]);
            }
            moves.Push(result);
        }

        /// <summary>
        /// Static fields exist once per closed generic type, so all MoveList values of the same
        /// position type share this recycler.
        /// </summary>
        private readonly static BoardGame.Collections.ArrayRecycler<TPiecePosition> Recycler = new BoardGame.Collections.ArrayRecycler<TPiecePosition>(256);

    }

    /// <summary>
    /// A receiver that describes each move as an ActionSequence appended to a shared display list.
    /// Direction.NorthEast marks an ordinary piece and Direction.East a king, as the promote action
    /// between them shows.
    /// </summary>
    internal class ChangeWriter<TPiecePosition> : IBoardFiller<TPiecePosition, uint>
            where TPiecePosition : struct, IBoard<uint, TPiecePosition>, Common.Support.Formats.INodeSlot, IEquatable<TPiecePosition>
    {
        private App.Clock.MoveList moves;

        public ChangeWriter(App.Clock.MoveList moves)
        {
            this.moves = moves;
        }

        public void RecordStep(App.Clock.PlayerColor player, uint from, uint to, bool promote)
        {
            App.Clock.ActionSequence sequence = new App.Clock.ActionSequence();
            sequence.Append(App.Clock.BoardAction.Step(
                        new App.Clock.BoardUnit(player, App.Clock.Direction.NorthEast, false),
                        App.Clock.Bitboard32.ToPoint(from),
                        App.Clock.Bitboard32.ToPoint(to)
                        ));
            // A promotion is a second action on the destination square that turns the NorthEast
            // unit into an East unit.
            if (promote)
            {
                sequence.Append(App.Clock.BoardAction.Promote(
                            new App.Clock.BoardUnit(player, App.Clock.Direction.NorthEast, false),
                            new App.Clock.BoardUnit(player, App.Clock.Direction.East, false),
                            App.Clock.Bitboard32.ToPoint(to)
                            ));
            }
            moves.Add(sequence);
        }

        public void RecordKingStep(App.Clock.PlayerColor player, uint from, uint to)
        {
            App.Clock.ActionSequence sequence = new App.Clock.ActionSequence();
            sequence.Append(App.Clock.BoardAction.Step(
                     new App.Clock.BoardUnit(player, App.Clock.Direction.East, false),
                     App.Clock.Bitboard32.ToPoint(from),
                     App.Clock.Bitboard32.ToPoint(to)
                     ));
            moves.Add(sequence);
        }

        public void RecordCapture(App.Clock.PlayerColor player, TPiecePosition board, ref BoardGame.Collections.MoveList<TPiecePosition> path)
        {
            App.Clock.ActionSequence sequence = new App.Clock.ActionSequence();
            App.Clock.PlayerColor opponent = App.Clock.ColorUtil.Opponent(player);
            for (int i = 0; i < path.Count; i++)
            {
                TPiecePosition next = path[i];
                // The mover's current square is the one set both on the board and in the step
                // mask. For example, board square a and step mask a | b give ownPieces = a and
                // destination a ^ (a | b) = b.
                uint ownPieces = board.GetPieces(player) & next.GetPieces(player);
                uint ownKings = board.GetKingSquares(player) & next.GetKingSquares(player);
                // An opponent square present both on the board and in the step is the captured
                // piece; if there is none, the step adds no capture action.
                uint opponentPieces = board.GetPieces(opponent) & next.GetPieces(opponent);
                uint opponentKings = board.GetPieces(opponent) & next.GetKingSquares(opponent);
                sequence.Append(App.Clock.BoardAction.Step(
                            new App.Clock.BoardUnit(player, ownKings != 0 ? App.Clock.Direction.East : App.Clock.Direction.NorthEast, false),
                            App.Clock.Bitboard32.ToPoint(ownPieces),
                            App.Clock.Bitboard32.ToPoint(ownPieces ^ next.GetPieces(player))
                            ));
                if (opponentPieces != 0)
                {
                    sequence.Append(App.Clock.BoardAction.Capture(
                                new App.Clock.BoardUnit(opponent, opponentKings != 0 ? App.Clock.Direction.East : App.Clock.Direction.NorthEast, false),
                                App.Clock.Bitboard32.ToPoint(opponentPieces)
                                ));
                }
                // A step that leaves a king mask for a mover that was not a king adds a promotion
                // on that square.
                if (ownKings == 0 && next.GetKingSquares(player) != 0)
                {
                    sequence.Append(App.Clock.BoardAction.Promote(
                                new App.Clock.BoardUnit(player, App.Clock.Direction.NorthEast, false),
                                new App.Clock.BoardUnit(player, App.Clock.Direction.East, false),
                                App.Clock.Bitboard32.ToPoint(next.GetKingSquares(player))
                                ));
                }
                // Advances the local board so the next step's masks are read against the position
                // after this step. The board is a struct passed by value, so the caller's board is
                // unchanged.
                board.MakeMove(player, next);
            }
            moves.Add(sequence);
        }

    }

    /// <summary>
    /// Variant of the rules with the win and loss results swapped. These methods hide the base ones
    /// with new; the class implements IRuleEngine again, so EvaluateState in the base class,
    /// which calls them through that interface, reaches these versions.
    /// </summary>
    internal class ReversedGameRules<TPiecePosition, TRuleSet> : GameRules<TPiecePosition, TRuleSet>
        , App.Clock.IRuleEngine<TPiecePosition, TPiecePosition, MoveList<TPiecePosition>>
        , App.Clock.IBoardRules<TPiecePosition, TPiecePosition>
        , App.Clock.IGame
        , Common.Support.Formats.INodeSlot
        where TPiecePosition : struct, IBoard<uint, TPiecePosition>, Common.Support.Formats.INodeSlot, IEquatable<TPiecePosition>
        where TRuleSet : IRuleSet<TPiecePosition, uint>, new()
    {

        /// <summary>
        /// Mirror of the base: a stuck White gets Timeout, and any other player gets GameOver.
        /// </summary>
        public new App.Clock.MoveStatus GetNoMoveStatus(App.Clock.PlayerColor player, TPiecePosition board)
        {
            if (player == App.Clock.PlayerColor.White)
            {
                return App.Clock.MoveStatus.Timeout;
            }
            return App.Clock.MoveStatus.GameOver;
        }


        /// <summary>
        /// Mirror of the base: no black pieces gives GameOver and no white pieces gives Timeout;
        /// Black is still tested first.
        /// </summary>
        public new App.Clock.MoveStatus GetQuickStatus(App.Clock.PlayerColor player, TPiecePosition board, int ply)
        {
            if (!board.HasBlackPieces)
            {
                return App.Clock.MoveStatus.GameOver;
            }
            if (!board.HasWhitePieces)
            {
                return App.Clock.MoveStatus.Timeout;
            }
            return App.Clock.MoveStatus.Illegal;
        }
    }
}
