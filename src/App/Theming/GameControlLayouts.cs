using System.Drawing;
using System.Windows.Forms;
using App.Presentation;

namespace App.Theming
{
    /// <summary>
    /// Builds the game control GameForm hosts for a presenter.
    /// </summary>
    internal delegate IPresenterHost PresenterFactory(BoardPresenter presenter);

    /// <summary>
    /// Portrait layout of GameControl (screen width to usable height about 0.9): the board on top,
    /// below it the two clocks in one row and the four buttons in the next. The controls are the
    /// base's, found by name, and keep their anchors' behaviour on any taller screen.
    /// </summary>
    internal partial class NetworkGameControl : GameControl
    {
        public NetworkGameControl(BoardPresenter presenter)
            : base(presenter)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The colour of a clock: red while its side's timer state is set, the plain text colour
        /// otherwise.
        /// </summary>
        public static object TimerStateToColor(object state)
        {
            return (bool)state ? Color.Red : SystemColors.ControlText;
        }

        private void InitializeComponent()
        {
            Control buttonPanel = Controls["buttonPanel"];
            this.SuspendLayout();
            buttonPanel.SuspendLayout();
            this.Size = new Size(240, 268);
            Controls["winboard"].Size = new Size(240, 198);
            buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buttonPanel.Bounds = new Rectangle(0, 198, 240, 58);
            Place(buttonPanel, "blackPanel", 7, 3, AnchorStyles.Top | AnchorStyles.Left);
            Place(buttonPanel, "whitePanel", 183, 3, AnchorStyles.Top | AnchorStyles.Right);
            Place(buttonPanel, "btSave", 7, 30, AnchorStyles.Top | AnchorStyles.Left);
            Place(buttonPanel, "btNew", 65, 30, AnchorStyles.Top);
            Place(buttonPanel, "btHint", 125, 30, AnchorStyles.Top);
            Place(buttonPanel, "btUndo", 183, 30, AnchorStyles.Top | AnchorStyles.Right);
            buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private static void Place(Control panel, string name, int x, int y, AnchorStyles anchor)
        {
            Control control = panel.Controls[name];
            control.Location = new Point(x, y);
            control.Anchor = anchor;
        }
    }

    /// <summary>
    /// Layout for screens of width to usable height about 0.78: the portrait layout.
    /// </summary>
    internal class HumanGameControl : NetworkGameControl
    {
        public HumanGameControl(BoardPresenter presenter)
            : base(presenter)
        {
        }
    }

    /// <summary>
    /// Layout for screens of width to usable height about 0.69: the portrait layout.
    /// </summary>
    internal class ReplayGameControl : NetworkGameControl
    {
        public ReplayGameControl(BoardPresenter presenter)
            : base(presenter)
        {
        }
    }
}
