/*
 * Tests the numeric field: stepping by buttons, keys, wheel and typed text, and snapping and
 * clamping to Minimum, Maximum and Increment. It also covers the silent setters, passing style on
 * to the parts, and hold-to-repeat. Fields are built either in a grid cell or on a text box and
 * two buttons already on the form.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TouchPanelControls_CS_NET5.Tests
{
    public class NumericUpDownTests
    {
        [Fact]
        public void GridField_StepsTypesAndReports()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            NumericUpDown_TableLayout n = new NumericUpDown_TableLayout("Speed", tlp, 0, 0) { Increment = 0.5, DecimalPlace = 2 };
            int changed = 0, focused = 0;
            n.ValueChanged = s => changed++;
            n.GotFocus = s => focused++;

            Assert.Same(n.TbValue, tlp.GetControlFromPosition(1, 0));
            Assert.Equal("Speed", tlp.GetControlFromPosition(0, 0).Text);
            Assert.NotNull(n.B_Up.BackgroundImage);
            Assert.NotNull(n.B_Down.BackgroundImage);

            Ui.Press(n.B_Up);
            Ui.Release(n.B_Up);
            // DecimalPlace 2 formats 0.5 as "0.50".
            Assert.Equal(0.5, n.Value);
            Assert.Equal("0.50", n.TbValue.Text);

            // Enter on Down steps from 0.5 to 0, then the Down key steps to -0.5.
            Ui.EnterOn(n.B_Down);
            Ui.Key(n.TbValue, Keys.Down);
            Ui.KeyUp(n.TbValue, Keys.Down);
            Assert.Equal(-0.5, n.Value);

            // One wheel notch of 120 steps by Increment times the system scroll lines. With three
            // lines, for example, the value moves from -0.5 to 1.0.
            Ui.Raise(n.TbValue, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
            Assert.Equal(-0.5 + 0.5 * SystemInformation.MouseWheelScrollLines, n.Value);

            n.TbValue.Text = "3.3";
            // Typed text is snapped to the increment on Return, so 3.3 becomes 3.5.
            Ui.Key(n.TbValue, Keys.Return);
            Assert.Equal(3.5, n.Value);
            Assert.Equal("3.50", n.TbValue.Text);
            // Five inputs give five reports, and GotFocus is reported once per input as well.
            Assert.Equal(5, changed);
            Assert.Equal(5, focused);

            n.Value_Noreport = 7.25;
            Assert.Equal("7.25", n.TbValue.Text);
            Assert.Equal(5, changed);

            // Back colour goes to the buttons, and label colour and font go to the label.
            // Disabling reaches the buttons.
            n.BackColor = Color.Yellow;
            n.LabelColor = Color.Pink;
            n.Font = new Font(FontFamily.GenericSansSerif, 15);
            n.Enabled = false;
            Assert.Equal(Color.Yellow, n.B_Down.BackColor);
            Assert.Equal(Color.Pink, tlp.GetControlFromPosition(0, 0).BackColor);
            Assert.Equal(15, tlp.GetControlFromPosition(0, 0).Font.Size);
            Assert.False(n.B_Up.Enabled);
            form.Close();
        }

        [Fact]
        public void ExistingControls_StepAndTakeTypedText()
        {
            Ui.ShowPanel(out Form form);
            TextBox box = new TextBox();
            Button up = new Button(), down = new Button();
            form.Controls.AddRange(new Control[] { box, up, down });
            NumericUpDown_TableLayout n = new NumericUpDown_TableLayout(box, up, down);

            Ui.Press(up);
            Ui.Release(up);
            // Without settings, the field steps by 1 and shows no decimals.
            Assert.Equal("1", box.Text);

            box.Text = "42";
            Ui.Raise(box, "OnLeave", System.EventArgs.Empty);
            Assert.Equal(42, n.Value);
            form.Close();
        }

        [Fact]
        public void Value_IsClampedAndSnappedAndBadTextIsPutBack()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            NumericUpDown_TableLayout n = new NumericUpDown_TableLayout("x", tlp, 0, 0) { Minimum = -1, Maximum = 2, Increment = 0.5 };

            n.Value = 1.3;
            // 1.3 snaps to the nearest multiple of 0.5, and 9 is clamped to Maximum.
            Assert.Equal(1.5, n.Value);
            n.Value = 9;
            Assert.Equal(2, n.Value);
            n.Maximum = 1.8;
            // 1.76 snaps to 2.0, which passes Maximum 1.8 and is clamped to it. 1.8 itself is kept
            // even though it is not a multiple of 0.5.
            n.Value = 1.76;
            Assert.Equal(1.8, n.Value);
            n.Value = 1.8;
            Assert.Equal(1.8, n.Value);
            Ui.Press(n.B_Down);
            Ui.Release(n.B_Down);
            n.Value = -5;
            Assert.Equal(-1, n.Value);
            // Value_Noreport stores 0.3 unsnapped, while the display, with no decimals, rounds it
            // to "0".
            n.Value_Noreport = 0.3;
            Assert.Equal("0", n.TbValue.Text);
            Assert.Equal(0.3, n.Value);

            // Unparsable text on Return or Leave is replaced by the last shown text, and the value
            // is kept.
            n.TbValue.Text = "abc";
            Ui.Key(n.TbValue, Keys.Return);
            Assert.Equal("0", n.TbValue.Text);
            n.TbValue.Text = "1x";
            Ui.Raise(n.TbValue, "OnLeave", System.EventArgs.Empty);
            Assert.Equal("0", n.TbValue.Text);
            Assert.Equal(0.3, n.Value);
            form.Close();
        }

        [Fact]
        public void HeldButtonAndKey_RepeatUntilReleased()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            NumericUpDown_TableLayout n = new NumericUpDown_TableLayout("x", tlp, 0, 0);

            Ui.Press(n.B_Up);
            Ui.Pump(1200);
            Ui.Release(n.B_Up);
            double held = n.Value;
            Assert.True(held > 2, $"held up button stepped to {held}");
            // No step follows the release.
            Ui.Pump(300);
            Assert.Equal(held, n.Value);

            Ui.Key(n.TbValue, Keys.Down);
            Ui.Pump(1200);
            Ui.KeyUp(n.TbValue, Keys.Down);
            Assert.True(n.Value < held - 2, $"held Down key stepped to {n.Value}");
            form.Close();
        }
    }
}
