/*
 * Picks a move by iterative deepening over a negamax alpha-beta search. Search runs SearchRoot at
 * depth 1, then at depths 2, 3 and up under a timer, until one of its stop conditions holds.
 * AlphaBeta plays and takes back moves on one shared position and flips sideToMove around each
 * recursion, so both are restored before it returns. It keeps one transposition table per side to
 * move, tries the stored best move first and records each finished node. The volatile statistics,
 * score and principal variation change during the search for other readers.
 */
using System;
using App.Clock.Timing;
using App.Events;
using BoardGame.Collections;

namespace App.Clock
{
	class GameSearch<TBoard, TMove, TIterator, TEvaluator, TRules> : IBoardGeometry
		where TBoard : IBoardOperations<TMove>, System.IEquatable<TBoard>, ICountable
		where TMove : struct, System.IEquatable<TMove>
		where TIterator : IMoveIterator<TMove>
		where TEvaluator : ISearchEngine<TBoard, TMove>
		where TRules : IRuleEngine<TBoard, TMove, TIterator>
	{
		const int RootDepth = 1;
		/// <summary>
		/// Serves as the lowest score, the root's initial alpha, and the value a stopped non-root
		/// node returns; Search treats it as no result.
		/// </summary>
		const short NoScore = -32767;

		readonly TEvaluator evaluator;
		readonly TRules rules;
		/// <summary>
		/// Indexed by (int)sideToMove, so a position is looked up only among entries stored with
		/// the same side to move.
		/// </summary>
		readonly BucketMap<TBoard, TranspositionEntry<TMove>>[] tables;

		TBoard position;
		volatile int movesSearched, score;
		int plyBase;
		volatile int currentDepth, tableHits, tableLookups;
		volatile string principalVariation;
		volatile bool stopRequested;
		/// <summary>
		/// The move found in reply to the best root move, taken from the child call's bestMove.
		/// </summary>
		TMove rootReply;

		IProgressReporter progress;
		PlayerColor sideToMove, rootColor;
		int searchDepth, depthLimit;
		bool resolvedFromTable;


		public GameSearch(TRules adapter, TEvaluator evaluator)
		{
			this.evaluator = evaluator;
			rules = adapter;

			tables = new BucketMap<TBoard, TranspositionEntry<TMove>>[2];
			for (int i = 0; i < 2; i++)
				tables[i] = new BucketMap<TBoard, TranspositionEntry<TMove>>();

			progress = StopConditions.Instance;
			TimePolicy = ClockMode.Countdown;
			MaxDepth = SearchLimits.DepthLimit;

			InitializeTables();
		}

		void InitializeTables()
		{
			for (int i = 0; i < 2; i++)
			    tables[i].Initialize(13, 3);
		}

		public ClockMode TimePolicy { get; set; }

		public int MaxDepth { get; set; }

		/// <summary>
		/// Depth 1 always runs to completion before any timer exists. result is passed by ref
		/// through every iteration, while score and BestMove change only when an iteration returns
		/// a value other than NoScore.
		/// </summary>
		public TMove Search(PlayerColor aiColor, TBoard board, int moveNumber, TimeSpan timeLimit, TimeSpan maximumLimit, IProgressReporter shouldBreak)
		{
			var startTime = DateTime.Now;

			ClearTables();
		    BestMove = default(TMove);
			resolvedFromTable = false;
			stopRequested = false;
			currentDepth = 1;
			tableLookups = tableHits = movesSearched = 0;
			progress = shouldBreak;
			plyBase = moveNumber;

			short shortResult;
			var result = default(TMove);
			score = SearchRoot(aiColor, board, 1, ref result);

			var elapsed = DateTime.Now - startTime;
			// If depth 1 used nearly all the time, no deeper search starts: with a 1000 ms limit
			// and 960 ms elapsed, 40 ms remain and the method returns.
			var allowed = (int)(timeLimit.TotalMilliseconds - elapsed.TotalMilliseconds);
			if (allowed <= 50)
			{
                BestMove = rootReply;
				return result;
			}

			using (var keeper = TimerFactory.Create(TimePolicy, timeLimit, maximumLimit, Stop))
				for (var i = 2; ; i++)
				{
					currentDepth = i; // max tree depth
					shortResult = SearchRoot(aiColor, board, i, ref result);
					if (shortResult != NoScore)
					{
						score = shortResult;
					    BestMove = rootReply;
					}
					// resolvedFromTable means the root had a single move and a table entry, so a
					// deeper search would give the same answer.
					if (stopRequested || resolvedFromTable || i >= MaxDepth || shouldBreak.IsCancelled || !keeper.IsActive())
						break;
				}

			return result;
		}

		public int MovesSearched
		{
			get { return movesSearched; }
		}

	    public int Depth
	    {
			get { return currentDepth; }
	    }

	    public int TableHitRate
	    {
			get
			{
				if (tableLookups == 0)
					return 0;

				// Multiplying by 100L keeps the product in long: 37 hits in 50 lookups give 74.
				return (int)(tableHits * 100L / tableLookups);
			}
	    }

	    public int Score
	    {
			get { return score; }
	    }

	    public string Notation
	    {
			get { return principalVariation; }
	    }

		public void Stop()
		{
			stopRequested = true;
		}

		void ClearTables()
		{
			for (var i = 0; i < 2; i++)
				tables[i].ClearAll();
		}

		short SearchRoot(PlayerColor aiColor, TBoard board, int treeDepth, ref TMove bestMove)
		{
			rootColor = sideToMove = aiColor;
		    rootReply = default(TMove);
			position = board;
			searchDepth = treeDepth;
			// Extensions from evaluator.GetNextDepth may go at most 8 plies past the nominal depth.
			depthLimit = treeDepth + SearchLimits.ExtensionLimit;

			return AlphaBeta(treeDepth, RootDepth, NoScore, 32767, new TMove(), ref bestMove);
		}

		bool ShouldStop(int depth)
		{
			// Callers pass the remaining depth, so the reporter's cancellation is consulted only
			// in nodes with more than 4 plies left; Stop takes effect at every depth.
			return stopRequested || (depth > 4 && progress.IsCancelled);
		}

		bool IsNegated(int depth)
		{
			// The root side moves at odd plies, so this is true exactly when White is to move at
			// this ply; evaluator results and stored scores are flipped by it.
			return (depth & 1) != 1 ? rootColor == PlayerColor.Black : rootColor == PlayerColor.White;
		}

		/// <summary>
		/// Terminal scores are built as seen at ply 1 and then flipped by IsNegated. Timeout gives
		/// the mirrored negative value, Abandoned scores 0, and any other status throws.
		/// </summary>
		short ScoreForState(MoveStatus state, int depth)
		{
			short value;
			

		    switch (state)
			{
		        case MoveStatus.GameOver:
					// Wins found sooner score higher: each extra ply takes evaluator.PlyPenalty
					// off 25000.
					value = (short)(25000 - (depth - 1) * evaluator.PlyPenalty);
					break;

				case MoveStatus.Timeout:
					value = (short)(-25000 + (depth - 1) * evaluator.PlyPenalty);
					break;

				case MoveStatus.Abandoned:
					return 0;

				default:
					throw new System.ArgumentException("gameState");
			}

		    return (short)(IsNegated(depth) ? -value : value);
		}

		short ScoreFromRecord(TranspositionEntry<TMove> record, int depth)
		{
			return (short)(!IsNegated(depth) ? record.Score : -record.Score);
		}

		public TMove BestMove { get; private set; }
		
		/// <summary>
		/// depthLeft is remaining depth and depth is ply from the root; alpha and beta are the
		/// window.
		/// </summary>
		short AlphaBeta(int depthLeft, int depth, short alpha, short beta, TMove lastMove, ref TMove bestMove)
		{
			// The full EvaluateState runs only in the first two plies and the cheaper
			// GetQuickStatus deeper; any status other than Illegal ends the node with a terminal
			// score.
			var state = depth > 2 ? rules.GetQuickStatus(sideToMove, position, plyBase + depth) : rules.EvaluateState(position, sideToMove, plyBase + depth).Status;
			if (state != MoveStatus.Illegal)
				return ScoreForState(state, depth);

			tableLookups++;

			TranspositionEntry<TMove> record;
			var gotRecord = tables[(int)sideToMove].TryGet(position, out record);
			if (gotRecord)
			{
				tableHits++;
				// A stored result is reused only if it was searched at least as deep and its
				// window contains the current one.
				if (record.Depth >= depthLeft && record.Alpha <= alpha && record.Beta >= beta)
				{
					bestMove = record.BestMove;
					return ScoreFromRecord(record, depth);
				}
			}

			// A leaf is reached when the nominal depth runs out or extensions hit depthLimit.
			if (depthLeft == 0 || depth == depthLimit)
				return !IsNegated(depth) ? evaluator.Evaluate(sideToMove, position, lastMove) : (short) -evaluator.Evaluate(sideToMove, position, lastMove);

			var toReturn = NoScore;
		    
			using (var moves = rules.GetMoveIterator(sideToMove, position))
            {
                if (moves.IsEmpty)
                {
                    return ScoreForState(rules.GetNoMoveStatus(sideToMove, position), depth);
                }

                var singleMove = moves.HasSingleMove;

                // At the root, a table hit when there is only one move returns at once and marks the
                // search resolved.
                if (depth == RootDepth && gotRecord && singleMove)
                {
                    bestMove = record.BestMove;
                    resolvedFromTable = true;
                    return ScoreFromRecord(record, depth);
                }

                // The stored best move is tried first and then skipped when the iterator yields it
                // again, so it is searched once.
                var first = gotRecord;
                TMove move;
                while (true)
                {
                    if (first)
                    {
                        move = record.BestMove;
                        first = false;
                    }
                    else
                    {
                        if (!moves.TryNext(out move))
                            break;

                        if (gotRecord && move.Equals(record.BestMove))
                            continue;
                    }

                    movesSearched++;

                    var currentMove = default(TMove);
                    position.MakeMove(sideToMove, move);
                    sideToMove = ColorUtil.Opponent(sideToMove);
                    // Negamax step: the child gets the negated, swapped window, and its score is
                    // negated back.
                    var value = (short)(-AlphaBeta(evaluator.GetNextDepth(depthLeft, sideToMove, ref position, singleMove, alpha), depth + 1, (short)(-(beta)),
                                              (short)(-(alpha)), move, ref currentMove));
                    // sideToMove is restored before UnmakeMove so that UnmakeMove receives the
                    // same color MakeMove did.
                    sideToMove = ColorUtil.Opponent(sideToMove);
                    position.UnmakeMove(sideToMove, move);

                    // Checked after the position is restored. The interrupted child's value is
                    // dropped, and at the root the best completed value so far is returned.
                    if (ShouldStop(depthLeft))
                        return depth == RootDepth ? toReturn : NoScore;

                    if (value > toReturn)
                    {
                        toReturn = value;
                        bestMove = move;

                        // Beta cutoff: the remaining moves cannot change the result the parent
                        // will accept.
                        if (toReturn >= beta)
                            break;

                        if (toReturn > alpha)
                        {
                            alpha = toReturn;
                            if (depth == RootDepth)
                            {
                                score = value;
                                rootReply = currentMove;
                                BuildPrincipalVariation(sideToMove, position, bestMove);
                            }
                        }
                    }
                }

                // The record keeps the alpha reached during the loop and the caller's beta, with
                // the score flipped into table form by IsNegated.
                var shortValue = (short)(IsNegated(depth) ? -toReturn : toReturn);
                var newRecord = new TranspositionEntry<TMove>
                                {
                                    BestMove = bestMove,
                                    Score = shortValue,
                                    Depth = (byte)depthLeft,
                                    Alpha = alpha,
                                    Beta = beta
                                };

                tables[(int)sideToMove].Put(position, newRecord);
                return toReturn;
            }
		}

        /// <summary>
        /// Called at the root with the root side and position. It renders the chosen move, then
        /// follows each table entry's best move for at most searchDepth + 1 moves, stopping at the
        /// first position with no entry.
        /// </summary>
        void BuildPrincipalVariation(PlayerColor aiColor, TBoard board, TMove lastMove)
		{
			var builder = new System.Text.StringBuilder();
			var current = board;
			var move = lastMove;
			for (var i = 0; i <= searchDepth; i++)
			{
				builder.Append(rules.FormatMove(aiColor, current, plyBase, move)).Append(" ");
				
				// current is a copy of board, so playing moves here leaves board as it was.
				current.MakeMove(aiColor, move);
				aiColor = ColorUtil.Opponent(aiColor);

				TranspositionEntry<TMove> record;
				if (!tables[(int) aiColor].TryGet(current, out record))
					break;

				move = record.BestMove;
			}

			principalVariation = builder.ToString();
		}
	}
}
