/*
 * Defines the members a labeled input row in a TableLayoutPanel exposes, plus shared static
 * helpers. SetTable keeps a per-panel registry of occupied (column, row) cells, rejects a second
 * control in the same cell, and grows the panel so each logical column spans four table columns.
 * AdjustFontSize fits a font to a base control's height and copies it to other controls.
 * MessageHandling is where the catch blocks send errors: a message box showing the caller's file,
 * line and member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TouchPanelControls_CS_NET5
{
    public interface ITableLayoutControl
    {
        double Value { get; set; }

        /// <summary>
        /// Set-only; changes the value without raising ValueChanged or GotFocus.
        /// </summary>
        double Value_Noreport { set; }

        string LabelText { get; }

        ReportObjCallback? ValueChanged { get; set; }

        ReportObjCallback? GotFocus { get; set; }

        Color BackColor { get; set; }

        Color LabelColor { get; set; }

        Font Font { get; set; }

        Control TextControl { get; }

        int ControlMaxHeight { get; }

        bool Enabled { get; set; }

        /// <summary>
        /// Starts at 9 pt and grows in 0.5 pt steps while the font height stays below
        /// ControlMaxHeight minus gap, then steps back once. If 14 pt is the first size that
        /// reaches the limit, 13.5 pt is used; if 9 pt already reaches it, the loop never runs and
        /// 8.5 pt is used.
        /// </summary>
        public static void AdjustFontSize(ITableLayoutControl? baseControl, int gap = 6, List<ITableLayoutControl?>? cons = null)
        {
            try
            {
                // When the base control is null, the exception is only reported and no fonts
                // change.
                if(baseControl == null || baseControl.TextControl is null)
                {
                    throw new InvalidOperationException(MessageHandling.MethodPlace());
                }
                //最大文字フォントの取得
                FontFamily family = baseControl.Font.FontFamily;

                float fSize = 9;

                // Each trial font is disposed before the next one is created, because a Font holds
                // a GDI handle.
                Font fTemp = new Font(family, fSize);

                while (fTemp.Height < baseControl.ControlMaxHeight - gap)
                {
                    fSize += 0.5f;
                    fTemp.Dispose();
                    fTemp = new Font(family, fSize);
                }
                fTemp.Dispose();

                fSize -= 0.5f;

                // baseControlへのフォント当て込みはインターフェイス経由とする
                baseControl.Font = new Font(family, fSize);
                // Each control in cons gets its own Font instance; null entries are skipped.
                if (cons != null)
                {
                    for (int i = 0; i < cons.Count; i++)
                    {
                        if (cons[i] != null)
                        {
                            // consへのフォントもインターフェイス経由
                            cons[i].Font = new Font(family, fSize);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }

        }


        /// <summary>
        /// TableLayoutPanelのテーブルサイズ設定・追加
        /// </summary>
        internal static List<TableContentsChecker> TableList { get; }

        /// <summary>
        /// One checker per TableLayoutPanel, shared by all controls that register through SetTable.
        /// </summary>
        static ITableLayoutControl()
        {
            TableList = new List<TableContentsChecker>();
        }


        internal static void SetTable(TableLayoutPanel tlp, int column, int row)
        {
            try
            {
            // Looks up the checker for this exact panel instance; a new panel gets a checker whose
            // first entry is this cell.
            TableContentsChecker checker = TableList.FirstOrDefault(t => t.tlpOwner == tlp  );

            if (checker is null)
            {
                checker = new TableContentsChecker(tlp);
                checker.AddContentsList(column, row);
                TableList.Add(checker);
            }
            else
            {
                // A false result means the cell is taken. The exception is caught below and shown,
                // and the panel is not resized.
                if (!checker.CheckDoubleBooking(column, row))
                {
                    throw new InvalidOperationException($"[column:{column}, row{row}] is already existing.");
                }
                checker.AddContentsList(column, row);
            }

            // Columns grow only when needed, to four per logical column, so column 2 gives 12
            // table columns. Styles for all groups are then rewritten: the label is AutoSize, the
            // list 100 percent, and each button 50 pixels.
            if (tlp.ColumnCount < (column + 1) * 4)
            {
                tlp.ColumnCount = (column + 1) * 4;

                while( tlp.ColumnStyles.Count < (column + 1) * 4 )
                {
                    tlp.ColumnStyles.Add(new ColumnStyle());
                }

                for (int i = 0; i < column + 1; i ++ )
                {
                    tlp.ColumnStyles[i*4+0].SizeType = SizeType.AutoSize;
                    tlp.ColumnStyles[i*4+1].SizeType = SizeType.Percent;
                    tlp.ColumnStyles[i*4+1].Width = 100F;
                    tlp.ColumnStyles[i*4+2].SizeType = SizeType.Absolute;
                    tlp.ColumnStyles[i*4+2].Width = 50;
                    tlp.ColumnStyles[i*4+3].SizeType = SizeType.Absolute;
                    tlp.ColumnStyles[i*4+3].Width = 50;
                }
            }

            // Rows likewise grow to row + 1, and every row gets an equal 100 percent share, so
            // rows divide the height evenly.
            if (tlp.RowCount < row + 1)
            {
                tlp.RowCount = row + 1;

                while (tlp.RowStyles.Count < row + 1)
                {
                    tlp.RowStyles.Add(new RowStyle());
                }

                for(int i = 0; i < row + 1; i++ )
                {
                    tlp.RowStyles[i].SizeType = SizeType.Percent;
                    tlp.RowStyles[i].Height = 100F;
                }
            }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }
    }

    public static class MessageHandling
    {
        /// <summary>
        /// Without an Owner, the box appears on the calling thread with no owner window.
        /// </summary>
        public static Form? Owner { get; set; }

        /// <summary>
        /// エラーメッセージ表示
        /// 別スレッドからこのメソッドを呼ぶ場合、Ownerをオーナーフォームに設定すること
        /// </summary>
        /// <param name="file">発生もとのファイルパス</param>
        /// <param name="line">発生もとの行番号</param>
        /// <param name="member">発生先のメソッド名</param>
        /// <param name="ex">エラーExceptionオブジェクト</param>
        public static void ShowErrorMessage(
            Exception ex,
            [System.Runtime.CompilerServices.CallerFilePath] string file = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int line = 0,
            [System.Runtime.CompilerServices.CallerMemberName] string member = ""
        )
        {
            // The file, line and member values come from the caller-info attributes at each call
            // site.
            string message = string.Format(
                "File:{0}\r\nLine:{1}\r\nMember:{2}\r\n{3}", file, line, member, ex.ToString()
                );

            // Moves to the owner's UI thread when called from another thread, such as a
            // System.Timers callback.
            if( Owner is not null && Owner.InvokeRequired)
            {
                Owner.Invoke(new MethodInvoker(() => {
                    MessageBox.Show(Owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
            else
            {
                MessageBox.Show(Owner, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Returns the same caller-location text without showing anything, for use in exception
        /// messages.
        /// </summary>
        public static string MethodPlace(
            [System.Runtime.CompilerServices.CallerFilePath] string file = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int line = 0,
            [System.Runtime.CompilerServices.CallerMemberName] string member = "")
        {
            return string.Format(
                "File:{0}\r\nLine:{1}\r\nMember:{2}", file, line, member
                );
        }
    }
}
