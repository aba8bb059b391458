/*
 * Lets the user change the board size, its three colours and whether they are kept, working on
 * local copies until OK. The constructor places every control at fixed pixel positions through
 * AddLabel, AddButton and AddNumber, and the colour buttons edit the colors array that ShowColors
 * paints onto them. okButton_Click is the only place that writes back: it recolours existing
 * cells, then sets Form1's static colours and save flag, and rebuilds the board only when the size
 * changed and QuitProcess allows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OnlyOne
{
    /// <summary>
    /// 盤面カスタマイズ: the board's columns and rows, the three colours and whether they are kept.
    /// OK applies them to the Form1 it was given; Cancel changes nothing.
    /// </summary>
    public class OptionDlg : Form
    {
        Form1 form;
        NumericUpDown columnBox, rowBox;
        // 0 shaded cell (backColor), 1 number on a shaded cell (lineColor), 2 selected cell
        // (highlightColor).
        Button[] colorButton;
        /// <summary>
        /// Working copy of the three colours, so Cancel discards every edit, including a reset to
        /// the defaults.
        /// </summary>
        Color[] colors;
        CheckBox saveBox;

        public OptionDlg(Form1 form)
        {
            this.form = form;
            colors = new Color[] { Form1.backColor, Form1.lineColor, Form1.highlightColor };

            columnBox = AddNumber("列数", 12, form.gridDimensionX);
            rowBox = AddNumber("行数", 44, form.gridDimensionY);

            string[] colorTexts = { "着色マス", "着色マスの数字", "選択マス" };
            colorButton = new Button[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                // Rows are 32 pixels apart and each label sits 4 pixels below its button; for
                // example i = 1 puts the label at 118 and the button at 114.
                AddLabel(colorTexts[i], 86 + i * 32);
                colorButton[i] = AddButton("", 140, 82 + i * 32);
                colorButton[i].Click += new EventHandler(this.colorButton_Click);
            }
            ShowColors();
            AddButton("既定の色に戻す", 140, 182).Click += new EventHandler(this.defaultButton_Click);

            saveBox = new CheckBox();
            saveBox.Text = "設定を保存する";
            saveBox.Checked = Form1.saveParameter;
            saveBox.Location = new Point(16, 220);
            saveBox.AutoSize = true;
            Controls.Add(saveBox);

            Button okButton = AddButton("OK", 60, 256);
            okButton.Click += new EventHandler(this.okButton_Click);
            Button cancelButton = AddButton("キャンセル", 170, 256);
            cancelButton.DialogResult = DialogResult.Cancel;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            ClientSize = new Size(300, 296);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "盤面カスタマイズ";
        }

        private void AddLabel(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(16, top);
            label.AutoSize = true;
            Controls.Add(label);
        }

        private Button AddButton(string text, int left, int top)
        {
            Button button = new Button();
            button.Text = text;
            button.Location = new Point(left, top);
            // Width follows the caption length: 既定の色に戻す has 7 characters and gets 140, while キャンセル
            // and OK get 100.
            button.Size = new Size(text.Length > 5 ? 140 : 100, 26);
            Controls.Add(button);
            return button;
        }

        private NumericUpDown AddNumber(string text, int top, int value)
        {
            AddLabel(text + " (3～20)", top + 4);
            NumericUpDown number = new NumericUpDown();
            number.Minimum = 3;
            number.Maximum = 20;
            // A value outside 3 to 20 makes NumericUpDown throw ArgumentOutOfRangeException here.
            number.Value = value;
            number.Location = new Point(140, top);
            number.Width = 60;
            Controls.Add(number);
            return number;
        }

        private void ShowColors()
        {
            for (int i = 0; i < colors.Length; i++)
                colorButton[i].BackColor = colors[i];
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            // The sender's position in colorButton is the colour index 0, 1 or 2.
            int i = Array.IndexOf(colorButton, sender);
            ColorDialog dlg = new ColorDialog();
            dlg.Color = colors[i];
            if (dlg.ShowDialog() != DialogResult.OK) return;
            colors[i] = dlg.Color;
            ShowColors();
        }

        private void defaultButton_Click(object sender, EventArgs e)
        {
            // A new array is built, so the defaults reach Form1 only if OK follows.
            colors = new Color[] { Form1.backColor0, Form1.lineColor0, Form1.highlightColor0 };
            ShowColors();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The cells already shaded or selected take the new colours.
            foreach (Label cell in Form1.textBox)
            {
                // Cells are matched against the old colours, so Form1's statics must change only
                // after this loop; a cell in neither old colour keeps its own.
                if (cell.BackColor.Equals(Form1.backColor))
                    cell.BackColor = colors[0];
                else if (cell.BackColor.Equals(Form1.highlightColor))
                    cell.BackColor = colors[2];
                if (cell.ForeColor.Equals(Form1.lineColor))
                    cell.ForeColor = colors[1];
            }
            Form1.backColor = colors[0];
            Form1.lineColor = colors[1];
            Form1.highlightColor = colors[2];

            // With the box cleared the stored settings go back to the defaults, so the next
            // start does not bring back the old ones.
            Form1.saveParameter = saveBox.Checked;
            if (!saveBox.Checked)
                Properties.Settings.Default.Reset();

            // A new size clears the board, so it waits for QuitProcess, which asks to save an
            // unsaved puzzle.
            int x = (int)columnBox.Value, y = (int)rowBox.Value;
            // The && short-circuits: QuitProcess runs only when the size differs, and if it
            // returns false the board keeps its old size while the new colours stay applied.
            if ((x != form.gridDimensionX || y != form.gridDimensionY) && form.QuitProcess(true))
            {
                // The old canvas leaves the form before ResizeGridDimension builds the new board;
                // the resize test expects a single PictureBox afterwards.
                form.Controls.Remove(form.canvas);
                form.ResizeGridDimension(x, y);
                // -1 is the idle mode the tests see at start and after a stop; saveData true with
                // 保存 disabled means the empty board has nothing to save.
                Form1.placeMode = -1;
                Form1.saveData = true;
                Form1.保存ToolStripMenuItem.Enabled = false;
                form.ButtonStatus(3);
            }
            // Setting DialogResult closes the modal dialog whether or not the board was resized.
            DialogResult = DialogResult.OK;
        }
    }
}
