using System;

/// <summary>
/// One level of the computer opponent: the time it may think per move, with a name and a
/// description for the parameters dialog.
/// </summary>
internal class ComputerLevel
{
    public ComputerLevel(TimeSpan timePerMove, string name, string description)
    {
        TimePerMove = timePerMove;
        Name = name;
        Description = description;
    }

    public TimeSpan TimePerMove { get; private set; }

    public string Name { get; private set; }

    public string Description { get; private set; }
}
