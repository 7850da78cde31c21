#region Using Directives

using System;
using System.Collections.Generic;
using App.Events;
using Checkers;
using Checkers.Rules;

#endregion

namespace App.Clock
{
    /// <summary>
    /// The rule variants this program plays: their names, their games and their computer players.
    /// Checkers plays American checkers; giveaway checkers plays the same moves with the winner
    /// and loser swapped.
    /// </summary>
    internal class EngineCatalog : IGameFactory
    {
        public static readonly EngineCatalog Instance = new EngineCatalog();

        public EngineCatalog()
        {
            Dispatcher = NullObjects.Instance;
        }

        /// <summary>
        /// Where computer players deliver their moves and hints: the program sets the dispatcher
        /// of its UI thread here before it creates players.
        /// </summary>
        public IDispatcher Dispatcher
        {
            get;
            set;
        }

        public IList<KeyValuePair<RuleType, String>> GetRules()
        {
            return new List<KeyValuePair<RuleType, String>>
            {
                new KeyValuePair<RuleType, String>(RuleType.Checkers, Draughts.Checkers.Strings.Checkers),
                new KeyValuePair<RuleType, String>(RuleType.GiveawayCheckers, Draughts.Checkers.Strings.GiveawayCheckers)
            };
        }

        public IGame CreateGame(RuleType rules)
        {
            return CreateRules(rules);
        }

        public IComputerPlayer CreatePlayer(RuleType rules)
        {
            return new EnginePlayer(rules, CreateRules(rules), new MaterialEvaluator(rules == RuleType.GiveawayCheckers), Dispatcher);
        }

        /// <summary>
        /// A game of the given rules at its initial position.
        /// </summary>
        internal static GameRules<Bitboard, AmericanCheckersRules> CreateRules(RuleType rules)
        {
            GameRules<Bitboard, AmericanCheckersRules> game;
            switch (rules)
            {
                case RuleType.Checkers:
                    game = new GameRules<Bitboard, AmericanCheckersRules>();
                    break;
                case RuleType.GiveawayCheckers:
                    game = new ReversedGameRules<Bitboard, AmericanCheckersRules>();
                    break;
                default:
                    throw new ArgumentException("rules");
            }
            game.ClearHistory();
            return game;
        }
    }
}
