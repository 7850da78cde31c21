/*
 * Draws an interactive grid board as a Windows Forms control and turns mouse presses into square
 * events. The picture is built from layers that PaintBoard composites for each repainted region.
 * The background bitmap holds cells, frames, coordinate labels and square numbers. An overlay
 * stamp holds marks, hints, selection and highlights, a piece stamp holds the pieces, and an
 * animation stamp is added while a slide runs. Many public changes are handed to the animation
 * player as callbacks or iterator animations rather than run inline. Flipping, coordinate labels
 * and square numbers each keep a public flag set at once and a rendering flag set inside the
 * scheduled callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Base;
using App.Clock;
using App.Events;
using App.Presentation;
using Chess.Ui.Skin;

namespace App.Theming
{
    internal class BoardView : Control, IBoardView, IThemeApplier
    {
        private const int FramePadding = 2;
        /// <summary>
        /// Number of steps in a slide; AnimateSlide moves the piece through AnimationFrames-1
        /// intermediate positions, then pastes it at the exact destination, and the padding of its
        /// stamp grows with the per-frame step.
        /// </summary>
        private const int AnimationFrames = 25;
        internal MoveInputMode MoveInputMode;
        internal SelectInputMode SelectInputMode;
        /// <summary>
        /// Receives DragTo for presses and releases on allowed squares; it starts as IdleInputMode,
        /// becomes MoveInputMode in SetMoveList and returns to idle in ResetInput.
        /// </summary>
        internal IDragHandler CurrentInputMode;
        IBoardTheme theme;
        bool isInteractive;
        /// <summary>
        /// Squares drawn with the mark tile; they are painted only while isInteractive is true but
        /// stay in the list either way, so turning interactivity back on can redraw them.
        /// </summary>
        List<Square> markedSquares;
        /// <summary>
        /// Rendering copy of IsFlipped, read by SquareToPoint, TryHitTest and the label drawing; it
        /// is set only inside the callback passed to Schedule, unlike isFlipped which changes at
        /// once.
        /// </summary>
        bool flipped;
        bool playSounds;
        /// <summary>
        /// Rendering copies of showCoordinateLabels and showSquareNumbers, updated only in the
        /// callbacks their setters schedule; ComputeBoardSize, DrawCoordinates and
        /// DrawSquareNumbers read these.
        /// </summary>
        bool coordinateLabelsVisible;
        bool squareNumbersVisible;
        /// <summary>
        /// Pixel margin between the control edge and the first cell, recomputed by ComputeBoardSize
        /// as half the leftover space; it is also the origin of the overlay and piece stamps.
        /// </summary>
        int borderSize;
        /// <summary>
        /// Side of one square in pixels, set as a side effect of ComputeBoardSize; it stays 0 until
        /// the first layout, and RebuildImages does nothing while it is 0.
        /// </summary>
        int cellSize;
        bool showPossibleMoves;
        string caption;
        internal DateTime SetupTime;
        /// <summary>
        /// Current piece placement; AnimateMove and AnimateTakeBack apply or undo each action here
        /// while the animation is being enqueued, before it is shown.
        /// </summary>
        BoardShift position;
        AnimationPlayer animationPlayer;
        /// <summary>
        /// Scaled image per piece kind, filled by LoadImages; DrawUnit and ImageFor look units up
        /// by indexer, so a unit not loaded there throws KeyNotFoundException.
        /// </summary>
        Dictionary<BoardUnit,ArgbImage> unitImages;
        /// <summary>
        /// Squares from which a move can start; drawn only while showPossibleMoves is true and
        /// never over a selected square.
        /// </summary>
        List<Square> hints;
        List<Square> selection;
        List<Square> highlights;
        /// <summary>
        /// Board dimensions in squares, with File counting columns and Rank counting rows.
        /// </summary>
        Square boardSize;
        /// <summary>
        /// Pixel size of the whole drawn board including margins, as returned by ComputeBoardSize.
        /// </summary>
        Size boardPixelSize;
        RgbImage background;
        /// <summary>
        /// Overlay and piece layers cover only the playing area with origin (borderSize,
        /// borderSize) and are replaced by RebuildLayers; animationStamp is set only while a slide
        /// runs and is null otherwise.
        /// </summary>
        Stamp overlayStamp;
        Stamp pieceStamp;
        Stamp animationStamp;
        ArgbImage selectionImage;
        ArgbImage hintImage;
        ArgbImage markImage;
        ArgbImage highlightImage;
        /// <summary>
        /// Public values returned by the getters; they change at once, so a repeated set with the
        /// same value is ignored before any callback runs.
        /// </summary>
        bool isFlipped;
        bool showCoordinateLabels;
        bool showSquareNumbers;
        internal IdleInputMode IdleInputMode=new IdleInputMode();
        internal bool AnimationAllowed=true;

        public BoardView()
        {
            // Defaults to an 8 by 8 board; pixel layout comes later from OnResize, so no images or
            // layers are built here.
            boardSize=new Square(8,8);
            animationPlayer=new AnimationPlayer();
            position=new BoardShift();
            borderSize=10;
            isInteractive=true;
            showPossibleMoves=true;
            playSounds=true;
            isFlipped=flipped=false;
            showCoordinateLabels=coordinateLabelsVisible=true;
            showSquareNumbers=squareNumbersVisible=false;
            CurrentInputMode=IdleInputMode;
            MoveInputMode=new MoveInputMode(this);
            SelectInputMode=new SelectInputMode(this);
            hints=new List<Square>();
            selection=new List<Square>();
            markedSquares=new List<Square>();
            highlights=new List<Square>();
            unitImages=new Dictionary<BoardUnit ,ArgbImage>(PositionKeyComparer.Instance);
            caption=string.Empty;
            
            SoundPlayer.StopSound();
            // SelectInputMode must already exist here, since ApplyTheme forwards the theme to it.
            ApplyTheme(BoardTheme.Instance);
        }

        /// <summary>
        /// Runs at once rather than through Schedule, after resetting the animation player, and
        /// empties every square list and the piece layer; it relies on the layers built by
        /// RebuildImages.
        /// </summary>
        public void ResetBoard()
        {
            animationPlayer.Reset();
            position.Clear();
            RemoveHighlights();
            ClearSelection();
            ClearMarks();
            ClearHints();
            pieceStamp.Clear();
            Refresh();            
        }
        /// <summary>
        /// The new dimensions take effect inside the scheduled callback, and an unchanged size
        /// skips the rebuild; ComputeBoardSize is rerun because the cell size depends on the file
        /// and rank counts.
        /// </summary>
        public void SetSize(Square size)
        {
            Schedule(()=>
            {
                if( boardSize==size)
                    return;
                boardSize=size;
                boardPixelSize=ComputeBoardSize(ClientSize);
                RebuildImages();
                Refresh();
            });
                        
        }
        /// <summary>
        /// Stores the theme and passes it to the selection input mode only; images drawn from it
        /// are not rebuilt here, so the change appears after the next RebuildImages, as
        /// PreviewTheme arranges.
        /// </summary>
        public void ApplyTheme(IBoardTheme newTheme)
        {
            theme=newTheme;
            SelectInputMode.ApplyTheme(newTheme);
        }
        public void PreviewTheme(IBoardTheme newTheme)
        {
            Schedule(()=>
            {
                ApplyTheme(newTheme);
                RebuildImages();
                Refresh();
            });
            
        }
        /// <summary>
        /// Replaces the hints with the start squares of the given moves, gives the same list to
        /// both input modes and switches input to MoveInputMode.
        /// </summary>
        public void SetMoveList(MoveList moves)
        {
            Schedule(()=>
            {
                ClearHints();
                ClearSelection();
                ShowHints(moves);
                MoveInputMode.SetMoves(moves);
                SelectInputMode.SetMoves(moves);
                CurrentInputMode=MoveInputMode;
                SetupTime=DateTime.Now;
            });
            
        }
            
        public bool PlaySounds
        {
            get{return playSounds;}
            set {playSounds=value;}
        }
        /// <summary>
        /// Flipping redraws the background, because labels and margin tiles depend on orientation,
        /// and rebuilds both layers, since every square maps to a new pixel point.
        /// </summary>
        public bool IsFlipped
        {
            get { return isFlipped; }
            set
            {
                if (isFlipped == value)
                    return;
                isFlipped = value;
                Schedule(()=>
                {
                    flipped = value;
                    RenderBackground();
                    RebuildLayers();
                    Refresh();
                });
            }
        }
        /// <summary>
        /// Takes effect at once; marks are drawn only while interactive, so each marked cell is
        /// redrawn through RestoreOverlay, which now adds or omits the mark tile.
        /// </summary>
        public bool IsInteractive
        {
            get { return isInteractive; }
            set
            {
                if(isInteractive==value)
                    return;
                isInteractive=value;

                for (int i = 0; i < markedSquares.Count; i++)
                {
                    Square p = markedSquares[i];
                    RestoreOverlay(p);
                    InvalidateSquare(p);
                }
            }
        }
        /// <summary>
        /// Hints stay in the list while hidden; showing repaints the visible ones, and hiding
        /// restores each hinted cell to its remaining overlays.
        /// </summary>
        public bool ShowPossibleMoves
        {
            get { return showPossibleMoves; }
            set
            {
                if (showPossibleMoves == value)
                    return;
                showPossibleMoves = value;
                if (showPossibleMoves)
                {
                    DrawHints();
                    foreach(Square p in hints)
                        InvalidateSquare(p);
                    
                }
                else
                {
                    foreach (Square p in hints)
                    {
                        RestoreOverlay(p);
                        InvalidateSquare(p);
                    }
                }
            }
        }
        /// <summary>
        /// Labels change the scale used by ComputeBoardSize, so the whole layout and every image
        /// are rebuilt, not just the background.
        /// </summary>
        public bool ShowCoordinateLabels
        {
            get { return showCoordinateLabels; }
            set
            {
                if (showCoordinateLabels == value)
                    return;

                showCoordinateLabels = value;
                Schedule(() =>
                {
                    coordinateLabelsVisible = value;
                    boardPixelSize = ComputeBoardSize(ClientSize);
                    RebuildImages();
                    Refresh();
                });
            }
        }
        /// <summary>
        /// Square numbers live only in the background bitmap, so only it is redrawn.
        /// </summary>
        public bool ShowSquareNumbers
        {
            get { return showSquareNumbers; }
            set
            {
                if (showSquareNumbers == value)
                    return;


                showSquareNumbers = value;
                Schedule(() =>
                {
                    squareNumbersVisible = value;
                    RenderBackground();
                    Refresh();
                });                
            }
        }
        /// <summary>
        /// Replaces the whole position object and rebuilds both layers from it; PlacePiece and
        /// RemovePiece below do the same after a single-square change.
        /// </summary>
        public void Shift(BoardShift shift)
        {
            Schedule(()=>
            {
                position=shift;            
                RebuildLayers();
                Refresh();
            });
        }
        public void PlacePiece(Square square,BoardUnit unit)
        {
            Schedule(()=>
            {
                position[square]=unit;
                RebuildLayers();
                Refresh();
            });
            
        }
        public void RemovePiece(Square square)
        {
            Schedule(()=>
            {
                position.RemovePiece(square);
                RebuildLayers();
                Refresh();
            });
        }
        /// <summary>
        /// Runs immediately: drops the old highlights, then highlights both ends of every Ghost
        /// action; AddHighlight returns false for a square already highlighted, so a square shared
        /// by two actions is invalidated once.
        /// </summary>
        public void ShowMove(ActionSequence sequence)
        {
            RemoveHighlights();
            foreach(BoardAction action in sequence)            
            {
                if( action.Kind==PieceType.Ghost)
                {
                    if( AddHighlight(action.From)) 
                        InvalidateSquare(action.From);
                    if( AddHighlight(action.To)) 
                        InvalidateSquare(action.To);
                }
            }
            
        }
        /// <summary>
        /// Queues one animation per action in order: Man fades MovedPiece in at From, King fades it
        /// out, Ghost slides it from From to To, and Wall cross-fades MovedPiece into SecondPiece.
        /// The position is updated as each action is enqueued, and the callback is scheduled after
        /// the last animation.
        /// </summary>
        public void AnimateMove(ActionSequence sequence,CompletionCallback callback)
        {
            Schedule(()=>
            {
                ClearMarks();
            });
            foreach(BoardAction action in sequence)
            {
                switch( action.Kind)
                {
                case PieceType.Man:
                    Animate(AnimateFade(action.MovedPiece,action.From,false));
                    break;
                case PieceType.King:
                    Animate(AnimateFade(action.MovedPiece,action.From,true));
                    break;
                case PieceType.Ghost:
                    Animate(AnimateSlide(action.MovedPiece,action.From,action.To));
                    break;
                case PieceType.Wall:
                    Animate(AnimateMorph(action.MovedPiece,action.SecondPiece,action.From));
                    break;
                default:
                    // Any other kind ends the loop with an exception; actions before it have
                    // already been enqueued and applied to the position.
                    throw new ArgumentException("action.Action");
                }
                position.ApplyChange(action);
            }
            Schedule(callback);
        }
        /// <summary>
        /// Walks the actions last to first and queues the reverse of each: Man fades out the piece
        /// at From, King fades MovedPiece back in, Ghost slides the piece at To back to From, and
        /// Wall cross-fades the current piece back into MovedPiece.
        /// </summary>
        public void AnimateTakeBack(ActionSequence sequence,CompletionCallback callback)
        {
            // An empty sequence has nothing to undo and only calls back.
            if (sequence.IsEmpty) { Schedule(callback); return; }

            Schedule(()=>
            {
                ClearMarks();
                ResetInput();
            });
            foreach(BoardAction action in sequence.EnumerateReversed())
            {
                switch( action.Kind)
                {
                case PieceType.Man:
                    // The position is read now, before UndoChange below, because an iterator's
                    // arguments are evaluated at the call even though its body runs later.
                    Animate(AnimateFade(position[action.From],action.From,true));
                    break;
                case PieceType.King:
                    Animate(AnimateFade(action.MovedPiece,action.From,false));
                    break;
                case PieceType.Ghost:
                    Animate(AnimateSlide(position[action.To],action.To,action.From));
                    break;
                case PieceType.Wall:
                    Animate(AnimateMorph(position[action.From],action.MovedPiece,action.From));
                    break;
                default:
                    throw new ArgumentException("action.Action");
                }
                position.UndoChange(action);
            }
            Schedule(callback);
        }
        protected override void Dispose(bool disposing)
        {
            if(disposing)
                animationPlayer.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Layout is recomputed inside the scheduled callback; ComputeBoardSize also refreshes
        /// cellSize and borderSize, and images are rebuilt only when the board's pixel size
        /// changes.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Schedule(()=>
            {
                var p = ComputeBoardSize(ClientSize);
                if( p==boardPixelSize)
                    return;

                boardPixelSize = p;
                RebuildImages();
                Refresh();
            });
            base.OnResize(e);
        }
        /// <summary>
        /// Fits the grid into the scaled client area and returns the board's pixel size; it also
        /// sets cellSize and borderSize as side effects.
        /// </summary>
        Size ComputeBoardSize(Size clientSize)
        {
            int dim = Math.Min(clientSize.Width, clientSize.Height);
            // The scale leaves room around the board for other panels; with coordinate labels shown on a
            // 480-pixel side and 8 files it is (5e-5*480+0.9)*1 = 0.924, and boards wider than 8
            // files shrink it slightly more.
            double scale = coordinateLabelsVisible ? (5e-5*dim + 0.9) * (1+(1-8d/boardSize.File)*0.045) : 1.25e-5*dim + 0.97;
            Size size = new Size((int)(clientSize.Width  * scale), (int)(clientSize.Height  * scale));
            int bestSide = size.Width  * boardSize.Rank / boardSize.File;            
            int borderWidth = 0;
            // The tighter side decides the cell: with a 600x480 client, an 8x8 board and labels,
            // size is 554x443 and bestSide 554 exceeds 443, so cellSize is 443/8 = 55, borderWidth
            // 480-440 = 40 and the board 480x480.
            if (bestSide > size.Height ) 
            {
                cellSize = (int)(size.Height  / (double)boardSize.Rank );
                borderWidth = clientSize.Height - cellSize * boardSize.Rank ;
            }
            else 
            {
                cellSize = (int)(size.Width  / (double)boardSize.File );
                borderWidth = clientSize.Width - cellSize * boardSize.File ;
            }

            // Half the leftover goes to each side; an odd leftover of 41 gives borderSize 20,
            // while the returned size still includes all 41 pixels.
            borderSize = borderWidth / 2;
            return new Size(borderWidth + cellSize * boardSize.File , borderWidth + cellSize * boardSize.Rank );
            
        }
        /// <summary>
        /// LoadImages must run before RebuildLayers, which pastes the scaled unit and overlay
        /// tiles, and all three steps use the current cellSize.
        /// </summary>
        void RebuildImages()
        {
            if( cellSize==0)return;
            using(new WaitCursorScope())
            {
            
                LoadImages(cellSize);
                RenderBackground();
                RebuildLayers();
            }
        }
        /// <summary>
        /// Draws the static layer once into a bitmap of boardPixelSize and keeps it as an RgbImage;
        /// PaintBoard copies regions of it on every paint.
        /// </summary>
        void RenderBackground()
        {
            using (var p = new Bitmap(boardPixelSize.Width , boardPixelSize.Height ))
            {
                using (var q = Graphics.FromImage(p))
                {
                    DrawSquares(q);
                    DrawCoordinates(q);
                    DrawSquareNumbers(q);
                }
                background=RgbImage.FromBitmap(p);
            }
        }
        /// <summary>
        /// Tiles the ring of cells around the grid, at index -1 and at width or height, with the
        /// light image clipped by the bitmap edge, then the grid cells, then two frames.
        /// </summary>
        void DrawSquares(Graphics g)
        {
            short width = boardSize.File ;
            short height = boardSize.Rank ;
            int dim = cellSize;
            using (Bitmap lightImage = ImageOps.ResizeLanczos(theme.LightSquareImage, dim, dim))
            using (Bitmap darkImage = ImageOps.ResizeLanczos(theme.DarkSquareImage, dim, dim))
            
            {
                //  borders
                short x;
                for (x = -1; x <= width; x++)
                {
                    Point pt = SquareToPoint(new Square(x, -1));
                    g.DrawImage(lightImage, pt.X, pt.Y);
                    pt = SquareToPoint(new Square(x, height));
                    g.DrawImage(lightImage, pt.X, pt.Y);
                }
                short y;
                for (y = 0; y < height; y++)
                {
                    Point pt = SquareToPoint(new Square(-1, y));
                    g.DrawImage(lightImage, pt.X, pt.Y);
                    pt = SquareToPoint(new Square(width, y));
                    g.DrawImage(lightImage, pt.X, pt.Y);
                }
                //  cells
                for (Square pos=new Square(); pos.Rank < height; pos.Rank += 1)
                    for (pos.File = 0; pos.File < width; pos.File += 1)
                    {
                        Point pt = SquareToPoint(pos);
                        // Dark squares use the light-square image and light squares use the dark
                        // one.
                        g.DrawImage(pos.IsDark ? lightImage : darkImage, pt.X, pt.Y);
                    }
            }
            // The inner frame is moved out and enlarged by the pen width, so its lines, which
            // DrawFrame grows inward, sit just outside the cells; the second frame outlines the
            // whole bitmap.
            int borderThicknessOffset = (int)theme.DarkBorderPen.Width;
            DrawFrame(g, theme.DarkBorderPen, new Point(borderSize - borderThicknessOffset, borderSize - borderThicknessOffset), new Size(width * dim+2*borderThicknessOffset, height * dim+2*borderThicknessOffset));
            DrawFrame(g, theme.DarkBorderPen, new Point(0, 0), new Size(boardPixelSize.Width, boardPixelSize.Height));
            
        }
        /// <summary>
        /// Draws the frame as framePen.Width nested one-pixel rectangles, each inset one pixel
        /// more; a pen width of 3 gives rectangles inset 0, 1 and 2 from the given bounds. Only the
        /// pen's color is used.
        /// </summary>
        void DrawFrame(Graphics g,Pen framePen,Point location,Size size)
        {
            using (Pen pen = new Pen(framePen.Color, 1))
            {
                int shiftX = size.Width  - 1;
                int shiftY = size.Height  - 1;
                for (int i = 0; i < framePen.Width; i++)
                {
                    g.DrawLine(pen, location.X+i, location.Y +i, location.X + shiftX, location.Y +i);
                    g.DrawLine(pen, location.X + shiftX - i, location.Y+i, location.X + shiftX - i, location.Y + shiftY-i);
                    g.DrawLine(pen, location.X + shiftX - i, location.Y + shiftY - i, location.X+i, location.Y + shiftY - i);
                    g.DrawLine(pen, location.X + i, location.Y + shiftY - i, location.X + i, location.Y+i);
                }
            }

        }
        /// <summary>
        /// Writes file letters in the top and bottom margins and rank numbers in the left and right
        /// ones, each centred over its column or row.
        /// </summary>
        void DrawCoordinates(Graphics g)
        {
            if(!coordinateLabelsVisible)return;
            short width = boardSize.File ;
            short height = boardSize.Rank ;
            int dim = cellSize;
            
            StringFormat format=new StringFormat(StringFormatFlags.NoWrap)
            {  
                LineAlignment=StringAlignment.Center, 
                Alignment=StringAlignment.Center
            };
            // Font size is borderSize/2, at least 7, times 96/DpiY, so at 96 DPI it is unchanged
            // and at 120 DPI it becomes 0.8 of that.
            float scaleFont=96f/g.DpiY;

            using (Font font = new Font(theme.LabelFont.Name,Math.Max(borderSize/2,7)*scaleFont,theme.LabelFont.Style))
            {
                for(int x=0;x<width;x++)
                {
                    // Letters are lower case beyond 8 files and upper case otherwise; flipping
                    // reverses them, so on a flipped 8-file board the left column reads H.
                    string text=(char)((boardSize.File>8? 'a' : 'A')+(flipped ? width-x-1 : x)) +"";
                    int posX=x*dim+borderSize;
                    g.DrawString(text,font,theme.LabelBrush, new RectangleF(posX,0,dim,borderSize),format);
                    g.DrawString(text,font,theme.LabelBrush, new RectangleF(posX,boardPixelSize.Height -borderSize,dim,borderSize),format);
                }

                for(int y=0;y<height;y++)
                {
                    // Unflipped, the top row carries the rank count and rows count down; flipped,
                    // the top row is 1.
                    int num= flipped ? y+1:height-y;
                    
                    string text=num.ToString();
                    int posY= y*dim +borderSize;
                    g.DrawString(text,font,theme.LabelBrush, new RectangleF(0,posY,borderSize,dim),format);
                    g.DrawString(text,font,theme.LabelBrush, new RectangleF(boardPixelSize.Width -borderSize,posY,borderSize,dim),format);
                }
            }            
        }
        
        /// <summary>
        /// Numbers light squares from 1, across each rank from file 0, starting at the top rank;
        /// the count follows board coordinates while SquareToPoint places the text, so flipping
        /// moves numbers with their squares. Text sits at each cell's bottom-left.
        /// </summary>
        void DrawSquareNumbers(Graphics g)
        {
            if(!squareNumbersVisible)return;
            short width=boardSize.File;
            short height=boardSize.Rank;
            int dim=cellSize;
            Square pos = new Square();
            int cnt=1;
            StringFormat format= new StringFormat(StringFormatFlags.NoWrap)
            {
                LineAlignment=StringAlignment.Far, 
                Alignment=StringAlignment.Near
            };
            using (Font font = new Font(theme.SquareNumberFont.Name ,Math.Max(borderSize / 3, 6), theme.SquareNumberFont.Style))
            {
                 for (pos.Rank = (short)(height - 1); pos.Rank >= 0; pos.Rank--)
                {
                     for (pos.File = 0; pos.File < width; pos.File += 1)
                    {
                        if(pos.IsLight)
                        {
                             int i=cnt++;
                            string text = i +"";
                            g.MeasureString(text,theme.SquareNumberFont);
                            Point pt = SquareToPoint(pos);
                               g.DrawString(text, font, theme.SquareNumberBrush, new RectangleF(pt.X,pt.Y,dim,dim), format);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces both stamps with empty ones over the playing area and repaints them from the
        /// lists: pieces first, then marks, hints, selections and highlights, so later tiles are
        /// pasted over earlier ones on the same cell.
        /// </summary>
        void RebuildLayers()
        {
            pieceStamp = new Stamp(borderSize, borderSize,boardSize.File  * cellSize,boardSize.Rank  * cellSize);
            overlayStamp = new Stamp(borderSize, borderSize,boardSize.File  * cellSize,boardSize.Rank  * cellSize);
            foreach(KeyValuePair<Square ,BoardUnit > p in position)            
                DrawUnit(p.Key,p.Value);
            DrawMarks();
            DrawHints();
            DrawSelections();
            DrawHighlights();
        }
        void DrawUnit(Square square,BoardUnit unit)
        {
            Point pt=SquareToPoint(square);
            pieceStamp.Paste(unitImages[unit],pt.X,pt.Y);
        }
        void DrawOverlay(Square square,ArgbImage image)
        {
            Point pt=SquareToPoint(square);
            overlayStamp.Paste(image,pt.X,pt.Y);
        }
        void DrawOverlay(IEnumerable<Square > squares,ArgbImage image)
        {
            foreach(Square p in squares)
                DrawOverlay(p,image);
        }
        /// <summary>
        /// Clears one cell of the overlay layer and repastes the overlays that still apply, in the
        /// order RebuildLayers uses; it does not repaint the screen, so callers that need that call
        /// InvalidateSquare.
        /// </summary>
        void RestoreOverlay(Square square)
        {
            Point pt=SquareToPoint(square);
            overlayStamp.Clear(pt.X,pt.Y,cellSize,cellSize);
            if(showPossibleMoves && hints.Contains(square))
                DrawHint(square);
            if(isInteractive && markedSquares.Contains(square))
                DrawMark(square);
            if(selection.Contains(square))
                DrawSelection(square);
            if(highlights.Contains(square))
                DrawHighlight(square);
               
        }
        void DrawMark(Square square)
        {
            if(isInteractive)
            DrawOverlay(square,markImage);
    
        }
        void DrawMarks()
        {
            if(isInteractive)
            DrawOverlay(markedSquares,markImage);
        }
        /// <summary>
        /// A selected square never shows its hint tile, matching VisibleHints.
        /// </summary>
        void DrawHint(Square square)
        {
            if(!showPossibleMoves)
                return;
            if(selection.Contains(square))
                return;
            DrawOverlay(square,hintImage);
            
        }
        IEnumerable<Square > VisibleHints
        {
            get
            {
                foreach(Square p in hints)
                    if( !selection.Contains(p))
                        yield return p;
            }
        }
        void DrawHints()
        {
            if(!showPossibleMoves)return;
            DrawOverlay(VisibleHints,hintImage);
        }
        void DrawSelection(Square square)
        {
            DrawOverlay(square,selectionImage);
        }
        /// <summary>
        /// Returns false for a duplicate; it updates the layer but leaves invalidation to the
        /// caller.
        /// </summary>
        bool AddHighlight(Square square)
        {
            if(highlights.Contains(square))
                return false;
            highlights.Add(square);
            DrawHighlight(square);
            return true;
        }
        void DrawHighlight(Square square)
        {
            DrawOverlay(square,highlightImage);
        }
        void DrawHighlights()
        {
            DrawOverlay(highlights,highlightImage);
        }
        /// <summary>
        /// Each square is popped from the list before RestoreOverlay runs, so the restore no longer
        /// finds it highlighted and leaves no highlight tile.
        /// </summary>
        void RemoveHighlights()
        {
            while(highlights.Count>0)
            {
                Square lastPos=highlights[highlights.Count-1];
                highlights.RemoveAt(highlights.Count-1);
                RestoreOverlay(lastPos);
                InvalidateSquare(lastPos);
            }            
        }
        void DrawSelections()
        {
            DrawOverlay(selection,selectionImage);
        }
        void LoadUnitImage(int size,BoardUnit unit)
        {
            unitImages[unit]=ImageOps.ResampleLanczos(theme.TileForUnit(unit),size,size);
        }
        /// <summary>
        /// Rescales the four overlay tiles and images for 16 units, the eight listed Direction
        /// values for each color, all with the third constructor argument false; the dictionary is
        /// cleared first, so only these keys exist.
        /// </summary>
        void LoadImages(int size)
        {
            unitImages.Clear();
            selectionImage=ImageOps.ResampleLanczos(theme.SelectionTile,size,size);
            hintImage=ImageOps.ResampleLanczos(theme.HintTile,size,size);
            markImage=ImageOps.ResampleLanczos(theme.LastMoveTile,size,size);
            highlightImage=ImageOps.ResampleLanczos(theme.HighlightTile,size,size);

            BoardUnit[] ps = new BoardUnit[]{
                new BoardUnit(PlayerColor.Black,Direction.West,false),new BoardUnit(PlayerColor.Black,Direction.East,false),
                new BoardUnit(PlayerColor.Black,Direction.NorthEast,false),new BoardUnit(PlayerColor.Black,Direction.Center,false),
                new BoardUnit(PlayerColor.Black,Direction.SouthWest,false),new BoardUnit(PlayerColor.Black,Direction.SouthEast,false),
                new BoardUnit(PlayerColor.Black,Direction.NorthWest,false),new BoardUnit(PlayerColor.Black,Direction.South,false),
                new BoardUnit(PlayerColor.White,Direction.West,false),new BoardUnit(PlayerColor.White,Direction.East,false),
                new BoardUnit(PlayerColor.White,Direction.NorthEast,false),new BoardUnit(PlayerColor.White,Direction.Center,false),
                new BoardUnit(PlayerColor.White,Direction.SouthWest,false),new BoardUnit(PlayerColor.White,Direction.SouthEast,false),
                new BoardUnit(PlayerColor.White,Direction.NorthWest,false),new BoardUnit(PlayerColor.White,Direction.South,false) };
            for (int i=0;i<ps.Length;i++)
            {
                LoadUnitImage(size,ps[i]);
            }
            
        }
        /// <summary>
        /// Returns a square's top-left pixel: unflipped, files grow rightward and rank 0 is the
        /// bottom row; flipped, both reverse. With cell 55, margin 20 on 8x8, (0,0) maps to
        /// (20,405) unflipped and (405,20) flipped. Indexes -1 and the board size give margin
        /// cells.
        /// </summary>
        Point SquareToPoint(Square square)
        {
            int dim =cellSize;
            if(!flipped)
                return new Point(square.File *dim+borderSize, (boardSize.Rank -square.Rank -1)*dim+borderSize);
            else
            return new Point((boardSize.File -square.File -1)*dim+borderSize, square.Rank *dim+borderSize);
    
        }
        /// <summary>
        /// Squares leave the list before RestoreOverlay runs so their mark is not redrawn; the
        /// screen repaint is skipped when not interactive, since no mark was drawn then.
        /// </summary>
        void ClearMarks()
        {
            while(markedSquares.Count>0)
            {
                Square lastPos=markedSquares[markedSquares.Count-1];
                markedSquares.RemoveAt(markedSquares.Count-1);
                if(isInteractive)
                {
                    RestoreOverlay(lastPos);
                    InvalidateSquare(lastPos);
                }
            }
        }
        /// <summary>
        /// Adds a square only once; the mark is drawn only when interactive, and repainting is left
        /// to the caller.
        /// </summary>
        bool AddMark(Square square)
        {
            
            if(!markedSquares.Contains(square))
            {
                markedSquares.Add(square);
                if(isInteractive)
                    DrawMark(square);
                return true;
            }
            return false;
        }
        bool RemoveMark(Square square)
        {
            if(markedSquares.Remove(square))
            {
                if(isInteractive)
                RestoreOverlay(square);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the selection and hint lists; the highlight list is handled by RemoveHighlights.
        /// </summary>
        public void ClearHighlights()
        {
            ClearSelection();
            ClearHints();
        }
        internal  void ClearSelection()
        {
            while(selection.Count>0)
            {
                Square lastPos=selection[selection.Count-1];
                selection.RemoveAt(selection.Count-1);
                RestoreOverlay(lastPos);
                InvalidateSquare(lastPos);
            }
        }
        internal void ClearHints()
        {
            while(hints.Count>0)
            {
                Square lastPos=hints[hints.Count-1];
                hints.RemoveAt(hints.Count-1);
                if(showPossibleMoves)
                {
                    RestoreOverlay(lastPos);
                    InvalidateSquare(lastPos);
                }
            }
        }
        internal bool RemoveHint(Square square)
        {
            // Returns true only when an overlay changed; a hint removed while hints are hidden
            // still leaves the list but reports false.
            if( hints.Remove(square) && showPossibleMoves)
            {
                RestoreOverlay(square);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when a hint tile was drawn; a new hint while hints are hidden is
        /// stored but reports false, so callers skip invalidation.
        /// </summary>
        internal bool AddHint(Square square)
        {
            if(hints.Contains(square))
                return false;
            hints.Add(square);
            if(showPossibleMoves)
            {
                DrawHint(square);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds the source square of each move; several moves from one square add a single hint.
        /// </summary>
        void ShowHints(MoveList moves)
        {
            Square pos;
            foreach(ActionSequence move in moves)
            {
                pos=move.FindSourceSquare();
                if( AddHint(pos))
                    InvalidateSquare(pos);
                
            }
        }
        /// <summary>
        /// Brings the hint list in line with the moves' source squares without clearing it: hints
        /// with no matching move are removed, then missing sources are added.
        /// </summary>
        internal void SetHints(MoveList moves)
        {
            int i=0;
            Square pos;
            bool flag;
            while(i<hints.Count)
            {
                pos=hints[i];
                flag=false;
                foreach(ActionSequence move in moves)
                {
                    if(pos==move.FindSourceSquare())
                    {
                        flag=true;
                        break;
                    }
                }
                if(!flag)
                {
                    if( RemoveHint( pos))
                        InvalidateSquare(pos);
                }
                else
                    i++;                
            }
            foreach(ActionSequence move in moves)
            {
                Square source=move.FindSourceSquare();
                if( AddHint(source))
                    InvalidateSquare(source);
            }
                
        }
        /// <summary>
        /// With no hints every square is allowed; otherwise only hinted squares are.
        /// </summary>
        bool IsHintAllowed(Square square)
        {
            if(!HasHints())
                return true;
            return hints.Contains(square);
            
        }
        bool HasHints()
        {
            return hints.Count!=0;
        }
        internal bool SelectSquare(Square square)
        {
            if(selection.Contains(square))
                return false;
            selection.Add(square);
            DrawSelection(square);
            InvalidateSquare(square);
            return true;
        }
        internal bool DeselectSquare(Square square)
        {
            bool flag=selection.Remove(square);
            if(flag)
            RestoreOverlay(square);
            return flag;
        }
        /// <summary>
        /// Repaints one cell at once through a new Graphics object instead of waiting for a Paint
        /// message.
        /// </summary>
        internal void InvalidateSquare(Square square)
        {
            Point pt=SquareToPoint(square);
            RepaintArea(pt.X,pt.Y,cellSize,cellSize);
        }
        void RepaintArea(int x,int y,int width,int height)
        {
            using(Graphics g=CreateGraphics())
            {
                PaintBoard(g,x,y,width,height);
            }
        }
        /// <summary>
        /// Distance from x to the stamp's left edge when the stamp starts to the right of x,
        /// otherwise 0; with origin 20 and x 0 it is 20.
        /// </summary>
        int OffsetX(Stamp stamp,int x)
        {
            if(stamp.Origin.X<=x)
                return 0;
            return (stamp.Origin.X-x);
            
            
        }
        
        int OffsetY(Stamp stamp, int y )
        {
            if(stamp.Origin.Y<=y)
                return 0;
            return (stamp.Origin.Y - y);
            
        }
        /// <summary>
        /// Composes the region fresh each time: BackColor, the background slice, overlay, pieces,
        /// any animation stamp, then the caption on top. It relies on background and both stamps
        /// having been built.
        /// </summary>
        public void PaintBoard(Graphics g,int x,int y,int width,int height)
        {
            if(width == 0 || height==0)
                return;
            RgbImage figure =RgbImage.Create(width,height);
            figure.Fill(new Pixel(BackColor.R,BackColor.G,BackColor.B));
            // The copied width and height stop at the background's right and bottom edges, so any
            // part of the region beyond them keeps BackColor.
            figure.CopyFrom(background,x,y,Math.Min(width,background.Width-x),Math.Min(height,background.Height-y),0,0);
            overlayStamp.DrawTo(figure,OffsetX(overlayStamp,x),OffsetY(overlayStamp,y),x,y,width,height);
            pieceStamp.DrawTo(figure,OffsetX(pieceStamp,x),OffsetY(pieceStamp,y),x,y,width,height);
            if(animationStamp!=null)
                animationStamp.DrawTo(figure,OffsetX(animationStamp,x),OffsetY(animationStamp,y),x,y,width,height);
            using(Bitmap p=figure.ToBitmap())
            {
                g.DrawImage(p,x,y);           
                if(!string.IsNullOrEmpty(caption))
                {
                    SizeF textSize=g.MeasureString(caption,theme.CaptionFont);
                    float textX=(boardPixelSize.Width -textSize.Width)/2;
                    float textY=(boardPixelSize.Height -textSize.Height)/2;
                    
                    // The caption is drawn twice, first offset by 2 pixels in the dark brush as a
                    // shadow, then in the light brush, centred on the board.
                    g.DrawString(caption,theme.CaptionFont,theme.DarkTextBrush,textX+2,textY+2);
                    g.DrawString(caption,theme.CaptionFont,theme.LightTextBrush,textX,textY);
                }
            }
        }
        /// <summary>
        /// Repaints at once the centred area covering the larger of the old and new text plus 2
        /// pixels for the shadow, so old text longer than the new is erased.
        /// </summary>
        public string Caption
        {
            get{return caption;}
            set 
            { 
                 if(value==caption)
                     return;
                 using(Graphics g=CreateGraphics())
                {
                    SizeF oldSize=string.IsNullOrEmpty(caption) ? new SizeF(0,0) : g.MeasureString(caption,theme.CaptionFont);                
                    caption = value;
                    SizeF newSize=string.IsNullOrEmpty(caption) ? new SizeF(0,0) : g.MeasureString(caption,theme.CaptionFont);                
                    Size size=new Size((int)Math.Max(oldSize.Width,newSize.Width),(int)Math.Max(oldSize.Height,newSize.Height));
                    int x=(boardPixelSize.Width -size.Width )/2;
                    int y=(boardPixelSize.Height -size.Height )/2;
                    PaintBoard(g,x,y,size.Width +2,size.Height+2);
                }
            }
        }
        /// <summary>
        /// Left empty because PaintBoard fills every pixel of the region itself, so the default
        /// background erase would only paint the area twice.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintBoard(e.Graphics,e.ClipRectangle.Left,e.ClipRectangle.Top,e.ClipRectangle.Width,e.ClipRectangle.Height);
        }
        /// <summary>
        /// Drops hints and selection and returns input to the idle mode; AnimateTakeBack runs this
        /// before undoing moves.
        /// </summary>
        void ResetInput()
        {
            ClearHints();
            ClearSelection();            
            CurrentInputMode=IdleInputMode;
        }
        /// <summary>
        /// Finds the grid's pixel bounds from the two corner squares, ordering them since flipping
        /// swaps corners, then divides the offset by cellSize. Unflipped, cell 55, margin 20:
        /// bounds 20..460, and point (100,30) gives column 1, row 0, square (1,7). Points outside
        /// return false with (-1,-1).
        /// </summary>
        bool TryHitTest(Point point,out Square square)
        {
            int dim = cellSize;
            Point topLeft = SquareToPoint(new Square(0, 0));
            Point bottomRight = SquareToPoint(new Square(boardSize.File - 1, boardSize.Rank - 1));

            Point minPoint = new Point();
            Point maxPoint = new Point();
            if (topLeft.X < bottomRight.X)
            {
                minPoint.X = topLeft.X;
                maxPoint.X = bottomRight.X + dim;
            }
            else
            {
                minPoint.X = bottomRight.X;
                maxPoint.X = topLeft.X + dim;
            }
            if (topLeft.Y < bottomRight.Y)
            {
                minPoint.Y = topLeft.Y;
                maxPoint.Y = bottomRight.Y + dim;
            }
            else
            {
                minPoint.Y = bottomRight.Y;
                maxPoint.Y = topLeft.Y + dim;
            }
            if (point.X < minPoint.X || point.X >= maxPoint.X || point.Y < minPoint.Y || point.Y >= maxPoint.Y)
            {
                square = new Square(-1, -1);
                return false;
            }
            Point p = new Point(point.X - minPoint.X, point.Y - minPoint.Y);
            short x = (short)(p.X / dim);
            short y = (short)(p.Y / dim);
            square = flipped ? new Square(boardSize.File - x - 1, y) : new Square(x, boardSize.Rank - y - 1);
            return true;
        }

        event EventHandler<MoveEventArgs > moveSelected;
        public event EventHandler<MoveEventArgs > MoveSelected
        {
            add { moveSelected += value; }
            remove { moveSelected -= value; }
        }
        /// <summary>
        /// Raises MoveSelected with the move index and elapsed time supplied by the caller.
        /// </summary>
        internal virtual void RaiseMoveSelected(int index,TimeSpan elapsed)
        { 
            if (moveSelected != null)
                moveSelected(this,new MoveEventArgs(index,elapsed));
        }
        /// <summary>
        /// Any press clears highlights. Every hit raises PositionClick; only when hints exist and
        /// the hit is a hinted square is the square passed to the input mode and
        /// MaskedPositionClick raised.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            RemoveHighlights();
            Square square;
            bool hit = TryHitTest(new Point(e.X, e.Y), out square);
            if (hit) OnPositionClick(square);
            if (HasHints())
                if (hit && IsHintAllowed(square))
                {
                    CurrentInputMode.DragTo(square);
                    OnMaskedPositionClick(square);
                }
        }
        /// <summary>
        /// A release completes a drag only in select mode, on an allowed square other than the one
        /// the selection started from.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RemoveHighlights();
            Square square;

            bool selecting=ReferenceEquals(CurrentInputMode,SelectInputMode);
            if(selecting && TryHitTest(new Point(e.X,e.Y),out square) && IsHintAllowed(square) && square!=SelectInputMode.StartSquare )
                CurrentInputMode.DragTo(square);
        }
        event EventHandler<PresenterEventArgs > positionClick;
        public event EventHandler<PresenterEventArgs > PositionClick
        {
            add { positionClick += value; }
            remove { positionClick -= value; }
        }
        protected virtual void OnPositionClick(Square square)
        {
            if (positionClick != null) positionClick(this, new PresenterEventArgs(square));
        }
        
        event EventHandler<PresenterEventArgs > maskedPositionClick;
        public event EventHandler<PresenterEventArgs > MaskedPositionClick
        {
            add { maskedPositionClick += value; }
            remove { maskedPositionClick -= value; }
        }
        protected virtual void OnMaskedPositionClick(Square square)
        {
            if (maskedPositionClick != null)
                maskedPositionClick(this,new PresenterEventArgs(square));
        }
        
        /// <summary>
        /// Hands state changes to the animation player rather than running them inline, so they are
        /// sequenced by the same object that steps the animation iterators.
        /// </summary>
        void Schedule(CompletionCallback callback)
        {
            animationPlayer.Schedule(callback);
        }
        /// <summary>
        /// The iterator's body has not run yet when enqueued; each yield return null in it marks
        /// one step.
        /// </summary>
        void Animate(IEnumerable animation)
        {
            animationPlayer.Enqueue(animation);
            if (!animationPlayer.IsRunning)
                animationPlayer.Start();
        }
        ArgbImage ImageFor(BoardUnit unit)
        {
            return unitImages[unit];
        }
        
        /// <summary>
        /// Lifts the piece off the piece layer, moves it on a temporary stamp over
        /// AnimationFrames-1 steps, then pastes it at the destination and marks both ends. As an
        /// iterator, it takes pixel points from the layout in force when first stepped.
        /// </summary>
        IEnumerable AnimateSlide(BoardUnit sourcePiece,Square from,Square toSquare)
        {
            ArgbImage figureImage=ImageFor(sourcePiece);
            Point startPoint=SquareToPoint(from);
            Point endPoint=SquareToPoint(toSquare);
            int deltaX=endPoint.X-startPoint.X;
            int deltaY=endPoint.Y-startPoint.Y;
            double stepX=deltaX/(double)AnimationFrames;
            double stepY=deltaY/(double)AnimationFrames;
            // Padding is twice the larger per-frame step plus one: a one-cell diagonal move with
            // cell 55 gives steps of 2.2, padding 5 and a 65-pixel repaint box, wide enough for
            // both the old and new frame positions.
            int padding=(int)(Math.Max(Math.Abs(stepX),Math.Abs(stepY))*2+1);
            int frameSize=cellSize+2*padding;
            animationStamp=new Stamp(Math.Min(startPoint.X,endPoint.X)-padding,Math.Min(startPoint.Y,endPoint.Y)-padding,
                Math.Abs(startPoint.X-endPoint.X)+frameSize,Math.Abs(startPoint.Y-endPoint.Y)+frameSize);
            double currentX=startPoint.X;
            double currentY=startPoint.Y;
            int lastX=(int)currentX;
            int lastY=(int)currentY;
            // A start square already marked is moved to the end of the list and redrawn; a new
            // mark also needs its cell repainted.
            if(markedSquares.Remove(from))
                AddMark(from);
            else
            {
                AddMark(from);
                InvalidateSquare(from);
            }
            pieceStamp.Clear(startPoint.X,startPoint.Y,cellSize,cellSize);
            for(int stepIndex=0;stepIndex<AnimationFrames-1;stepIndex++)
            {
                currentX+=stepX;
                currentY+=stepY;
                int pixelX=(int)currentX;
                int pixelY=(int)currentY;
                Point dirtyRect=new Point(Math.Min(lastX,pixelX),Math.Min(lastY,pixelY));
                // Each frame erases the previous image position in the stamp before pasting the
                // new one, then repaints one box covering both.
                animationStamp.Clear(lastX,lastY,cellSize,cellSize);
                animationStamp.Paste(figureImage,pixelX,pixelY);
                using(Graphics g=CreateGraphics())
                {
                    PaintBoard(g,dirtyRect.X,dirtyRect.Y,frameSize,frameSize);
                }
                lastX=pixelX;
                lastY=pixelY;
                yield return null;
            }
            // The piece is pasted at endPoint exactly, since after 24 of 25 steps the running
            // total still stops one step short.
            animationStamp=null;
            pieceStamp.Paste(figureImage,endPoint.X,endPoint.Y);
            AddMark(toSquare);
            Point finalRect=new Point(Math.Min(lastX,endPoint.X),Math.Min(lastY,endPoint.Y));
            RepaintArea(finalRect.X,finalRect.Y,frameSize,frameSize);
            // The move sound plays only while PlaySounds is on.
            if(playSounds)
                SoundPlayer.Play(theme.TickSound);
            yield return null;
        }
        
        /// <summary>
        /// Steps alpha by 255/22 = 11 over 22 frames, pasting a faded copy on the piece layer each
        /// time: fading in runs 0 to 231, fading out 255 down to 24. The last step clears the cell
        /// or pastes the full image so the end state is exact.
        /// </summary>
        IEnumerable AnimateFade(BoardUnit unit,Square square,bool fadeOut)
        {
            ArgbImage figure=ImageFor(unit);
            
            int totalSteps=22;
            int alphaStep=255/totalSteps;
            
            Point location=SquareToPoint(square);
            
            int step=0;            
            while(step<totalSteps)
            {                
                int alpha=fadeOut ? 255-step*alphaStep : step*alphaStep;
                ArgbImage p=ImageOps.ClampAlpha(figure,alpha);                
                pieceStamp.Paste(p,location.X,location.Y);
                InvalidateSquare(square);
                yield return null;
                step++;
            }
            animationStamp=null;
            if(fadeOut)
                pieceStamp.Clear(location.X,location.Y,cellSize,cellSize);
            else
                pieceStamp.Paste(figure,location.X,location.Y);
            InvalidateSquare(square);
            yield return null;
        }
        /// <summary>
        /// Cross-fades over 22 frames, pasting the source at 255-11i and then the target at 11i on
        /// the same cell, and ends with the full target image.
        /// </summary>
        IEnumerable AnimateMorph(BoardUnit sourceUnit,BoardUnit targetUnit,Square square)
        {
            ArgbImage source=ImageFor(sourceUnit);
            ArgbImage target=ImageFor(targetUnit);
            const int totalSteps=22;
            int alphaStep=255/totalSteps;
            Point pt=SquareToPoint(square);
            for(int i=0;i<totalSteps;i++)
            {                
                int alpha=i*alphaStep;
                ArgbImage s=ImageOps.ClampAlpha(source,255-alpha);
                ArgbImage t=ImageOps.ClampAlpha(target,alpha);
                pieceStamp.Paste(s,pt.X,pt.Y);
                pieceStamp.Paste(t,pt.X,pt.Y);
                InvalidateSquare(square);
                yield return null;
            }
            pieceStamp.Paste(target,pt.X,pt.Y);
            InvalidateSquare(square);
            yield return null;
            
        }
    }
}
