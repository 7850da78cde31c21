using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using App.Controls;
using App.Presentation;
using App.Theming;
using Xunit;

namespace Program.Tests
{
    public class ViewTests
    {
        internal class Settings : NotifyBase
        {
            private string code = "AB12";
            private int level = 2;
            private object side = 1;

            public string Code { get { return code; } set { code = value; RaisePropertyChanged("Code"); } }

            public int Level { get { return level; } set { level = value; RaisePropertyChanged("Level"); } }

            public object Side { get { return side; } set { side = value; RaisePropertyChanged("Side"); } }
        }

        internal class Command : IRelayCommand
        {
            public bool Allowed;

            public event EventHandler CanExecuteChanged;

            public bool CanExecute() { return Allowed; }

            public void Execute() { }

            public void Change(bool allowed) { Allowed = allowed; CanExecuteChanged(this, EventArgs.Empty); }
        }

        [Fact]
        public void BoundPropertyAndControlsFollowEachOther()
        {
            var settings = new Settings();
            using (var form = new Form())
            {
                var code = new InputTextBox();
                var level = new TrackBarControl { Maximum = 5 };
                var side = new ChoiceComboBox { ValueMember = "Key", DisplayMember = "Value" };
                form.Controls.AddRange(new Control[] { code, level, side });
                side.DataSource = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(0, "Black"), new KeyValuePair<int, string>(1, "White") };
                BindingHelper.BindValues(settings, new Dictionary<object, string> { { code, "Code" }, { level, "Level" }, { side, "Side" } });
                Assert.Equal(new object[] { "AB12", 2, 1 }, new object[] { code.Text, level.Value, side.SelectedValue });

                settings.Code = "CD34";
                settings.Level = 4;
                settings.Side = 0;
                Assert.Equal(new object[] { "CD34", 4, 0 }, new object[] { code.Text, level.Value, side.SelectedValue });

                code.Text = "EF56";
                level.Value = 1;
                side.SelectedIndex = 1;
                Assert.Equal(new object[] { "EF56", 1, 1 }, new object[] { settings.Code, settings.Level, settings.Side });
            }
        }

        [Fact]
        public void BoundCommandEnablesAndDisablesItsButton()
        {
            var command = new Command();
            using (var button = new ButtonControl())
            {
                BindingHelper.BindCommand(new Dictionary<IExecutableCommand, IRelayCommand> { { button, command } });
                Assert.False(button.Enabled);
                command.Change(true);
                Assert.True(button.Enabled);
                command.Change(false);
                Assert.False(button.Enabled);
            }
        }
    
        [Fact]
        public void ControlsInsideControlsGetTheirTextsFromResources()
        {
            using (var panel = new Panel())
            {
                var inner = new Panel();
                var label = new TextLabel { Name = "lblWhiteToMove", Text = "designer text" };
                var other = new TextLabel { Name = "lblNoText", Text = "designer text" };
                inner.Controls.Add(label);
                panel.Controls.AddRange(new Control[] { inner, other });
                ControlRegistry.AddControl("GameControl", panel.Controls, StringResources.ResourceManager);
                Assert.Equal(StringResources.GameControlWhiteToMoveLabel, label.Text);
                Assert.Equal("designer text", other.Text);
            }
        }
    }
}
