/*
 * Computes per-move time budgets. CurvedDelayRule gives each move a share of the time left, read
 * by linear interpolation from a 50-point curve that the static constructor normalises once. Past
 * maxMovesInAdvance it gives a twentieth of the time left instead. FixedDelayRule returns one
 * interval for both budget and maximum.
 */
using System;

namespace App.Clock.Timing
{
	class CurvedDelayRule : ITimeBudget
	{
		const int CurvePoints = 50;

	    TimeSpan matchTime;
		int maxMovesInAdvance;
	    int lateMoveDivisor;
        static readonly double[] curve;

	    static CurvedDelayRule()
	    {
            curve = new double[]
            {
                1, 1, 1, 1, 1, 1, 1, 1,
                2, 2, 3, 3, 4, 6.5, 10.5, 14.5, 16, 15, 14, 13, 12, 10.5, 7.5, 5,
                4, 4, 4, 3, 3, 3, 3, 3, 3, 3, 2, 2, 2, 2, 2, 2, 2, 2,
                1, 1, 1, 1, 1, 1, 1, 1
            };

            var sumSoFar = 0.0;
            for (var i = 0; i < curve.Length; i++)
                sumSoFar += curve[i];

            // Each later point is scaled by total / (total - sum of the unscaled points before
            // it), so points late in the curve grow as less of the total remains.
            var previous = curve[0];
            for (var i = 1; i < curve.Length; i++)
            {
                var next = curve[i];
                curve[i] *= sumSoFar / (sumSoFar - previous);
                previous += next;
            }

            var sum = 0.0;
            for (var i = 0; i < curve.Length; i++)
                sum += curve[i];

            // After this division the points add up to 1 / 1.1, about 0.91.
            sum = sum * 1.1;

	        for (var i = 0; i < curve.Length; i++)
	            curve[i] /= sum;
		}

	    public CurvedDelayRule(TimeSpan matchTime, int maxMovesInAdvance = CurvePoints)
		{
			this.matchTime = matchTime;
			this.maxMovesInAdvance = maxMovesInAdvance;
            lateMoveDivisor = 20;
		}
            
		public TimeSpan ComputeBudget(int nextMove, TimeSpan timeUsed)
		{
	        if (nextMove > maxMovesInAdvance)
	        {
	            var baseTime = ComputeMaximum(timeUsed);
	            return new TimeSpan(baseTime.Ticks / lateMoveDivisor);
	        }

	        // Maps the move number onto the curve. With maxMovesInAdvance 50, move 1 gives x = 0
	        // and move 50 gives x = 49, the last point. Move 26 with a limit of 100 gives x =
	        // 12.5, halfway between points 12 and 13.
	        var x = (nextMove - 1) * CurvePoints / (double)maxMovesInAdvance;
	        var index = (int)x;

	        var percent =
	            index >= curve.Length - 1
	                ? curve[curve.Length - 1]
	                : curve[index] + (curve[index + 1] - curve[index]) * (x - index);
            
			return new TimeSpan((long)(ComputeMaximum(timeUsed).Ticks * percent));
		}

		public TimeSpan ComputeMaximum(TimeSpan timeUsed)
		{
			return matchTime - timeUsed;
		}
	}

	/// <summary>
	/// Budget rule that always returns the same interval, ignoring move number and time used.
	/// </summary>
	class FixedDelayRule : ITimeBudget
	{
	    TimeSpan interval;

		public FixedDelayRule(TimeSpan interval)
		{
			this.interval = interval;
		}
        
		public TimeSpan ComputeBudget(int nextMove, TimeSpan timeUsed)
		{		
			return interval;
		}

		public TimeSpan ComputeMaximum(TimeSpan timeUsed)
		{
			return interval;
		}
	}
}
