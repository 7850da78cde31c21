/*
 * Exposes a two-dimensional Pixel array, indexed [x, y], as a read-only IColorGrid. ImageOps reads
 * its intermediate resampling buffer through it.
 */
namespace App.Base
{
	internal class BitmapAdapter : IColorGrid
	{
		/// <summary>
		/// Буфер пикселов
        /// </summary>
		private Pixel[,] buffer;

        #region РЕАЛИЗАЦИЯ
		
		public BitmapAdapter(Pixel[,] pixels)
		{
			// Stores the array reference, so later writes to that array show through the adapter.
			buffer = pixels;
		}
		
		public int Width
		{
			get
			{
				return buffer.GetLength(0);
			}
		}
		
		public int Height
		{
			get
			{
				return buffer.GetLength(1);
			}
		}
		
		public Pixel GetColor(int x, int y)
		{
			return buffer[x, y];
		}

        #endregion
    }
}
