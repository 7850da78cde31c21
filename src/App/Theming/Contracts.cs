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

    ArgbImage UndoButtonImage { get; }

    ArgbImage UndoButtonPressedImage { get; }

    ArgbImage UndoButtonDisabledImage { get; }

    ArgbImage HintButtonImage { get; }

    ArgbImage HintButtonPressedImage { get; }

    ArgbImage HintButtonDisabledImage { get; }

    ArgbImage NewGameButtonImage { get; }

    ArgbImage NewGameButtonPressedImage { get; }

    ArgbImage SaveButtonImage { get; }

    ArgbImage SaveButtonPressedImage { get; }

    Pen LightBorderPen { get; }

    Color BackgroundColor { get; }

    byte[] TickSound { get; }

    Font CaptionFont { get; }

    Brush LightTextBrush { get; }

    Brush DarkTextBrush { get; }

    ArgbImage TileForUnit(BoardUnit unit);

    Font SquareNumberFont { get; }

    Brush SquareNumberBrush { get; }

    ArgbImage SelectionTile { get; }

    ArgbImage LastMoveTile { get; }

    ArgbImage HintTile { get; }

    ArgbImage HighlightTile { get; }

    Pen BorderPen { get; }

    Pen MovePen { get; }

    Pen HintPen { get; }

    Pen ErrorPen { get; }

    Bitmap PanelImage { get; }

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
