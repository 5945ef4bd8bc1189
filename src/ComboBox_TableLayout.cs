/*
 * Presents a labeled drop-down list with up and down buttons in four cells of one TableLayoutPanel
 * row, and keeps a selected index in _value that wraps around the list. Construction registers the
 * cell through ITableLayoutControl.SetTable, then builds the label, combo box and buttons; the
 * items come either from a string array or from the names of enum T. User picks, button presses,
 * Enter keys and repeat timers all go through the Value setter, which normalizes the index, moves
 * the selection through ShowValue and raises ValueChanged and GotFocus. The updating flag stops
 * selection changes made by code from coming back in as user picks. The _Noreport and _NonReport
 * setters change the index without raising either callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;

namespace TouchPanelControls_CS_NET5
{
    /// <summary>
    /// T only decides which constructor may be used: string for an explicit item list, or an enum
    /// type for its member names.
    /// </summary>
    public class ComboBox_TableLayout<T> : ITableLayoutControl
    {
        /// <summary>
        /// Reads the index clamped into the list: -1 when the list is empty, otherwise _value
        /// limited to 0..Count-1. With 4 items, a stored -1 reads as 0 and a stored 9 reads as 3.
        /// </summary>
        public double Value
        {
            get
            {
                if (CbValue.Items.Count == 0)
                {
                    return -1;
                }
                else
                {
                    if (_value < 0)
                    {
                        return 0;
                    }
                    else if (_value > CbValue.Items.Count - 1)
                    {
                        return CbValue.Items.Count - 1;
                    }
                    else
                    {
                        return _value;
                    }
                }
            }
            set
            {
                //比較処理を含めるため、double→int（binary）で一回受ける
                int valueInt = Convert.ToInt32(value);

                // Convert.ToInt32 rounds to the nearest integer, and halves go to the even
                // neighbor, so 2.5 becomes 2. With no items, the raw index is stored and nothing
                // is shown or reported; the getter still reads -1 until items arrive.
                if (CbValue.Items.Count == 0)
                {
                    //コンボボックス内にアイテムがない場合は強制する
                    _value = valueInt;
                    return;
                }
                else if (valueInt >= CbValue.Items.Count)
                {
                    // Indexes past the end wrap to the start. With 5 items, 5 gives 0 and 7 gives
                    // 2, so the down button cycles from the last item back to the first.
                    _value = valueInt % CbValue.Items.Count;
                }
                else if (valueInt < 0)
                {
                    // Negative indexes wrap from the end. With 5 items, -1 gives remainder 1 and
                    // index 4, and -6 also gives 4. -5 gives remainder 0, which is handled as 0
                    // because 5 - 0 would be out of range.
                    int remainder = Math.Abs(valueInt) % CbValue.Items.Count;

                    if (remainder == 0)
                    {
                        _value = 0;
                    }
                    else
                    {
                        _value = CbValue.Items.Count - remainder;
                    }
                }
                else
                {
                    _value = valueInt;
                }

                // The selection moves before the callbacks run, so handlers that read CbValue see
                // the new item.
                ShowValue();

                // ソフト側に値が変わったことを伝達する
                // 値が変わると云うことは、フォーカスがついていると言うことなので、GotFocusと
                // 意味的には一緒
                ValueChanged?.Invoke(this);
                GotFocus?.Invoke(this);

            }
        }

        /// <summary>
        /// The stored index can sit outside the list after a write to an empty list or a failed
        /// ValueStr lookup, so readers go through the clamping Value getter.
        /// </summary>
        private int _value;
        /// <summary>
        /// Uses the same normalization as Value but raises neither ValueChanged nor GotFocus, for
        /// updates made by code. It is set-only, so it is read back through Value.
        /// </summary>
        public double Value_Noreport
        {
            set
            {
                //比較処理を含めるため、double→int（binary）で一回受ける
                int valueInt = Convert.ToInt32(value);

                if (CbValue.Items.Count == 0)
                {
                    //コンボボックス内にアイテムがない場合は強制する
                    _value = valueInt;
                    return;
                }
                else if (valueInt >= CbValue.Items.Count)
                {
                    _value = valueInt % CbValue.Items.Count;
                }
                else if (valueInt < 0)
                {
                    int remainder = Math.Abs(valueInt) % CbValue.Items.Count;

                    if (remainder == 0)
                    {
                        _value = 0;
                    }
                    else
                    {
                        _value = CbValue.Items.Count - remainder;
                    }
                }
                else
                {
                    _value = valueInt;
                }

                ShowValue();
            }
        }


        /// <summary>
        /// Returns the text of the current item, or null when the list is empty and Value is -1.
        /// </summary>
        public string ValueStr
        {
            get
            {
                if (Value >= 0 && Value < CbValue.Items.Count)
                {
                    return CbValue.Items[(int)Value].ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                string[] CbStrList = new string[CbValue.Items.Count];

                for (int i = 0; i < CbValue.Items.Count; i++)
                {
                    CbStrList[i] = CbValue.Items[i].ToString();
                }

                // Items are compared by their ToString text, and the first match wins when texts
                // repeat. When nothing matches, -1 is stored; Value then reads it as 0 and
                // ShowValue selects the first item.
                int idx = Array.IndexOf(CbStrList, value);

                _value = idx;
                ShowValue();

                // ソフト側に値が変わったことを伝達する
                // 値が変わると云うことは、フォーカスがついていると言うことなので、GotFocusと
                // 意味的には一緒
                ValueChanged?.Invoke(this);
                GotFocus?.Invoke(this);
            }
        }

        /// <summary>
        /// Does the same lookup as ValueStr but raises no callbacks.
        /// </summary>
        public string ValueStr_NonReport
        {
            get
            {
                if (Value >= 0 && Value < CbValue.Items.Count)
                {
                    return CbValue.Items[(int)Value].ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                string[] CbStrList = new string[CbValue.Items.Count];

                for (int i = 0; i < CbValue.Items.Count; i++)
                {
                    CbStrList[i] = CbValue.Items[i].ToString();
                }

                int idx = Array.IndexOf(CbStrList, value);

                _value = idx;
                ShowValue();
            }
        }

        /// <summary>
        /// Index of the last item in the list; ShowValue skips selection above it.
        /// </summary>
        private int MaxValue { get; set; }

        /// <summary>
        /// String-list constructor. If T is not string, the error is shown and none of the controls
        /// are created.
        /// </summary>
        public ComboBox_TableLayout( string text, TableLayoutPanel tlp, int column, int row, string[] list)
        {
            try
            {
                if ( typeof(T) != typeof(string))
                {
                    throw new InvalidOperationException("Mismatch between this constructor and the declaration.\r\n" + MessageHandling.MethodPlace());
                }
                else
                {
                    Init( text, tlp, column, row, list );
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage( ex );
            }
        }

        /// <summary>
        /// Enum constructor. The items are the names in the order Enum.GetNames returns them, so
        /// Value is a position in that list and equals the numeric enum value only when the values
        /// run 0, 1, 2 with no gaps.
        /// </summary>
        public ComboBox_TableLayout( string text, TableLayoutPanel tlp, int column, int row)
        {
            try
            {
                if( !typeof(T).IsEnum)
                {
                    throw new InvalidOperationException("<T> is not enum.\r\n" + MessageHandling.MethodPlace() );
                }

                string[] list = Enum.GetNames(typeof(T));

                Init( text, tlp, column, row, list );
            }
            catch( Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Logical column c uses table columns 4c to 4c+3 for the label, list, up button and down
        /// button, so column 1 fills table columns 4 through 7.
        /// </summary>
        private void Init( string text, TableLayoutPanel tlp, int column, int row, string[] itemList)
        {
            try
            {
                // The cell is registered first, so a cell that is already taken throws before any
                // control is added.
                ITableLayoutControl.SetTable(tlp, column, row);

                LbValueName = new Label();
                LbValueName.Text = text;
                LbValueName.AutoSize = true;
                LbValueName.TextAlign = ContentAlignment.MiddleRight;
                LbValueName.Dock = DockStyle.Fill;
                LbValueName.GotFocus += Control_GotFocus;
                // A label click only reports focus; it does not change the value.
                LbValueName.Click += Label_Click;

                tlp.Controls.Add(LbValueName, column * 4, row);

                // コンボボックスのアイテムはvalueのチェックに使うので、Global値とする
                MaxValue = (itemList?.Length ?? 0) - 1;

                CbValue = new ComboBox();

                if (itemList != null && itemList.Length != 0)
                {
                    CbValue.Items.AddRange(itemList);
                    // This raises SelectedIndexChanged before the handler is attached below, so no
                    // ValueChanged fires during construction.
                    CbValue.SelectedIndex = 0;   // ListCount - 1が最大値
                }
                else
                {
                    // NULLの場合は、アイテムリストに何も入れずDisabled状態にする
                    CbValue.Items.Clear();
                    CbValue.Enabled = false;
                }

                CbValue.Dock = DockStyle.Fill;
                CbValue.GotFocus += Control_GotFocus;
                CbValue.SelectedIndexChanged += Cb_SelectedIndexChanged;
                // DropDownList makes the text part read-only, so the selection can only be one of
                // the items.
                CbValue.DropDownStyle = ComboBoxStyle.DropDownList;

                tlp.Controls.Add(CbValue, column * 4 + 1, row);

                B_Up = new Button();
                B_Up.Dock = DockStyle.Fill;
                B_Up.BackgroundImage = Properties.Resources.Up;
                B_Up.BackgroundImageLayout = ImageLayout.Stretch;
                B_Up.MouseDown += BUp_MouseDown;
                B_Up.MouseUp += BUp_MouseUp;
                B_Up.PreviewKeyDown += BUp_PreviewKeyDown;
                tmUp.Elapsed += TmUp_Elapsed;
                // AutoReset keeps each timer firing until MouseUp stops it.
                tmUp.AutoReset = true;

                tlp.Controls.Add(B_Up, column * 4 + 2, row);

                B_Down = new Button();
                B_Down.Dock = DockStyle.Fill;
                B_Down.BackgroundImage = Properties.Resources.Down;
                B_Down.BackgroundImageLayout = ImageLayout.Stretch;
                B_Down.MouseDown += BDown_MouseDown;
                B_Down.MouseUp += BDown_MouseUp;
                B_Down.PreviewKeyDown += BDown_PreviewKeyDown;
                tmDown.Elapsed += TmDown_Elapsed;
                tmDown.AutoReset = true;

                tlp.Controls.Add(B_Down, column * 4 + 3, row);

                ColumnIndex = column;
                RowIndex = row;
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage( ex );
            }
        }

        /// <summary>
        /// Set while code changes the selection, so Cb_SelectedIndexChanged ignores that change
        /// instead of feeding it back through Value.
        /// </summary>
        private bool updating = false;

        //コンポーネント
        System.Timers.Timer tmUp = new System.Timers.Timer(100);
        /// <summary>
        /// System.Timers timers raise Elapsed on a thread-pool thread, which is why the Elapsed
        /// handlers move each step onto the UI thread with Invoke.
        /// </summary>
        System.Timers.Timer tmDown = new System.Timers.Timer(100);

        private void Cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
                return;

            // A user pick goes through the Value setter, which raises ValueChanged and GotFocus.
            Value = CbValue.SelectedIndex;
        }

        private void Label_Click(object sender, EventArgs e)
        {
            GotFocus?.Invoke(this);
        }


        private void Control_GotFocus(object sender, EventArgs e)
        {
            GotFocus?.Invoke(this);
        }


        /// <summary>
        /// 下側マウスボタンの押下イベント
        /// </summary>
        private void BDown_MouseDown(object sender, MouseEventArgs e)
        {
            //値の事前加算
            Value += 1;
            // The down button moves toward higher indexes. The first step happens at once, the
            // first tick comes after 800 ms, and TmDown_Elapsed then shortens the interval to 100
            // ms for fast repeat.
            tmDown.Interval = 800;
            tmDown.Start();
        }

        /// <summary>
        /// 下側マウスボタンを離したイベント
        /// </summary>
        private void BDown_MouseUp(object sender, MouseEventArgs e)
        {
            tmDown.Stop();
        }

        /// <summary>
        /// 下側ボタン長押し中の連続加算
        /// </summary>
        private void TmDown_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // A tick of this timer stops the up timer, so only one direction repeats at a
                // time.
                if (tmUp.Enabled)
                {
                    tmUp.Stop();
                }
                tmDown.Interval = 100;
                // Invoke runs the step on the UI thread and waits for it. The Enabled check drops
                // a tick that was already on its way when MouseUp stopped the timer.
                B_Down.Invoke(new MethodInvoker(()
                    => { if (tmDown.Enabled) Value += 1; }));
            }
            catch(Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// 下側のEnterキー（上→下に反応できる）
        /// </summary>
        private void BDown_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Enter on the down button steps one item forward, with the same wrap as a mouse
            // press.
            if (e.KeyCode == Keys.Enter)
            {
                Value += 1;
            }
        }

        /// <summary>
        /// 上側のEnterキー
        /// </summary>
        private void BUp_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Value -= 1;
            }
        }

        /// <summary>
        /// 上側マウスボタンの押下イベント
        /// </summary>
        private void BUp_MouseDown(object sender, MouseEventArgs e)
        {
            //値の事前加算
            Value -= 1;
            // Mirrors the down button: it steps toward index 0 and wraps from the first item to
            // the last.
            tmUp.Interval = 800;
            tmUp.Start();
        }

        /// <summary>
        /// 上側マウスボタンを離したイベント
        /// </summary>
        private void BUp_MouseUp(object sender, MouseEventArgs e)
        {
            tmUp.Stop();
        }

        
        private void TmUp_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Stops the down timer so both directions never repeat together.
                if (tmDown.Enabled)
                {
                    tmDown.Stop();
                }
                tmUp.Interval = 100;
                B_Up.Invoke(new MethodInvoker(()
                        => { if (tmUp.Enabled) Value -= 1; }));
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// 編集エリアへ現在値を表示する
        /// </summary>
        private void ShowValue()
        {
            try
            {
                // CbValue is null when construction failed; in that case nothing is selected.
                if (CbValue is not null)
                {
                    updating = true;
                    // This branch covers calls from worker threads. Invoke waits, so updating is
                    // still set while the selection changes.
                    if (CbValue.InvokeRequired)
                    {
                        CbValue.Invoke(new MethodInvoker(() =>
                        {
                            // With an empty list, Value and MaxValue are both -1, so the selection
                            // is set to -1, which clears it.
                            if ((int)Value <= MaxValue)
                            {
                                CbValue.SelectedIndex = (int)Value;
                            }
                        }));
                    }
                    else
                    {
                        if ((int)Value <= MaxValue)
                        {
                            CbValue.SelectedIndex = (int)Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
            finally
            {
                // Cleared in finally, so a failed selection change cannot leave later user picks
                // ignored.
                updating = false;
            }
        }

        /// <summary>
        /// アイテムリストの更新
        /// </summary>
        public void RenewalList(string[] list)
        {
            // Keeps the selected item by its text across a list change: the old text is looked up
            // in the new list, and its new index becomes _value. No ValueChanged or GotFocus is
            // raised.
            string Itemstr = "";

            try
            {
                // Clear and the reselect below raise SelectedIndexChanged; updating makes the
                // handler skip them.
                updating = true;

                // 現在値をStrでバックアップ
                if (CbValue.SelectedIndex >= 0)
                {
                    Itemstr = CbValue.SelectedItem.ToString() ?? "";
                }

                CbValue.Items.Clear();
                CbValue.Items.AddRange(list);
                MaxValue = list.Length - 1;

                // If the old item is not in the new list, nothing is selected and _value keeps its
                // old index. A box with nothing selected, such as one built empty, is enabled or
                // disabled by the new list as in Init, and shows the current Value.
                if (Itemstr != "")
                {
                    if (list.Contains(Itemstr))
                    {
                        // Array.IndexOf gives the first match when the new list repeats a text.
                        CbValue.SelectedIndex = Array.IndexOf(list, Itemstr);
                        _value = CbValue.SelectedIndex;
                    }
                }
                else
                {
                    CbValue.Enabled = list.Length != 0;
                    ShowValue();
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
            finally
            {
                updating = false;
            }
        }


        /// <summary>
        /// Empty text when the label was never created.
        /// </summary>
        public string LabelText => LbValueName?.Text ?? "";

        public ComboBox CbValue
        {
            get;
            private set;
        }

        private Label? LbValueName { get; set; }

        /// <summary>
        /// AdjustFontSize reads TextControl and ControlMaxHeight; the up button's height is the
        /// limit the font is fitted under.
        /// </summary>
        public Control TextControl => CbValue;

        public Button B_Up { get; set; }
        public Button B_Down { get; set; }

        /// <summary>
        /// BackColor colors the list and both buttons but not the label; LabelColor covers the
        /// label.
        /// </summary>
        public Color BackColor 
        { get
            => CbValue.BackColor;
        set
            {
                CbValue.BackColor = value;
                B_Up.BackColor = value;
                B_Down.BackColor = value;
            }
        }

        public Color LabelColor
        {
            get
            => LbValueName?.BackColor ?? SystemColors.Control;
            set
            {
                if( LbValueName is not null)
                {
                    LbValueName.BackColor = value;
                }
            }
        }

        /// <summary>
        /// The font applies to the list and the label only; the buttons show images.
        /// </summary>
        public Font Font {
            get => CbValue?.Font;
            set {
                if (CbValue is not null)
                {
                    CbValue.Font = value;
                }
                if( LbValueName is not null)
                {
                    LbValueName.Font = value;
                }
            }
        }

        public int ControlMaxHeight
        {
            get
            {
                return (B_Up is not null) ? B_Up.Height : 0; 
            }
        }

        public int TextBoxWidth
        {
            get
            {
                return CbValue?.Width ?? 0;
            }
        }

        public int DropDownWidth
        {
            get 
            {
                return CbValue?.DropDownWidth ?? 0;
            } 
            set 
            {
                
                if( CbValue is null )
                {
                    return;
                }
                CbValue.DropDownWidth = value;
            }
        }

        /// <summary>
        /// Widens the drop-down so the longest item fits. The item with the most characters is
        /// measured in the current Font, and DropDownWidth grows only when that width exceeds the
        /// list's own width; it never shrinks here.
        /// </summary>
        public void AdjustListWidth()
        {
            try
            {
                if( CbValue is null || CbValue.Items.Count == 0)
                {
                    return;
                }

                string[] items = new string[CbValue.Items.Count];

                for(int i = 0; i < items.Length; i++)
                {
                    items[i] = CbValue.Items[i].ToString();
                }

                // OrderByDescending is stable, so among items of equal length the first one in
                // list order is measured.
                string? MaxLenStr = items.OrderByDescending( l => l.Length).FirstOrDefault();

                if( MaxLenStr is null)
                {
                    return;
                }

                // A scratch bitmap only to get a Graphics for measuring text.
                using Bitmap img = new Bitmap( 200, 200);

                SizeF sf = new SizeF( 0f, 0f); 
                using (Graphics grap = Graphics.FromImage(img))
                {
                    sf = grap.MeasureString( MaxLenStr, Font );
                }

                if( sf.Width > TextBoxWidth)
                {
                     // Convert.ToInt32 rounds the measured width to the nearest pixel.
                     DropDownWidth = Convert.ToInt32( sf.Width);
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }


        /// <summary>
        /// The getter reads only the list's state; the setter applies the value to all four
        /// controls.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return CbValue?.Enabled ?? false;
            }
            set
            {
                if( CbValue is not null)
                {
                    CbValue.Enabled = value;
                }

                if( LbValueName is not null )
                {
                    LbValueName.Enabled = value;
                }

                if( B_Up is not null )
                {
                    B_Up.Enabled = value;
                }

                if( B_Down is not null   )
                {
                    B_Down.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Stays -1 until Init completes.
        /// </summary>
        public int ColumnIndex { get; private set; } = -1;
        public int RowIndex { get; private set; } = -1;

        /// <summary>
        /// ValueChanged fires after each Value or ValueStr write, including every button step and
        /// timer tick. GotFocus also fires on control focus and label clicks.
        /// </summary>
        public ReportObjCallback? ValueChanged { get; set; } = null;
        public ReportObjCallback? GotFocus { get; set; } = null;
    }
}
