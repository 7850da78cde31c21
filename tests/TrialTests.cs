/*
 * Runs the trial period through BoardPresenter, TrialInfo, TrialRegistrationForm and
 * AboutPresenter, using the Dialogs and Views helpers of PresenterTests. The constructor registers
 * an answer for the TrialInfo dialog that records its TrialText and cancels, so shown lists every
 * trial text in the order the dialog appeared. Presenters that share one settings node see the
 * trial count fall from one start to the next.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using App.Presentation;
using App.Theming;
using Common.Dialogs;
using Common.Support.Formats;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The trial as the start and the About box run it; no key is made, so every key is wrong.
    /// </summary>
    public class TrialTests
    {
        private readonly PresenterTests.Dialogs dialogs = new PresenterTests.Dialogs();
        private readonly PresenterTests.Views views = new PresenterTests.Views();
        private readonly List<string> shown = new List<string>();

        public TrialTests()
        {
            // xUnit builds a new instance for each test, so shown starts empty every time.
            views.Answers[typeof(TrialInfo)] = o =>
            {
                shown.Add(((TrialInfo)o).TrialText);
                return FileDialogResult.Cancelled;
            };
        }

        [Fact]
        public void TrialCountFallsWithEachStartAndEndsTheProgramAtZero()
        {
            var settings = new DictionaryNode();
            int starts = 0;
            // Each new presenter on the same settings counts as one start, and the loop stops at
            // the first start PassTrial refuses.
            while (new BoardPresenter(views, settings).PassTrial())
            {
                starts++;
            }

            // Thirty starts pass: shown[0] and shown[1] carry counts 30 and 29, and the 31st
            // showing, shown[30], is the end text. Any later start is still refused.
            Assert.Equal(30, starts);
            Assert.Equal(string.Format(LocalizedStrings.RegistryTrialText, 30), shown[0]);
            Assert.Equal(string.Format(LocalizedStrings.RegistryTrialText, 29), shown[1]);
            Assert.Equal(LocalizedStrings.TrialEndText, shown[30]);
            Assert.False(new BoardPresenter(views, settings).PassTrial());
        }

        [Fact]
        public void WrongKeyIsRefusedWithTheWarning()
        {
            var trial = new TrialInfo(new DictionaryNode());
            var form = new Closing();
            trial.SetServices(form, dialogs);
            // All five fields get the same five characters, which make a well-formed but wrong
            // key.
            trial.Code1 = trial.Code2 = trial.Code3 = trial.Code4 = trial.Code5 = "AB12C";

            trial.VerifyCommand.Execute();

            // Exactly one warning appears, the form is not closed through Reset, and the fields
            // keep what was typed.
            Assert.Equal(new[] { LocalizedStrings.KeyIsNotValid }, dialogs.Messages);
            Assert.False(form.Closed);
            Assert.Equal("AB12C", trial.Code5);
        }

        [Fact]
        public void RegisterIsEnabledOnlyWhenAllFiveFieldsHoldFiveCharacters()
        {
            using (var form = new TrialRegistrationForm(new TrialInfo(new DictionaryNode())))
            {
                // Controls are found by their designer names, searching nested controls as well.
                Control register = form.Controls.Find("btRegister", true)[0];
                for (int i = 1; i <= 4; i++)
                {
                    form.Controls.Find("edCode" + i, true)[0].Text = "AB12C";
                }
                form.Controls.Find("edCode5", true)[0].Text = "AB12";
                // Pump lets the form handle the text change events before Enabled is read.
                Pump();
                Assert.False(register.Enabled);

                form.Controls.Find("edCode5", true)[0].Text = "AB12C";
                Pump();
                Assert.True(register.Enabled);
            }
        }

        [Fact]
        public void AboutShowsTheTrialAndOpensTheRegistration()
        {
            var settings = new DictionaryNode();
            var about = new AboutPresenter(views, new TrialInfo(settings), settings);

            Assert.True(about.IsInTrial);
            Assert.Equal(LocalizedStrings.TrialText, about.RegisterText);
            // The register command shows the trial dialog once, with the count at 30.
            about.RegisterCommand.Execute();
            Assert.Equal(new[] { string.Format(LocalizedStrings.RegistryTrialText, 30) }, shown);
        }

        private static void Pump()
        {
            // Processes window messages for about 300 ms, sleeping 10 ms between rounds.
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 300)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private class Closing : IPresenter
        {
            public bool Closed;

            public FileDialogResult GetResult() { return FileDialogResult.Accepted; }
            /// <summary>
            /// Reset marks Closed, so the test can see whether the presenter tried to close the
            /// form.
            /// </summary>
            public void Reset() { Closed = true; }
        }
    }
}
