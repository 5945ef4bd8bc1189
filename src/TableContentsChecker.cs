/*
 * Records which (column, row) cells of one TableLayoutPanel are taken. CheckDoubleBooking returns
 * true while a cell is still free, and AddContentsList records a cell without checking for
 * duplicates.
 */
using System ;
using System.Collections.Generic ;
using System.Drawing ;
using System.Linq ;
using System.Windows.Forms ;

namespace TouchPanelControls_CS_NET5 {
    class TableContentsChecker {
        internal TableLayoutPanel   tlpOwner { get; }
        internal List<Point>        ContentsList { get; } = new List<Point>();

        internal TableContentsChecker(TableLayoutPanel tlp) {
            this.tlpOwner = tlp;
        }

        internal bool CheckDoubleBooking(int column, int row) {
            Point d = new Point(column, row);
            return this.ContentsList.Contains(d) == false;
        }
        internal void AddContentsList(int column, int row) {
            Point d = new Point(column, row);
            this.ContentsList.Add(d);
        }
    }
}
