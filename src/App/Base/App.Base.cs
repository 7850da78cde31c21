/*
 * Keeps raster images in managed byte arrays and moves pixels between them and GDI+ bitmaps.
 * ArgbImage stores four bytes per pixel in blue, green, red, alpha order with no row padding, can
 * be written to and read back from a stream, and alpha-blends onto 24-bit bitmaps, RgbImage
 * buffers or any IMutableColorGrid. RgbImage and LockedBitmap hold three-byte blue, green, red
 * pixels in rows padded to a stride, so they can be copied to and from a locked bitmap in one
 * block. Stamp places an ArgbImage at an origin in an outer coordinate space and clips requests to
 * it before calling ArgbImage. AnimationPlayer drives queued step sequences from a WinForms timer,
 * one step per tick.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using App.Events;

namespace App.Base
{
    /// <summary>
    /// Pixel (x, y) starts at byte (y * width + x) * 4. Offset 0 is blue, 1 green, 2 red and 3
    /// alpha.
    /// </summary>
    internal class ArgbImage:IMutableColorGrid, IColorGrid, System.ICloneable
    {

        /// <summary>
        /// Four bytes per pixel with no padding, so the locked stride is width * 4 and the single
        /// copy below fits the pixel array exactly.
        /// </summary>
        private System.Drawing.Imaging.PixelFormat LockFormat
        {
            get
            {
                return PixelFormat.Format32bppRgb;
            }
        }

        public const int DefaultSize = 8;

        public ArgbImage(int width, int height)
        {
            this._width = width;
            this._height = height;
            // Example: a 3x2 image uses 24 bytes, and pixel (2, 1) starts at (1 * 3 + 2) * 4 = 20.
            this._pixels = new byte[width * height * 4];
        }

        public ArgbImage(Stream stream)
        {
            // Reads the header in the layout Save writes: width, then height, each as four
            // little-endian bytes.
            this._width = ReadInt32(stream);
            this._height = ReadInt32(stream);
            this._pixels = new byte[this._width * this._height * 4];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until the
            // buffer is full or a read returns 0 at end of stream. Bytes never read stay zero.
            int count = 1;
            for (int read = 0; read < this._pixels.Length && count > 0; read += count)
            {
                count = stream.Read(this._pixels, read, this._pixels.Length - read);
            }
        }

        public ArgbImage(Bitmap bitmap) : this(bitmap.Width, bitmap.Height)
        {
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, this.LockFormat);
            IntPtr scan = bitmapData.Scan0;
            // Rejects any layout whose locked rows are not exactly width * 4 bytes, because the
            // copy below treats the locked memory as one unpadded block.
            if (bitmapData.Stride * bitmapData.Height != this._pixels.Length)
            {
                throw new System.Exception("Format is not supported");
            }
            Marshal.Copy(scan, this._pixels, 0, this._pixels.Length);
            bitmap.UnlockBits(bitmapData);

            // The fourth byte of Format32bppRgb carries no alpha, so every pixel is set to fully
            // opaque after the copy.
            for (int i = 0; i < this._height; i++)
            {
                for (int j = 0; j < this._width; j++)
                {
                    this._pixels[(i * this._width + j) * 4 + 3] = 255;
                }
            }
        }

        /// <summary>
        /// Zeroes all four bytes of every pixel, which makes the image fully transparent black.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < this._height; i++)
            {
                for (int j = 0; j < this._width; j++)
                {
                    int index = (i * this._width + j) * 4;
                    this._pixels[index++] = 0;
                    this._pixels[index++] = 0;
                    this._pixels[index++] = 0;
                    this._pixels[index] = 0;
                }
            }
        }

        /// <summary>
        /// Takes image-local coordinates and does no bounds checking, so the rectangle must lie
        /// inside the image. Stamp.Clear clips before calling it.
        /// </summary>
        public void Clear(int x, int y, int width, int height)
        {
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int index = ((i + y) * this._width + x + j) * 4;
                    this._pixels[index++] = 0;
                    this._pixels[index++] = 0;
                    this._pixels[index++] = 0;
                    this._pixels[index] = 0;
                }
            }
        }

        /// <summary>
        /// Copies the whole source with its top-left corner at (x, y) in this image.
        /// </summary>
        public void Paste(ArgbImage source, int x, int y)
        {
            this.Paste(source, 0, 0, source.Width, source.Height, x, y);
        }

        /// <summary>
        /// Copies raw bytes row by row, alpha included, with no blending. Each row is one block of
        /// width * 4 bytes, and the rectangle must fit inside both images.
        /// </summary>
        public void Paste(ArgbImage source, int sourceX, int sourceY, int width, int height, int targetX, int targetY)
        {
            for (int i = 0; i < height; i++)
            {
                System.Array.Copy(source._pixels, ((i + sourceY) * source._width + sourceX) * 4, this._pixels, ((i + targetY) * this._width + targetX) * 4, width * 4);
            }
        }

        /// <summary>
        /// Writes width, height and then the raw pixel bytes. The Stream constructor reads this
        /// layout back.
        /// </summary>
        public void Save(System.IO.Stream stream)
        {
            WriteInt32(stream, this._width);
            WriteInt32(stream, this._height);
            stream.Write(this._pixels, 0, this._pixels.Length);
        }

        /// <summary>
        /// Little-endian, low byte first. Example: 300 is written as 44, 1, 0, 0.
        /// </summary>
        private static void WriteInt32(System.IO.Stream stream, int value)
        {
            stream.WriteByte((byte)(value & 255));
            stream.WriteByte((byte)(value >> 8 & 255));
            stream.WriteByte((byte)(value >> 16 & 255));
            stream.WriteByte((byte)(value >> 24 & 255));
        }

        private static int ReadInt32(System.IO.Stream stream)
        {
            int b0 = stream.ReadByte();
            int b1 = stream.ReadByte();
            int b2 = stream.ReadByte();
            int b3 = stream.ReadByte();
            // Reassembles the four bytes in the order WriteInt32 wrote them, so 44, 1, 0, 0 gives
            // 300 again.
            return b3 << 24 | b2 << 16 | b1 << 8 | b0;
        }

        public byte GetAlpha(int x, int y)
        {
            return this._pixels[(y * this._width + x) * 4 + 3];
        }

        public byte GetRed(int x, int y)
        {
            return this._pixels[(y * this._width + x) * 4 + 2];
        }

        public byte GetGreen(int x, int y)
        {
            return this._pixels[(y * this._width + x) * 4 + 1];
        }

        public byte GetBlue(int x, int y)
        {
            return this._pixels[(y * this._width + x) * 4];
        }

        /// <summary>
        /// Weights the foreground by alpha / 256 using a shift instead of a division. Example:
        /// alpha 128, background 100, foreground 200 gives (12800 + 25600) &gt;&gt; 8 = 150. Alpha
        /// 0 returns the background unchanged, and alpha 255 over black with foreground 255 gives
        /// 65025 &gt;&gt; 8 = 254. The result is clamped to the byte range.
        /// </summary>
        private byte BlendChannel(int alpha, byte background, byte foreground)
        {
            int value = (background * (256 - alpha) + foreground * alpha) >> 8;
            if (value > 255)
            {
                return 255;
            }
            if (value < 0)
            {
                return 0;
            }
            return (byte)value;
        }

        /// <summary>
        /// Locks the whole bitmap as 24-bit, blends into a managed copy and writes the copy back
        /// before unlocking. There is no clipping, so this image placed at (x, y) must fit inside
        /// the bitmap.
        /// </summary>
        public void Blend(System.Drawing.Bitmap bitmap, int x, int y)
        {
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            IntPtr scan = bitmapData.Scan0;
            int length = bitmapData.Stride * bitmap.Height;
            byte[] array = new byte[length];
            Marshal.Copy(scan, array, 0, length);
            for (int i = 0; i < this._height; i++)
            {
                for (int j = 0; j < this._width; j++)
                {
                    // Bitmap rows are Stride bytes apart and pixels are 3 bytes wide. Offset + 2
                    // is red and offset is blue.
                    int offset = (y + i) * bitmapData.Stride + (x + j) * 3;
                    byte alpha = this.GetAlpha(j, i);
                    array[offset + 2] = this.BlendChannel(alpha, array[offset + 2], this.GetRed(j, i));
                    array[offset + 1] = this.BlendChannel(alpha, array[offset + 1], this.GetGreen(j, i));
                    array[offset] = this.BlendChannel(alpha, array[offset], this.GetBlue(j, i));
                }
            }
            Marshal.Copy(array, 0, scan, length);
            bitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// Blends pixel by pixel through GetColor and SetColor, so it works with any grid
        /// implementation. The blended Pixel is built from the three colour channels only.
        /// </summary>
        public void Blend(IMutableColorGrid target, int x, int y)
        {
            for (int i = 0; i < this._height; i++)
            {
                for (int j = 0; j < this._width; j++)
                {
                    byte alpha = this.GetAlpha(j, i);
                    Pixel current = target.GetColor(x + j, y + i);
                    Pixel blended = new Pixel(this.BlendChannel(alpha, current.Red, this.GetRed(j, i)), this.BlendChannel(alpha, current.Green, this.GetGreen(j, i)), this.BlendChannel(alpha, current.Blue, this.GetBlue(j, i)));
                    target.SetColor(x + j, y + i, blended);
                }
            }
        }

        /// <summary>
        /// Passes the target's size as the region size. The overload below caps it to this image's
        /// size, so the whole image is blended at (x, y) whenever the target is at least as large.
        /// </summary>
        public void Blend(RgbImage target, int x, int y)
        {
            this.Blend(target, x, y, 0, 0, target.Width, target.Height);
        }

        public void Blend(RgbImage target, int targetX, int targetY, int sourceX, int sourceY, int width, int height)
        {
            // Rows and columns are limited only by what remains of this image past sourceX and
            // sourceY, not by the target. Example: an image 8 high, sourceY 5 and height 10 gives
            // 3 rows.
            int rows = (this._height - sourceY < height) ? (this._height - sourceY) : height;
            int columns = (this._width - sourceX < width) ? (this._width - sourceX) : width;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    int srcX = j + sourceX;
                    int srcY = i + sourceY;
                    byte alpha = this.GetAlpha(srcX, srcY);
                    int dstX = targetX + j;
                    int dstY = targetY + i;
                    Pixel blended = new Pixel(this.BlendChannel(alpha, target.GetRed(dstX, dstY), this.GetRed(srcX, srcY)), this.BlendChannel(alpha, target.GetGreen(dstX, dstY), this.GetGreen(srcX, srcY)), this.BlendChannel(alpha, target.GetBlue(dstX, dstY), this.GetBlue(srcX, srcY)));
                    target.SetColor(dstX, dstY, blended);
                }
            }
        }

        public System.Drawing.Bitmap ToBitmap()
        {
            // A new bitmap starts out transparent black, so the blend scales each colour by alpha
            // / 256 against black.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this._width, this._height);
            this.Blend(bitmap, 0, 0);
            return bitmap;
        }

        public int Width
        {
            get
            {
                return this._width;
            }
        }

        public int Height
        {
            get
            {
                return this._height;
            }
        }

        public Pixel GetColor(int x, int y)
        {
            int index = (y * this._width + x) * 4;
            // Pixel takes red, green, blue and then alpha, so the stored blue, green, red, alpha
            // bytes are read in reverse for the colours.
            return new Pixel(this._pixels[index + 2], this._pixels[index + 1], this._pixels[index], this._pixels[index + 3]);
        }

        public void SetColor(int x, int y, Pixel color)
        {
            int index = (y * this._width + x) * 4;
            this._pixels[index] = color.Blue;
            this._pixels[index + 1] = color.Green;
            this._pixels[index + 2] = color.Red;
            this._pixels[index + 3] = color.Alpha;
        }

        /// <summary>
        /// Copies the pixel buffer into a new array, so later edits to either image do not affect
        /// the other.
        /// </summary>
        public object Clone()
        {
            ArgbImage copy = new ArgbImage(this._width, this._height);
            System.Array.Copy(this._pixels, copy._pixels, this._pixels.Length);
            return copy;
        }

        /// <summary>
        /// Holds width * height * 4 bytes in the layout described on the class.
        /// </summary>
        private byte[] _pixels;
        private int _width;
        private int _height;
    }
    /// <summary>
    /// Each queued IEnumerable is one sequence, and every timer tick advances the current sequence
    /// by one MoveNext. It runs on the UI thread because it uses a WinForms timer.
    /// </summary>
    internal class AnimationPlayer:System.IDisposable
    {

        public AnimationPlayer()
        {
            this._timer = new System.Windows.Forms.Timer();
            // A 20 ms interval means at most 50 steps per second.
            this._timer.Interval = 20;
            this._timer.Tick += new System.EventHandler(this.OnTimerTick);
            this._current = null;
        }

        /// <summary>
        /// The callback runs on the first MoveNext, when the player reaches this entry. The
        /// following yield then makes the entry use up that tick.
        /// </summary>
        public System.Collections.IEnumerable WrapCallback(CompletionCallback callback)
        {
            callback();
            yield return null;
        }

        /// <summary>
        /// While the timer runs, the callback waits behind everything already queued. Otherwise it
        /// runs at once, and that includes the paused case even if entries are still queued.
        /// </summary>
        public void Schedule(CompletionCallback callback)
        {
            if (this.IsRunning)
            {
                this.Enqueue(this.WrapCallback(callback));
                return;
            }
            callback();
        }

        /// <summary>
        /// Only appends the sequence. It is not enumerated until it is reached, and nothing starts
        /// the timer, so Start is still needed.
        /// </summary>
        public void Enqueue(System.Collections.IEnumerable steps)
        {
            this._queue.AddLast(new PendingStep{ Steps = steps });
        }

        public bool IsRunning
        {
            get
            {
                // Running means the timer is enabled, so a paused player with queued work counts
                // as not running.
                return this._timer.Enabled;
            }
        }

        private void OnTimerTick(object sender, System.EventArgs e)
        {
            // When the current sequence is missing or finished, takes the next one from the queue
            // and tries it within the same tick, so empty sequences are skipped without using a
            // tick.
            while (this._current == null || !this._current.MoveNext())
            {
                if (this._queue.First == null)
                {
                    // The queue is empty. The timer stops and AnimationDone is raised once.
                    this._timer.Enabled = false;
                    this.OnAnimationDone();
                    return;
                }
                this._current = this._queue.First.Value.Steps.GetEnumerator();
                this._queue.RemoveFirst();
            }
        }

        public void Start()
        {
            this._timer.Enabled = true;
        }

        public void Pause()
        {
            this._timer.Enabled = false;
        }

        /// <summary>
        /// Also removes every AnimationDone subscriber, and stops without raising the event.
        /// Callers must subscribe again after Reset.
        /// </summary>
        public void Reset()
        {
            this.AnimationDone = null;
            this._timer.Enabled = false;
            this._current = null;
            this._queue.Clear();
        }

        public event CompletionCallback AnimationDone;

        private void OnAnimationDone()
        {
            // Copied to a local so the null check and the call use the same delegate.
            CompletionCallback handler = this.AnimationDone;
            if (handler != null)
            {
                handler();
            }
        }

        public void Dispose()
        {
            this._timer.Dispose();
        }

        private System.Windows.Forms.Timer _timer;
        private System.Collections.Generic.LinkedList<PendingStep> _queue = new System.Collections.Generic.LinkedList<PendingStep>();
        private System.Collections.IEnumerator _current;
    }
    /// <summary>
    /// Wraps one enumerable so it can be stored as a queue entry.
    /// </summary>
    internal class PendingStep
    {
        public System.Collections.IEnumerable Steps { get; set; }
    }
    /// <summary>
    /// Methods take outer coordinates and convert them to image-local ones with ClipToImage, using
    /// the image's position at Origin.
    /// </summary>
    internal class Stamp
    {

        public Stamp(int x, int y, int width, int height)
        {
            this._image = new ArgbImage(width, height);
            this._origin = new System.Drawing.Point(x, y);
        }

        public System.Drawing.Point Origin
        {
            get
            {
                return this._origin;
            }
        }

        /// <summary>
        /// Converts the request to image-local coordinates, trims any part before the left or top
        /// edge, and caps the width and height at the image's full size. Example: origin (10, 20),
        /// 8x8 image, request x 6, y 25, width 6, height 10 gives left -4, so width 2 and left 0,
        /// and top 5 with height capped at 8, for a result of (0, 5, 2, 8).
        /// </summary>
        private System.Drawing.Rectangle ClipToImage(int x, int y, int width, int height)
        {
            int left = x - this._origin.X;
            int top = y - this._origin.Y;
            int clippedWidth;
            if (left < 0)
            {
                clippedWidth = width + left;
                left = 0;
            }
            else
            {
                clippedWidth = width;
            }
            if (clippedWidth > this._image.Width)
            {
                clippedWidth = this._image.Width;
            }
            int clippedHeight;
            if (top < 0)
            {
                clippedHeight = height + top;
                top = 0;
            }
            else
            {
                clippedHeight = height;
            }
            if (clippedHeight > this._image.Height)
            {
                clippedHeight = this._image.Height;
            }
            return new System.Drawing.Rectangle(left, top, clippedWidth, clippedHeight);
        }

        /// <summary>
        /// Blends the clipped part of the image onto the target at (targetX, targetY).
        /// </summary>
        public void DrawTo(RgbImage target, int targetX, int targetY, int x, int y, int width, int height)
        {
            System.Drawing.Rectangle rectangle = this.ClipToImage(x, y, width, height);
            this._image.Blend(target, targetX, targetY, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        }

        public void Clear(int x, int y, int width, int height)
        {
            System.Drawing.Rectangle rectangle = this.ClipToImage(x, y, width, height);
            this._image.Clear(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        }

        public void Clear()
        {
            this._image.Clear();
        }

        public void Paste(ArgbImage source, int x, int y)
        {
            this.Paste(source, 0, 0, source.Width, source.Height, x, y);
        }

        /// <summary>
        /// The source offset moves by the amount clipping trimmed. Example: origin.X 10 and x 6
        /// give a local left of -4, which is clipped to 0, so the source shifts by 0 - (-4) = 4 and
        /// source column sourceX + 4 lands at image column 0.
        /// </summary>
        public void Paste(ArgbImage source, int sourceX, int sourceY, int width, int height, int x, int y)
        {
            System.Drawing.Rectangle rectangle = this.ClipToImage(x, y, width, height);
            this._image.Paste(source, sourceX + rectangle.Left - (x - this._origin.X), sourceY + rectangle.Top - (y - this._origin.Y), rectangle.Width, rectangle.Height, rectangle.Left, rectangle.Top);
        }

        private ArgbImage _image;

        private System.Drawing.Point _origin;
    }
    /// <summary>
    /// Keeps the bitmap locked as 24-bit read-write from construction until Dispose and works on a
    /// managed copy of its bytes. Edits reach the bitmap only when Dispose copies the bytes back,
    /// and the bitmap cannot be locked elsewhere until then.
    /// </summary>
    internal class LockedBitmap:IMutableColorGrid, IColorGrid, System.IDisposable
    {

        public LockedBitmap(System.Drawing.Bitmap bitmap)
        {
            this._bitmap = bitmap;
            this._data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            this._bytes = new byte[this._data.Stride * this._data.Height];
            IntPtr scan = this._data.Scan0;
            if (this._data.Stride * this._data.Height != this._bytes.Length)
            {
                throw new System.Exception("Format is not supported");
            }
            Marshal.Copy(scan, this._bytes, 0, this._bytes.Length);
        }

        public System.Drawing.Bitmap GetBitmap()
        {
            return this._bitmap;
        }

        public int Width
        {
            get
            {
                return this._bitmap.Width;
            }
        }

        public int Height
        {
            get
            {
                return this._bitmap.Height;
            }
        }

        public Pixel GetColor(int x, int y)
        {
            // Rows are Stride bytes apart with 3 bytes per pixel in blue, green, red order. The
            // returned alpha is always 255.
            int index = y * this._data.Stride + x * 3;
            return new Pixel(this._bytes[index + 2], this._bytes[index + 1], this._bytes[index], 255);
        }

        public void SetColor(int x, int y, Pixel color)
        {
            int index = y * this._data.Stride + x * 3;
            this._bytes[index] = color.Blue;
            this._bytes[index + 1] = color.Green;
            this._bytes[index + 2] = color.Red;
        }

        /// <summary>
        /// Writes every managed byte back to the locked memory and then unlocks the bitmap. After
        /// this the object must not be used.
        /// </summary>
        public void Dispose()
        {
            Marshal.Copy(this._bytes, 0, this._data.Scan0, this._bytes.Length);
            this._bitmap.UnlockBits(this._data);
        }

        private System.Drawing.Bitmap _bitmap;
        private System.Drawing.Imaging.BitmapData _data;
        private byte[] _bytes;
    }
    /// <summary>
    /// Each row takes _stride bytes, and pixel (x, y) starts at y * _stride + x * 3 in blue, green,
    /// red order.
    /// </summary>
    internal class RgbImage:IMutableColorGrid, IColorGrid
    {

        public static RgbImage FromBitmap(System.Drawing.Bitmap bitmap)
        {
            RgbImage image = new RgbImage();
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // The stride's absolute value is used, so the buffer size and copy length are
            // positive.
            image._stride = System.Math.Abs(bitmapData.Stride);
            image._height = bitmap.Height;
            image._width = bitmap.Width;
            image._bytes = new byte[image._stride * image._height];
            Marshal.Copy(bitmapData.Scan0, image._bytes, 0, image._bytes.Length);
            bitmap.UnlockBits(bitmapData);
            return image;
        }

        public static RgbImage Create(int width, int height)
        {
            RgbImage image = new RgbImage();
            // Rounds the row length up to a multiple of 4, as GDI+ does for 24-bit bitmaps. The +
            // binds before the shifts. Example: width 5 gives 15 + 3 = 18, then 18 >> 2 = 4, then
            // 4 << 2 = 16. The new buffer is all zero, so the image starts black.
            image._stride = (width * 3 + 3 >> 2 << 2);
            image._height = height;
            image._width = width;
            image._bytes = new byte[image._stride * image._height];
            return image;
        }

        public System.Drawing.Bitmap ToBitmap()
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this._width, this._height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // One block copy works because the stride matches the new bitmap's 24-bit stride for
            // the same width.
            Marshal.Copy(this._bytes, 0, bitmapData.Scan0, this._bytes.Length);
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        /// <summary>
        /// Returns early when the width or height is zero or negative. Otherwise there is no
        /// clipping. Each row is copied as width * 3 bytes using each image's own stride, so the
        /// two images may differ in width.
        /// </summary>
        public void CopyFrom(RgbImage source, int sourceX, int sourceY, int width, int height, int targetX, int targetY)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            for (int i = 0; i < height; i++)
            {
                System.Array.Copy(source._bytes, (i + sourceY) * source._stride + sourceX * 3, this._bytes, (i + targetY) * this._stride + targetX * 3, width * 3);
            }
        }

        public void SetColor(int x, int y, Pixel color)
        {
            int index = y * this._stride + x * 3;
            this._bytes[index] = color.Blue;
            this._bytes[index + 1] = color.Green;
            this._bytes[index + 2] = color.Red;
        }

        public int Width
        {
            get
            {
                return this._width;
            }
        }

        public int Height
        {
            get
            {
                return this._height;
            }
        }

        public Pixel GetColor(int x, int y)
        {
            int index = y * this._stride + x * 3;
            return new Pixel(this._bytes[index + 2], this._bytes[index + 1], this._bytes[index]);
        }

        /// <summary>
        /// Visits every pixel column by column and leaves the row padding bytes untouched.
        /// </summary>
        public void Fill(Pixel color)
        {
            for (int i = 0; i < this.Width; i++)
            {
                for (int j = 0; j < this.Height; j++)
                {
                    this.SetColor(i, j, color);
                }
            }
        }

        public byte GetRed(int x, int y)
        {
            return this._bytes[y * this._stride + x * 3 + 2];
        }

        public byte GetGreen(int x, int y)
        {
            return this._bytes[y * this._stride + x * 3 + 1];
        }

        public byte GetBlue(int x, int y)
        {
            return this._bytes[y * this._stride + x * 3];
        }

        /// <summary>
        /// Writes this image's bytes into the bitmap. The bitmap must have
        /// the same size, so that its stride and buffer length match.
        /// </summary>
        public void WriteTo(System.Drawing.Bitmap bitmap)
        {
            // The WriteOnly lock means the bitmap's previous pixels are replaced, not read.
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Marshal.Copy(this._bytes, 0, bitmapData.Scan0, this._bytes.Length);
            bitmap.UnlockBits(bitmapData);
        }

        private byte[] _bytes;
        /// <summary>
        /// Bytes per row including padding. It can be larger than _width * 3.
        /// </summary>
        private int _stride;
        private int _width;
        private int _height;
    }
}
