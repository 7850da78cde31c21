/*
 * Builds the game screen: a board view, a column of image buttons with two player panels (clock
 * plus last-move or to-move text), and a status strip, all wired to a BoardPresenter passed in at
 * construction. The constructor creates the child controls, hands the board and platform services
 * to the presenter, then binds label texts, visibility, fonts, colours and button commands to
 * presenter properties. Later presenter notifications swap the two player panels, and theme calls
 * restyle backgrounds and button images.
 */
using App.Presentation;
using App.Base;
using App.Controls;
using App.Controls._5a;

namespace App.Theming {
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Collections.Generic;
	
	/// <summary>
	/// Summary description for GameControl.
	/// </summary>
	internal class GameControl : System.Windows.Forms.UserControl, IThemeApplier, IPresenterHost
	{
		/// <summary>
		/// Null when the protected constructor is used; Dispose checks for that before unhooking.
		/// </summary>
		private BoardPresenter _presenter;
		// Custom fields
		private MenuBar _menu;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private BoardView winboard;
        private TextLabel lblBlackTime;
        private TextLabel lblGameStatus;
        private ImageButton btUndo;
        private ImageButton btNew;
        private ImageButton btHint;
        private ImagePanel statusPanel;
        private ImagePanel blackPanel;
        private ImagePanel whitePanel;
        private TextLabel lblWhiteTime;
        private ImagePanel buttonPanel;
        private ImageButton btSave;
        private TextLabel lblBlackLastMove;
        private TextLabel lblBlackToMove;
        private TextLabel lblWhiteLastMove;
        private TextLabel lblWhiteToMove;
		
		/// <summary>
		/// Builds only the child controls, with no presenter, bindings or menu, so ViewCommands
		/// returns null.
		/// </summary>
		protected GameControl()
			: base()
		{
			InitializeComponent();
		}

		public GameControl(BoardPresenter presenter)
		{
			InitializeComponent();
			_presenter = presenter; 

			// One instance is passed for both dialog parameters of Attach below.
			FileDialogService fileDialogs = new FileDialogService();
			// These fonts must be set before the Font binding further down, which is given
			// lblWhiteTime's font as it stands at that point.
			lblBlackTime.Font = lblWhiteTime.Font = lblBlackLastMove.Font = lblWhiteLastMove.Font = new Font(FontFamily.GenericSansSerif, 6, FontStyle.Regular);
			lblBlackToMove.Font = lblWhiteToMove.Font = new Font(FontFamily.GenericSansSerif, 4.5f, FontStyle.Regular);
			lblGameStatus.Font = new Font(FontFamily.GenericSansSerif, 5, FontStyle.Bold);
			
			_presenter.Attach(
				winboard, 
				MessageBoxService.Instance, 
				fileDialogs, 
				fileDialogs,
				new FileStreamSource("lastgame"), 
				new FileStreamSource("settings"),
				new DispatcherAdapter(this));

            // Both last-move labels show the same LastMove value; the Visible bindings below
            // decide which one appears.
            BindingHelper.BindValues(_presenter, new Dictionary<object, string>()
            {
                {lblWhiteTime, "WhiteTimer"},
                {lblBlackTime, "BlackTimer"},
                {lblWhiteLastMove, "LastMove"},
                {lblBlackLastMove, "LastMove"},
                {lblGameStatus, "GameStatus"}
            }, new StatusConverter());

            // Each panel's last-move and to-move labels sit at the same spot (0,10) and are bound
            // to opposite sides. While white moves, lblWhiteToMove and lblBlackLastMove show;
            // while black moves, lblBlackToMove and lblWhiteLastMove show.
            BindingHelper.BindProperty("Visible", _presenter, new Dictionary<object, string>()
            {
                {lblWhiteToMove, "IsWhiteMoving"},
                {lblBlackLastMove, "IsWhiteMoving"},
                {lblBlackToMove, "IsBlackMoving"},
                {lblWhiteLastMove, "IsBlackMoving"}
            });

            BindingHelper.BindProperty("Font", _presenter, new Dictionary<object, string>()
            {
                {lblWhiteTime, "IsWhiteMoving"},
                {lblBlackTime, "IsBlackMoving"}
            },
                                          new FontValue(lblWhiteTime.Font));

            BindingHelper.BindProperty("ForeColor", _presenter, new Dictionary<object, string>()
            {
                {lblWhiteTime, "WhiteTimerState"},
                {lblBlackTime, "BlackTimerState"}
            },
			new ValueBinding(new ValueTransform(NetworkGameControl.TimerStateToColor), null));

			BindingHelper.BindCommand(new Dictionary<IExecutableCommand, System.Windows.Input.IRelayCommand>()
            {
                {btUndo, _presenter.UndoCommand},
                {btHint, _presenter.RequestHintCommand},
                {btNew, _presenter.NewGameCommand},
                {btSave, _presenter.SaveGameCommand}
			});
			
			// Custom initializations
			_menu = NetworkGameControl.CreateMenu(_presenter);
			// Subscribed after all bindings are set; Dispose removes this handler so the presenter
			// does not keep a reference to a disposed control.
			_presenter.PropertyChanged += OnPresenterPropertyChanged;
			ApplyResources();
		}

		public void ApplyResources()
		{
			// Sets the child controls' texts from the string resources under this key. The
			// constructor already calls this, so calling it again only sets the texts again.
			ControlRegistry.ApplyResourcesToControls("GameControl", Controls, StringResources.ResourceManager);
		}

		/// <summary>
		/// Each IsRotated or IsBlackInBottom notification swaps the two player panels, so their
		/// positions flip once per notification. For example, black at (7,3) anchored Top|Right and
		/// white at (7,151) anchored Bottom|Right trade places. The anchors move with them so each
		/// panel stays pinned to its new edge when resized.
		/// </summary>
		void OnPresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsRotated" || e.PropertyName == "IsBlackInBottom")
			{
				Point tmpP = blackPanel.Location;
				AnchorStyles tmpA = blackPanel.Anchor;
				blackPanel.Location = whitePanel.Location;
				blackPanel.Anchor = whitePanel.Anchor;
				whitePanel.Location = tmpP;
				whitePanel.Anchor = tmpA;
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if (_presenter != null)
				{
					_presenter.PropertyChanged -= OnPresenterPropertyChanged;
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblBlackTime = new TextLabel();
            this.lblGameStatus = new TextLabel();
            this.btUndo = new ImageButton();
            this.btNew = new ImageButton();
            this.btHint = new ImageButton();
            this.statusPanel = new ImagePanel();
            this.blackPanel = new ImagePanel();
            this.lblBlackLastMove = new TextLabel();
            this.lblBlackToMove = new TextLabel();
            this.whitePanel = new ImagePanel();
            this.lblWhiteLastMove = new TextLabel();
            this.lblWhiteToMove = new TextLabel();
            this.lblWhiteTime = new TextLabel();
            this.buttonPanel = new ImagePanel();
            this.btSave = new ImageButton();
            this.winboard = new BoardView();
            this.statusPanel.SuspendLayout();
            this.blackPanel.SuspendLayout();
            this.whitePanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblBlackTime
            // 
            this.lblBlackTime.HorizontalAlignment = StringAlignment.Center;
            this.lblBlackTime.VerticalAlignment = StringAlignment.Center;
            this.lblBlackTime.Location = new Point(0, 0);
            this.lblBlackTime.Name = "lblBlackTime";
            this.lblBlackTime.Size = new Size(50, 13);
            this.lblBlackTime.TabIndex = 2;
            this.lblBlackTime.Text = "00:00:00";
            // 
            // lblGameStatus
            // 
            this.lblGameStatus.HorizontalAlignment = StringAlignment.Center;
            this.lblGameStatus.Dock = DockStyle.Bottom;
            this.lblGameStatus.VerticalAlignment = StringAlignment.Center;
            this.lblGameStatus.Location = new Point(0, 0);
            this.lblGameStatus.Name = "lblGameStatus";
            this.lblGameStatus.Size = new Size(240, 12);
            this.lblGameStatus.TabIndex = 3;
            this.lblGameStatus.Text = "Black has won. White player is still in the home on 40 move.";
            // 
            // btUndo
            // 
            this.btUndo.Anchor = AnchorStyles.Right;
            this.btUndo.Name = "btUndo";
            this.btUndo.Location = new Point(7, 118);
            this.btUndo.DisabledImage = null;
            this.btUndo.NormalImage = null;
            this.btUndo.PressedImage = null;
            this.btUndo.Size = new Size(50, 25);
            this.btUndo.TabIndex = 6;
            this.btUndo.Text = "imageButton3";
            // 
            // btNew
            // 
            this.btNew.Anchor = AnchorStyles.Right;
            this.btNew.Name = "btNew";
            this.btNew.Location = new Point(7, 62);
            this.btNew.DisabledImage = null;
            this.btNew.NormalImage = null;
            this.btNew.PressedImage = null;
            this.btNew.Size = new Size(50, 25);
            this.btNew.TabIndex = 7;
            this.btNew.Text = "imageButton1";
            // 
            // btHint
            // 
            this.btHint.Anchor = AnchorStyles.Right;
            this.btHint.Name = "btHint";
            this.btHint.Location = new Point(7, 90);
            this.btHint.DisabledImage = null;
            this.btHint.NormalImage = null;
            this.btHint.PressedImage = null;
            this.btHint.Size = new Size(50, 25);
            this.btHint.TabIndex = 8;
            this.btHint.Text = "imageButton2";
            // 
            // statusPanel
            // 
            this.statusPanel.BackgroundImage = null;
            this.statusPanel.Controls.Add(this.lblGameStatus);
            this.statusPanel.Dock = DockStyle.Bottom;
            this.statusPanel.Location = new Point(0, 176);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new Size(240, 12);
            this.statusPanel.TabIndex = 9;
            // 
            // blackPanel
            // 
            this.blackPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.blackPanel.BackgroundImage = null;
            this.blackPanel.Controls.Add(this.lblBlackTime);
            this.blackPanel.Controls.Add(this.lblBlackLastMove);
            this.blackPanel.Controls.Add(this.lblBlackToMove);
            this.blackPanel.Location = new Point(7, 3);
            this.blackPanel.Name = "blackPanel";
            this.blackPanel.Size = new Size(50, 24);
            this.blackPanel.TabIndex = 10;
            // 
            // lblBlackLastMove
            // 
            this.lblBlackLastMove.HorizontalAlignment = StringAlignment.Center;
            this.lblBlackLastMove.VerticalAlignment = StringAlignment.Center;
            this.lblBlackLastMove.Location = new Point(0, 10);
            this.lblBlackLastMove.Name = "lblBlackLastMove";
            this.lblBlackLastMove.Size = new Size(50, 13);
            this.lblBlackLastMove.TabIndex = 4;
            this.lblBlackLastMove.Text = "e5";
            // 
            // lblBlackToMove
            // 
            this.lblBlackToMove.HorizontalAlignment = StringAlignment.Center;
            this.lblBlackToMove.VerticalAlignment = StringAlignment.Center;
            this.lblBlackToMove.Location = new Point(0, 10);
            this.lblBlackToMove.Name = "lblBlackToMove";
            this.lblBlackToMove.Size = new Size(50, 13);
            this.lblBlackToMove.TabIndex = 3;
            this.lblBlackToMove.Text = "Black to move...";
            // 
            // whitePanel
            // 
            this.whitePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.whitePanel.BackgroundImage = null;
            this.whitePanel.Controls.Add(this.lblWhiteTime);
            this.whitePanel.Controls.Add(this.lblWhiteLastMove);
            this.whitePanel.Controls.Add(this.lblWhiteToMove);
            this.whitePanel.Location = new Point(7, 151);
            this.whitePanel.Name = "whitePanel";
            this.whitePanel.Size = new Size(50, 24);
            this.whitePanel.TabIndex = 11;
            // 
            // lblWhiteLastMove
            // 
            this.lblWhiteLastMove.HorizontalAlignment = StringAlignment.Center;
            this.lblWhiteLastMove.VerticalAlignment = StringAlignment.Center;
            this.lblWhiteLastMove.Location = new Point(0, 10);
            this.lblWhiteLastMove.Name = "lblWhiteLastMove";
            this.lblWhiteLastMove.Size = new Size(50, 13);
            this.lblWhiteLastMove.TabIndex = 4;
            this.lblWhiteLastMove.Text = "e2";
            // 
            // lblWhiteToMove
            // 
            this.lblWhiteToMove.HorizontalAlignment = StringAlignment.Center;
            this.lblWhiteToMove.VerticalAlignment = StringAlignment.Center;
            this.lblWhiteToMove.Location = new Point(0, 10);
            this.lblWhiteToMove.Name = "lblWhiteToMove";
            this.lblWhiteToMove.Size = new Size(50, 13);
            this.lblWhiteToMove.TabIndex = 3;
            this.lblWhiteToMove.Text = "White to move...";
            // 
            // lblWhiteTime
            // 
            this.lblWhiteTime.HorizontalAlignment = StringAlignment.Center;
            this.lblWhiteTime.VerticalAlignment = StringAlignment.Center;
            this.lblWhiteTime.Location = new Point(0, 0);
            this.lblWhiteTime.Name = "lblWhiteTime";
            this.lblWhiteTime.Size = new Size(50, 13);
            this.lblWhiteTime.TabIndex = 2;
            this.lblWhiteTime.Text = "00:00:00";
            // 
            // buttonPanel
            // 
            this.buttonPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonPanel.BackgroundImage = null;
            this.buttonPanel.Controls.Add(this.btSave);
            this.buttonPanel.Controls.Add(this.whitePanel);
            this.buttonPanel.Controls.Add(this.btNew);
            this.buttonPanel.Controls.Add(this.blackPanel);
            this.buttonPanel.Controls.Add(this.btUndo);
            this.buttonPanel.Controls.Add(this.btHint);
            this.buttonPanel.Location = new Point(176, 0);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new Size(64, 176);
            this.buttonPanel.TabIndex = 12;
            // 
            // btSave
            // 
            this.btSave.Anchor = AnchorStyles.Right;
            this.btSave.Name = "btSave";
            this.btSave.Location = new Point(7, 34);
            this.btSave.DisabledImage = null;
            this.btSave.NormalImage = null;
            this.btSave.PressedImage = null;
            this.btSave.Size = new Size(50, 25);
            this.btSave.TabIndex = 9;
            this.btSave.Text = "imageButton3";
            // 
            // winboard
            // 
            this.winboard.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.winboard.ShowPossibleMoves = true;
            this.winboard.ShowCoordinateLabels = true;
            this.winboard.IsInteractive = true;
            this.winboard.ShowSquareNumbers = false;
            this.winboard.IsFlipped = false;
            this.winboard.PlaySounds = true;
            this.winboard.Location = new Point(0, 0);
            this.winboard.Name = "winboard";
            this.winboard.Size = new Size(176, 176);
            this.winboard.Caption = "";
            this.winboard.TabIndex = 0;
            // 
            // GameControl1x1
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.winboard);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.statusPanel);
            this.Name = "GameControl1x1";
            this.Size = new Size(240, 188);
            this.statusPanel.ResumeLayout(false);
            this.blackPanel.ResumeLayout(false);
            this.whitePanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        #region IThemeApplier Members

        public void ApplyTheme(IBoardTheme theme)
        {
            UpdateTheme(theme);
        }

        public void PreviewTheme(IBoardTheme theme)
        {
            UpdateTheme(theme);
        }

        private void UpdateTheme(IBoardTheme theme)
        {
            // btSave's BackColor is not part of this chain.
            BackColor = winboard.BackColor = btHint.BackColor = btNew.BackColor = btUndo.BackColor = theme.BackgroundColor;
            btHint.NormalImage = theme.HintButtonImage;
            btHint.PressedImage = theme.HintButtonPressedImage;
            btHint.DisabledImage = theme.HintButtonDisabledImage;
            btNew.NormalImage = theme.NewGameButtonImage;
            btNew.PressedImage = theme.NewGameButtonPressedImage;
            btUndo.NormalImage = theme.UndoButtonImage;
            btUndo.PressedImage = theme.UndoButtonPressedImage;
            btUndo.DisabledImage = theme.UndoButtonDisabledImage;
            btSave.NormalImage = theme.SaveButtonImage;
            btSave.PressedImage = theme.SaveButtonPressedImage;
            blackPanel.BackgroundImage = whitePanel.BackgroundImage = theme.PanelImage;
            buttonPanel.BackgroundImage = statusPanel.BackgroundImage = theme.LightSquareImage;
        }
        #endregion

        /// <summary>
        /// The menu built from the presenter in the public constructor.
        /// </summary>
        public MenuBar ViewCommands
        {
            get { return _menu; }
        }
    }
}
