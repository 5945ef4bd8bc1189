/*
 * Tests the drop-down field on a shown grid: its place, the wrapping Up and Down buttons, and the
 * index and text setters with and without a report. It also covers list renewal, enum items and
 * the error boxes for bad arguments. Each test opens a form through Ui.ShowPanel and closes it at
 * the end.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TouchPanelControls_CS_NET5.Tests
{
    public class ComboBoxTests
    {
        enum Mode { Auto, Manual, Off }

        [Fact]
        public void StringList_PicksStepsWrapsAndReports()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            ComboBox_TableLayout<string> c = new ComboBox_TableLayout<string>("Item", tlp, 0, 0, new[] { "a", "b", "c" });
            int changed = 0;
            c.ValueChanged = s => changed++;

            // The combo box takes the grid column right after the label, here column 1 of row 0.
            Assert.Same(c.CbValue, tlp.GetControlFromPosition(1, 0));
            Assert.NotNull(c.B_Up.BackgroundImage);

            c.CbValue.SelectedIndex = 2;
            Assert.Equal(2, c.Value);
            Assert.Equal("c", c.ValueStr);

            // Down moves to the next item and wraps, so from index 2 of three it lands on 0. Up
            // from 0 wraps back to 2.
            Ui.Press(c.B_Down);
            Ui.Release(c.B_Down);
            Assert.Equal(0, c.Value);
            Assert.Equal(0, c.CbValue.SelectedIndex);
            Ui.Press(c.B_Up);
            Ui.Release(c.B_Up);
            Assert.Equal("c", c.CbValue.SelectedItem);
            // Enter on the Up button steps like a press, from 2 to 1. The four reports are the
            // SelectedIndex change, Down, Up and Enter.
            Ui.EnterOn(c.B_Up);
            Assert.Equal("b", c.CbValue.SelectedItem);
            Assert.Equal(4, changed);

            // An unknown string selects the first item. Value_Noreport 4 wraps modulo 3 to index
            // 1. Only one report is added across these three setters.
            c.ValueStr = "zz";
            Assert.Equal("a", c.ValueStr);
            c.Value_Noreport = 4;
            Assert.Equal("b", c.CbValue.SelectedItem);
            c.ValueStr_NonReport = "c";
            Assert.Equal(2, c.Value);
            Assert.Equal(5, changed);
            form.Close();
        }

        [Fact]
        public void RenewalList_KeepsItemAndShowsNewIndices()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            ComboBox_TableLayout<string> c = new ComboBox_TableLayout<string>("Item", tlp, 0, 0, new[] { "a", "b" });
            c.Value = 1;

            // The selected text survives renewal: "b" stays selected, and Value gives its index in
            // the new list.
            c.RenewalList(new[] { "x", "b", "y", "d" });
            Assert.Equal("b", c.CbValue.SelectedItem);
            Assert.Equal(1, c.Value);
            c.Value = 3;
            Assert.Equal("d", c.CbValue.SelectedItem);

            // An empty list leaves the box disabled until a renewal gives it items, after which
            // the first one is chosen.
            ComboBox_TableLayout<string> empty = new ComboBox_TableLayout<string>("Empty", tlp, 0, 1, new string[0]);
            empty.RenewalList(new[] { "p", "q" });
            Assert.True(empty.CbValue.Enabled);
            Assert.Equal("p", empty.CbValue.SelectedItem);
            form.Close();
        }

        [Fact]
        public void HeldButton_RepeatsAndWraps()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            ComboBox_TableLayout<string> c = new ComboBox_TableLayout<string>("Item", tlp, 0, 0, new[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j" });
            int changed = 0;
            c.ValueChanged = s => changed++;

            Ui.Press(c.B_Up);
            Ui.Pump(1200);
            Ui.Release(c.B_Up);
            Assert.True(changed > 2, $"held up button stepped {changed} times");
            // Up moves toward index 0 and wraps from 0 to 9. From a start at index 0, the index
            // after k steps is 10 - k, for example 0, 9, 8, 7 after three steps.
            Assert.Equal(10 - changed, c.Value);
            Assert.Equal(c.Value, c.CbValue.SelectedIndex);
            form.Close();
        }

        [Fact]
        public void AdjustListWidth_WidensToLongestItem()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            ComboBox_TableLayout<string> c = new ComboBox_TableLayout<string>("Item", tlp, 0, 0, new[] { "a", new string('W', 80) });

            c.AdjustListWidth();
            Assert.True(c.DropDownWidth > c.CbValue.Width, $"{c.DropDownWidth} <= {c.CbValue.Width}");
            form.Close();
        }

        [Fact]
        public void EnumNames_AreTheItems()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            ComboBox_TableLayout<Mode> c = new ComboBox_TableLayout<Mode>("Mode", tlp, 0, 0);

            Assert.Equal(new object[] { "Auto", "Manual", "Off" }, System.Linq.Enumerable.Cast<object>(c.CbValue.Items));
            c.Value = (int)Mode.Off;
            Assert.Equal("Off", c.CbValue.SelectedItem);
            form.Close();
        }

        [Fact]
        public void EmptyListDisablesAndWrongTShowsErrorBox()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            // A null list disables the box but not the step buttons, and it leaves Value at -1.
            ComboBox_TableLayout<string> empty = new ComboBox_TableLayout<string>("none", tlp, 0, 0, null);
            Assert.False(empty.CbValue.Enabled);
            Assert.True(empty.B_Up.Enabled);
            Assert.Equal(-1, empty.Value);

            // Ui.ErrorBoxes returns each box's text prefixed with its title, closing the box.
            Assert.Contains("Mismatch", Assert.Single(Ui.ErrorBoxes(() => new ComboBox_TableLayout<Mode>("x", tlp, 0, 1, new[] { "a" }))));
            Assert.Contains("<T> is not enum", Assert.Single(Ui.ErrorBoxes(() => new ComboBox_TableLayout<string>("x", tlp, 0, 2))));
            // A field fills four grid controls. The integer division leaving one shows that the
            // two rejected fields added no full set.
            Assert.Equal(1, tlp.Controls.Count / 4);
            form.Close();
        }
    }
}
