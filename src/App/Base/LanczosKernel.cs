using System;

namespace App.Base
{
	/// <summary>
	/// Lanczos kernel with three lobes; Apply(x) is 0 for |x| &gt;= 3.
	/// </summary>
	internal class LanczosKernel : IScaleFunction
	{
		/// <summary>
		/// Закрытый конструктор; для доступа используется <see cref="Instance" />.
		/// </summary>
		private LanczosKernel()
		{
		}

		#region IScaleFunction Members

		/// <summary>
		/// <para>Радиус фильтра <see cref="LanczosKernel" /> (три лепестка)</para>
		/// </summary>
		public double Scale
		{
			get
			{
				return 3.0;
			}
		}

		/// <summary>
		/// Расчитывает значение ядра Ланцоша для вычисления расчетных коэффициентов.
		/// </summary>
		public double Apply(double x)
		{
			if (x < 0.0)
			{
				x = 0.0 - x;
			}
			// x = 0 is handled apart because the formula below would divide zero by zero there.
			if (x == 0.0)
			{
				return 1.0;
			}
			if (x < Scale)
			{
				x *= Math.PI;
				// Computes 3 * sin(pi x) * sin(pi x / 3) / (pi x)^2.
				return Scale * Math.Sin(x) * Math.Sin(x / Scale) / (x * x);
			}
			return 0.0;
		}

        /// <summary>
        /// <para>Единственный экземпляр класса.</para>
        /// </summary>
        public static readonly LanczosKernel Instance = new LanczosKernel();

        #endregion
	}
}
