/*
 * Builds a row of mutually exclusive selection buttons inside a host TableLayoutPanel: a caption
 * label, then one button per enum name or per supplied string, with a single selected index. Init
 * puts the label at grid column column*4 and a nested panel spanning the next three columns, then
 * fills that panel with equally weighted buttons whose Tag holds their index. A click writes that
 * index to Value, whose setter wraps out-of-range numbers, recolors the buttons through ShowValue,
 * then raises ValueChanged and GotFocus. Value_Noreport recolors without raising either. Errors
 * during construction and painting are passed to MessageHandling.ShowErrorMessage instead of being
 * thrown.
 */
using System ;
using System.Collections.Generic;
using System.Drawing ;
using System.Linq;
using System.Windows.Forms ;

namespace TouchPanelControls_CS_NET5 {
    /// <summary>
    /// T only decides which constructor accepts the call: an enum type for the enum constructor,
    /// string for the string-array one. The selection itself is always stored as an int index.
    /// </summary>
    public class SelectButton_TableLayout<T> : ITableLayoutControl {

        // ----------------------------------------------------------------------
        //  プロパティ
        //

        private int _value;
        /// <summary>
        /// Returns the stored index clamped to 0..Count-1, or -1 when there are no buttons.
        /// ShowValue compares each button position against this clamped value, so the highlighted
        /// button matches what this getter reports.
        /// </summary>
        public double Value {
            get {
                if (this.BtSelector.Count == 0) {
                    return -1;
                }

                if (this._value < 0) {
                    return 0;
                } else if (this._value > this.BtSelector.Count - 1) {
                    return this.BtSelector.Count - 1;
                }
                return this._value;
            }
            set { 
                //--------------------------------------------
                //Tが0以上の範囲内であることをチェックすること
                //--------------------------------------------
                int valueInt = Convert.ToInt32(value);

                // Out-of-range input wraps around instead of being rejected. With three buttons
                // (MaxValue 2), 5 becomes 5 % 3 = 2, -4 becomes 3 - (4 % 3) = 2, and -3 becomes 0.
                // Convert.ToInt32 rounds the double rather than truncating it. With no buttons
                // MaxValue is -1, so any non-negative input reaches the modulo and throws
                // DivideByZeroException.
                if (valueInt > this.MaxValue) {
                    int remainder = valueInt % this.BtSelector.Count;

                    this._value = remainder;

                } else if(valueInt < 0) {
                    int negativeRemainder = Math.Abs(valueInt) % this.BtSelector.Count;

                    if (negativeRemainder == 0) {
                        this._value = 0;
                    } else {
                        this._value = this.BtSelector.Count - negativeRemainder;
                    }
                } else {
                    this._value = valueInt;
                }

                // The buttons are recolored before the callbacks run, so a ValueChanged handler
                // that looks at the buttons sees the new selection. GotFocus is raised on every
                // assignment, including clicks.
                this.ShowValue();
                ValueChanged?.Invoke(this);
                GotFocus?.Invoke(this);
            }
        }

        /// <summary>
        /// Wraps and recolors exactly like Value but raises neither ValueChanged nor GotFocus, so
        /// code can set the selection without triggering handlers. It has no getter; read Value
        /// instead.
        /// </summary>
        public double Value_Noreport {
            set {
                //--------------------------------------------
                //Tが0以上の範囲内であることをチェックすること
                //--------------------------------------------
                int valueInt = Convert.ToInt32(value);

                if (valueInt > this.MaxValue) {
                    int remainder = valueInt % this.BtSelector.Count;

                    this._value = remainder;

                } else if (valueInt < 0) {
                    int negativeRemainder = Math.Abs(valueInt) % this.BtSelector.Count;

                    if (negativeRemainder == 0) {
                        this._value = 0;
                    } else {
                        this._value = this.BtSelector.Count - negativeRemainder;
                    }
                } else {
                    this._value = valueInt;
                }

                this.ShowValue();
            }
        }

        //自分自身のコントロールがイベントを振りかけてきている
        public ReportObjCallback ValueChanged { get; set; }
        /// <summary>
        /// Raised by Value's setter and by clicks or focus on the caption label and nested panel,
        /// always with this instance as sender.
        /// </summary>
        public ReportObjCallback GotFocus { get; set; }

        /// <summary>
        /// Index of the last button, set once in Init to the item count minus one. Value's setter
        /// treats anything above it as needing to wrap.
        /// </summary>
        private int MaxValue { get; set; }
        private Label LbValueName { get; set; }
        /// <summary>
        /// Empty when the label was never created, for example when a constructor rejected T before
        /// Init ran.
        /// </summary>
        public string LabelText => this.LbValueName?.Text ?? "";
        private TableLayoutPanel TlpSelectorBase { get; set; }
        /// <summary>
        /// The first button, or null when there are none. ControlMaxHeight and the Enabled getter
        /// also read only the first button; Init creates all buttons alike and the Enabled setter
        /// keeps them in step.
        /// </summary>
        public Control TextControl {
            get {
                if (this.BtSelector.Count > 0) {
                    return this.BtSelector[0];
                } else {
                    return null;
                }
            }
        }
        public Color BackColor {
            get { return this.TlpSelectorBase.BackColor; }
            set { this.TlpSelectorBase.BackColor = value; }
        }

        public Color LabelColor {
            get {
                if (this.LbValueName == null) {
                    return SystemColors.Control;
                }
                return this.LbValueName.BackColor;
            }
            set { 
                if (this.LbValueName != null) {
                    this.LbValueName.BackColor = value; 
                }
            }
        }
        public Color SelectedColor { get; set; } = Color.CornflowerBlue;
        public Color UnselectedColor { get; set; } = SystemColors.Control;
        /// <summary>
        /// ShowValue uses the per-button lists only when a list holds exactly one entry per button.
        /// Any other count, including empty, falls back to SelectedColor or UnselectedColor for
        /// every button.
        /// </summary>
        public List<Color> SelectedColors { get; set; } = new List<Color>();
        public List<Color> UnselectedColors { get; set; } = new List<Color>();

        /// <summary>
        /// The getter reports the label's font, and AdjustButtonFonts takes its font family from
        /// there. The setter applies the same Font object to the label and to every button.
        /// </summary>
        public Font Font {
            get {
                return this.LbValueName?.Font;
            }
            set {
                if (this.LbValueName != null) {
                    this.LbValueName.Font = value;
                }
                foreach (var bt in BtSelector) {
                    bt.Font = value;
                }
            }
        }

        /// <summary>
        /// Both indexes stay -1 unless Init reaches its end, so -1 marks an instance whose
        /// construction did not complete.
        /// </summary>
        public int ColumnIndex { get; private set; } = -1;
        public int RowIndex { get; private set; } = -1;
        public int ControlMaxHeight {
            get {
                if (this.BtSelector.Count > 0 && this.BtSelector[0] != null) {
                    return this.BtSelector[0].Height;
                } else {
                    return 0;
                }
            }
        }
        public bool Enabled {
            get { 
                if (this.BtSelector.Count > 0 && this.BtSelector[0] != null) {
                    return this.BtSelector[0].Enabled;
                }
                return false;
            }
            set {
                if (this.BtSelector.Count > 0) {
                    foreach(Button item in this.BtSelector) {
                        item.Enabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Buttons in column order. A button's position in this list equals its Tag and the index
        /// stored in _value.
        /// </summary>
        private List<Button> BtSelector { get; set; } = new List<Button>() ;

        public SelectButton_TableLayout(string labelText, TableLayoutPanel tlp, int column, int row) {

            try {
                // A non-enum T is reported through ShowErrorMessage rather than thrown to the
                // caller. The result is an object with no label and no buttons.
                if (typeof(T).IsEnum == false) {
                    //エラー
                    throw new InvalidOperationException("<T> is not enum.\r\n" + MessageHandling.MethodPlace());
                }

                string[] itemList = Enum.GetNames(typeof(T));

                this.Init(labelText, tlp, column, row, itemList);
            } catch (Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }

        public SelectButton_TableLayout(string labelText, TableLayoutPanel tlp, int column, int row, string[] strValues) {
            try {
                if (typeof(T) != typeof(string)) {
                    throw new InvalidOperationException("Mismatch between this constructor and the declaration.\r\n" + MessageHandling.MethodPlace());
                }

                this.Init(labelText, tlp, column, row, strValues);
            } catch (Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }
        /// <summary>
        /// Unlike the other two constructors, this one does not check T; Init catches its own
        /// errors. The color arrays are appended after the buttons exist and only take effect at
        /// the next ShowValue, because Init does not paint.
        /// </summary>
        public SelectButton_TableLayout(string labelText, TableLayoutPanel tlp, int column, int row, string[] strValues, Color[] selected, Color[] unselected) {
            this.Init(labelText, tlp, column, row, strValues);

            if (selected != null) {
                this.SelectedColors.AddRange(selected);
            }
            if (unselected != null) {
                this.UnselectedColors.AddRange(unselected);
            }
        }

        private void Init(string labelText, TableLayoutPanel tlp, int column, int row, string[] itemList) {
            try {                
                this.BtSelector.Clear();

                ITableLayoutControl.SetTable(tlp, column, row);

                //--------------------------------------
                //ラベルコントロールの作成
                //--------------------------------------
                this.LbValueName = new Label();
                this.LbValueName.Text = labelText;
                this.LbValueName.AutoSize = true;
                this.LbValueName.TextAlign = ContentAlignment.MiddleRight;
                this.LbValueName.Dock = DockStyle.Fill;

                this.LbValueName.GotFocus += this.Control_GotFocus;
                this.LbValueName.Click += this.Label_Click;


                // Each logical column takes four grid columns of tlp: the label at column*4 and
                // the selector panel at column*4+1, spanning three. For example, column 1 uses
                // grid columns 4 to 7.
                tlp.Controls.Add(this.LbValueName, (column) * 4, row);


                //--------------------------------------
                //TLP基礎コンテナコントロールの作成
                //--------------------------------------
                this.MaxValue = itemList.Length - 1;

                this.TlpSelectorBase = new TableLayoutPanel();
                this.TlpSelectorBase.Dock = DockStyle.Fill;
                this.TlpSelectorBase.GotFocus += this.Control_GotFocus;

                tlp.Controls.Add(this.TlpSelectorBase, (column) * 4 + 1, row);
                tlp.SetColumnSpan(this.TlpSelectorBase, 3);

                this.TlpSelectorBase.RowCount = 1;
                this.TlpSelectorBase.ColumnCount = itemList.Length;

                //--------------------------------------
                //サブセレクトボタンコントロールの作成
                //--------------------------------------
                for (int i = 0; i < itemList.Length; i++) {
                    // Every column gets the same 100 percent weight, so the panel splits its width
                    // equally; four buttons get a quarter each.
                    this.TlpSelectorBase.ColumnStyles.Add(new ColumnStyle());
                    this.TlpSelectorBase.ColumnStyles[i].SizeType = SizeType.Percent;
                    this.TlpSelectorBase.ColumnStyles[i].Width = 100f;

                    Button btn = new Button();
                    btn.Margin = new Padding(1);
                    btn.Dock = DockStyle.Fill;

                    this.TlpSelectorBase.Controls.Add(btn, i, 0);

                    btn.Text = itemList[i];
                    // The Tag carries the button's index. The click handler converts it back and
                    // assigns it through Value, so a click wraps, recolors and raises callbacks
                    // like any other assignment.
                    btn.Tag = i;
                    btn.Click += (sender, e) => {
                        this.Value = Convert.ToInt32(btn.Tag);
                    };

                    this.BtSelector.Add(btn);
                }

                this.ColumnIndex = column;
                this.RowIndex = row;
            } catch(Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }

        private void Label_Click(object sender, EventArgs e) {
            GotFocus?.Invoke(this);
        }
        private void Control_GotFocus(object sender, EventArgs e) {
            GotFocus?.Invoke(this);
        }

        /// <summary>
        /// Highlights the button at the clamped Value and paints every other button with the
        /// unselected color. With no buttons the loop does nothing.
        /// </summary>
        private void ShowValue() {
            try {
                for (int i = 0; i < this.BtSelector.Count; i++) {
                    if (i == (int)this.Value) {
                        if (this.SelectedColors.Count == this.BtSelector.Count) {
                            this.BtSelector[i].BackColor = this.SelectedColors[i];
                        } else {
                            this.BtSelector[i].BackColor = this.SelectedColor;
                        }
                    } else {
                        if (this.UnselectedColors.Count == this.BtSelector.Count) {
                            this.BtSelector[i].BackColor = this.UnselectedColors[i];
                        } else {
                            this.BtSelector[i].BackColor = this.UnselectedColor;
                        }
                    }
                }
            } catch (Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }

        /// <summary>
        /// ボタンのラベルが一番長いものを基準に、フォントを設定する。
        /// </summary>
        public void AdjustButtonFonts() {
            try {
                if (this.BtSelector == null || this.BtSelector.Count == 0) {
                    return;
                }

                //ボタンのLabelが一番長いものを取得
                string[] items = new string[this.BtSelector.Count];

                for (int i = 0; i < items.Length; i++) {
                    items[i] = this.BtSelector[i].Text;
                }

                // Picks the longest label by character count. orderby is stable, so on a tie the
                // earliest button wins.
                string sample = (
                    from  item
                    in    items
                    orderby item.Length descending
                    select item
                ).FirstOrDefault();
                if (sample == null) {
                    return;
                }

                //フォント設定値の初期値
                //この値でもアルファベットが表示しきれず ,"..."  と表示されてしまうことがあります。
                //もしくは文字が小さすぎて見えないこともある。

                float fontSize = 10;

                // The family comes from the caption label through Font. When the label is missing
                // this throws and lands in the catch below.
                FontFamily fontFamily = this.Font.FontFamily;

                //画像のインスタンスを生成する。MeasureString()するのに必要。

                using Bitmap img = new Bitmap(200, 200);
                SizeF stringSize = new SizeF(0, 0);

                Font font = null;
                using (Graphics g = Graphics.FromImage(img)) {
                    // font keeps the last size tried (10, 10.5, 11 …), which is the first one whose
                    // text met either limit. If the first button is 20 pixels wide or less, or 10
                    // high or less, the loop never runs and the fonts stay unchanged.
                    while (stringSize.Width < this.BtSelector[0].Width - 20 && 
                           stringSize.Height < this.BtSelector[0].Height - 10) 
                    {
                        // Each trial font is disposed before the next one is made. Only the last
                        // font survives, and all buttons share it.
                        font?.Dispose();
                        font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Point);
                        stringSize = g.MeasureString(sample, font);

                        fontSize += 0.5f;
                    }
                }

                //探したフォントで設定する。
                if (font != null) {
                    foreach (var item in BtSelector) {
                        item.Font = font;
                    }
                }

                return;

            } catch(Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }
    }
}
