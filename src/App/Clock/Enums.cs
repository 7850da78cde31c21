namespace App.Clock
{
    /// <summary>
    /// The two sides. The values index per-side arrays and are saved, so their order is fixed.
    /// Black is the light side: its pieces are drawn with the "White*" images.
    /// </summary>
    internal enum PlayerColor
    {
        Black = 0,
        White = 1
    }

    /// <summary>
    /// The kind of a piece. Checkers uses NorthEast for a man and East for a king; the other values
    /// are the chess kinds the board theme has images for. The values are saved.
    /// </summary>
    internal enum Direction
    {
        Center = 0,
        NorthEast = 1,
        East = 2,
        SouthEast = 3,
        South = 4,
        SouthWest = 5,
        West = 6,
        NorthWest = 7
    }

    /// <summary>
    /// The kind of one step of a move (BoardAction): Man places a piece, King removes one, Ghost
    /// moves one, Wall replaces one (a promotion). The values are saved.
    /// </summary>
    internal enum PieceType
    {
        Man = 0,
        King = 1,
        Ghost = 2,
        Wall = 3
    }

    /// <summary>
    /// The state of a game. Illegal means the game goes on; GameOver is decided against White,
    /// Timeout against Black; Abandoned is a draw. The values are saved.
    /// </summary>
    internal enum MoveStatus
    {
        Ok = 0,
        Illegal = 1,
        GameOver = 2,
        Timeout = 3,
        Abandoned = 4
    }

    /// <summary>
    /// How a finished game ended.
    /// </summary>
    internal enum GameEndType
    {
        Normal = 0,
        Resigned = 1,
        Drawn = 2
    }

    /// <summary>
    /// The rules played: American checkers or its giveaway form.
    /// </summary>
    internal enum RuleType
    {
        Checkers = 0,
        GiveawayCheckers = 1
    }

    /// <summary>
    /// Who controls a side.
    /// </summary>
    internal enum PlayerType
    {
        Human = 0,
        Computer = 1
    }

    /// <summary>
    /// The limit a side plays under; ClockStateRegistry picks the time control for each.
    /// </summary>
    internal enum LimitType
    {
        Depth = 0,
        Time = 1,
        Nodes = 2
    }

    /// <summary>
    /// What a time control reports, from plenty of time left to none: None (30 % or more left),
    /// PerMove (under 30 %), PerGame (under 20 %), Increment (under 10 %), Delay (run out).
    /// </summary>
    internal enum TimeControlKind
    {
        None = 0,
        PerMove = 1,
        PerGame = 2,
        Increment = 3,
        Delay = 4
    }

    /// <summary>
    /// How TimerFactory times a search.
    /// </summary>
    internal enum ClockMode
    {
        Countdown = 0
    }

    /// <summary>
    /// The opponent chosen in the game parameters: Primary is the computer, Secondary a human.
    /// </summary>
    internal enum PresenterMode
    {
        Primary = 0,
        Secondary = 1
    }

    /// <summary>
    /// An off/on choice (time control in the game parameters).
    /// </summary>
    internal enum ToggleState
    {
        Off = 0,
        On = 1
    }
}
