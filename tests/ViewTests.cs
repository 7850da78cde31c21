/*
 * Checks the Windows Forms layer: two-way binding of values and commands, dialog results, resource
 * texts, popup placement, image copying and stamping, bitmap access, mouse selection of moves on
 * BoardView, and painting and invalidation in ItemGridControl. Small subclasses open up protected
 * members: Board drives mouse events and records MoveSelected, Popup calls OnActivated, and Grid
 * records invalidated areas and paints into a bitmap. Theme is a RealProxy that answers every
 * IBoardTheme call with one plain tile, and StartingPosition sets up a Board with a fresh checkers
 * game.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Windows.Input;
using App.Base;
using App.Clock;
using App.Controls;
using App.Presentation;
using App.Theming;
using Xunit;

namespace Program.Tests
{
    public class ViewTests
    {
        /// <summary>
        /// Each property raises a change notice with its own name, so controls bound to it follow
        /// every change; Side is typed object, like a combo box's SelectedValue.
        /// </summary>
        internal class Settings : NotifyBase
        {
            private string code = "AB12";
            private int level = 2;
            private object side = 1;

            public string Code { get { return code; } set { code = value; RaisePropertyChanged("Code"); } }

            public int Level { get { return level; } set { level = value; RaisePropertyChanged("Level"); } }

            public object Side { get { return side; } set { side = value; RaisePropertyChanged("Side"); } }
        }

        internal class Command : IRelayCommand
        {
            /// <summary>
            /// The value CanExecute returns; it is false at first, so a bound button starts
            /// disabled.
            /// </summary>
            public bool Allowed;

            public event EventHandler CanExecuteChanged;

            public bool CanExecute() { return Allowed; }

            public void Execute() { }

            /// <summary>
            /// Raises CanExecuteChanged so that bound buttons read CanExecute again.
            /// </summary>
            public void Change(bool allowed) { Allowed = allowed; CanExecuteChanged(this, EventArgs.Empty); }
        }

        [Fact]
        public void BoundPropertyAndControlsFollowEachOther()
        {
            var settings = new Settings();
            using (var form = new Form())
            {
                var code = new InputTextBox();
                var level = new TrackBarControl { Maximum = 5 };
                var side = new ChoiceComboBox { ValueMember = "Key", DisplayMember = "Value" };
                form.Controls.AddRange(new Control[] { code, level, side });
                side.DataSource = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "Black"), new KeyValuePair<int, string>(1, "White") };
                // Each control is bound to the property named beside it, and right after binding
                // the controls show the start values.
                BindingHelper.BindValues(settings, new Dictionary<object, string> { { code, "Code" }, { level, "Level" }, { side, "Side" } });
                Assert.Equal(new object[] { "AB12", 2, 1 }, new object[] { code.Text, level.Value, side.SelectedValue });

                // Setting the properties must update the controls.
                settings.Code = "CD34";
                settings.Level = 4;
                settings.Side = 0;
                Assert.Equal(new object[] { "CD34", 4, 0 }, new object[] { code.Text, level.Value, side.SelectedValue });

                // Changing the controls must update the properties; selecting index 1 picks the
                // item with key 1.
                code.Text = "EF56";
                level.Value = 1;
                side.SelectedIndex = 1;
                Assert.Equal(new object[] { "EF56", 1, 1 }, new object[] { settings.Code, settings.Level, settings.Side });
            }
        }

        [Fact]
        public void ParametersDialogIsAcceptedByOkAndCancelledByCancel()
        {
            foreach (var answer in new Dictionary<string, Common.Dialogs.FileDialogResult>
            {
                { "btOk", Common.Dialogs.FileDialogResult.Accepted },
                { "btCancel", Common.Dialogs.FileDialogResult.Cancelled },
            })
            {
                using (var form = new GameParametersForm(new GameParametersPresenter(RuleType.Checkers)))
                {
                    // The click happens in Shown, once the dialog is open, and GetResult must
                    // return the result of the button pressed.
                    form.Shown += (sender, e) => ((Button)form.Controls.Find(answer.Key, true)[0]).PerformClick();
                    Assert.Equal(answer.Value, ((Common.Dialogs.IPresenter)form).GetResult());
                }
            }
        }

        [Fact]
        public void BoundCommandEnablesAndDisablesItsButton()
        {
            var command = new Command();
            using (var button = new ButtonControl())
            {
                // The button starts disabled because Allowed is false, then follows each change
                // notice.
                BindingHelper.BindCommand(new Dictionary<IExecutableCommand, IRelayCommand> { { button, command } });
                Assert.False(button.Enabled);
                command.Change(true);
                Assert.True(button.Enabled);
                command.Change(false);
                Assert.False(button.Enabled);
            }
        }
    
        [Fact]
        public void ControlsInsideControlsGetTheirTextsFromResources()
        {
            using (var panel = new Panel())
            {
                var inner = new Panel();
                var label = new TextLabel { Name = "lblWhiteToMove", Text = "designer text" };
                var other = new TextLabel { Name = "lblNoText", Text = "designer text" };
                inner.Controls.Add(label);
                panel.Controls.AddRange(new Control[] { inner, other });
                // The label sits one panel deeper and still gets its text: lblWhiteToMove under
                // the GameControl prefix gives StringResources.GameControlWhiteToMoveLabel.
                // lblNoText keeps its designer text.
                ControlRegistry.ApplyResourcesToControls("GameControl", panel.Controls, StringResources.ResourceManager);
                Assert.Equal(StringResources.GameControlWhiteToMoveLabel, label.Text);
                Assert.Equal("designer text", other.Text);
            }
        }

        [Fact]
        public void DialogClosedByItsOwnerIsGone()
        {
            using (var form = new GameParametersForm(new GameParametersPresenter(RuleType.Checkers)))
            {
                // Calling Show and then Close from code must leave the form hidden.
                form.Show();
                form.Close();
                Assert.False(form.Visible);
            }
        }

        internal class Popup : PopupMenu
        {
            public Popup(Control owner) : base(owner) { }

            /// <summary>
            /// Exposes the protected OnActivated so the test can run the placing step.
            /// </summary>
            public void Place() { OnActivated(EventArgs.Empty); }
        }

        [Fact]
        public void PopupOpensOverItsOwnerAndAnswersForThatShowingOnly()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(10, 10), Size = new Size(400, 300) })
            {
                var owner = new Panel { Location = new Point(100, 80), Size = new Size(200, 150) };
                form.Controls.Add(owner);
                form.Show();
                using (var popup = new Popup(owner))
                {
                    var items = new[] { new KeyValuePair<object, string>(1, "One") };
                    bool press = true;
                    // No window manager runs here to activate the popup, so it is placed by hand.
                    popup.VisibleChanged += (sender, e) =>
                    {
                        // The work is posted with BeginInvoke so it runs once ShowItems is waiting
                        // for an answer; press decides whether the item's button is clicked or the
                        // popup is reset.
                        if (popup.Visible)
                            popup.BeginInvoke(new MethodInvoker(() =>
                            {
                                popup.Place();
                                if (press)
                                    ((Button)popup.Controls[0]).PerformClick();
                                else
                                    popup.Reset();
                            }));
                    };
                    // Clicking the item returns its key, 1. The popup is centred horizontally on
                    // its owner: for example, a 200-pixel owner and a 120-pixel client area put it
                    // 40 pixels right of the owner's left edge on screen.
                    Assert.Equal(1, popup.ShowItems(items));
                    Assert.Equal(owner.PointToScreen(Point.Empty).X + (owner.Width - popup.ClientSize.Width) / 2, popup.Left);

                    press = false;
                    // Reset ends the second showing with no answer, so ShowItems returns null
                    // rather than the earlier key.
                    Assert.Null(popup.ShowItems(items));
                }
            }
        }

        [Fact]
        public void ImageRegionsLandWhereTheyAreAsked()
        {
            var source = RgbImage.Create(2, 2);
            source.Fill(new Pixel(200, 100, 50));
            var target = RgbImage.Create(4, 4);
            // The whole 2x2 source lands with its top left at (1, 2), so red is set at (1, 2) and
            // (2, 3) but not at (0, 0) or (3, 3).
            target.CopyFrom(source, 0, 0, 2, 2, 1, 2);
            Assert.Equal(new[] { 0, 200, 200, 0 }, new int[] { target.GetRed(0, 0), target.GetRed(1, 2), target.GetRed(2, 3), target.GetRed(3, 3) });

            // A piece pasted partly above and left of the layer shows its lower right part.
            var piece = new ArgbImage(4, 4);
            piece.SetColor(2, 2, new Pixel(200, 100, 50, 255));
            var stamp = new Stamp(10, 10, 4, 4);
            // The stamp spans 10 to 13 on both axes, and pasting at (8, 8) puts the piece's pixel
            // (2, 2) on the stamp's corner at (10, 10).
            stamp.Paste(piece, 8, 8);
            var board = RgbImage.Create(4, 4);
            stamp.DrawTo(board, 0, 0, 10, 10, 4, 4);
            // Drawing from (10, 10) puts that pixel on the board's (0, 0), where the expected red
            // is 200 * 255 >> 8, which is 199.
            Assert.Equal(200 * 255 >> 8, board.GetRed(0, 0));
        }

        [Fact]
        public void BitmapsKeepTheirColoursAndTransparency()
        {
            using (var bitmap = new Bitmap(1, 1, PixelFormat.Format24bppRgb))
            {
                bitmap.SetPixel(0, 0, Color.FromArgb(200, 100, 50));
                var image = new ArgbImage(1, 1);
                using (var locked = new LockedBitmap(bitmap))
                {
                    // Reads the 24-bit pixel into the ARGB image, then writes a new colour back
                    // through the same lock.
                    ImageOps.CopyPixels(locked, image, 0, 0);
                    Assert.Equal(200, image.GetRed(0, 0));
                    image.SetColor(0, 0, new Pixel(10, 20, 30, 255));
                    ImageOps.CopyPixels(image, locked, 0, 0);
                }
                // This is checked after the lock is disposed, so the write must have reached the
                // bitmap itself.
                Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
            }

            using (var bitmap = new Bitmap(2, 2))
            {
                // A new 2x2 bitmap is fully transparent, and cropping must leave the source's
                // alpha at 0.
                ImageOps.CropBitmap(bitmap, new Rectangle(0, 0, 1, 1)).Dispose();
                Assert.Equal(0, bitmap.GetPixel(1, 1).A);
            }
        }

        internal class Board : BoardView
        {
            /// <summary>
            /// Indices of the moves reported by MoveSelected, in order.
            /// </summary>
            public readonly List<int> Selected = new List<int>();

            public Board()
            {
                // A fixed size gives every square a point inside the control.
                Size = new Size(400, 400);
                MoveSelected += (sender, e) => Selected.Add(e.SelectedMove);
            }

            /// <summary>
            /// A click is a press and a release on the same square.
            /// </summary>
            public void Click(int file, int rank)
            {
                Drag(file, rank, file, rank);
            }

            public void Drag(int file, int rank, int toFile, int toRank)
            {
                OnMouseDown(At(file, rank));
                OnMouseUp(At(toFile, toRank));
            }

            private MouseEventArgs At(int file, int rank)
            {
                // Reads BoardView's private SquareToPoint and cellSize by reflection and aims at
                // the middle of the cell; renaming either member breaks these tests at run time.
                var corner = (Point)typeof(BoardView).GetMethod("SquareToPoint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { new Square(file, rank) });
                var cell = (int)typeof(BoardView).GetField("cellSize", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
                return new MouseEventArgs(MouseButtons.Left, 1, corner.X + cell / 2, corner.Y + cell / 2, 0);
            }
        }

        private static ActionSequence Move(params int[] path)
        {
            var move = new ActionSequence();
            // path holds file and rank pairs, and each pair after the first adds a black man's
            // step from the previous square. Move(2, 0, 0, 2, 2, 4) is therefore two steps, (2, 0)
            // to (0, 2) to (2, 4).
            for (int i = 2; i < path.Length; i += 2)
                move.Append(BoardAction.Step(new BoardUnit(PlayerColor.Black, Direction.NorthEast), new Square(path[i - 2], path[i - 1]), new Square(path[i], path[i + 1])));
            return move;
        }

        /// <summary>
        /// A board set up like the presenter does it, with the American checkers starting position
        /// and the moves of the side to move.
        /// </summary>
        private static Board StartingPosition(out IGame game)
        {
            var board = new Board();
            game = EngineCatalog.Instance.CreateGame(RuleType.Checkers);
            board.SetSize(game.Snapshot.Size);
            board.Shift(game.Snapshot.Position);
            board.SetMoveList(game.Moves);
            return board;
        }

        [Fact]
        public void ClickOnAMovablePieceAndThenItsTargetSelectsThatMove()
        {
            IGame game;
            using (var board = StartingPosition(out game))
            {
                // The last move in the list; selecting it must report its index.
                var move = game.Moves[game.Moves.Count - 1];
                board.Click(move.FindSourceSquare().File, move.FindSourceSquare().Rank);
                board.Click(move.FindTargetSquare().File, move.FindTargetSquare().Rank);
                Assert.Equal(new[] { game.Moves.Count - 1 }, board.Selected);
            }
        }

        [Fact]
        public void DragOfAMovablePieceToItsTargetSelectsThatMove()
        {
            IGame game;
            using (var board = StartingPosition(out game))
            {
                var move = game.Moves[1];
                board.Drag(move.FindSourceSquare().File, move.FindSourceSquare().Rank, move.FindTargetSquare().File, move.FindTargetSquare().Rank);
                Assert.Equal(new[] { 1 }, board.Selected);
            }
        }

        [Fact]
        public void ClickOnAPieceThatCannotMoveSelectsNothing()
        {
            IGame game;
            using (var board = StartingPosition(out game))
            {
                // Each piece of the side to move that starts no move is clicked, followed by a
                // click on the first move's target; none of these pairs may select anything.
                var moves = new List<ActionSequence>(game.Moves);
                foreach (var piece in game.Snapshot.Position)
                    if (piece.Value.Color == game.CurrentPlayer && !moves.Exists(m => m.FindSourceSquare() == piece.Key))
                    {
                        board.Click(piece.Key.File, piece.Key.Rank);
                        board.Click(moves[0].FindTargetSquare().File, moves[0].FindTargetSquare().Rank);
                    }
                Assert.Empty(board.Selected);
            }
        }

        [Fact]
        public void MovesWithTheSameStartAndTargetArePickedByTheSquareBetween()
        {
            using (var board = new Board())
            {
                var moves = new MoveList();
                moves.Add(Move(2, 0, 0, 2, 2, 4));
                moves.Add(Move(2, 0, 4, 2, 2, 4));
                board.SetMoveList(moves);
                // Both moves go from (2, 0) to (2, 4), so start and target alone select neither.
                // Clicking (4, 2), a square only the second move passes, picks index 1.
                board.Click(2, 0);
                board.Click(2, 4);
                Assert.Empty(board.Selected);
                board.Click(4, 2);
                Assert.Equal(new[] { 1 }, board.Selected);
            }
        }

        /// <summary>A strip of sixteen slots of 10x10 pixels that records what it invalidates.</summary>
        internal class Grid : ItemGridControl
        {
            public readonly List<Rectangle> Invalidated = new List<Rectangle>();

            public Grid()
            {
                // 160 by 10 pixels holds sixteen 10-pixel slots. CreateControl gives the control a
                // handle so that invalidations reach OnInvalidated.
                Size = new Size(160, 10);
                CreateControl();
            }

            public bool Repainted(int slot)
            {
                // A slot counts as repainted if any recorded area contains its centre, at x = slot
                // * 10 + 5.
                return Invalidated.Exists(r => r.Contains(slot * 10 + 5, 5));
            }

            /// <summary>The colour in the middle of the slot, each channel rounded to full or none.</summary>
            public Color ColorOfSlot(int slot)
            {
                using (var bitmap = new Bitmap(Width, Height))
                {
                    using (var g = Graphics.FromImage(bitmap))
                        OnPaint(new PaintEventArgs(g, ClientRectangle));
                    Color c = bitmap.GetPixel(slot * 10 + 5, 5);
                    // Integer division maps 0 to 127 to 0 and 128 to 255 to 255, so 200 gives 255
                    // and 100 gives 0.
                    return Color.FromArgb(c.R / 128 * 255, c.G / 128 * 255, c.B / 128 * 255);
                }
            }

            protected override void OnInvalidated(InvalidateEventArgs e)
            {
                Invalidated.Add(e.InvalidRect);
                base.OnInvalidated(e);
            }
        }

        /// <summary>A theme that draws every unit as a square of one colour.</summary>
        internal class Theme : RealProxy
        {
            /// <summary>
            /// One 10x10 tile, filled once with the given colour.
            /// </summary>
            private readonly ArgbImage tile = new ArgbImage(10, 10);

            public Theme(Color color) : base(typeof(IBoardTheme))
            {
                for (int x = 0; x < 10; x++)
                    for (int y = 0; y < 10; y++)
                        tile.SetColor(x, y, new Pixel(color.R, color.G, color.B));
            }

            public override IMessage Invoke(IMessage msg)
            {
                // Every call on the proxy returns the tile, whatever the method.
                return new ReturnMessage(tile, null, 0, null, (IMethodCallMessage)msg);
            }
        }

        [Fact]
        public void ItemGridDrawsItsItemsWithTheThemeLastGiven()
        {
            using (var grid = new Grid { DataSource = new[] { new BoardUnit(PlayerColor.Black, Direction.NorthEast) } })
            {
                // Each preview replaces the theme used for painting, and so does ApplyTheme after
                // it. The chosen colours have channels of only 0 or 255, so rounding keeps them
                // exact.
                grid.PreviewTheme((IBoardTheme)new Theme(Color.Red).GetTransparentProxy());
                Assert.Equal(Color.Red.ToArgb(), grid.ColorOfSlot(0).ToArgb());
                grid.PreviewTheme((IBoardTheme)new Theme(Color.Blue).GetTransparentProxy());
                Assert.Equal(Color.Blue.ToArgb(), grid.ColorOfSlot(0).ToArgb());
                grid.ApplyTheme((IBoardTheme)new Theme(Color.Lime).GetTransparentProxy());
                Assert.Equal(Color.Lime.ToArgb(), grid.ColorOfSlot(0).ToArgb());
            }
        }

        [Fact]
        public void ItemGridRepaintsTheItemsThatAnInsertOrARemovalShifts()
        {
            var man = new BoardUnit(PlayerColor.Black, Direction.NorthEast);
            var units = new ObservableList<BoardUnit> { man, man, man };
            using (var grid = new Grid { DataSource = units })
            {
                // Clearing drops the invalidations left over from creating and binding the grid.
                grid.Invalidated.Clear();
                units.Insert(1, new BoardUnit(PlayerColor.White, Direction.East));
                // Inserting at 1 puts the new unit in slot 1 and moves the other two to slots 2
                // and 3.
                Assert.All(new[] { 1, 2, 3 }, slot => Assert.True(grid.Repainted(slot)));

                grid.Invalidated.Clear();
                units.RemoveAt(0);
                // Removing index 0 moves the three remaining units up to slots 0 to 2 and leaves
                // slot 3 empty, so all four slots are repainted.
                Assert.All(new[] { 0, 1, 2, 3 }, slot => Assert.True(grid.Repainted(slot)));
            }
        }
    }
}
