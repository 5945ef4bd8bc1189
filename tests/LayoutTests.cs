/*
 * Checks the grid helpers that all fields share: fitting one font to several fields, the column
 * and row styles a field sets in its panel, and the error for a taken cell. It also checks the
 * text and thread of an error box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace TouchPanelControls_CS_NET5.Tests
{
    public class LayoutTests
    {
        [Fact]
        public void AdjustFontSize_GivesLargestFittingFontToAll()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            NumericUpDown_TableLayout n = new NumericUpDown_TableLayout("n", tlp, 0, 0);
            ComboBox_TableLayout<string> c = new ComboBox_TableLayout<string>("c", tlp, 0, 1, new[] { "a" });
            // Lets the panel lay out the fields, so ControlMaxHeight is measured on real sizes.
            Application.DoEvents();

            // A null entry in the list is skipped.
            ITableLayoutControl.AdjustFontSize(n, 6, new List<ITableLayoutControl?> { c, null });
            int limit = n.ControlMaxHeight - 6;
            Assert.True(n.Font.Height < limit, $"{n.Font.Height} >= {limit}");
            // The chosen size is the largest in half-point steps, since half a point more would
            // reach the limit.
            Assert.True(new Font(n.Font.FontFamily, n.Font.Size + 0.5f).Height >= limit);
            Assert.Equal(n.Font.Size, c.Font.Size);
            form.Close();
        }

        [Fact]
        public void SetTable_FourColumnsPerCellEqualRowsAndNoDoubleBooking()
        {
            TableLayoutPanel tlp = Ui.ShowPanel(out Form form);
            new NumericUpDown_TableLayout("n", tlp, 1, 2);

            // Each field cell spans four grid columns, so column 1 needs columns 4 to 7 and eight
            // in all. Row 2 needs three rows.
            Assert.Equal(8, tlp.ColumnCount);
            Assert.Equal(SizeType.AutoSize, tlp.ColumnStyles[0].SizeType);
            Assert.Equal(SizeType.Percent, tlp.ColumnStyles[5].SizeType);
            Assert.Equal(50, tlp.ColumnStyles[7].Width);
            Assert.Equal(3, tlp.RowCount);
            Assert.All(tlp.RowStyles.Cast<RowStyle>(), r => Assert.Equal(100F, r.Height));

            Assert.Contains("[column:1, row2] is already existing", Assert.Single(Ui.ErrorBoxes(() => new NumericUpDown_TableLayout("again", tlp, 1, 2))));
            form.Close();
        }

        [Fact]
        public void ErrorBox_NamesPlaceAndShowsOnOwnerThread()
        {
            Ui.ShowPanel(out Form form);
            MessageHandling.Owner = form;
            try
            {
                List<string> texts = Ui.ErrorBoxes(() =>
                {
                    // The error is raised on a pool thread. The loop keeps this thread's messages
                    // flowing, so the box shown on the owner's thread can appear and be closed by
                    // Ui.ErrorBoxes. It waits at most ten seconds.
                    Task t = Task.Run(() => MessageHandling.ShowErrorMessage(new TimeoutException("late")));
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (!t.IsCompleted && DateTime.Now < end)
                        Ui.Pump(20);
                });
                string text = Assert.Single(texts);
                // Ui adds the box title and a colon. The text then gives file, line and member,
                // each on its own line, before the exception.
                Assert.StartsWith("Error:File:", text);
                Assert.Contains("LayoutTests.cs\r\nLine:", text);
                Assert.Contains("Member:ErrorBox_NamesPlaceAndShowsOnOwnerThread\r\nSystem.TimeoutException: late", text);
                Assert.EndsWith("Member:ErrorBox_NamesPlaceAndShowsOnOwnerThread", MessageHandling.MethodPlace());
            }
            finally
            {
                // Owner is static, so it is cleared here for the other tests.
                MessageHandling.Owner = null;
                form.Close();
            }
        }
    }
}
