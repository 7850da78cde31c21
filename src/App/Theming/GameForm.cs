/*
 * Hosts a game view inside the main window and reports window lifecycle and a clock to listeners
 * through three events. The constructor stores the presenter and theme, builds the view through
 * RecreateGameControl, then starts a timer whose ticks raise TimerTick. The view comes from a
 * factory that PresenterViewFactory.PickForAspect chooses from a static list, given the primary
 * screen's working-area size. The view's ViewCommands become the form's menu. Activated is raised
 * after loading finishes, and Deactivated is raised when a close is not cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Chess.Ui.Skin;
using App.Events;
namespace App.Theming
{
    internal class GameForm : App.Base.DialogFormBase, App.Presentation.IMainWindow, Common.Dialogs.IPresenter, IDisposable
    {
        /// <summary>
        /// Passed to every view factory, so it must be set before RecreateGameControl runs.
        /// </summary>
        private App.Presentation.BoardPresenter _presenter;
        
        private IPresenterHost _gameControl;

        private Timer _timer;

        /// <summary>
        /// Applied to each new view that implements IThemeApplier, which is why it is assigned
        /// before the first RecreateGameControl call.
        /// </summary>
        private IBoardTheme _theme;

        /// <summary>
        /// Candidate view factories, each keyed by a double; the whole list goes to PickForAspect,
        /// which returns one of these factories.
        /// </summary>
        private static List<KeyValuePair<double, PresenterFactory>> s_gameControlCreators = new List<KeyValuePair<double, PresenterFactory>>()
        {
            new KeyValuePair<double,PresenterFactory>(1.2765957446808511, p=> new GameControl(p)),
            new KeyValuePair<double,PresenterFactory>(0.7804878048780488, p=> new HumanGameControl(p)),
            new KeyValuePair<double,PresenterFactory>(0.8955223880597015, p=> new NetworkGameControl(p)),
            new KeyValuePair<double,PresenterFactory>(0.6896551724137931, p=> new ReplayGameControl(p))
        };

        private IContainer components;

        protected GameForm()
        {
            // The public constructor chains here, so every designer setting is in place before the
            // presenter, theme and view are set up.
            this.InitializeComponent();
        }
       public GameForm(App.Presentation.BoardPresenter presenter)
            :this()
        {
            _presenter = presenter;
            _theme = BoardTheme.Instance;
            this.Text = _presenter.ProgramTitle;
            this.RecreateGameControl();
            this._timer = new Timer();
            this._timer.Tick += (s, a) => this.RaiseTimerTick();
            // The timer is enabled before its interval is set, and from then on it ticks every
            // 1000 milliseconds on the UI thread; each tick raises TimerTick.
            this._timer.Enabled = true;
            this._timer.Interval = 1000;
        }

        protected void RecreateGameControl()
        {
            // The old view is detached in a fixed order: the menu is cleared, the control is
            // removed and then it is disposed, so the form never keeps a disposed view's menu.
            if (this._gameControl != null)
            {
                this.Menu = null;
                this.Controls.Remove(this._gameControl as Control);
                this._gameControl.Dispose();
            }
            this._gameControl = CreateGameControl(Screen.PrimaryScreen.WorkingArea.Size);
            var ctrl = this._gameControl as Control;
            ctrl.Dock = DockStyle.Fill;
            this.Controls.Add(ctrl);
            // Each new view brings its own commands, so the menu is replaced on every recreation.
            this.Menu = this._gameControl.ViewCommands;
            // Views that do not implement IThemeApplier are added without any theme being applied.
            var themable = this._gameControl as IThemeApplier;
            if (themable != null)
            {
                themable.ApplyTheme(this._theme);
            }
        }

        protected IPresenterHost CreateGameControl(Size screenSize)
        {
            var closestGameControlFactory = PresenterViewFactory.PickForAspect<PresenterFactory>(screenSize, s_gameControlCreators);

            return closestGameControlFactory.Invoke(this._presenter);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // Posting OnActivated through BeginInvoke queues it on the form's message loop, so
            // Activated fires after load handling returns rather than inside it.
            BeginInvoke(new CompletionCallback(OnActivated));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Deactivated is raised only after base handlers have had the chance to cancel; a
            // cancelled close raises nothing.
            if (!e.Cancel)
            {
                RaiseDeactivated();
            }
        }

        /// <summary>
        /// Activated event
        /// </summary>
        public event CompletionCallback Activated;
        protected virtual void OnActivated()
        {
            if (Activated != null)
            {
                Activated();
            }
        }

        /// <summary>
        /// Deactivated event
        /// </summary>
        public event CompletionCallback Deactivated;
        protected virtual void RaiseDeactivated()
        {
            if (Deactivated != null)
            {
                Deactivated();
            }
        }

        /// <summary>
        /// TimerTick event
        /// </summary>
        public event CompletionCallback TimerTick;
        protected virtual void RaiseTimerTick()
        {
            if (this.TimerTick != null)
            {
                this.TimerTick();
            }
        }

        #region Disposable Code

        /// <summary>
        /// Releases the timer and designer components only on an explicit Dispose, then lets the
        /// base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._timer != null) this._timer.Dispose();
                if (this.components != null) this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Disposable Code

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "GameForm";
            this.ResumeLayout(false);
            
        }

        #endregion InitializeComponent
    }
}
