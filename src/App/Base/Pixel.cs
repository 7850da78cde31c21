namespace App.Base
{
	using System.Drawing;

	internal struct Pixel
	{
		#region Свойства

		#region ARGB стуктура

		/// <summary>
		/// Компонента красного цвета
		/// </summary>
		public byte Red;

		/// <summary>
		/// Компонента зелённого цвета
		/// </summary>
		public byte Green;

		/// <summary>
		/// Компонента синего цвета
		/// </summary>
		public byte Blue;

		/// <summary>
		/// Альфа-компонента (прозрачность)
		/// </summary>
		public byte Alpha;
		#endregion

		#endregion

		#region Конструктор

		/// <summary>
		/// Инициализирует новый экземпляр струтктуры конкретным значением ARGB
		/// </summary>
		/// <param name="red">Красная компонента</param>
		/// <param name="green">Зелёная компонента</param>
		/// <param name="blue">Синяя компонента</param>
		/// <param name="alpha">Альфа-компонента</param>
		public Pixel(int red, int green, int blue, int alpha)
		{
			// Casting to byte keeps only the low 8 bits, so 256 becomes 0 and -1 becomes 255; use
			// CreateClamped for values that may be out of range.
			Red = (byte)red;
			Green = (byte)green;
			Blue = (byte)blue;
			Alpha = (byte)alpha;
		}

		/// <summary>
		/// Перегрузка конструктора, что бы не указывать всегда непрозрачный цвет.
		/// </summary>
		/// <param name="red">Красная компонента</param>
		/// <param name="green">Зелёная компонента</param>
		/// <param name="blue">Синяя компонента</param>
		public Pixel(int red, int green, int blue) :
			this(red, green, blue, 255)
		{
		}

		#endregion

		#region Методы

		/// <summary>
		/// Возвращает объект <see cref="System.Drawing.Color" />
		/// </summary>
		public Color ToColor()
		{
			// Alpha shifted into the top byte; for opaque colours the packed int is negative,
			// which FromArgb accepts.
			return Color.FromArgb(Alpha << 24 |
                Red << 16 | Green << 8 | Blue);
		}

		/// <summary>
		/// Clamps each channel to 0..255 first, so 300 gives 255 and -5 gives 0 instead of wrapping
		/// round.
		/// </summary>
		public static Pixel CreateClamped(int red, int green, int blue, int alpha)
		{
			int clampedRed = red > 255 ? 255 : red;

			if (clampedRed < 0) clampedRed = 0;

			int clampedBlue = blue > 255 ? 255 : blue;

			if (clampedBlue < 0) clampedBlue = 0;

			int clampedGreen = green > 255 ? 255 : green;

			if (clampedGreen < 0) clampedGreen = 0;

			int clampedAlpha = alpha > 255 ? 255 : alpha;

			if (clampedAlpha < 0) clampedAlpha = 0;

			return new Pixel(clampedRed, clampedGreen, clampedBlue, clampedAlpha);
		}

		#endregion
	}
}
