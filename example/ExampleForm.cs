/*
 * Builds a demo window that puts a numeric field, two drop-down lists and a button selector on a
 * grid, and a free button selector and an on/off switch in a side panel. Each reported change is
 * printed to the console. Every control and its ValueChanged callback is set up in the
 * constructor. Font fitting waits for the Shown event, when the controls have their real sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TouchPanelControls_CS_NET5.Example
{
    /// <summary>
    /// One user's form with every control of the library; each ValueChanged is written to the console.
    /// </summary>
    class ExampleForm : Form
    {
        enum Fruit { Apple, Banana, Cherry }
        enum Speed { Slow, Normal, Fast }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }

        static void Report(string name, object value) => Console.WriteLine(name + " " + value);

        ExampleForm()
        {
            Text = "Touch panel controls";
            Size = new Size(1000, 420);
            // Error boxes raised by the controls are shown with this form as owner, on its thread.
            MessageHandling.Owner = this;

            TableLayoutPanel grid = new TableLayoutPanel { Dock = DockStyle.Fill };
            Panel side = new Panel { Dock = DockStyle.Right, Width = 300 };
            TableLayoutPanel selectorPanel = new TableLayoutPanel { Dock = DockStyle.Top, Height = 80 };
            Button pump = new Button { Dock = DockStyle.Top, Height = 80 };
            // WinForms docks the last added control first, so selectorPanel takes the top edge and
            // pump sits below it. Likewise, side takes the right edge before grid fills what
            // remains.
            side.Controls.Add(pump);
            side.Controls.Add(selectorPanel);
            Controls.Add(grid);
            Controls.Add(side);

            // The arguments after the panel are column and row in the grid. The field steps by 0.5
            // and shows one decimal.
            NumericUpDown_TableLayout numeric = new NumericUpDown_TableLayout("Level", grid, 0, 0) { Increment = 0.5, DecimalPlace = 1 };
            numeric.ValueChanged = s => Report("Level", numeric.Value);
            ComboBox_TableLayout<string> colour = new ComboBox_TableLayout<string>("Colour", grid, 0, 1, new[] { "Red", "Green", "Blue" });
            colour.ValueChanged = s => Report("Colour", colour.ValueStr);
            ComboBox_TableLayout<Fruit> fruit = new ComboBox_TableLayout<Fruit>("Fruit", grid, 0, 2);
            fruit.ValueChanged = s => Report("Fruit", fruit.ValueStr);
            SelectButton_TableLayout<Speed> speed = new SelectButton_TableLayout<Speed>("Speed", grid, 0, 3);
            // Value is cast through int back to the enum so the console prints the name.
            speed.ValueChanged = s => Report("Speed", (Speed)(int)speed.Value);

            SelectButton<string> size = new SelectButton<string>(selectorPanel, new[] { "S", "M", "L" });
            size.ValueChanged = s => Report("Size", size.ValueStr);
            SwitchButton pumpSwitch = new SwitchButton(pump) { FrontTextTrue = "Pump ON", FrontTextFalse = "Pump OFF" };
            pumpSwitch.Value_NoneReport = false;
            pumpSwitch.ValueChanged = s => Report("Pump", pumpSwitch.Value);

            Shown += (s, e) =>
            {
                // numeric is the reference field. The largest font whose height stays six pixels
                // under its control height is given to it and to the three fields in the list.
                ITableLayoutControl.AdjustFontSize(numeric, 6, new List<ITableLayoutControl?> { colour, fruit, speed });
                speed.AdjustButtonFonts();
                size.AdjustFontSize(Font.FontFamily.Name);
            };
        }
    }
}
