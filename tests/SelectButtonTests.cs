/*
 * Tests the button selectors: one adds a label and a panel of buttons to a grid cell, another
 * fills a given panel, and an on/off switch wraps an existing button. Each test checks clicks,
 * wrapping index setters, highlight colours, silent setters and font fitting.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TouchPanelControls_CS_NET5.Tests
{
    public class SelectButtonTests
    {
        enum Side { Left, Centre, Right }

        /// <summary>
        /// Buttons carry their index in Tag, so sorting by it gives them in list order whatever the
        /// panel's control order.
        /// </summary>
        static Button[] Buttons(Control panel) => panel.Controls.Cast<Button>().OrderBy(b => (int)b.Tag).ToArray();

        [Fact]
        public void GridSelector_ClickSelectsHighlightsAndWraps()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            SelectButton_TableLayout<Side> s = new SelectButton_TableLayout<Side>("Side", tlp, 0, 0);
            int changed = 0;
            s.ValueChanged = o => changed++;
            Button[] b = Buttons(tlp.GetControlFromPosition(1, 0));
            Assert.Equal(new[] { "Left", "Centre", "Right" }, b.Select(x => x.Text));

            b[1].PerformClick();
            Assert.Equal(1, s.Value);
            // The selected button is painted CornflowerBlue, and the rest keep the system control
            // colour.
            Assert.Equal(Color.CornflowerBlue, b[1].BackColor);
            Assert.Equal(SystemColors.Control, b[0].BackColor);

            // Indexes wrap modulo the count: 4 gives 1, and -1 gives 2.
            s.Value = 4;
            Assert.Equal(1, s.Value);
            s.Value = -1;
            Assert.Equal(2, s.Value);
            s.Value_Noreport = 3;
            Assert.Equal(0, s.Value);
            Assert.Equal(Color.CornflowerBlue, b[0].BackColor);
            // Setting 4 reported even though the index stayed 1. The three reports are the click,
            // 4 and -1.
            Assert.Equal(3, changed);

            s.AdjustButtonFonts();
            Assert.True(b[2].Font.Size > 10, $"button font {b[2].Font.Size}");
            // All buttons share one font instance after fitting.
            Assert.Same(b[0].Font, b[2].Font);
            form.Close();
        }

        [Fact]
        public void GridSelector_StringListAndColoursAndWrongT()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            // The first colour list paints the selected button and the second the unselected ones,
            // per index.
            SelectButton_TableLayout<string> s = new SelectButton_TableLayout<string>("Pick", tlp, 0, 0, new[] { "x", "y" },
                new[] { Color.Red, Color.Blue }, new[] { Color.Gray, Color.White });
            Button[] b = Buttons(tlp.GetControlFromPosition(1, 0));

            b[1].PerformClick();
            Assert.Equal(Color.Blue, b[1].BackColor);
            Assert.Equal(Color.Gray, b[0].BackColor);

            Assert.Contains("<T> is not enum", Assert.Single(Ui.ErrorBoxes(() => new SelectButton_TableLayout<string>("e", tlp, 0, 1))));
            Assert.Contains("Mismatch", Assert.Single(Ui.ErrorBoxes(() => new SelectButton_TableLayout<Side>("e", tlp, 0, 2, new[] { "a" }))));
            // The rejected selectors placed no label in row 1.
            Assert.Null(tlp.GetControlFromPosition(0, 1));
            form.Close();
        }

        [Fact]
        public void OwnPanelSelector_ClickSelectsWrapsAndFitsFont()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            // A colour list given alone sets each button's text colour, and LightGreen is the
            // highlight.
            SelectButton<string> s = new SelectButton<string>(tlp, new[] { "Lo", "Mid", "Hi" }, new[] { Color.Red, Color.Green, Color.Blue });
            int changed = 0;
            s.ValueChanged = o => changed++;
            Button[] b = Buttons(tlp);
            Assert.Equal(Color.Green, b[1].ForeColor);

            b[2].PerformClick();
            Assert.Equal(2, s.Value);
            Assert.Equal("Hi", s.ValueStr);
            Assert.Equal(Color.LightGreen, b[2].BackColor);
            Assert.Equal(SystemColors.Control, b[1].BackColor);

            s.Value = 4;
            Assert.Equal("Mid", s.ValueStr);
            // -3 wraps to 0 and is not reported, so the count stays at the click and the setter of
            // 4.
            s.Value_NoneReport = -3;
            Assert.Equal(0, s.Value);
            Assert.Equal(Color.LightGreen, b[0].BackColor);
            Assert.Equal(2, changed);

            s.AdjustFontSize("Sans");
            // Font fitting leaves between 0 and 6 pixels between button height and font height.
            Assert.InRange(b[0].Height - b[0].Font.Height, 0, 6);
            Assert.Same(b[0].Font, b[2].Font);
            form.Close();
        }

        [Fact]
        public void OwnPanelSelector_EnumNamesAndColourLists()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            SelectButton<Side> s = new SelectButton<Side>(tlp, new[] { "<", "|", ">" }, new[] { Color.Red, Color.Red, Color.Red }, new[] { Color.Gray, Color.Gray, Color.Gray });
            Button[] b = Buttons(tlp);

            b[1].PerformClick();
            // ValueStr gives the enum name, not the button text.
            Assert.Equal("Centre", s.ValueStr);
            Assert.Equal(Color.Red, b[1].BackColor);
            Assert.Equal(Color.Gray, b[2].BackColor);
            form.Close();
        }

        [Fact]
        public void Switch_ClickFlipsPaintsAndReports()
        {
            Ui.ShowPanel(out Form form);
            Button button = new Button { Text = "Pump" };
            form.Controls.Add(button);
            button.BringToFront();
            SwitchButton sw = new SwitchButton(button) { FrontTextTrue = "ON", FrontTextFalse = "OFF" };
            int changed = 0;
            sw.ValueChanged = o => changed++;

            // Each click flips the value, the text and the highlight.
            button.PerformClick();
            Assert.True(sw.Value);
            Assert.Equal("ON", button.Text);
            Assert.Equal(Color.LightGreen, button.BackColor);
            button.PerformClick();
            Assert.False(sw.Value);
            Assert.Equal("OFF", button.Text);
            Assert.Equal(SystemColors.Control, button.BackColor);

            // The silent setter still repaints the text.
            sw.Value_NoneReport = true;
            Assert.Equal("ON", button.Text);
            Assert.Equal(2, changed);
            form.Close();
        }
    }
}
