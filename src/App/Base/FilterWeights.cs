namespace App.Base
{
	/// <summary>
	/// Weight window for one output pixel: weights apply to source pixels Start, Start+1 and
	/// onward, in 1/4096 units.
	/// </summary>
	internal class FilterWeights
	{
		/// <summary>
		/// Массив расчетных коэффициентов для окна
		/// </summary>
		public int[] Weights;

		/// <summary>
		/// Позиция первого перекрывающегося пиксела
		/// </summary>
		public int Start;
	}
}
