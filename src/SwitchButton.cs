/*
 * Turns an existing WinForms Button into an on/off switch. A click flips Value; the setter raises
 * ValueChanged and then repaints the button's colors, and its text when both FrontTextTrue and
 * FrontTextFalse are set. Value_NoneReport repaints without raising the callback.
 */
using System ;
using System.Drawing ;

namespace TouchPanelControls_CS_NET5 {
    public class SwitchButton {

        private bool _value;

        //---------------------------------
        //プロパティ
        //---------------------------------
        public bool Value { 
            get { 
                return this._value; 
            } 
            set { 
                this._value = value;

                // ValueChanged fires before ShowValue, so a handler that inspects the button still
                // sees the previous colors and text. It fires even when the new value equals the
                // old one.
                ValueChanged?.Invoke(this);

                this.ShowValue();
            } 
        }

        public bool Value_NoneReport {
            set {
                this._value = value;
                this.ShowValue();
            }
        }
        public ReportObjCallback ValueChanged { get; set; }

        private System.Windows.Forms.Button bSwitch { get; set; }
        public string FrontTextTrue { get; set; }
        public string FrontTextFalse { get; set; }
        public Font Font {
            get {
                return this.bSwitch?.Font;
            }
            set {
                if (this.bSwitch != null) {
                    this.bSwitch.Font = value;
                }
            }
        }

        public Color BackColorTrue { get; set; } = Color.LightGreen;
        public Color BackColorFalse { get; set; } = SystemColors.Control;
        public Color ForeColorTrue { get; set; } = SystemColors.ControlText;
        public Color ForeColorFalse { get; set; } = SystemColors.ControlText;


        /// <summary>
        /// Nothing is painted here. The button keeps its existing look until Value or
        /// Value_NoneReport is first set.
        /// </summary>
        public SwitchButton(System.Windows.Forms.Button b) {
            this.bSwitch = b;
            this.bSwitch.Click += this.BSwitch_Click;
        }

        private void BSwitch_Click(object sender, EventArgs e) {
            try {
                this.Value = ! this.Value;
            } catch (Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }

        private void ShowValue() {
            try {
                if (this.Value) {
                    this.bSwitch.BackColor = this.BackColorTrue;
                    this.bSwitch.ForeColor = this.ForeColorTrue;
                } else {
                    this.bSwitch.BackColor = this.BackColorFalse;
                    this.bSwitch.ForeColor = this.ForeColorFalse;
                }

                // The text is replaced only when both strings are non-null. Setting just one of
                // them leaves the button's current text alone.
                if (this.FrontTextTrue != null && this.FrontTextFalse != null) {
                    if (this.Value) {
                        this.bSwitch.Text = this.FrontTextTrue;
                    } else {
                        this.bSwitch.Text = this.FrontTextFalse;
                    }

                }
            } catch (Exception exc) {
                MessageHandling.ShowErrorMessage(exc);
            }
        }
    }
}
