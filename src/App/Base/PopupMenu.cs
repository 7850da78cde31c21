/*
 * A modal, borderless pop-up that lists items as a column of buttons centred over an owner control
 * and returns the key of the button clicked. ShowItems disposes the previous buttons, builds new
 * ones sized to the largest text, shows the dialog and returns the key stored by the click
 * handler. It returns null if no button was clicked. OnActivated applies the size computed by
 * BuildButtons, so buttons must be built before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace App.Base
{
    class PopupMenu : DialogFormBase
    {
        private IEnumerable<KeyValuePair<object, string>> items;
        private Size menuSize;
        private object selectedKey;
        private Control owner;

        public PopupMenu(Control ownerControl)
        {
            owner = ownerControl;
            FormBorderStyle = FormBorderStyle.None;
        }

        private static int Darken(byte component)
        {
            // Keeps 70% of the component, truncated, so 200 gives 140. This produces a border
            // darker than the background.
            return (int)Math.Max(component - (0.3 * component), 0);
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Color bck = Color.FromArgb(Darken(BackColor.R), Darken(BackColor.G),
              Darken(BackColor.B));

            using (Pen lnp = new Pen(bck))
            {
                // Subtracting one from the width and height keeps the one-pixel frame inside the
                // client area.
                e.Graphics.DrawRectangle(lnp, 0, 0, ClientSize.Width - 1,
                  ClientSize.Height - 1);
            }
        }

        private void BuildButtons()
        {
            float maxWidth = 0;
            float maxHeight = 0;
            int count = 0;

            using (Graphics gr = CreateGraphics())
            {
                // items is enumerated twice, once to measure and once to create the buttons, so it
                // must yield the same sequence both times.
                foreach(var pair in items)
                {
                    var size = gr.MeasureString(pair.Value, Font);

                    if (size.Width > maxWidth)
                        maxWidth = size.Width;
                    if (size.Height > maxHeight)
                        maxHeight = size.Height;
                    count++;
                }
            }

            int top = 5;
            int buttonWidth = (int)(maxWidth + 0.5) + 12;
            int buttonHeight = (int)(maxHeight + 0.5) + 12 /* высота кнопки */;
            int totalHeight = (buttonHeight + 5) * count;

            // Widens buttons to at least 1.1 times the stack height. For example, three items with
            // 60×15 text give 72×27 buttons and a stack of 96, so the width becomes 105.
            if ((totalHeight * 1.1) > buttonWidth)
                buttonWidth = (int)(totalHeight * 1.1);

            foreach (var pair in items)
            {
                var dialogButton = new App.Controls.ButtonControl();
                dialogButton.BackColor = BackColor;
                dialogButton.Location = new Point(5, top);
                dialogButton.Width = buttonWidth;
                dialogButton.Height = buttonHeight;
                dialogButton.Font = Font;
                dialogButton.Text = pair.Value;
                dialogButton.Tag = pair.Key;
                dialogButton.DialogResult = DialogResult.OK;
                top += dialogButton.Height + 5;

                dialogButton.Click += OnButtonClick;
                Controls.Add(dialogButton);
            }

            // top now holds the bottom of the last button plus its 5-pixel gap, which serves as
            // the bottom margin. The 10 adds 5 pixels on each side.
            menuSize = new Size(buttonWidth + 10 /* отступы слева и справа */, top);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            ClientSize = menuSize;
            Point p = owner.PointToScreen(Point.Empty);
            // Centres the menu over the owner and then lifts it 20 pixels.
            Location = new Point(p.X + (owner.Width - menuSize.Width) / 2,
              p.Y + (owner.Height - menuSize.Height) / 2 - 20);
        }
        private void OnButtonClick(object sender, EventArgs e)
        {
            selectedKey = ((App.Controls.ButtonControl)sender).Tag;
        }

        public object ShowItems(IEnumerable<KeyValuePair<object, string>> menuItems)
        {
            items = menuItems;
            selectedKey = null;
            // Iterates from the end because disposing a child control removes it from Controls.
            for (int i = Controls.Count - 1; i >= 0; i--)
                Controls[i].Dispose();
            Controls.Clear();

            // With null items no buttons are built, and menuSize keeps its previous value.
            if (items != null)
                BuildButtons();

            base.ShowDialog();
            return selectedKey;
        }
    }

}
