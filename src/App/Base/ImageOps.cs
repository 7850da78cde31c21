/*
 * Resizes, crops and recolours images held as Bitmap, ArgbImage or any IColorGrid. ResizeAveraged
 * works through GetPixel and SetPixel: it copies the nearest pixel when no axis shrinks and
 * averages a box otherwise. The Lanczos path first builds per-axis fixed-point weight tables with
 * ComputeWeights. It then runs two separable passes through ApplyHorizontal and ApplyVertical,
 * with a Pixel buffer between them. Brightness and contrast each build a 256-entry lookup table
 * that RemapChannels applies in place.
 */
namespace App.Base
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;

	internal static class ImageOps
	{
		#region Поля

		/// <summary>
		/// Weights are scaled by 4096, which is 1 &lt;&lt; 12, so weighted sums are shifted right
		/// by this amount to return to the 0..255 range.
		/// </summary>
		private const int CONTRIBUTION_BITS_SHIFT = 12;

		#endregion

        #region Масштабирование и копирование
        /// <summary>
        /// <para>Изменение размера изображения</para>
        /// </summary>
        /// <param name="source">Исходное изображение</param>
        /// <param name="width">Ширина изменённого изображения</param>
        /// <param name="height">Высота изменённого избражения</param>
        /// <returns>Изменённое изображение</returns>
        /// <remarks>
        /// <para>Используется следующий алгоритм:</para>
        /// <list type="bullet">
        /// <item>Если изменённый размер не меньше исходного изображения,
        /// каждой точке присваивается цвет ближайшей точки исходного изображения.</item>
        /// <item>Иначе для каждой точки берётся окно исходного изображения
        /// по указанному размеру, цвета точек, которые расположены в окне,
        /// складываются, после чего рассчитывается среднее и присваивается точке.</item>
        /// </list>
        /// <para>Первый алгоритм даёт результат, аналогичный алгоритму пикселизации.</para>
        /// </remarks>
        public static Bitmap ResizeAveraged(Bitmap source, int width, int height)
		{
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;
			int destWidth = width;
			int destHeight = height;

			// The nearest-pixel path runs only when neither axis shrinks. If one axis grows and
			// the other shrinks, the averaging path below handles both axes.
			if (destWidth >= sourceWidth && destHeight >= sourceHeight)
			{
				// Equal size returns a copy, so the caller always receives a Bitmap separate from
				// the source.
				if (sourceWidth == destWidth && sourceHeight == destHeight)
				{
					return (Bitmap)source.Clone();
				}

				Bitmap enlarged = new Bitmap(width, height);
				// A scale below 1 maps several destination pixels to one source pixel; for
				// example, 2 source columns stretched to 5 give sourceX 0, 0, 0, 1, 1.
				double scaleX = sourceWidth / (double)destWidth;
				double scaleY = sourceHeight / (double)destHeight;

				for (int y = 0; y < destHeight; y++)
				{
					int sourceY = (int)(y * scaleY);

					for (int x = 0; x < destWidth; x++)
					{
						int sourceX = (int)(x * scaleX);
					    enlarged.SetPixel(x, y, source.GetPixel(sourceX, sourceY));
					}
				}

				return enlarged;
			}

			Bitmap reduced = new Bitmap(width, height);
			double stepX = sourceWidth / (double)destWidth;
			double stepY = sourceHeight / (double)destHeight;
			// Half-width of the averaging window, truncated. On an axis that grows, the step is
			// below 1, so half is 0 and the window is a single pixel.
			int halfX = (int)(stepX * 0.5);
			int halfY = (int)(stepY * 0.5);
			for (int y = 0; y < destHeight; y++)
			{
				int centerY = (int)(y * stepY);
				// The window runs from the centre minus half to the centre plus half, inclusive,
				// clipped to the image. For example, 100 rows reduced to 30 give step 3.33 and
				// half 1, so y 10 has centre 33 and rows 32 to 34.
				int top = ((centerY > halfY) ? (centerY - halfY) : 0);
				int bottom = centerY + halfY + 1;
				if (bottom > sourceHeight)
				{
					bottom = sourceHeight;
				}
				for (int x = 0; x < destWidth; x++)
				{
					int centerX = (int)(x * stepX);
					int left = ((centerX > halfX) ? (centerX - halfX) : 0);
					int right = centerX + halfX + 1;
					if (right > sourceWidth)
					{
						right = sourceWidth;
					}
					// count uses the clipped window, so edge pixels average fewer samples. Each
					// window contains its centre pixel, so count is at least 1.
					int count = (bottom - top) * (right - left);
					int red = 0;
					int green = 0;
					int blue = 0;
					int alpha = 0;
					for (int row = top; row < bottom; row++)
					{
						for (int column = left; column < right; column++)
						{
							Color pixel = source.GetPixel(column, row);
							red += pixel.R;
							green += pixel.G;
							blue += pixel.B;
							alpha += pixel.A;
						}
					}
					// Integer division truncates each average. ToColor then clamps, although
					// averages of byte values already lie in 0..255.
					reduced.SetPixel(x, y, ToColor(red / count, green / count, blue / count, alpha / count));
				}
			}
			return reduced;
		}
		
		/// <summary>
		/// <para>Преобразование четырёх компонент цвета в 32х битное целое ARGB, с учётом ограничений диапазона</para>
		/// </summary>
		public static int ToArgb(int red, int green, int blue, int alpha)
		{
			// Each channel is clamped to 0..255 before packing; for example, (300, -5, 10, 255)
			// gives red 255, green 0, blue 10 and alpha 255.
			int clampedRed = Math.Min(red, 255);
			if (clampedRed < 0)
			{
				clampedRed = 0;
			}
			int clampedBlue = Math.Min(blue, 255);
			if (clampedBlue < 0)
			{
				clampedBlue = 0;
			}
			int clampedGreen = Math.Min(green, 255);
			if (clampedGreen < 0)
			{
				clampedGreen = 0;
			}
			int clampedAlpha = Math.Min(alpha, 255);
			if (clampedAlpha < 0)
			{
				clampedAlpha = 0;
			}
			// Packs the channels as AARRGGBB; any alpha above 127 sets the sign bit, so the int is
			// negative.
			return (clampedAlpha << 24) | (clampedRed << 16) | (clampedGreen << 8) | clampedBlue;
		}

		/// <summary>
		/// <para>Перегрузка, которая возвращает формат <see cref="Color" /></para>
		/// </summary>
		public static Color ToColor(int red, int green, int blue, int alpha)
		{
			return Color.FromArgb(ToArgb(red, green, blue, alpha));
		}

		/// <summary>
		///  Вырезает из изображения кусок
		/// </summary>
		public static Bitmap CropBitmap(Bitmap sourceBitmap, Rectangle cutRect)
		{
			// The source is read through a 24-bit RGB lock, so alpha is dropped and each pixel
			// takes three bytes. Rows are Stride bytes apart, which can include padding.
			BitmapData sourceData = sourceBitmap.LockBits(new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			byte[] sourceBytes = new byte[sourceData.Stride * sourceData.Height];
			Marshal.Copy(sourceData.Scan0, sourceBytes, 0, sourceBytes.Length);
			// The source is unlocked as soon as its bytes are in a managed array.
			sourceBitmap.UnlockBits(sourceData);

			// cutRect must lie inside the source, because the source offsets computed below are
			// not checked against its size.
			Bitmap destBitmap = new Bitmap(cutRect.Width, cutRect.Height);
			BitmapData destData = destBitmap.LockBits(new Rectangle(0, 0, cutRect.Width, cutRect.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			byte[] destBytes = new byte[destData.Stride * destBitmap.Height];
			for (int i = 0; i < cutRect.Height; i++)
			{
				for (int j = 0; j < cutRect.Width; j++)
				{
					int destIndex = i * destData.Stride + j * 3;
					// The row offset uses Stride and the column offset uses three bytes per pixel.
					// For example, with cutRect at (10, 4), row i reads source row 4 + i starting
					// at byte 30 + 3j.
					int sourceIndex = (i + cutRect.Y) * sourceData.Stride + (j + cutRect.X) * 3;
					destBytes[destIndex] = sourceBytes[sourceIndex];
					destBytes[destIndex + 1] = sourceBytes[sourceIndex + 1];
					destBytes[destIndex + 2] = sourceBytes[sourceIndex + 2];
				}
			}
			// The whole destination buffer, padding included, is written back before unlocking.
			Marshal.Copy(destBytes, 0, destData.Scan0, destBytes.Length);
			destBitmap.UnlockBits(destData);
			return destBitmap;
		}
		
		public static void CopyPixels(IColorGrid source, IMutableColorGrid destination, int destX, int destY)
		{
			// Copies the full source so that its top-left corner lands at (destX, destY).
			CopyPixelRegion(source, 0, 0, source.Width, source.Height, destination, destX, destY);
		}

		public static void CopyPixelRegion(IColorGrid source, int sourceX, int sourceY, int width, int height, IMutableColorGrid destination, int destX, int destY)
		{
			// No bounds are checked, so the destination must cover destX..destX+width-1 and
			// destY..destY+height-1.
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					destination.SetColor(j + destX, i + destY, source.GetColor(j + sourceX, i + sourceY));
				}
			}
		}
		#endregion

		#region Работа с изображениями

		/// <summary>
		/// Изменение размера изображения.
		/// </summary>
		/// <param name="source">Исходное изображение</param>
		/// <param name="width">Ширина сжатого изображения</param>
		/// <param name="height">Высота сжатого изображения</param>
		public static Bitmap ResizeLanczos(Bitmap source, int width, int height)
		{
			// Delegates to ResampleLanczos, so an equal-size request also returns a clone.
			return ResampleLanczos(source, width, height);
		}

		public static ArgbImage ClampAlpha(ArgbImage image, int maxAlpha)
		{
			int width = image.Width;
			int height = image.Height;
			// Writes into a new image and leaves the input unchanged. Alpha values above maxAlpha
			// become maxAlpha.
			ArgbImage result = new ArgbImage(width, height);
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					Pixel pixel = image.GetColor(i, j);
					pixel.Alpha = (byte)((pixel.Alpha > maxAlpha) ? maxAlpha : pixel.Alpha);
					result.SetColor(i, j, pixel);
				}
			}
			return result;
		}
		
		/// <summary>
		///		Заменяет красную, зелёную и синюю компоненты каждой точки значениями из таблицы преобразования.
		///		Альфа-компонента не изменяется.
		/// </summary>
		public static void RemapChannels(IMutableColorGrid image, int[] table)
		{
			// Works in place. The table needs at least 256 entries, one per channel value, and the
			// Pixel constructor casts its results to bytes.
			int width = image.Width;
			int height = image.Height;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					Pixel pixel = image.GetColor(i, j);
					image.SetColor(i, j, new Pixel(table[pixel.Red], table[pixel.Green], table[pixel.Blue], pixel.Alpha));
				}
			}
		}
		
		/// <summary>
		/// Увеличиваем / уменьшаем яркость
		/// </summary>
		/// <param name="image">Исходное изображение</param>
		/// <param name="percentage">Интенсивность, от -1 до 1</param>
		public static void AdjustBrightness(IMutableColorGrid image, double percentage)
		{
			// Builds a fresh table on each call. A percentage outside -1..1 throws
			// ArgumentException.
			RemapChannels(image, CreateBrightnessTable(percentage));
		}
		
		/// <summary>
		/// Увеличиваем / уменьшаем контраст
		/// </summary>
		/// <param name="image">Исходное изображение</param>
		/// <param name="percentage">Изменение контраста в сторону увеличения или уменьшения, от -1 до 1</param>
		public static void AdjustContrast(IMutableColorGrid image, double percentage)
		{
			RemapChannels(image, CreateContrastTable(percentage));
		}
		
		/// <summary>
		/// <para>Создаёт таблицу преобразования для изменения яркости</para>
		/// </summary>
		private static int[] CreateBrightnessTable(double percentage)
		{
			if (percentage < -1.0 || percentage > 1.0)
			{
				throw new ArgumentException("percentage");
			}
			int maxValue = 255;
			int[] table = new int[256];
			for (int i = 0; i <= maxValue; i++)
			{
				// Scales each value; for example, 0.5 maps 100 to 150 and 200 to 300, which is
				// clamped to 255. A percentage of -1 maps every value to 0.
				double value = i * (1.0 + percentage);
				if (value > maxValue)
				{
					value = maxValue;
				}
				else if (value < 0.0)
				{
					value = 0.0;
				}
				// Adding 0.5 before truncating rounds to the nearest integer.
				table[i] = (int)(value + 0.5);
			}
			return table;
		}

		/// <summary>
		/// <para>Создаёт таблицу преобразования для изменения контраста.</para>
		/// </summary>
		private static int[] CreateContrastTable(double percentage)
		{
			if (percentage < -1.0 || percentage > 1.0)
			{
				throw new ArgumentException("percentage");
			}
			uint maxValue = 255u;
			int middle = 128;
			int[] table = new int[256];
			for (int i = 0; i <= maxValue; i += 1)
			{
				// Stretches values away from 128; for example, 0.5 maps 200 to 236 and 50 to 11,
				// while -1 maps every value to 128.
				double value = middle + (i - middle) * (1.0 + percentage);
				if (value > maxValue)
				{
					value = maxValue;
				}
				else if (value < 0.0)
				{
					value = 0.0;
				}
				table[i] = (int)(value + 0.5);
			}
			return table;
		}
		
		/// <summary>
		/// <para>Подготовка расчетных коэффициентов</para>
		/// <para>Возвращает расчетные коэффициенты для интерполяции</para>
		/// </summary>
		private static FilterWeights[] ComputeWeights(IScaleFunction filter, int sourceSize, int destSize)
		{
			double filterScale;
			double support;
			double ratio = (double)destSize / sourceSize;
			// When enlarging, the kernel keeps its own radius. When reducing, the support widens
			// by 1/ratio and distances are compressed by ratio, so each destination pixel draws on
			// proportionally more source pixels.
			if (ratio > 1.0)
			{
				filterScale = 1.0;
				support = filter.Scale;
			}
			else
			{
				filterScale = ratio;
				support = filter.Scale / ratio;
			}
			FilterWeights[] result = new FilterWeights[destSize];
			for (int i = 0; i < destSize; i++)
			{
				double center = i / ratio;
				// For example, 100 reduced to 50 with Scale 3 gives support 6. For i 10 the centre
				// is 20, left is Math.Round(14.5), which rounds to even as 14, and right is 26,
				// giving 13 taps.
				int left = (int)Math.Round(center + 0.5 - support);
				int right = (int)Math.Round(left + 2.0 * support);
				// Clipping at the edges shortens the window rather than repeating edge pixels.
				if (left < 0)
				{
					left = 0;
				}
				if (right >= sourceSize)
				{
					right = sourceSize - 1;
				}
				FilterWeights weights = (result[i] = new FilterWeights());
				weights.Weights = new int[right - left + 1];
				double[] values = new double[weights.Weights.Length];
				weights.Start = left;
				double sum = 0.0;
				for (int j = left; j <= right; j++)
				{
					// The distance from the centre is scaled by filterScale before the kernel is
					// evaluated.
					double value = filter.Apply((center - j) * filterScale);
					values[j - left] = value;
					sum += value;
				}
				// Weights are normalised to sum to 1 and stored as multiples of 1/4096, and
				// truncation can leave the total slightly below 4096. When the sum is zero, every
				// weight stays 0.
				if (sum != 0.0)
				{
					for (int j = 0; j < weights.Weights.Length; j++)
					{
						values[j] /= sum;
						weights.Weights[j] = (int)(values[j] * 4096.0);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// <para>Вычисление цвета по расчетным коэффициентам вдоль строки изображения</para>
		/// </summary>
		private static Pixel ApplyHorizontal(FilterWeights weights, IColorGrid image, int row)
		{
			int alpha = 0;
			int red = 0;
			int green = 0;
			int blue = 0;
			// Lanczos weights can be negative, so the sums can fall below 0 or exceed 255 × 4096.
			for (int i = 0; i < weights.Weights.Length; i++)
			{
				Pixel pixel = image.GetColor(weights.Start + i, row);
				int weight = weights.Weights[i];
				alpha += pixel.Alpha * weight;
				red += pixel.Red * weight;
				green += pixel.Green * weight;
				blue += pixel.Blue * weight;
			}
			// Shifting right by 12 removes the 4096 scale; negative sums round toward minus
			// infinity.
			alpha >>= CONTRIBUTION_BITS_SHIFT;
			red >>= CONTRIBUTION_BITS_SHIFT;
			green >>= CONTRIBUTION_BITS_SHIFT;
			blue >>= CONTRIBUTION_BITS_SHIFT;
			// CreateClamped pulls overshoot from negative weights back into 0..255.
			return Pixel.CreateClamped(red, green, blue, alpha);
		}

		/// <summary>
		/// Column counterpart of ApplyHorizontal; it reads down the column starting at
		/// weights.Start.
		/// </summary>
		private static Pixel ApplyVertical(FilterWeights weights, IColorGrid image, int column)
		{
			int alpha = 0;
			int red = 0;
			int green = 0;
			int blue = 0;
			for (int i = 0; i < weights.Weights.Length; i++)
			{
				Pixel pixel = image.GetColor(column, weights.Start + i);
				int weight = weights.Weights[i];
				alpha += pixel.Alpha * weight;
				red += pixel.Red * weight;
				green += pixel.Green * weight;
				blue += pixel.Blue * weight;
			}
			alpha >>= CONTRIBUTION_BITS_SHIFT;
			red >>= CONTRIBUTION_BITS_SHIFT;
			green >>= CONTRIBUTION_BITS_SHIFT;
			blue >>= CONTRIBUTION_BITS_SHIFT;
			return Pixel.CreateClamped(red, green, blue, alpha);
		}

		/// <param name="source">Исходное изображение</param>
		/// <param name="width">Ширина изменённого изображения</param>
		/// <param name="height">Высота изменённого изображения</param>
		/// <returns>Изменённое изображение</returns>
		public static Bitmap ResampleLanczos(Bitmap source, int width, int height)
		{
			// Equal size returns a clone without resampling.
			if (source.Width == width && source.Height == height)
			{
				return (Bitmap)source.Clone();
			}
			Bitmap destImage = new Bitmap(width, height);
			// Both bitmaps are wrapped in LockedBitmap for pixel access, and GetBitmap runs inside
			// the using blocks, before either wrapper is disposed.
			using (LockedBitmap sourceImage = new LockedBitmap(source))
			{
				using (LockedBitmap lockedDest = new LockedBitmap(destImage))
				{
					return ResampleLanczos(sourceImage, lockedDest, LanczosKernel.Instance).GetBitmap();
				}
			}
		}

		/// <summary>
		/// <para>Масштабирует изображение <see cref="ArgbImage" /> до нужного размера 
		/// фильтром Ланцоша</para>
		/// </summary>
		/// <param name="source">Источник изображения</param>
		/// <param name="width">Ширина изменённого изображения</param>
		/// <param name="height">Высота изменённого изображения</param>
		/// <returns>Новый массив изображения</returns>
		public static ArgbImage ResampleLanczos(ArgbImage source, int width, int height)
		{
			if (source.Width == width && source.Height == height)
			{
				return (ArgbImage)source.Clone();
			}
			ArgbImage destImage = new ArgbImage(width, height);
			return ResampleLanczos(source, destImage, LanczosKernel.Instance);
		}

		/// <summary>
		/// Fills every pixel of destination and returns that same object.
		/// </summary>
		private static T ResampleLanczos<T>(IColorGrid source, T destination, IScaleFunction filter) where T : IMutableColorGrid
		{
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;
			int destWidth = destination.Width;
			int destHeight = destination.Height;

			FilterWeights[] horizontalWeights = ComputeWeights(filter, sourceWidth, destWidth);
			FilterWeights[] verticalWeights = ComputeWeights(filter, sourceHeight, destHeight);
			// Compares the two possible intermediate buffer sizes, destWidth × sourceHeight and
			// sourceWidth × destHeight, and resamples first along the axis that gives the smaller
			// buffer. For example, 400×300 to 100×200 compares 30000 with 80000, so the horizontal
			// pass runs first.
			if (sourceHeight * destWidth <= sourceWidth * destHeight)
			{
				// The buffer is wrapped in BitmapAdapter so the second pass can read it as an
				// IColorGrid.
				Pixel[,] pixelBuffer = new Pixel[destWidth, sourceHeight];
				BitmapAdapter bufferAdapter = new BitmapAdapter(pixelBuffer);
				for (int i = 0; i < sourceHeight; i++)
				{
					for (int j = 0; j < destWidth; j++)
					{
						pixelBuffer[j, i] = ApplyHorizontal(horizontalWeights[j], source, i);
					}
				}
				for (int i = 0; i < destWidth; i++)
				{
					for (int j = 0; j < destHeight; j++)
					{
						destination.SetColor(i, j, ApplyVertical(verticalWeights[j], bufferAdapter, i));
					}
				}
			}
			else
			{
				// Vertical-first branch: the buffer holds every source column at the final height.
				Pixel[,] pixelBuffer = new Pixel[sourceWidth, destHeight];
				BitmapAdapter bufferAdapter = new BitmapAdapter(pixelBuffer);
				for (int i = 0; i < sourceWidth; i++)
				{
					for (int j = 0; j < destHeight; j++)
					{
						pixelBuffer[i, j] = ApplyVertical(verticalWeights[j], source, i);
					}
				}
				for (int i = 0; i < destHeight; i++)
				{
					for (int j = 0; j < destWidth; j++)
					{
						destination.SetColor(j, i, ApplyHorizontal(horizontalWeights[j], bufferAdapter, i));
					}
				}
			}
			return destination;
		}

		#endregion
	}

}
