/*
 * Provides compact "1x1" and multi-game layouts of the game-parameters dialog. Each subclass runs
 * its own layout method on controls the base form already holds, moving and resizing them. The 1x1
 * variants then walk the whole control tree and give matching controls a 7-point sans-serif font.
 * The multi-game form adds a rules combo box, filled from the presenter's choices and bound to its
 * RulesType value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Presentation;

namespace App.Theming
{
    class GameParametersForm1x1 : GameParametersForm
    {
        protected GameParametersForm1x1()
        {
            this.InitializeComponent();
        }

        public GameParametersForm1x1(GameParametersPresenter presenter)
            : base(presenter)
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the font pass reaches every control the
            // layout placed, including nested ones.
            ApplyFontToControls(base.Controls);
        }

        public static void ApplyFontToControls(Control.ControlCollection controls)
        {
            // Every matched control shares this one Font instance.
            Font smallFont = new Font(FontFamily.GenericSansSerif, 7, FontStyle.Regular);
            ForEachControl(controls, c =>
            {
                Type t = c.GetType();
                // The check compares exact types, so subclasses of these controls keep their font.
                if (t==typeof(ChoiceComboBox) || t==typeof(AlignedLabel) || t==typeof(SelectRadioButton))
                    c.Font = smallFont;
            });
        }

        public static void ForEachControl(Control.ControlCollection controls, Action<Control> action)
        {
            // The walk is depth-first and pre-order: the action sees a parent before its children,
            // and recursion ends at controls with no children.
            foreach (Control c in controls)
            {
                action(c);
                ForEachControl(c.Controls,action);
            }
            
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

       
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).BeginInit();
            this.pEngineParams.SuspendLayout();
            this.pBlitzTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).BeginInit();
            this.gpColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.okButton.Location = new System.Drawing.Point(30, 153);
            this.okButton.Text = "Ok";
            this.okButton.Visible = false;
            // 
            // tbDifficultyLevel
            // 
            this.tbDifficultyLevel.Size = new System.Drawing.Size(129, 45);
            // 
            // pEngineParams
            // 
            this.pEngineParams.Location = new System.Drawing.Point(2, 74);
            this.pEngineParams.Size = new System.Drawing.Size(231, 69);
            // 
            // lblComputerLevelValue
            // 
            this.lblComputerLevelValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblComputerLevelValue.Location = new System.Drawing.Point(151, 2);
            this.lblComputerLevelValue.Size = new System.Drawing.Size(76, 14);
            // 
            // lblComputerLevel
            // 
            this.lblComputerLevel.Location = new System.Drawing.Point(62, 2);
            this.lblComputerLevel.Text = "Computer level :";
            this.lblComputerLevel.Visible = false;
            // 
            // lblChoosedesireddifficultylevel
            // 
            this.lblChoosedesireddifficultylevel.Location = new System.Drawing.Point(4, 2);
            this.lblChoosedesireddifficultylevel.Size = new System.Drawing.Size(127, 13);
            this.lblChoosedesireddifficultylevel.Text = "Choose the difficulty level";
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btCancel.Location = new System.Drawing.Point(130, 153);
            this.btCancel.Visible = false;
            // 
            // cbOpponentType
            // 
            this.cbOpponentType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.cbOpponentType.Location = new System.Drawing.Point(2, 1);
            this.cbOpponentType.Size = new System.Drawing.Size(113, 21);
            // 
            // cbTimeControl
            // 
            this.cbTimeControl.Location = new System.Drawing.Point(120, 1);
            this.cbTimeControl.Size = new System.Drawing.Size(112, 21);
            // 
            // pBlitzTime
            // 
            this.pBlitzTime.Location = new System.Drawing.Point(3, 74);
            this.pBlitzTime.Size = new System.Drawing.Size(229, 69);
            // 
            // lblChooseDesiredBlitz
            // 
            this.lblChooseDesiredBlitz.Location = new System.Drawing.Point(2, 3);
            this.lblChooseDesiredBlitz.Size = new System.Drawing.Size(225, 13);
            // 
            // lblBlitzTime
            // 
            this.lblBlitzTime.Location = new System.Drawing.Point(146, 4);
            this.lblBlitzTime.Size = new System.Drawing.Size(81, 13);
            this.lblBlitzTime.Text = "Blitz time : ";
            this.lblBlitzTime.Visible = false;
            // 
            // lblBlitzTimeValue
            // 
            this.lblBlitzTimeValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblBlitzTimeValue.Location = new System.Drawing.Point(165, 26);
            this.lblBlitzTimeValue.Size = new System.Drawing.Size(61, 14);
            this.lblBlitzTimeValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbBlitzTime
            // 
            this.tbBlitzTime.Size = new System.Drawing.Size(142, 45);
            // 
            // lblTimePerMove
            // 
            this.lblTimePerMove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTimePerMove.Location = new System.Drawing.Point(151, 20);
            this.lblTimePerMove.Size = new System.Drawing.Size(78, 11);
            this.lblTimePerMove.Text = "Time per move";
            this.lblTimePerMove.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTimePerMoveValue
            // 
            this.lblTimePerMoveValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTimePerMoveValue.Location = new System.Drawing.Point(151, 35);
            this.lblTimePerMoveValue.Size = new System.Drawing.Size(77, 12);
            // 
            // gpColor
            // 
            this.gpColor.Location = new System.Drawing.Point(2, 27);
            this.gpColor.Size = new System.Drawing.Size(231, 44);
            // 
            // rbBlack
            // 
            this.rbBlack.Location = new System.Drawing.Point(115, 22);
            // 
            // rbWhite
            // 
            this.rbWhite.Location = new System.Drawing.Point(20, 21);
            // 
            // lblSelectThePieces
            // 
            this.lblSelectThePieces.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblSelectThePieces.Location = new System.Drawing.Point(2, 2);
            this.lblSelectThePieces.Size = new System.Drawing.Size(227, 15);
            // 
            // line6
            // 
            this.line6.Location = new System.Drawing.Point(3, 24);
            this.line6.Size = new System.Drawing.Size(228, 1);
            // 
            // line7
            // 
            this.line7.Location = new System.Drawing.Point(1, 41);
            this.line7.Size = new System.Drawing.Size(226, 1);
            // 
            // GameParametersForm1x1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(234, 181);
            this.Name = "GameParametersForm1x1";
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).EndInit();
            this.pEngineParams.ResumeLayout(false);
            this.pEngineParams.PerformLayout();
            this.pBlitzTime.ResumeLayout(false);
            this.pBlitzTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).EndInit();
            this.gpColor.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
       
    }

    class GameParametersMultiGameForm : GameParametersForm
    {
        private System.ComponentModel.IContainer components = null;
        protected Divider line8;
        protected ChoiceComboBox cbRules;
        protected AlignedLabel lblGame;
        public GameParametersMultiGameForm()
        {
            InitializeComponent();
        }

       
        public GameParametersMultiGameForm(GameParametersPresenter presenter)
            : base(presenter)
        {
            
            InitializeComponent();

            // Key becomes the selected value and Value the shown text, so items in
            // RulesTypeChoices need both properties.
            cbRules.ValueMember = "Key";
            cbRules.DisplayMember = "Value";
            cbRules.DataSource = _presenter.RulesTypeChoices;

            // This links cbRules to the presenter's RulesType after its list is in place.
            BindingHelper.BindValues(
                _presenter,
                new Dictionary<object, string> {
                    {cbRules, "RulesType" }
            });

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.line8 = new Divider();
            this.cbRules = new ChoiceComboBox();
            this.lblGame = new AlignedLabel();
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).BeginInit();
            this.pEngineParams.SuspendLayout();
            this.pBlitzTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).BeginInit();
            this.gpColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(36, 241);
            this.okButton.Text = "Ok";
            // 
            // tbDifficultyLevel
            // 
            this.tbDifficultyLevel.Location = new System.Drawing.Point(2, 21);
            // 
            // pEngineParams
            // 
            this.pEngineParams.Location = new System.Drawing.Point(5, 128);
            // 
            // lblComputerLevelValue
            // 
            this.lblComputerLevelValue.Location = new System.Drawing.Point(98, 68);
            // 
            // lblComputerLevel
            // 
            this.lblComputerLevel.Location = new System.Drawing.Point(5, 68);
            this.lblComputerLevel.Text = "Computer level :";
            // 
            // lblChoosedesireddifficultylevel
            // 
            this.lblChoosedesireddifficultylevel.Location = new System.Drawing.Point(2, 6);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(129, 241);

            // 
            // cbOpponentType
            // 
            this.cbOpponentType.Location = new System.Drawing.Point(14, 36);
            // 
            // cbTimeControl
            // 
            this.cbTimeControl.Location = new System.Drawing.Point(14, 60);
            // 
            // pBlitzTime
            // 
            this.pBlitzTime.Location = new System.Drawing.Point(2, 128);
            // 
            // lblChooseDesiredBlitz
            // 
            this.lblChooseDesiredBlitz.Location = new System.Drawing.Point(2, 6);
            // 
            // lblBlitzTime
            // 
            this.lblBlitzTime.Location = new System.Drawing.Point(5, 69);
            this.lblBlitzTime.Text = "Blitz time : ";
            // 
            // lblBlitzTimeValue
            // 
            this.lblBlitzTimeValue.Location = new System.Drawing.Point(114, 69);
            // 
            // tbBlitzTime
            // 
            this.tbBlitzTime.Location = new System.Drawing.Point(2, 21);
            // 
            // lblTimePerMove
            // 
            this.lblTimePerMove.Location = new System.Drawing.Point(5, 87);
            this.lblTimePerMove.Text = "Time per move :";
            // 
            // lblTimePerMoveValue
            // 
            this.lblTimePerMoveValue.Location = new System.Drawing.Point(98, 87);
            // 
            // gpColor
            // 
            this.gpColor.Location = new System.Drawing.Point(3, 84);
            // 
            // rbBlack
            // 
            this.rbBlack.Location = new System.Drawing.Point(127, 21);
            // 
            // rbWhite
            // 
            this.rbWhite.Location = new System.Drawing.Point(10, 20);
            // 
            // lblSelectThePieces
            // 
            this.lblSelectThePieces.Location = new System.Drawing.Point(2, 3);
            // 
            // line6
            // 
            this.line6.Location = new System.Drawing.Point(4, 85);
            // 
            // line7
            // 
            this.line7.Location = new System.Drawing.Point(0, 40);

            // 
            // line8
            // 
            this.line8.Location = new System.Drawing.Point(3, 30);
            this.line8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.line8.Name = "line8";
            this.line8.Size = new System.Drawing.Size(232, 1);
            this.line8.TabIndex = 16;
            // 
            // cbRules
            // 
            this.cbRules.Location = new System.Drawing.Point(57, 4);
            this.cbRules.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.cbRules.Name = "cbRules";
            this.cbRules.Size = new System.Drawing.Size(168, 21);
            this.cbRules.TabIndex = 15;
            // 
            // lblGame
            // 
            this.lblGame.Location = new System.Drawing.Point(2, 6);
            this.lblGame.Name = "lblGame";
            this.lblGame.Size = new System.Drawing.Size(53, 15);
            this.lblGame.TabIndex = 14;
            this.lblGame.Text = "Game : ";


            // 
            // GameParametersMulitGameForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.line8);
            this.Controls.Add(this.cbRules);
            this.Controls.Add(this.lblGame);
            this.Name = "GameParametersMulitGameForm";
            this.Controls.SetChildIndex(this.pEngineParams, 0);
            this.Controls.SetChildIndex(this.pBlitzTime, 0);
            this.Controls.SetChildIndex(this.btCancel, 0);
            this.Controls.SetChildIndex(this.cbOpponentType, 0);
            this.Controls.SetChildIndex(this.cbTimeControl, 0);
            this.Controls.SetChildIndex(this.gpColor, 0);
            this.Controls.SetChildIndex(this.line6, 0);
            this.Controls.SetChildIndex(this.lblGame, 0);
            this.Controls.SetChildIndex(this.cbRules, 0);
            this.Controls.SetChildIndex(this.line8, 0);
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).EndInit();
            this.pEngineParams.ResumeLayout(false);
            this.pEngineParams.PerformLayout();
            this.pBlitzTime.ResumeLayout(false);
            this.pBlitzTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).EndInit();
            this.gpColor.ResumeLayout(false);
            this.ResumeLayout(false);

        }

       
    }

    class GameParametersMultiGameForm1x1 : GameParametersMultiGameForm
    {
        protected GameParametersMultiGameForm1x1()
        {
            this.InitializeComponent();
        }
        public GameParametersMultiGameForm1x1(GameParametersPresenter presenter)
            : base(presenter)
        {
            InitializeComponent();
            // The base constructor has already built and bound the multi-game form; this layout
            // shrinks it to 234x186 before the small-font pass.
            GameParametersForm1x1.ApplyFontToControls(base.Controls);
        }
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).BeginInit();
            this.pEngineParams.SuspendLayout();
            this.pBlitzTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).BeginInit();
            this.gpColor.SuspendLayout();
            this.SuspendLayout();
            // 
            // line8
            // 
            this.line8.Location = new System.Drawing.Point(2, 24);
            this.line8.Size = new System.Drawing.Size(228, 1);
            // 
            // cbRules
            // 
            this.cbRules.Location = new System.Drawing.Point(59, 2);
            this.cbRules.Size = new System.Drawing.Size(172, 21);
            // 
            // lblGame
            // 
            this.lblGame.Location = new System.Drawing.Point(2, 5);
            this.lblGame.Size = new System.Drawing.Size(56, 15);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(36, 163);
            this.okButton.Text = "OK";
            // 
            // tbDifficultyLevel
            // 
            this.tbDifficultyLevel.Location = new System.Drawing.Point(3, 22);
            this.tbDifficultyLevel.Size = new System.Drawing.Size(141, 45);
            // 
            // pEngineParams
            // 
            this.pEngineParams.Location = new System.Drawing.Point(2, 92);
            this.pEngineParams.Size = new System.Drawing.Size(230, 69);
            // 
            // lblComputerLevelValue
            // 
            this.lblComputerLevelValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblComputerLevelValue.Location = new System.Drawing.Point(150, 2);
            this.lblComputerLevelValue.Size = new System.Drawing.Size(78, 14);
            // 
            // lblComputerLevel
            // 
            this.lblComputerLevel.Location = new System.Drawing.Point(68, 2);
            this.lblComputerLevel.Visible = false;
            // 
            // lblChoosedesireddifficultylevel
            // 
            this.lblChoosedesireddifficultylevel.Location = new System.Drawing.Point(2, 2);
            this.lblChoosedesireddifficultylevel.Size = new System.Drawing.Size(141, 15);
            this.lblChoosedesireddifficultylevel.Text = "Choose the difficulty level";
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(123, 163);
            // 
            // cbOpponentType
            // 
            this.cbOpponentType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.cbOpponentType.Location = new System.Drawing.Point(1, 28);
            this.cbOpponentType.Size = new System.Drawing.Size(113, 21);
            // 
            // cbTimeControl
            // 
            this.cbTimeControl.Location = new System.Drawing.Point(120, 28);
            this.cbTimeControl.Size = new System.Drawing.Size(113, 21);
            // 
            // pBlitzTime
            // 
            this.pBlitzTime.Location = new System.Drawing.Point(2, 92);
            this.pBlitzTime.Size = new System.Drawing.Size(230, 69);
            // 
            // lblChooseDesiredBlitz
            // 
            this.lblChooseDesiredBlitz.Location = new System.Drawing.Point(2, 1);
            this.lblChooseDesiredBlitz.Size = new System.Drawing.Size(225, 13);
            // 
            // lblBlitzTime
            // 
            this.lblBlitzTime.Location = new System.Drawing.Point(125, 2);
            this.lblBlitzTime.Visible = false;
            // 
            // lblBlitzTimeValue
            // 
            this.lblBlitzTimeValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblBlitzTimeValue.Location = new System.Drawing.Point(156, 27);
            this.lblBlitzTimeValue.Size = new System.Drawing.Size(71, 14);
            this.lblBlitzTimeValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbBlitzTime
            // 
            this.tbBlitzTime.Size = new System.Drawing.Size(147, 45);
            // 
            // lblTimePerMove
            // 
            this.lblTimePerMove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTimePerMove.Location = new System.Drawing.Point(150, 20);
            this.lblTimePerMove.Size = new System.Drawing.Size(78, 13);
            this.lblTimePerMove.Text = "Time per move";
            this.lblTimePerMove.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            // 
            // lblTimePerMoveValue
            // 
            this.lblTimePerMoveValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblTimePerMoveValue.Location = new System.Drawing.Point(150, 36);
            this.lblTimePerMoveValue.Size = new System.Drawing.Size(78, 14);
            
            // 
            // gpColor
            // 
            this.gpColor.Location = new System.Drawing.Point(1, 52);
            this.gpColor.Size = new System.Drawing.Size(231, 39);
            // 
            // rbBlack
            // 
            this.rbBlack.Location = new System.Drawing.Point(125, 18);
            // 
            // rbWhite
            // 
            this.rbWhite.Location = new System.Drawing.Point(10, 17);
            // 
            // lblSelectThePieces
            // 
            this.lblSelectThePieces.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblSelectThePieces.Location = new System.Drawing.Point(2, 2);
            this.lblSelectThePieces.Size = new System.Drawing.Size(227, 13);
            // 
            // line6
            // 
            this.line6.Location = new System.Drawing.Point(2, 50);
            this.line6.Size = new System.Drawing.Size(228, 1);
            // 
            // line7
            // 
            this.line7.Location = new System.Drawing.Point(2, 37);
            this.line7.Size = new System.Drawing.Size(228, 1);
            
            // 
            // GameParametersMulitGameForm1x1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(234, 186);
            this.Name = "GameParametersMulitGameForm1x1";
            ((System.ComponentModel.ISupportInitialize)(this.tbDifficultyLevel)).EndInit();
            this.pEngineParams.ResumeLayout(false);
            this.pEngineParams.PerformLayout();
            this.pBlitzTime.ResumeLayout(false);
            this.pBlitzTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbBlitzTime)).EndInit();
            this.gpColor.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
