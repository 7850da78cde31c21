using System;
using System.Drawing;
using App.Base;
using App.Clock;
using App.Controls;

namespace App.Theming {
  /// <summary>
  /// The images, pens, fonts, brushes and sound the board and the game controls are drawn with.
  /// </summary>
  internal interface IBoardTheme {
    ArgbImage BoardTile { get; }

    ArgbImage KingTile { get; }

    ArgbImage ManTile { get; }

    ArgbImage MoveTile { get; }

    ArgbImage BlackPieceTile { get; }

    ArgbImage WhitePieceTile { get; }

    ArgbImage PromotionTile { get; }

    ArgbImage PremoveTile { get; }

    ArgbImage ErrorTile { get; }

    ArgbImage WarningTile { get; }

    ArgbImage SuccessTile { get; }

    Pen LightBorderPen { get; }

    Color HighlightColor { get; }

    byte[] ThemeData { get; }

    Font CoordinateFont { get; }

    Brush LightTextBrush { get; }

    Brush DarkTextBrush { get; }

    ArgbImage TileForUnit(BoardUnit unit);

    Font TimerFont { get; }

    Brush TimerBrush { get; }

    ArgbImage ArrowTile { get; }

    ArgbImage SelectedTile { get; }

    ArgbImage HintTile { get; }

    ArgbImage CaptureTile { get; }

    Pen BorderPen { get; }

    Pen MovePen { get; }

    Pen HintPen { get; }

    Pen ErrorPen { get; }

    Bitmap BoardImage { get; }

    Bitmap LightSquareImage { get; }

    Bitmap DarkSquareImage { get; }

    Pen DarkBorderPen { get; }

    Font LabelFont { get; }

    Brush LabelBrush { get; }
  }

  /// <summary>
  /// A view that takes a theme: ApplyTheme for good, PreviewTheme to show it at once.
  /// </summary>
  internal interface IThemeApplier {
    void ApplyTheme(IBoardTheme theme);

    void PreviewTheme(IBoardTheme theme);
  }

  /// <summary>
  /// The control GameForm hosts for its presenter, with the menu the form shows for it.
  /// </summary>
  internal interface IPresenterHost : IDisposable {
    MenuBar ViewCommands { get; }
  }

  /// <summary>
  /// One input mode of the board: what a press on a square (or a drag released on it) does.
  /// </summary>
  internal interface IDragHandler {
    void DragTo(Square square);
  }
}
