/*
 * Registers the view factories, reads saved settings through a file-backed source into a
 * BoardPresenter, and opens the game window built for that presenter unless the trial check fails.
 */
using System;
using App.Presentation;
using App.Theming;

namespace Program
{
    /// <summary>
    /// The start: settings and language first, then the trial screen, then the game window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            PresenterViewFactory.RegisterViewFactories();
            FileStreamSource settings = new FileStreamSource("settings");
            BoardPresenter presenter = new BoardPresenter(PresenterViewFactory.Factories, BoardPresenter.ReadSettings(settings));
            presenter.ApplyLanguage();
            if (!presenter.PassTrial())
            {
                return;
            }
            GameForm form = (GameForm)PresenterViewFactory.Factories.CreatePresenter(presenter);
            IMainWindow window = form;
            // The presenter hears from the window only through these three events, so they are
            // attached before the form is opened.
            window.Activated += presenter.Activate;
            window.Deactivated += presenter.Deactivate;
            window.TimerTick += presenter.Tick;
            form.Open();
        }
    }
}
