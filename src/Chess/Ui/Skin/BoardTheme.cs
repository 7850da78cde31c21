  /*
   * Holds one shared set of board drawing resources: piece tiles, square textures, selection
   * overlays, toolbar button images, pens, fonts, brushes, a tick sound and a background colour.
   * The private constructor loads everything from the executing assembly's embedded resources when
   * the static Instance is initialized. A missing resource therefore throws at that point, and any
   * later reader sees a theme whose constructor-set members are all filled. Images are found under
   * a common prefix through LoadArgbImage or LoadBitmap, while the sound is loaded by its full
   * name through LoadResource.
   */
  #region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using App.Theming;

#endregion


namespace Chess.Ui.Skin {
  internal class BoardTheme : IBoardTheme {
    /// <summary>
    /// Piece images keyed by BoardUnit, with key equality decided by PositionKeyComparer. The
    /// constructor fills it once, and it is read only through TileForUnit.
    /// </summary>
    private Dictionary<App.Clock.BoardUnit, App.Base.ArgbImage> unitTiles;

    public App.Base.ArgbImage BoardTile {
      get;
      private set;
    }

    /// <summary>
    /// Back arrow
    /// </summary>
    public App.Base.ArgbImage UndoButtonImage {
      get;
      private set;
    }

    public App.Base.ArgbImage UndoButtonPressedImage { get; private set; }

    public App.Base.ArgbImage UndoButtonDisabledImage { get; private set; }

    public App.Base.ArgbImage HintButtonImage { get; private set; }

    public App.Base.ArgbImage HintButtonPressedImage { get; private set; }

    public App.Base.ArgbImage HintButtonDisabledImage { get; private set; }

    public App.Base.ArgbImage NewGameButtonImage { get; private set; }

    public App.Base.ArgbImage NewGameButtonPressedImage { get; private set; }

    public App.Base.ArgbImage SaveButtonImage { get; private set; }

    public App.Base.ArgbImage SaveButtonPressedImage { get; private set; }

    public Pen LightBorderPen { get; private set; }

    /// <summary>
    /// Looks up the name under the images resource prefix. A missing resource gives a null stream
    /// and an exception naming it. The stream is disposed as soon as the ArgbImage constructor
    /// returns.
    /// </summary>
    private static App.Base.ArgbImage LoadArgbImage(string name) {
      using(var input = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UICommon.Winforms.Images." + name)) {
        if(input == null)
          throw new Exception("Couldn't load " + name);
        return new App.Base.ArgbImage(input);
      }
    }

    /// <summary>
    /// The constructor is private, so the static Instance is the only theme this class creates.
    /// </summary>
    private BoardTheme()
      : base() {

      // Sixteen entries, one per colour and direction, each with false as the third argument.
      // Units of PlayerColor.Black get the White-named images, and units of PlayerColor.White get
      // the Black-named ones. If the comparer counts two keys as equal, the initializer's Add
      // throws ArgumentException.
      unitTiles = new Dictionary<App.Clock.BoardUnit, App.Base.ArgbImage>(App.Clock.PositionKeyComparer.Instance) { 
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.West, false), LoadArgbImage("WhiteBishop.alphabitmap")}, 
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.East, false), LoadArgbImage("WhiteKing.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.NorthEast, false), LoadArgbImage("WhiteMan.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.Center, false), LoadArgbImage("WhiteChessKing.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.SouthWest, false), LoadArgbImage("WhiteKnight.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.SouthEast, false), LoadArgbImage("WhitePawn.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.NorthWest, false), LoadArgbImage("WhiteQueen.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.Black, App.Clock.Direction.South, false), LoadArgbImage("WhiteRook.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.West, false), LoadArgbImage("BlackBishop.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.East, false), LoadArgbImage("BlackKing.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.NorthEast, false), LoadArgbImage("BlackMan.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.Center, false), LoadArgbImage("BlackChessKing.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.SouthWest, false), LoadArgbImage("BlackKnight.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.SouthEast, false), LoadArgbImage("BlackPawn.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.NorthWest, false), LoadArgbImage("BlackQueen.alphabitmap")},
        {new App.Clock.BoardUnit(App.Clock.PlayerColor.White, App.Clock.Direction.South, false), LoadArgbImage("BlackRook.alphabitmap")},
        };

      // Square textures go through LoadBitmap, which returns copies detached from the resource
      // stream.
      LightSquareImage = LoadBitmap("WhiteSquare_Wood.jpg");
      DarkSquareImage = LoadBitmap("BlackSquare_Wood.jpg");

      DarkBorderPen = new Pen(Color.FromArgb(148, 97, 51), 1);

      LabelFont = new Font("Verdana", 8f, FontStyle.Regular);
      LabelBrush = new SolidBrush(Color.Black);

      SquareNumberFont = new Font(FontFamily.GenericSansSerif, 5f, FontStyle.Regular);
      SquareNumberBrush = new SolidBrush(Color.Black);

      LightBorderPen = new Pen(Color.Yellow, 2);

      LastMoveTile = LoadArgbImage("LastMoveSelection.alphabitmap");
      HintTile = LoadArgbImage("ValidSquareSelection.alphabitmap");
      SelectionTile = LoadArgbImage("SquareSelection.alphabitmap");

      HighlightTile = LoadArgbImage("HintSelection.alphabitmap");

      UndoButtonImage = LoadArgbImage("Back.alphabitmap");
      UndoButtonPressedImage = LoadArgbImage("PushedBack.alphabitmap");
      UndoButtonDisabledImage = LoadArgbImage("DisabledBack.alphabitmap");

      HintButtonImage = LoadArgbImage("Hint.alphabitmap");
      HintButtonPressedImage = LoadArgbImage("PushedHint.alphabitmap");
      HintButtonDisabledImage = LoadArgbImage("DisabledHint.alphabitmap");

      NewGameButtonImage = LoadArgbImage("NewGame.alphabitmap");
      NewGameButtonPressedImage = LoadArgbImage("PushedNewGame.alphabitmap");

      SaveButtonImage = LoadArgbImage("Save.alphabitmap");
      SaveButtonPressedImage = LoadArgbImage("PushedSave.alphabitmap");

      CaptionFont = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
      LightTextBrush = new SolidBrush(Color.FromArgb(240, 32, 00));
      DarkTextBrush = new SolidBrush(Color.FromArgb(80, 32, 32));

      // LoadResource takes a full manifest name, so the sounds prefix is written out here instead
      // of being added as it is for images.
      TickSound = LoadResource("UICommon.Winforms.Sounds.tick.wav");

      BackgroundColor = Color.FromArgb(253, 215, 168);

      PanelImage = LoadBitmap("Panel.jpg");
    }

    public Color BackgroundColor { get; private set; }

    public byte[] TickSound { get; private set; }

    public Font CaptionFont { get; private set; }

    public Brush LightTextBrush { get; private set; }

    public Brush DarkTextBrush { get; private set; }

    /// <summary>
    /// The indexer throws KeyNotFoundException for a unit with no entry, such as one whose third
    /// argument is true, unless PositionKeyComparer treats it as equal to one of the sixteen keys.
    /// </summary>
    public App.Base.ArgbImage TileForUnit(App.Clock.BoardUnit unit) {
      return unitTiles[unit];
    }

    public Font SquareNumberFont { get; private set; }

    public Brush SquareNumberBrush { get; private set; }

    /// <summary>
    /// Internal setters let other code in the assembly replace these. BorderPen, MovePen, HintPen
    /// and ErrorPen are not set by the constructor, so they read null until something assigns them.
    /// </summary>
    public App.Base.ArgbImage SelectionTile { get; internal set; }

    public App.Base.ArgbImage LastMoveTile { get; internal set; }

    public App.Base.ArgbImage HintTile { get; internal set; }

    public App.Base.ArgbImage HighlightTile { get; internal set; }

    public Pen BorderPen { get; internal set; }

    public Pen MovePen { get; internal set; }

    public Pen HintPen { get; internal set; }

    public Pen ErrorPen { get; internal set; }

    /// <summary>
    /// Allocates an array sized from the stream's Length and fills it with one Read call. A missing
    /// resource throws with its full name.
    /// </summary>
    private static byte[] LoadResource(string name) {
      using(var input = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
        if(input == null)
          throw new Exception("Couldn't load the resource " + name);
        var data = new byte[input.Length];
        input.Read(data, 0, (int)input.Length);
        return data;
      }
    }

    /// <summary>
    /// A GDI+ Bitmap made from a stream needs that stream kept open for its whole lifetime. Copying
    /// the temporary into a new Bitmap lets both the stream and the temporary be disposed here.
    /// </summary>
    private static Bitmap LoadBitmap(string name) {
      using(var input = global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UICommon.Winforms.Images." + name)) {
        if(input == null)
          throw new Exception("Couldn't load " + name);
        using(var image = new Bitmap(input))
          return new Bitmap(image);
      }
    }

    public Bitmap PanelImage { get; private set; }

    public Bitmap LightSquareImage { get; private set; }

    public Bitmap DarkSquareImage { get; private set; }

    public Pen DarkBorderPen { get; private set; }

    public Font LabelFont { get; private set; }

    public Brush LabelBrush { get; private set; }

    /// <summary>
    /// Created during type initialization, so any load failure in the constructor surfaces as a
    /// TypeInitializationException on the first use of BoardTheme, and later uses fail the same
    /// way.
    /// </summary>
    public static readonly BoardTheme Instance = new BoardTheme();
  }
}
