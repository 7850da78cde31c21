using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Base;
using App.Clock;
using App.Controls;

namespace App.Theming {
    internal class ItemGridControl : BackdropControl, IThemeApplier {

        public const string MaxItemCountProperty = "MaxItemCount";
        public const string DataSourceProperty = "DataSource";

        private IBoardTheme _drawProvider;
        private IEnumerable<BoardUnit> _dataSource;
        private Dictionary<BoardUnit, ArgbImage> _bitmaps;

        private int _rowCount;
        private int _maxItemCount;
        private int _pieceSize;

        public ItemGridControl() {
            _rowCount = 1; // see the property
            _maxItemCount = 16; // see the property
            _bitmaps = new Dictionary<BoardUnit, ArgbImage>(PositionKeyComparer.Instance);
        }

        /// <summary>
        /// Number of rows in which the elements are displayed.
        /// </summary>
        public int RowCount {
            get {
                return _rowCount;
            }
            set {
                _rowCount = value;
                CalculatePieceSize();
                Refresh();
            }
        }

        /// <summary>
        /// The number of elements to be displayed.
        /// </summary>
        [Obfuscation]
        public int MaxItemCount {
            get {
                return _maxItemCount;
            }
            set {
                _maxItemCount = value;
                CalculatePieceSize();
                Refresh();
            }
        }

        [Obfuscation]
        public IEnumerable<BoardUnit> DataSource {
            get {
                return _dataSource;
            }
            set {
                // The handler is moved from the old source to the new one, so a replaced list no
                // longer invalidates this control.
                ICollectionChangeSource changeSource = _dataSource as ICollectionChangeSource;
                if (changeSource != null)
                    changeSource.CollectionChanged -= new CollectionChangedHandler(DataSource_CollectionChanged);

                _dataSource = value;

                changeSource = _dataSource as ICollectionChangeSource;
                if (changeSource != null)
                    changeSource.CollectionChanged += new CollectionChangedHandler(DataSource_CollectionChanged);

                Refresh();
            }
        }

        private void DataSource_CollectionChanged(object sender, CollectionChangedEventArgs e) {
            switch (e.Action) {
                case CollectionChangeAction.Add:
                    // The slots from the changed index on are repainted, since the items after an
                    // insert or removal shift position.
                    for (int i = e.NewStartingIndex; i < MaxItemCount; i++)
                        Invalidate(NthRectangle(i));
                    break;
                case CollectionChangeAction.Reset:
                    Refresh();
                    break;
                case CollectionChangeAction.Remove:
                    for (int i = e.OldStartingIndex; i < MaxItemCount; i++)
                        Invalidate(NthRectangle(i));
                    break;
                default:
                    break;
            }
        }

        private int ElementsInRow {
            get {
                // Integer division. RowCount must be nonzero, and it must not exceed MaxItemCount, or
                // this becomes 0 and NthRectangle divides by zero.
                return MaxItemCount / RowCount;
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);

            CalculatePieceSize();
            Refresh();
        }

        private void CalculatePieceSize() {
            Size clientSize = ClientSize;
            // Tiles are square. A tile takes the smaller of the column width and the row height.
            // For example, at 320x40 with RowCount 1 and MaxItemCount 16, this is min(320*1/16, 40/1)
            // = 20.
            int pieceSize = Math.Min(clientSize.Width * RowCount / MaxItemCount, clientSize.Height / RowCount);
            // Cached images are scaled to the old size, so they are dropped only when the size
            // actually changes.
            if (pieceSize != _pieceSize) {
                _pieceSize = pieceSize;
                _bitmaps.Clear();
            }
        }

        protected override void PaintContent(RgbImage coloredBitmap, int x, int y, int width, int height) {
            if (_drawProvider == null || _dataSource == null)
                return;

            int i = 0;
            foreach (BoardUnit piece in _dataSource) {
                // Items beyond MaxItemCount are not drawn.
                if (i >= MaxItemCount)
                    break;

                Rectangle r = NthRectangle(i++);

                int originalLeft = r.Left;
                int originalTop = r.Top;

                // The tile is clipped to the paint region. The offsets passed to Blend then pick
                // the matching part of the tile: the destination is relative to the clip, and the
                // source is relative to the tile's own top-left corner.
                r.Intersect(new Rectangle(x, y, width, height));

                if (r.Width == 0 || r.Height == 0)
                    continue;

                ArgbImage bmp = BitmapFor(piece);
                bmp.Blend(coloredBitmap, r.Left - x, r.Top - y, r.Left - originalLeft, r.Top - originalTop, r.Width, r.Height);
            }
        }

        private Rectangle NthRectangle(int n) {
            int i = n / ElementsInRow;
            int j = n % ElementsInRow;

            Size clientSize = ClientSize;
            int uniformWidth = clientSize.Width / ElementsInRow;
            int uniformHeight = ClientSize.Height / RowCount;

            // Each tile is centered in its cell. Any slack left by the square tile is split evenly
            // on both sides.
            int left = j * uniformWidth + (uniformWidth - _pieceSize) / 2;
            int top = i * uniformHeight + (uniformHeight - _pieceSize) / 2;
            return new Rectangle(left, top, _pieceSize, _pieceSize);
        }

        private ArgbImage BitmapFor(BoardUnit which) {
            ArgbImage result;
            // The cache is keyed with PositionKeyComparer. It is cleared on a size or theme
            // change.
            if (_bitmaps.TryGetValue(which, out result))
                return result;

            result = ImageOps.ResampleLanczos(_drawProvider.TileForUnit(which), _pieceSize, _pieceSize);
            _bitmaps.Add(which, result);
            return result;
        }

        /// <summary>
        /// Only the provider is stored and the tiles of the old one dropped here. Nothing is
        /// repainted, unlike in PreviewTheme, which refreshes.
        /// </summary>
        public void ApplyTheme(IBoardTheme drawProvider) {
            _drawProvider = drawProvider;
            _bitmaps.Clear();
        }

        public void PreviewTheme(IBoardTheme drawProvider) {
            _drawProvider = drawProvider;
            _bitmaps.Clear();
            Refresh();
        }
    }
}
