/*
 * Dialog that edits new-game settings held by a GameParametersPresenter. The constructor fills
 * both choice lists from the presenter and sets the track-bar ranges. It then gives BindingHelper
 * maps from controls to presenter property names, in three groups. The first group binds plain
 * values. The second binds two time labels whose values pass through TimeSpanToStringConverter.
 * The third binds the Visible state of two panels and the color group. A menu bar carries OK and
 * Cancel commands, and localized texts are applied when the form loads.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace App.Theming
{
    /// <summary>
    /// Dialog form to configure the parameters used by the game control
    /// </summary>
    internal class GameParametersForm : App.Base.DialogFormBase
    {
        /// <summary>
        /// Source of every bound value and choice list; the public constructor sets it, and the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected App.Presentation.GameParametersPresenter _presenter;
        private System.ComponentModel.IContainer components;
        protected App.Controls.ButtonControl okButton;
        protected App.Controls.TrackBarControl tbDifficultyLevel;
        /// <summary>
        /// Holds the difficulty track bar and its labels; it has the same top offset as pBlitzTime,
        /// and the presenter flags bound to each panel's Visible decide which one shows.
        /// </summary>
        protected App.Controls.ImagePanel pEngineParams;
        protected App.Controls.AlignedLabel lblComputerLevelValue;
        protected App.Controls.AlignedLabel lblComputerLevel;
        protected App.Controls.AlignedLabel lblChoosedesireddifficultylevel;
        protected App.Controls.ButtonControl btCancel;
        protected App.Controls.ChoiceComboBox cbOpponentType;
        protected App.Controls.ChoiceComboBox cbTimeControl;
        protected App.Controls.ImagePanel pBlitzTime;
        protected App.Controls.AlignedLabel lblChooseDesiredBlitz;
        protected App.Controls.AlignedLabel lblBlitzTime;
        protected App.Controls.AlignedLabel lblBlitzTimeValue;
        protected App.Controls.TrackBarControl tbBlitzTime;
        protected App.Controls.AlignedLabel lblTimePerMove;
        protected App.Controls.AlignedLabel lblTimePerMoveValue;
        /// <summary>
        /// Radio group whose value is bound to HumanColor and whose visibility follows
        /// IsOpponentComputer.
        /// </summary>
        protected App.Controls.RadioGroupPanel gpColor;
        protected App.Controls.SelectRadioButton rbBlack;
        protected App.Controls.SelectRadioButton rbWhite;
        protected App.Controls.AlignedLabel lblSelectThePieces;
        protected App.Controls.Divider line6;
        protected App.Controls.Divider line7;

        protected GameParametersForm()
        {
         
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of GameParametersForm.
        /// </summary>
        public GameParametersForm(App.Presentation.GameParametersPresenter presenter)
        {
            
            // Calls InitializeComponent itself instead of chaining to the parameterless
            // constructor; every control field is null until this runs, so all the setup below
            // depends on it.
            this.InitializeComponent();
            
            _presenter = presenter;
            // Each choice item is read through its Key and Value members: Value is what the list
            // displays and Key is the selected value.
            this.cbOpponentType.ValueMember = this.cbTimeControl.ValueMember = "Key";
            this.cbOpponentType.DisplayMember = this.cbTimeControl.DisplayMember = "Value";
            this.cbOpponentType.DataSource = _presenter.OpponentTypeChoices;
            this.cbTimeControl.DataSource = _presenter.TimeControlChoices;
            this.rbWhite.Payload = App.Clock.PlayerColor.Black;
            this.rbBlack.Payload = App.Clock.PlayerColor.White;
            // Both sliders start at zero and end at the presenter's maximum constants, so every
            // slider position is within the presenter's range.
            this.tbDifficultyLevel.Minimum = 0;
            this.tbDifficultyLevel.Maximum = App.Presentation.GameParametersPresenter.MaxComputerLevel;
            this.tbBlitzTime.Minimum = 0;
            this.tbBlitzTime.Maximum = App.Presentation.GameParametersPresenter.MaxBlitzIndex;
            // Each control is paired with the name of the presenter property it is bound to.
            App.Controls.BindingHelper.BindValues(_presenter, new Dictionary<object, string>
                              {
                                  {cbOpponentType, "OpponentType"},
                                  {cbTimeControl, "TimeControl"},
                                  {gpColor, "HumanColor"},
                                  {tbDifficultyLevel,"ComputerLevel"},
                                  {lblComputerLevelValue,"ComputerLevelName"},
                                  {tbBlitzTime,"BlitzTimeIndex"}
                              });
            // These two labels are bound the same way, but each value passes through
            // TimeSpanToStringConverter before it is shown.
            App.Controls.BindingHelper.BindValues(_presenter, new Dictionary<object, string>
                              {
                                  {lblTimePerMoveValue,"ComputerLevelTimePerMove"},
                                  {lblBlitzTimeValue,"BlitzTime"}
                              }, new App.Base.ValueBinding(new App.Base.ValueTransform(TimeSpanToStringConverter), null));
            // Here the Visible property is bound instead of the value, so the panels and the color
            // group show and hide with presenter flags.
            App.Controls.BindingHelper.BindProperty("Visible", _presenter, new Dictionary<object, string>
                                          {
                                              {pEngineParams, "IsComputerLevelSelectable"},
                                              {pBlitzTime, "IsBlitz"},
                                              {gpColor, "IsOpponentComputer"}
                                          });
            Menu = new App.Controls.MenuBar(new App.Controls.MenuCommand[]
                    {
                    new App.Controls.MenuCommand(StringResources.GameParametersOk, CreateOkCommand()),
                    new App.Controls.MenuCommand(StringResources.GameParametersCancel, CreateCancelCommand())
                    });
        }
        /// <summary>
        /// Turns a TimeSpan into words and skips any unit that is zero; 1 h 30 min 15.5 s gives "1
        /// hours 30 mins 15.5 secs" with the localized unit words, and a zero span gives an empty
        /// string. Any other value uses its own ToString, so a null value throws here.
        /// </summary>
        private static object TimeSpanToStringConverter(object v)
        {
            if (v is System.TimeSpan)
            {
                //dias horas e minutos
                System.TimeSpan span = (System.TimeSpan)v;
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                if (span.Days != 0)
                {
                    stringBuilder.Append(span.Days).Append(" ").Append(StringResources.GameParametersDay).Append(" ");
                }
                if (span.Hours != 0)
                {
                    stringBuilder.Append(span.Hours).Append(" ").Append(StringResources.GameParametersHours).Append(" ");
                }
                if (span.Minutes != 0)
                {
                    stringBuilder.Append(span.Minutes).Append(" ").Append(StringResources.GameParametersMins).Append(" ");
                }
                // Seconds are TotalSeconds minus the whole days, hours and minutes, so any
                // fraction of a second is kept: 5415.5 - 3600 - 1800 = 15.5.
                double seconds = span.TotalSeconds - span.Days * 24 * 60 * 60 - span.Hours * 60 * 60 - span.Minutes * 60;
                if (seconds != 0)
                {
                    stringBuilder.Append(seconds).Append(" ").Append(StringResources.GameParametersSecs);
                }

                return stringBuilder.ToString();
            } 
            return v.ToString();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base loading, when all controls exist, so every named control can receive
            // its text.
            this.ApplyResources();
        }

        public void ApplyResources()
        {
            // The layouts derived from this form have names of their own and take its texts.
            App.Controls.ControlRegistry.ApplyResources(this, "GameParametersForm", StringResources.ResourceManager);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only designer-held components are released here; the base class handles the
                // rest.
                if (this.components != null) this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout while the track bars' initialization and each panel's layout are
        /// suspended, then resumes them all at the end. pEngineParams and pBlitzTime both sit 95
        /// pixels from the top, so their bound visibility decides which of them shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new App.Controls.ButtonControl();
            this.tbDifficultyLevel = new App.Controls.TrackBarControl();
            this.pEngineParams = new App.Controls.ImagePanel();
            this.lblChoosedesireddifficultylevel = new App.Controls.AlignedLabel();
            this.lblComputerLevelValue = new App.Controls.AlignedLabel();
            this.lblTimePerMove = new App.Controls.AlignedLabel();
            this.lblTimePerMoveValue = new App.Controls.AlignedLabel();
            this.lblComputerLevel = new App.Controls.AlignedLabel();
            this.btCancel = new App.Controls.ButtonControl();
            this.cbOpponentType = new App.Controls.ChoiceComboBox();
            this.cbTimeControl = new App.Controls.ChoiceComboBox();
            this.pBlitzTime = new App.Controls.ImagePanel();
            this.lblChooseDesiredBlitz = new App.Controls.AlignedLabel();
            this.lblBlitzTime = new App.Controls.AlignedLabel();
            this.lblBlitzTimeValue = new App.Controls.AlignedLabel();
            this.tbBlitzTime = new App.Controls.TrackBarControl();
            this.gpColor = new App.Controls.RadioGroupPanel();
            this.line7 = new App.Controls.Divider();
            this.rbBlack = new App.Controls.SelectRadioButton();
            this.rbWhite = new App.Controls.SelectRadioButton();
            this.lblSelectThePieces = new App.Controls.AlignedLabel();
            this.line6 = new App.Controls.Divider();
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).BeginInit();
            this.pEngineParams.SuspendLayout();
            this.pBlitzTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).BeginInit();
            this.gpColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(37, 211);
            this.okButton.Name = "btOk";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.DefaultButton = true;
            // 
            // tbDifficultyLevel
            // 
            this.tbDifficultyLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbDifficultyLevel.LargeChange = 1;
            this.tbDifficultyLevel.Location = new System.Drawing.Point(2, 22);
            this.tbDifficultyLevel.Name = "tbDifficultyLevel";
            this.tbDifficultyLevel.Size = new System.Drawing.Size(227, 45);
            this.tbDifficultyLevel.TabIndex = 3;
            // 
            // pEngineParams
            //
            this.pEngineParams.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pEngineParams.BackgroundImage = null;
            this.pEngineParams.Controls.Add(this.lblChoosedesireddifficultylevel);
            this.pEngineParams.Controls.Add(this.lblComputerLevelValue);
            this.pEngineParams.Controls.Add(this.lblTimePerMove);
            this.pEngineParams.Controls.Add(this.lblTimePerMoveValue);
            this.pEngineParams.Controls.Add(this.lblComputerLevel);
            this.pEngineParams.Controls.Add(this.tbDifficultyLevel);
            this.pEngineParams.Location = new System.Drawing.Point(5, 95);
            this.pEngineParams.Name = "pEngineParams";
            this.pEngineParams.Size = new System.Drawing.Size(231, 110);
            this.pEngineParams.TabIndex = 3;
            // 
            // lblChoosedesireddifficultylevel
            //
            this.lblChoosedesireddifficultylevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblChoosedesireddifficultylevel.Location = new System.Drawing.Point(2, 7);
            this.lblChoosedesireddifficultylevel.Name = "lblChoosedesireddifficultylevel";
            this.lblChoosedesireddifficultylevel.Size = new System.Drawing.Size(227, 13);
            this.lblChoosedesireddifficultylevel.TabIndex = 0;
            this.lblChoosedesireddifficultylevel.Text = "Choose the desired difficulty level";
            this.lblChoosedesireddifficultylevel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblComputerLevelValue
            // 
            this.lblComputerLevelValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblComputerLevelValue.Location = new System.Drawing.Point(98, 69);
            this.lblComputerLevelValue.Name = "lblComputerLevelValue";
            this.lblComputerLevelValue.Size = new System.Drawing.Size(131, 14);
            this.lblComputerLevelValue.TabIndex = 5;
            this.lblComputerLevelValue.Text = "Master";
            this.lblComputerLevelValue.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // lblTimePerMove
            //
            this.lblTimePerMove.Location = new System.Drawing.Point(5, 88);
            this.lblTimePerMove.Name = "lblTimePerMove";
            this.lblTimePerMove.Size = new System.Drawing.Size(87, 13);
            this.lblTimePerMove.TabIndex = 6;
            this.lblTimePerMove.Text = "Time per move : ";
            // 
            // lblTimePerMoveValue
            //
            this.lblTimePerMoveValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimePerMoveValue.Location = new System.Drawing.Point(98, 88);
            this.lblTimePerMoveValue.Name = "lblTimePerMoveValue";
            this.lblTimePerMoveValue.Size = new System.Drawing.Size(131, 14);
            this.lblTimePerMoveValue.TabIndex = 7;
            this.lblTimePerMoveValue.Text = "1 min 30 sec";
            this.lblTimePerMoveValue.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // lblComputerLevel
            // 
            this.lblComputerLevel.Location = new System.Drawing.Point(5, 69);
            this.lblComputerLevel.Name = "lblComputerLevel";
            this.lblComputerLevel.Size = new System.Drawing.Size(87, 14);
            this.lblComputerLevel.TabIndex = 4;
            this.lblComputerLevel.Text = "Computer level : ";
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(130, 211);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Cancel";
            this.btCancel.DefaultButton = true;
            // 
            // cbOpponentType
            // 
            this.cbOpponentType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbOpponentType.Location = new System.Drawing.Point(14, 3);
            this.cbOpponentType.Name = "cbOpponentType";
            this.cbOpponentType.Size = new System.Drawing.Size(212, 21);
            this.cbOpponentType.TabIndex = 0;
            // 
            // cbTimeControl
            // 
            this.cbTimeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbTimeControl.Location = new System.Drawing.Point(14, 27);
            this.cbTimeControl.Name = "cbTimeControl";
            this.cbTimeControl.Size = new System.Drawing.Size(212, 21);
            this.cbTimeControl.TabIndex = 1;
            // 
            // pBlitzTime
            // 
            this.pBlitzTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pBlitzTime.BackgroundImage = null;
            this.pBlitzTime.Controls.Add(this.lblChooseDesiredBlitz);
            this.pBlitzTime.Controls.Add(this.lblBlitzTime);
            this.pBlitzTime.Controls.Add(this.lblBlitzTimeValue);
            this.pBlitzTime.Controls.Add(this.tbBlitzTime);
            this.pBlitzTime.Location = new System.Drawing.Point(2, 95);
            this.pBlitzTime.Name = "pBlitzTime";
            this.pBlitzTime.Size = new System.Drawing.Size(235, 113);
            this.pBlitzTime.TabIndex = 0;
            // 
            // lblChooseDesiredBlitz
            // 
            this.lblChooseDesiredBlitz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblChooseDesiredBlitz.Location = new System.Drawing.Point(2, 7);
            this.lblChooseDesiredBlitz.Name = "lblChooseDesiredBlitz";
            this.lblChooseDesiredBlitz.Size = new System.Drawing.Size(231, 13);
            this.lblChooseDesiredBlitz.TabIndex = 0;
            this.lblChooseDesiredBlitz.Text = "Choose the desired blitz time";
            this.lblChooseDesiredBlitz.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblBlitzTime
            //
            this.lblBlitzTime.Location = new System.Drawing.Point(5, 70);
            this.lblBlitzTime.Name = "lblBlitzTime";
            this.lblBlitzTime.Size = new System.Drawing.Size(103, 13);
            this.lblBlitzTime.TabIndex = 6;
            this.lblBlitzTime.Text = "Blitz time  : ";
            // 
            // lblBlitzTimeValue
            // 
            this.lblBlitzTimeValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBlitzTimeValue.Location = new System.Drawing.Point(114, 70);
            this.lblBlitzTimeValue.Name = "lblBlitzTimeValue";
            this.lblBlitzTimeValue.Size = new System.Drawing.Size(119, 14);
            this.lblBlitzTimeValue.TabIndex = 2;
            this.lblBlitzTimeValue.Text = "1 hour 30 min";
            this.lblBlitzTimeValue.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // tbBlitzTime
            // 
            this.tbBlitzTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbBlitzTime.LargeChange = 1;
            this.tbBlitzTime.Location = new System.Drawing.Point(2, 22);
            this.tbBlitzTime.Name = "tbBlitzTime";

            this.tbBlitzTime.Size = new System.Drawing.Size(231, 45);
            this.tbBlitzTime.TabIndex = 1;
            // 
            // gpColor
            // 
            this.gpColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.gpColor.BackgroundImage = null;
            this.gpColor.Controls.Add(this.line7);
            this.gpColor.Controls.Add(this.rbBlack);
            this.gpColor.Controls.Add(this.rbWhite);
            this.gpColor.Controls.Add(this.lblSelectThePieces);
            this.gpColor.Location = new System.Drawing.Point(3, 51);
            this.gpColor.Name = "gpColor";
            this.gpColor.Size = new System.Drawing.Size(233, 44);
            this.gpColor.TabIndex = 2;
            // 
            // line7
            //
            this.line7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.line7.Location = new System.Drawing.Point(0, 41);
            this.line7.Name = "line7";
            this.line7.Size = new System.Drawing.Size(232, 1);
            this.line7.TabIndex = 8;
            // 
            // rbBlack
            // 
            this.rbBlack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbBlack.Payload = null;
            this.rbBlack.IsSelected = false;
            this.rbBlack.Location = new System.Drawing.Point(127, 22);
            this.rbBlack.Name = "rbBlack";
            this.rbBlack.Size = new System.Drawing.Size(96, 17);
            this.rbBlack.TabIndex = 2;
            this.rbBlack.TabStop = true;
            this.rbBlack.Text = "Black pieces";
            this.rbBlack.IsEmphasized = true;
            // 
            // rbWhite
            // 
            this.rbWhite.Payload = null;
            this.rbWhite.IsSelected = false;
            this.rbWhite.Location = new System.Drawing.Point(10, 21);
            this.rbWhite.Name = "rbWhite";
            this.rbWhite.Size = new System.Drawing.Size(104, 18);
            this.rbWhite.TabIndex = 1;
            this.rbWhite.TabStop = true;
            this.rbWhite.Text = "White pieces";
            this.rbWhite.IsEmphasized = true;
            // 
            // lblSelectThePieces
            // 
            this.lblSelectThePieces.Location = new System.Drawing.Point(2, 4);
            this.lblSelectThePieces.Name = "lblSelectThePieces";
            this.lblSelectThePieces.Size = new System.Drawing.Size(226, 15);
            this.lblSelectThePieces.TabIndex = 0;
            this.lblSelectThePieces.Text = "Select the pieces you\'d like to play";
            this.lblSelectThePieces.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // line6
            // 
            this.line6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.line6.Location = new System.Drawing.Point(4, 52);
            this.line6.Name = "line6";
            this.line6.Size = new System.Drawing.Size(232, 1);
            this.line6.TabIndex = 13;
            // 
            // GameParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 237);
            this.Controls.Add(this.line6);
            this.Controls.Add(this.gpColor);
            this.Controls.Add(this.cbTimeControl);
            this.Controls.Add(this.cbOpponentType);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.pEngineParams);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pBlitzTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Title = "GameParametersForm";
            this.Name = "GameParametersForm";
            this.Text = "New game";
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).EndInit();
            this.pEngineParams.ResumeLayout(false);
            this.pEngineParams.CompleteLayout();
            this.pBlitzTime.ResumeLayout(false);
            this.pBlitzTime.CompleteLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).EndInit();
            this.gpColor.ResumeLayout(false);
            this.ResumeLayout(false);
        }

#pragma warning restore 1591
    }
}
