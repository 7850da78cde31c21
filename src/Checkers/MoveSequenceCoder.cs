namespace Checkers {
using System;
using System.Collections.Generic;
using BoardGame.Collections;

/// <summary>
/// Work list of unfinished capture paths. Encode keeps a copy of a path, Decode hands back the
/// one kept last, so a capture is followed to its end before the next one is taken up.
/// </summary>
internal struct MoveSequenceCoder<T> : IDisposable {
    private Stack<T[]> paths;

    public static MoveSequenceCoder<T> Create() {
        return new MoveSequenceCoder<T> { paths = new Stack<T[]>() };
    }

    public void Encode(ref MoveList<T> moves) {
        var path = new T[moves.Count];
        for (int i = 0; i < path.Length; ++i)
            path[i] = moves[i];
        paths.Push(path);
    }

    /// <summary>
    /// Replaces the content of moves with the path taken from the list.
    /// </summary>
    public void Decode(ref MoveList<T> moves) {
        T[] path = paths.Pop();
        while (moves.Count != 0)
            moves.RemoveLast();
        foreach (T step in path)
            moves.Add(step);
    }

    public bool IsEmpty() {
        return paths.Count == 0;
    }

    public void Dispose() {
        paths.Clear();
    }
}
}
