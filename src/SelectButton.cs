/*
 * Builds a one-row bar of buttons, one per entry in values, that act as a single choice. Clicking
 * a button assigns its index, kept in Tag, to Value; the setter wraps out-of-range numbers into
 * 0..count-1, raises ValueChanged and then ShowValue recolors the buttons, the chosen one with a
 * selected color and the rest with an unselected one. T only decides what ValueStr can return: the
 * passed strings when T is string, the enum names when T is an enum, and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
namespace TouchPanelControls_CS_NET5
{
    public class SelectButton<T>
    {
        private int _value;
        /// <summary>
        /// The getter returns -1 when there are no buttons and otherwise clamps the stored index
        /// into range.
        /// </summary>
        public int Value
        {
            get
            {
                if (BtSelector.Count == 0)
                {
                    return -1;
                }
                else if (_value < 0)
                {
                    return 0;
                }
                else if (_value > BtSelector.Count - 1)
                {
                    return BtSelector.Count - 1;
                }
                return _value;
            }
            // Wraps rather than clamps: with four buttons, 5 becomes 1, -1 becomes 3, -4 becomes 0
            // and -6 becomes 2. ValueChanged is raised before ShowValue, so handlers run while the
            // buttons still show the old colors.
            set
            {
                int v = Convert.ToInt32(value);
                if (v >= BtSelector.Count)
                {
                    int index = v % BtSelector.Count;
                    _value = index;
                }
                else if (v < 0)
                {
                    int index = Math.Abs(v) % BtSelector.Count;
                    if (index == 0)
                    {
                        _value = 0;
                    }
                    else
                    {
                        _value = BtSelector.Count - index;
                    }
                }
                else
                {
                    _value = v;
                }

                ValueChanged?.Invoke(this);

                ShowValue();
            }
        }
        /// <summary>
        /// Same wrapping as Value, but it only recolors the buttons and raises no ValueChanged.
        /// </summary>
        public int Value_NoneReport
        {
            set
            {
                int v = Convert.ToInt32(value);
                if (v >= BtSelector.Count)
                {
                    int index = v % BtSelector.Count;
                    _value = index;
                }
                else if (v < 0)
                {
                    int index = Math.Abs(v) % BtSelector.Count;
                    if (index == 0)
                    {
                        _value = 0;
                    }
                    else
                    {
                        _value = BtSelector.Count - index;
                    }
                }
                else
                {
                    _value = v;
                }


                ShowValue();
            }
        }

        /// <summary>
        /// Looks the current index up in ValueStrings and returns null when it falls outside, as
        /// happens whenever T is neither string nor an enum and the list stays empty.
        /// </summary>
        public string ValueStr
        {
            get
            {
                if (Value >= 0 && Value < ValueStrings.Count)
                {
                    return ValueStrings[Value];
                }

                return null;
            }
        }

        public ReportObjCallback ValueChanged { get; set; }

        public System.Drawing.Color SelectedColor { get; set; } = System.Drawing.Color.LightGreen;
        public System.Drawing.Color UnselectedColor { get; set; } = SystemColors.Control;

        public List<System.Drawing.Color> SelectedColors { get; set; } = new List<System.Drawing.Color>();
        public List<System.Drawing.Color> UnselectedColors { get; set; } = new List<System.Drawing.Color>();
        private List<System.Windows.Forms.Button> BtSelector { get; set; } = new List<System.Windows.Forms.Button>();

        private List<string> ValueStrings { get; set; } = new List<string>();

        /// <summary>
        /// Reads the first button's font, or null without buttons; writing applies the font to
        /// every button.
        /// </summary>
        public Font Font { get
            {
                if (BtSelector == null || BtSelector.Count == 0)
                    return null;
                return BtSelector[0].Font;
            }
            set
            {
                if(BtSelector != null)
                {
                    for(int i = 0; i < BtSelector.Count; i++)
                    {
                        if(BtSelector[i] is not null)
                            BtSelector[i].Font = value;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the controls already in tlp, then sets one row and one column per value, reusing
        /// existing column styles and adding only missing ones. Each column gets Percent 100, so
        /// the buttons share the width equally. For an enum T the captions still come from values,
        /// while ValueStrings holds the enum names in the order Enum.GetNames returns them.
        /// </summary>
        public SelectButton(TableLayoutPanel tlp, string[] values)
        {
            try
            {
                if(typeof(T)==typeof(string))
                {
                    ValueStrings.Clear();
                    ValueStrings.AddRange(values);
                }
                else if (typeof(T).IsEnum)
                {
                    string[] enums = Enum.GetNames(typeof(T));
                    ValueStrings.AddRange(enums);
                }


                tlp.Controls.Clear();

                tlp.ColumnCount = values.Length;
                tlp.RowCount = 1;

                for (int i = 0; i < values.Length; i++)
                {
                    if (tlp.ColumnStyles.Count <= i)
                    {
                        tlp.ColumnStyles.Add(new ColumnStyle());
                    }
                    tlp.ColumnStyles[i].SizeType = SizeType.Percent;
                    tlp.ColumnStyles[i].Width = 100;


                    Button btn = new Button();
                    btn.Margin = new Padding(1);
                    btn.Dock = DockStyle.Fill;
                    btn.Text = values[i];
                    // The index stored in Tag is what the click handler passes to Value.
                    btn.Tag = i;
                    btn.Click += (sender, e) =>
                    {
                        Value = Convert.ToInt32(btn.Tag);
                    };
                    BtSelector.Add(btn);

                    tlp.Controls.Add(btn, i, 0);

                }

                // Font size is found from the first button only and then copied to all of them.
                if (BtSelector.Count > 0)
                {
                    AdjustFontSize(BtSelector[0].Font.FontFamily.Name);
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Applies one text color per button, but only when foreColors has exactly as many entries
        /// as there are buttons; otherwise it is ignored.
        /// </summary>
        public SelectButton(TableLayoutPanel tlp, string[] values,Color[] foreColors):this(tlp,values)
        {
            if (foreColors != null && foreColors.Length == BtSelector.Count)
            {
                for(int i = 0; i < foreColors.Length; i++)
                {
                    BtSelector[i].ForeColor = foreColors[i];
                }
            }
        }

        /// <summary>
        /// ShowValue uses these per-button lists only when their length equals the button count;
        /// otherwise the single SelectedColor and UnselectedColor apply.
        /// </summary>
        public SelectButton(TableLayoutPanel tlp, string[] values, Color[] selected, Color[] unselected) : this(tlp, values)
        {
            if (selected != null)
                SelectedColors.AddRange(selected);
            if (unselected != null)
                UnselectedColors.AddRange(unselected);
        }
        /// <summary>
        /// Starts at 5 pixels and grows by 0.1 until the font's line height reaches the first
        /// button's height minus 6, so for a 30-pixel button it stops once Font.Height reaches 24.
        /// The result is copied to every button through the Font property.
        /// </summary>
        public void AdjustFontSize(string fontFamily)
        {
            if (BtSelector == null || BtSelector.Count == 0)
                return;
            float fontSize = 5;
            BtSelector[0].Font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
            while (BtSelector[0].Font.Height < BtSelector[0].Height - 6)
            {
                fontSize += 0.1f;
                BtSelector[0].Font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
            }
            Font = BtSelector[0].Font;
        }

        /// <summary>
        /// Compares each index with Value, whose getter clamps, so the highlighted button is chosen
        /// from an in-range index.
        /// </summary>
        private void ShowValue()
        {
            try
            {
                for (int i = 0; i < BtSelector.Count; i++)
                {
                    if (i == Value)
                    {
                        if (SelectedColors.Count == BtSelector.Count)
                        {
                            BtSelector[i].BackColor = SelectedColors[i];
                        }
                        else
                        {
                            BtSelector[i].BackColor = SelectedColor;
                        }
                    }
                    else
                    {
                        if (UnselectedColors.Count == BtSelector.Count)
                        {
                            BtSelector[i].BackColor = UnselectedColors[i];
                        }
                        else
                        {
                            BtSelector[i].BackColor = UnselectedColor;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandling.ShowErrorMessage(ex);
            }
        }
    }
}
