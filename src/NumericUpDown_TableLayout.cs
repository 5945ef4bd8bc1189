/*
 * Joins a label, a right-aligned text box and up/down buttons into one numeric editor that keeps a
 * double within Minimum..Maximum on steps of Increment counted from Minimum. Text entry (Enter or
 * leaving the box), the mouse wheel, the arrow keys and the buttons all go through the Value
 * setter, which clamps or snaps the number, rewrites the box through ShowValue and raises
 * ValueChanged and GotFocus. Holding a button or arrow key steps once at once, then a
 * System.Timers.Timer repeats the step, first after 800 ms and then every 100 ms, marshalling each
 * step back to the UI thread. Set must run before any value is shown, since ShowValue does nothing
 * while TbValue is null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TouchPanelControls_CS_NET5
{
    public class NumericUpDown_TableLayout : ITableLayoutControl
    {
        /// <summary>
        /// Backing value, written only by the Value and Value_Noreport setters, which both clamp it
        /// to the bounds in force at the time of writing.
        /// </summary>
        private double _value;
        public double Value { get => _value;
            set
            {
                // Bounds are checked before snapping, so an input of 2000000 with the default
                // Maximum becomes 1000000 directly.
                if(value >= Maximum)
                {
                    _value = Maximum;
                }
                else if(value < Minimum)
                {
                    _value = Minimum;
                }
                else { 
                    // Snaps to the nearest step counted from Minimum, so with Minimum -1000000,
                    // Increment 0.5 and input 3.3, the value becomes 3.5. A value lying exactly on
                    // Maximum or Minimum is kept as it is, and a step above Maximum gives Maximum.
                    // decimal keeps a step such as 0.1 from a large Minimum free of rounding error.
                    _value = Math.Min((double)(Math.Round(((decimal)value - (decimal)Minimum) / (decimal)Increment) * (decimal)Increment + (decimal)Minimum), Maximum);
                }
                ShowValue();

                // ValueChanged fires on every assignment, even when the result equals the old
                // value, and GotFocus is raised right after it.
                ValueChanged?.Invoke(this);
                GotFocus?.Invoke(this);
            }
        }

        private double _maximum = 1000000;
        /// <summary>
        /// Changing a bound only re-formats the text; a stored value outside the new range stays
        /// until Value is next assigned.
        /// </summary>
        public double Maximum { get=>_maximum;
            set
            {
                _maximum = value;
                ShowValue();
            } }

        private double _minimum = -1000000;
        public double Minimum { get=>_minimum;
            set
            {
                _minimum = value;
                ShowValue();
            } }

        /// <summary>
        /// Step used by the buttons, arrow keys and wheel, and the grid that the Value setter snaps
        /// to.
        /// </summary>
        public double _increment = 1;
        /// <summary>
        /// Zero or negative steps are ignored and the old step kept, which also keeps the division
        /// in the Value setter away from zero.
        /// </summary>
        public double Increment{ get=>_increment;
            set
            {
                if (value>0)
                    _increment = value;
            } }

        private int _decimalPlace;
        /// <summary>
        /// Digits after the decimal point used by ShowValue; a negative input is ignored, yet the
        /// text is still refreshed.
        /// </summary>
        public int DecimalPlace { get => _decimalPlace;
            set 
            {
                if(value>=0)
                _decimalPlace = value;
                ShowValue();
            } }

        public ReportObjCallback ValueChanged { get; set; }
        public ReportObjCallback GotFocus { get; set; }

        private System.Windows.Forms.Label? LbValueName { get; set; }
        /// <summary>
        /// Empty string when the editor was built without a label.
        /// </summary>
        public string LabelText { get => LbValueName?.Text ?? ""; }

        /// <summary>
        /// Both stay -1 when the editor wraps existing controls instead of being placed by the
        /// table constructor.
        /// </summary>
        public int ColumnIndex { get; private set; } = -1;
        public int RowIndex { get; private set; } = -1;

        /// <summary>
        /// Steps per wheel notch follow the system scroll-lines setting, falling back to 1 when
        /// that setting is zero or negative.
        /// </summary>
        private int WheelLines { get; } = SystemInformation.MouseWheelScrollLines > 0 ? SystemInformation.MouseWheelScrollLines : 1;
        /// <summary>
        /// Places the four controls side by side in one row, using four table columns per logical
        /// column: column 1 puts the label in table column 4, the box in 5, the up button in 6 and
        /// the down button in 7. Any exception is reported through MessageHandling.ShowErrorMessage
        /// instead of reaching the caller.
        /// </summary>
        public NumericUpDown_TableLayout(string text, System.Windows.Forms.TableLayoutPanel tlp,int column, int row)
        {
            try
            {
                ITableLayoutControl.SetTable(tlp, column, row);

                //add Label
                System.Windows.Forms.Label lb = new System.Windows.Forms.Label();
                lb.Text = text;
                lb.AutoSize = true;
                lb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                lb.Dock = System.Windows.Forms.DockStyle.Fill;
                // Focusing or clicking the label raises this editor's GotFocus, the same as
                // focusing the box.
                lb.GotFocus += Control_GotFocus;
                lb.Click += Label_Click;
                tlp.Controls.Add(lb, column * 4, row);

                // add textbox
                System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox();
                box.Dock = System.Windows.Forms.DockStyle.Fill;
                box.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
                box.GotFocus += Control_GotFocus;
                tlp.Controls.Add(box, column * 4 + 1, row);

                //Add up Button
                System.Windows.Forms.Button bu = new System.Windows.Forms.Button();
                bu.Dock = System.Windows.Forms.DockStyle.Fill;
                tlp.Controls.Add(bu, column * 4 + 2, row);

                System.Windows.Forms.Button bd = new System.Windows.Forms.Button();
                bd.Dock = System.Windows.Forms.DockStyle.Fill;
                tlp.Controls.Add(bd, column * 4 + 3, row);

                ColumnIndex = column;
                RowIndex = row;
                // Set runs last, once all four controls are in the table, to wire their events and
                // show the initial value.
                Set(lb, box, bu, bd);
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        private void Label_Click(object sender, EventArgs e) => GotFocus?.Invoke(this);
        private void Control_GotFocus(object sender, EventArgs e)=>GotFocus?.Invoke(this);

        /// <summary>
        /// Wraps controls placed elsewhere; with no label, LabelText is empty, LabelColor reports
        /// SystemColors.Control and ColumnIndex and RowIndex stay -1.
        /// </summary>
        public NumericUpDown_TableLayout(System.Windows.Forms.TextBox box,System.Windows.Forms.Button up,System.Windows.Forms.Button down)
        {
            Set(null, box, up, down);
        }
        /// <summary>
        /// Stores the controls, attaches the key, leave and wheel handlers to the box and the
        /// press, release and Enter handlers to the buttons, gives each button its arrow image and
        /// hooks up both repeat timers. AutoReset keeps each timer firing until a release or loss
        /// of focus stops it.
        /// </summary>
        public void Set(System.Windows.Forms.Label? lb, System.Windows.Forms.TextBox box, System.Windows.Forms.Button up, System.Windows.Forms.Button down)
        {
            try
            {
                LbValueName = lb;
                TbValue = box;
                B_Up = up;
                B_Down = down;

                TbValue.Leave += Tb_Leave;
                TbValue.KeyDown += Tb_KeyDown;
                TbValue.KeyUp += Tb_KeyUp;
                TbValue.MouseWheel += TbValue_MouseWheel;

                B_Up.BackgroundImage = Properties.Resources.Up;
                B_Up.BackgroundImageLayout = ImageLayout.Center;
                B_Up.MouseDown += BUp_MouseDown;
                B_Up.MouseUp += BUp_MouseUp;
                B_Up.PreviewKeyDown += BUp_PreviewKeyDown;
                tmUp.Elapsed += TmUp_Elapsed;
                tmUp.AutoReset = true;

                B_Down.BackgroundImage = Properties.Resources.Down;
                B_Down.BackgroundImageLayout = ImageLayout.Center;
                B_Down.MouseDown += BDown_MouseDown;
                B_Down.MouseUp += BDown_MouseUp;
                B_Down.PreviewKeyDown += BDown_PreviewKeyDown;
                tmDown.Elapsed += TmDown_Elapsed;
                tmDown.AutoReset = true;

                ShowValue();
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
            
        }

        /// <summary>
        /// A positive Delta steps up and anything else, zero included, steps down; with Increment
        /// 0.5 and three wheel lines each notch moves the value by 1.5 before snapping.
        /// </summary>
        private void TbValue_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Delta > 0)
                {
                    Value += Increment * WheelLines;
                }
                else
                {
                    Value -= Increment * WheelLines;
                }
            }
            catch(Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Enter on a focused arrow button steps once; unlike a mouse press it starts no repeat
        /// timer.
        /// </summary>
        private void BDown_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Value -= Increment;
            }
        }

        private void BUp_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Value += Increment;
            }
        }


        /// <summary>
        /// Releasing any key stops both repeat timers that the arrow keys start.
        /// </summary>
        private void Tb_KeyUp(object sender, KeyEventArgs e)
        {
            tmUp.Stop();
            tmDown.Stop();
        }

        /// <summary>
        /// Enter commits typed text through the Value setter; unparsable text is replaced by the
        /// current value, since ShowValue runs either way. Up and Down step once and start the same
        /// repeat timers as the buttons.
        /// </summary>
        private void Tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (double.TryParse(TbValue.Text, out double value))
                {
                    Value = value;
                }
                ShowValue();
            }
            else if (e.KeyCode == Keys.Up)
            {
                Value += Increment;
                tmUp.Interval = 800;
                tmUp.Start();
            }
            else if (e.KeyCode == Keys.Down)
            {
                Value -= Increment;
                tmDown.Interval = 800;
                tmDown.Start();
            }
        }

        /// <summary>
        /// Leaving the box stops any repeat and commits the text. Assigning only when the parsed
        /// number differs avoids raising ValueChanged for unchanged text, and the early return
        /// skips ShowValue because the setter already ran it. Otherwise the box is re-formatted,
        /// which also restores text that did not parse.
        /// </summary>
        private void Tb_Leave(object sender, EventArgs e)
        {
            try
            {
                tmUp.Stop();
                tmDown.Stop();

                if (double.TryParse(TbValue.Text, out double v))
                {
                    if (Value != v)
                    {
                        Value = v;
                        return;
                    }
                }
                ShowValue();
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// The first step happens on the press; the 800 ms interval is the delay before repeating
        /// begins.
        /// </summary>
        private void BDown_MouseDown(object sender, MouseEventArgs e)
        {
            Value -= Increment;
            tmDown.Interval = 800;
            tmDown.Start();
        }
        private void BDown_MouseUp(object sender, MouseEventArgs e)
        {
            tmDown.Stop();
        }
        /// <summary>
        /// Runs on a thread-pool thread. It stops a repeat in the other direction, shortens the
        /// interval to 100 ms for the following ticks and marshals the step to the UI thread with
        /// Invoke; the Enabled check inside drops a tick that was already queued when the button
        /// was released.
        /// </summary>
        private void TmDown_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (tmUp.Enabled)
                    tmUp.Stop();

                tmDown.Interval = 100;
                B_Down.Invoke(new MethodInvoker(() => { if (tmDown.Enabled) Value -= Increment; }));
            }
            catch(Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        private void BUp_MouseDown(object sender, MouseEventArgs e)
        {
            Value += Increment;
            tmUp.Interval = 800;
            tmUp.Start();
        }
        private void BUp_MouseUp(object sender, MouseEventArgs e)
        {
            tmUp.Stop();
        }
        /// <summary>
        /// Same sequence as TmDown_Elapsed, in the upward direction.
        /// </summary>
        private void TmUp_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (tmDown.Enabled)
                    tmDown.Stop();

                tmUp.Interval = 100;
                B_Up.Invoke(new MethodInvoker(() => { if (tmUp.Enabled) Value += Increment; }));
            }
            catch(Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }

        }

        /// <summary>
        /// Created with 100 ms, but every start sets 800 ms first, so 100 ms only applies after the
        /// first tick.
        /// </summary>
        System.Timers.Timer tmUp = new System.Timers.Timer(100);
        System.Timers.Timer tmDown = new System.Timers.Timer(100);        
        /// <summary>
        /// Writes Value into the box with the "f" format and DecimalPlace digits, so 3.5 with
        /// DecimalPlace 2 shows "3.50". It returns silently before Set has supplied a box and uses
        /// Invoke when called off the UI thread.
        /// </summary>
        private void ShowValue()
        {
            try
            {
                if (TbValue is null) return;

                string dStr = "f"+ DecimalPlace.ToString();
                string valueStr= Value.ToString(dStr);

                if (TbValue.InvokeRequired)
                {
                    TbValue.Invoke(new MethodInvoker(() => { TbValue.Text = valueStr; }));
                }
                else
                {
                    TbValue.Text = valueStr;
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Write-only way to set the value without raising ValueChanged or GotFocus. It clamps to
        /// the bounds but does not snap to Increment, so with Increment 0.5 the value 3.3 is kept
        /// as 3.3.
        /// </summary>
        public double Value_Noreport { set 
            {
                if (value > Maximum)
                {
                    _value = Maximum;
                }
                else if (value < Minimum)
                {
                    _value = Minimum;
                }
                else
                {
                    _value = value;
                }
                ShowValue();
            } }
        public System.Windows.Forms.TextBox TbValue { get; private set; }

        public System.Windows.Forms.Button B_Up { get; set; }

        public System.Windows.Forms.Button B_Down { get; set; }

        public System.Windows.Forms.Control TextControl { get=>TbValue;}

        /// <summary>
        /// Height of the up button, or 0 before Set has supplied one.
        /// </summary>
        public int ControlMaxHeight { get 
            {
                if (B_Up is not null)
                {
                    return B_Up.Height;
                }
                else
                {
                    return 0;
                }
            } }

        
        /// <summary>
        /// Reads the box color; writing paints the box and both buttons, while the label is colored
        /// through LabelColor.
        /// </summary>
        public System.Drawing.Color BackColor { get => TbValue.BackColor; set{ TbValue.BackColor = value;B_Up.BackColor = value;B_Down.BackColor = value; } }

        public System.Drawing.Color LabelColor { get => (LbValueName is null)? SystemColors.Control  :LbValueName.BackColor; set 
            {
                if (LbValueName is not null)
                    LbValueName.BackColor = value;
            } }

        public Font Font { get => TbValue?.Font; 
            set 
            {
                if(TbValue is not null)
                TbValue.Font = value;
                if(LbValueName is not null)
                    LbValueName.Font = value;
            } }
        /// <summary>
        /// Reports false when there is no box; setting it applies to each control that is present.
        /// </summary>
        public bool Enabled 
        {
            get => !(TbValue is null) && TbValue.Enabled; 
            set 
            {
                if (TbValue is not null)
                    TbValue.Enabled = value;
                if (LbValueName is not null)
                    LbValueName.Enabled = value;
                if (B_Up is not null)
                    B_Up.Enabled = value;
                if (B_Down is not null)
                    B_Down.Enabled = value;
            }
        }
    }
}
