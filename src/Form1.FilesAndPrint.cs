using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace OnlyOne
{
    public partial class Form1 : Form
    {
        #region [ File ]
        /// <summary>
        /// flags 0 asks whether to save the unsaved puzzle (Yes 0, No 1, Cancel 2); flags 1 asks
        /// whether it may be discarded (OK 0, Cancel 1).
        /// </summary>
        private int ConfirmSaveData(int flags)
        {
            if (flags == 0)
            {
                DialogResult ch = MessageBox.Show("現在のパズルは保存されていません。保存しますか？", "確認",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                return ch == DialogResult.Yes ? 0 : (ch == DialogResult.No ? 1 : 2);
            }
            return MessageBox.Show("現在のパズルは保存されていません。破棄してよろしいですか？", "確認",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK ? 0 : 1;
        }

        /// <summary>Shows a save or open dialog for puzzle files in the data folder, made if missing.</summary>
        private DialogResult ShowFileDialog(FileDialog dlg)
        {
            dlg.Filter = "パズルファイル (*.txt)|*.txt|すべてのファイル (*.*)|*.*";
            dlg.FileName = lastFile;
            Directory.CreateDirectory(currentDirectory);
            dlg.InitialDirectory = currentDirectory;
            return dlg.ShowDialog();
        }

        /// <summary>
        /// Writes the board to a file in the data folder, one row a line with the numbers
        /// separated by commas; false when cancelled or failed.
        /// </summary>
        private bool ExportData()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            try
            {
                if (ShowFileDialog(dlg) != DialogResult.OK)
                    return false;
                string[] lines = new string[gridDimensionY];
                string[] row = new string[gridDimensionX];
                for (int y = 0; y < gridDimensionY; y++)
                {
                    for (int x = 0; x < gridDimensionX; x++)
                        row[x] = currentData[x, y];
                    lines[y] = string.Join(",", row);
                }
                File.WriteAllLines(dlg.FileName, lines);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            lastFile = dlg.FileName;
            saveData = true;
            保存ToolStripMenuItem.Enabled = false;
            toolStripButton[1].Enabled = false;
            return true;
        }

        /// <summary>
        /// Reads a file written by ExportData, then verifies and plays it as button5_Click does.
        /// A file that is not equal rows of numbers from 1 to the larger side leaves the board.
        /// </summary>
        private void ImportData()
        {
            if (!saveData && ConfirmSaveData(1) == 1) return;
            OpenFileDialog dlg = new OpenFileDialog();
            List<string[]> rows = new List<string[]>();
            try
            {
                if (ShowFileDialog(dlg) != DialogResult.OK)
                    return;
                foreach (string line in File.ReadAllLines(dlg.FileName))
                    if (line.Trim().Length > 0)
                        rows.Add(line.Split(','));
                if (rows.Count == 0)
                    throw new FormatException();
                int dimension = Math.Max(rows[0].Length, rows.Count);
                foreach (string[] row in rows)
                {
                    if (row.Length != rows[0].Length)
                        throw new FormatException();
                    for (int x = 0; x < row.Length; x++)
                    {
                        int num = int.Parse(row[x]);
                        if (num < 1 || num > dimension)
                            throw new FormatException();
                        row[x] = num.ToString();
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(string.Format("{0} はパズルのファイルではありません。", dlg.FileName), "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            lastFile = dlg.FileName;

            if (rows[0].Length != gridDimensionX || rows.Count != gridDimensionY)
            {
                Controls.Remove(canvas);
                ResizeGridDimension(rows[0].Length, rows.Count);
            }
            else
                ResetNumberTable();
            for (int y = 0; y < gridDimensionY; y++)
                for (int x = 0; x < gridDimensionX; x++)
                    textBox[x + y * gridDimensionX].Text = currentData[x, y] = rows[y][x];
            placeMode = 4;
            button5_Click(this, EventArgs.Empty);
        }
        #endregion

        #region [ Print ]
        private PageSettings GetPageSettings()
        {
            PageSettings page = new PageSettings();
            page.PaperSize = paperSize;
            page.Landscape = landScape;
            page.Margins = new Margins(leftMargin, rightMargin, topMargin, bottomMargin);
            return page;
        }

        private void OnSetPage()
        {
            PageSetupDialog dlg = new PageSetupDialog();
            dlg.PageSettings = GetPageSettings();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            paperSize = dlg.PageSettings.PaperSize;
            paperKind = paperSize.Kind;
            landScape = dlg.PageSettings.Landscape;
            leftMargin = dlg.PageSettings.Margins.Left;
            rightMargin = dlg.PageSettings.Margins.Right;
            topMargin = dlg.PageSettings.Margins.Top;
            bottomMargin = dlg.PageSettings.Margins.Bottom;
        }

        /// <summary>
        /// Prints the board as shown, drawn from the top-left margin: flags 0 previews it, 1
        /// asks for the printer and prints.
        /// </summary>
        private void OnPrint(int flags)
        {
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = Text;
            doc.DefaultPageSettings = GetPageSettings();
            doc.PrintPage += delegate (object sender, PrintPageEventArgs e)
            {
                // DrawCanvas disposes the Graphics it is given, and the page's own must outlive
                // the page (under Mono, a disposed one crashes the print), so the board is drawn
                // on a bitmap at four times the screen's size and that is printed.
                Bitmap page = new Bitmap(4 * (canvas.Width + 2), 4 * (canvas.Height + 2));
                Graphics pageGraphics = Graphics.FromImage(page);
                pageGraphics.ScaleTransform(4, 4);
                DrawCanvas(pageGraphics, new PointF(1, 1));
                e.Graphics.DrawImage(page, e.MarginBounds.Left - 1, e.MarginBounds.Top - 1, canvas.Width + 2, canvas.Height + 2);
                page.Dispose();
            };
            if (flags == 0)
            {
                previewDlg = new PrintPreviewDialog();
                previewDlg.Document = doc;
                previewDlg.ShowDialog();
            }
            else
            {
                printDlg = new PrintDialog();
                printDlg.Document = doc;
                if (printDlg.ShowDialog() == DialogResult.OK)
                    doc.Print();
            }
        }
        #endregion
    }
}
