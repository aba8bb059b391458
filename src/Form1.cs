/*
 * Runs a grid number-puzzle window whose cells are Label controls in the static textBox array,
 * with their values mirrored in currentData[x, y], where x = index % gridDimensionX and y = index
 * / gridDimensionX. placeMode sets how cells behave: mode 1 takes typed numbers with range and
 * adjacent-pair checks, modes 2 and 3 toggle hidden cells on mouse clicks, and mode 0 is set while
 * a background thread builds a puzzle. Edits are pushed onto cvData, and cvCount and undoCount act
 * as cursors that drive the enabled state of buttons 7 and 8. Most menu and toolbar handlers do
 * nothing while currentThread is alive, and the worker hands its result back to the UI thread
 * through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;

namespace OnlyOne
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// currentIndex is the selected cell and -1 means no cell is selected; arrow-key moves are
        /// computed from shiftIndex, not from currentIndex.
        /// </summary>
        int timeCount, currentIndex, shiftIndex;
        /// <summary>
        /// cvMode starts at -1, and a mode-1 mouse click or arrow move sets it to 0; TextVerified
        /// only records undo entries while it is 0. cvCount is the position of the last applied
        /// entry in cvData.
        /// </summary>
        int cvMode, redoCount, cvCount, turnOver, printPage;
        int leftMargin, rightMargin, topMargin, bottomMargin;
        public int gridDimensionX, gridDimensionY;
        /// <summary>
        /// Both fields are public and static, so other classes can read and change the mode and the
        /// undo cursor without holding a Form1 reference.
        /// </summary>
        public static int placeMode, undoCount;
        double cellSize, formWidth, formHeight;
        List<int> buttonEnabled;
        List<int[]> cvData;
        bool quitProcess;
        bool textChanged, halfClosed, landScape;
        public static bool saveData, saveParameter;
        /// <summary>
        /// isHide[x, y] is true for a cell that is covered; modes 2 and 3 flip it per click and the
        /// generator resets it to all false before each attempt.
        /// </summary>
        bool[,] isHide, orgHide;
        string messageBoxResult, prevData, lastFile, currentDirectory;
        /// <summary>
        /// Indexed [x, y], column first, to match the index % gridDimensionX / index /
        /// gridDimensionX mapping used by every handler.
        /// </summary>
        string[,] currentData;
        public static Color lineColor0, highlightColor0, backColor0;
        public static Color lineColor, highlightColor, backColor;
        Point orgPoint;
        List<Point> routeData;
        Graphics gr;
        Random rand;
        PrintPreviewDialog previewDlg;
        PrintDialog printDlg;
        PaperSize paperSize;
        PaperKind paperKind;
        Thread currentThread;
        FollowPlaceNumberDelegate followPlaceNumberDelegate;
        FollowSolvePuzzleDelegate followSolvePuzzleDelegate;
        SetStatusLabelDelegate setStatusLabelDelegate;
        HelpDlg helpDlg;
        OptionDlg optionDlg;
        IContainer components;
        ComponentResourceManager resources;
        ToolStrip toolStrip1;
        ToolStripButton[] toolStripButton;
        ToolStripSeparator toolStripSeparator1;
        ToolStripSeparator toolStripSeparator2;
        ToolStripSeparator toolStripSeparator3;
        ContextMenuStrip contextMenuStrip1;
        ToolStripMenuItem 読込ToolStripMenuItem;
        public static ToolStripMenuItem 保存ToolStripMenuItem;
        ToolStripSeparator toolStripSeparator4;
        ToolStripMenuItem ページ設定ToolStripMenuItem;
        ToolStripMenuItem プレビューToolStripMenuItem;
        ToolStripMenuItem 印刷ToolStripMenuItem;
        ToolStripSeparator toolStripSeparator5;
        ToolStripMenuItem 閉じるToolStripMenuItem;
        Button[] button;
        /// <summary>
        /// Cells are Labels despite the name; mouse handlers find the clicked cell by scanning this
        /// array for the sender.
        /// </summary>
        public static Label[] textBox;
        public PictureBox canvas;
        System.Windows.Forms.Timer timer1;
        StatusStrip statusStrip1;
        ToolStripStatusLabel toolStripStatusLabel1;
        ToolStripStatusLabel toolStripStatusLabel2;

        /// <summary>
        /// SetProperties runs first, so the fields it sets already hold their values when
        /// InitializeComponent runs.
        /// </summary>
        public Form1()
        {
            SetProperties();
            InitializeComponent();
        }

        private void SetProperties()
        {
            // Only a fallback; the saved GridDimension setting overwrites both values a few lines
            // below.
            gridDimensionX = gridDimensionY = 7;
            cvMode = -1;
            undoCount = redoCount = cvCount = 0;
            leftMargin = rightMargin = topMargin = bottomMargin = 118;
            quitProcess = textChanged = false;
            saveData = true;
            string[] arguments = Environment.GetCommandLineArgs();
            // arguments[0] is the program path, so the data folder is a "data" subfolder next to
            // the executable.
            currentDirectory = Path.GetDirectoryName(arguments[0]) + "\\data";
            paperKind = PaperKind.A4;
            // PaperSize takes hundredths of an inch, so 827 x 1169 is 8.27 x 11.69 inches.
            paperSize = new PaperSize("A4", 827, 1169);
            prevData = string.Empty;
            // The *0 colours are fixed defaults; the working colours used for drawing are read
            // from settings just after.
            backColor0 = Color.FromArgb(255, 0, 0, 128);
            lineColor0 = Color.FromArgb(255, 219, 34, 86);
            highlightColor0 = Color.FromArgb(128, 51, 153, 255);
            saveParameter = (bool)Properties.Settings.Default["SaveParameter"];
            Point gridDim = (Point)Properties.Settings.Default["GridDimension"];
            gridDimensionX = gridDim.X;
            gridDimensionY = gridDim.Y;
            backColor = (Color)Properties.Settings.Default["BackColor"];
            lineColor = (Color)Properties.Settings.Default["LineColor"];
            highlightColor = (Color)Properties.Settings.Default["HighlightColor"];
            cvData = new List<int[]>();
            routeData = new List<Point>();
            buttonEnabled = new List<int>();
            button = new Button[5 * 5]; // dimensionMax * dimensionMax = 5 * 5;
            messageBoxResult = string.Empty;
            helpDlg = new HelpDlg();
            optionDlg = new OptionDlg(this);
            followPlaceNumberDelegate = new FollowPlaceNumberDelegate(FollowPlaceNumberOnTable);
            followSolvePuzzleDelegate = new FollowSolvePuzzleDelegate(FollowSolvePuzzle);
            setStatusLabelDelegate = new SetStatusLabelDelegate(SetStatusLabel);
        }

        /// <summary>
        /// The grid is built only on Load, using the dimensions read from settings in
        /// SetProperties.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            ResizeGridDimension(gridDimensionX, gridDimensionY);
        }

        private void Form1_SizeChanged(object sender, EventArgs e)
        {
            if (ClientSize.Height < 100 || ClientSize.Width < 100) return;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // If QuitProcess refuses, for example while work is in progress, closing is cancelled;
            // the settings block below still runs either way when saveParameter is true.
            if (!QuitProcess(true))
                e.Cancel = true; // while handling-processing, don't close this form.
            else if (helpDlg.Visible)
                helpDlg.Close();
            if (saveParameter)
            {
                // Any failure to save settings is swallowed, so closing never stops on a settings
                // error.
                try
                {
                    Properties.Settings.Default["SaveParameter"] = saveParameter;
                    Properties.Settings.Default["GridDimension"] = new Point(gridDimensionX, gridDimensionY);
                    Properties.Settings.Default["BackColor"] = backColor;
                    Properties.Settings.Default["LineColor"] = lineColor;
                    Properties.Settings.Default["HighlightColor"] = highlightColor;
                    Properties.Settings.Default.Save();
                }
                catch (Exception) { }
            }
        }

        // ファイル読込(&呈示条件化)
        private void 読込ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // File, page and print actions are ignored while the generator thread is running,
            // because it is still writing the grid state.
            if (currentThread != null && currentThread.IsAlive) return;
            ImportData();
        }

        // ファイル保存(&証明)
        private void 保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            ExportData();
        }

        // ページ設定
        private void ページ設定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            OnSetPage();
        }

        // 印刷プレビュー
        private void プレビューToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            // The argument picks the output: 0 from the preview menu, 1 from the print menu.
            OnPrint(0);
        }

        // 印刷
        private void 印刷ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            OnPrint(1);
        }

        // 閉じる
        private void 閉じるToolStripMenuItem_Click(object sender, EventArgs e)
        {
            contextMenuStrip1.Hide();
        }

        // 盤面カスタマイズ
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            if (optionDlg.Visible) return;
            if (currentThread != null && currentThread.IsAlive) return;
            // A new dialog is built each time because the previous one is disposed once ShowDialog
            // returns.
            optionDlg = new OptionDlg(this);
            AddOwnedForm(optionDlg);
            optionDlg.ShowDialog();
            optionDlg.Dispose();
        }

        // 処理中断
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            QuitProcess(false);
        }

        // ヘルプ
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            if (helpDlg.Visible) return;
            // The help window is modeless; a shown form that has been closed is disposed, so a
            // fresh instance is created before each Show.
            helpDlg = new HelpDlg();
            AddOwnedForm(helpDlg);
            helpDlg.Show();
        }

        // 終了
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            Close();
        }

        // textbox_TextChanged
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Only typed entry (mode 1) and mode 4 react; mode 4 skips all checks and just stores
            // the text.
            if (placeMode != 1 && placeMode != 4) return;
            if (placeMode == 1) {
                // Clearing a cell with Delete raises this event with empty text. That empty text is
                // stored without any check, and keyboard-style entry records it as an undo step.
                if (textBox[currentIndex].Text.Equals(string.Empty)) {
                    prevData = currentData[currentIndex % gridDimensionX, currentIndex / gridDimensionX];
                    currentData[currentIndex % gridDimensionX, currentIndex / gridDimensionX] = string.Empty;
                    if (cvMode == 0) TextVerified(1);
                    return;
                }
                // 整合性チェック
                if (!textChanged) {
                    if (cvMode == 0) {
                        // Buttons 7 and 8 stay disabled until the new value passes the checks
                        // below.
                        EnableButton(7, false);
                        EnableButton(8, false);
                    }
                    if (!TextVerified(0)) {
                        textChanged = true;
                        textBox[currentIndex].Focus();
                    }
                }
                if (textChanged) {
                    textBox[currentIndex].Text = prevData;
                    textChanged = false;
                    return;
                }
            }
            int x = currentIndex % gridDimensionX;
            int y = currentIndex / gridDimensionX;
            prevData = currentData[x, y];
            textChanged = false;
            currentData[x, y] = textBox[currentIndex].Text;

            if (placeMode == 1) {
                bool verify = true;
                List<int> places = new List<int>();
                // Collects the row numbers in column x whose text equals the new value; the row y
                // is scanned only when the column has fewer than four matches.
                for (int i = 0; i < gridDimensionY; i++) {
                    if (textBox[x + i * gridDimensionX].Text.Equals(currentData[x, y]))
                        places.Add(i);
                }
                if (places.Count < 4) {
                    places.Clear();
                    for (int i = 0; i < gridDimensionX; i++) {
                        if (textBox[i + y * gridDimensionX].Text.Equals(currentData[x, y]))
                            places.Add(i);
                    }
                }
                // Needs at least four matches, then removes the first adjacent pair found from the
                // end, and searches once more. Finding a second pair means two adjacent pairs of
                // the same number. Example: matches [0,1,3,4] lose 3,4 and then 0,1, so the entry
                // is rejected; [0,1,3,5] lose only 0,1, and [3,5] passes.
                if (places.Count >= 4) {
                    for (int i = places.Count - 1; i > 0; i--) {
                        if (places[i] - places[i - 1] == gridDimensionX || places[i] - places[i - 1] == 1) {
                            places.RemoveAt(i);
                            places.RemoveAt(i - 1);
                            verify = false;
                            break;
                        }
                    }
                    if (!verify) {
                        verify = true;
                        for (int i = places.Count - 1; i > 0; i--) {
                            if (places[i] - places[i - 1] == gridDimensionX || places[i] - places[i - 1] == 1) {
                                places.RemoveAt(i);
                                places.RemoveAt(i - 1);
                                verify = false;
                                break;
                            }
                        }
                    }
                }
                if (!verify) {
                    MessageBox.Show(string.Format("同じ数字({0})が縦(または横)方向に隣り合うペアを\n２組以上配置することはできません。", currentData[x, y]),
                        "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Restores both the label and currentData to the value before the edit.
                    textBox[currentIndex].Text = currentData[x, y] = prevData;
                    return;
                }
                places.Clear();
                // With recording on, TextVerified(1) pushes the undo entry; if it fails only
                // currentData is rolled back.
                if (cvMode == 0)
                    if (!TextVerified(1)) {
                        currentData[currentIndex % gridDimensionX, currentIndex / gridDimensionX] = prevData;
                        return;
                    }
                // Button 7 is enabled whenever cvCount is not negative.
                if (cvCount >= 0) EnableButton(7, true);
                else EnableButton(7, false);
            }
        }

        // textBox_TextChanged 危険防止チェック
        private bool TextVerified(int flags)
        {
            // With no selected cell there is nothing to check, so the edit is treated as invalid.
            if (currentIndex < 0) return false;
            string checkBuffer = textBox[currentIndex].Text;
            if (!checkBuffer.Equals(string.Empty)) {
                // The allowed range uses the longer side, so a 5x4 grid accepts 1 to 5 in every
                // cell; empty text skips the check.
                int dimension = (gridDimensionX > gridDimensionY) ? gridDimensionX : gridDimensionY;
                bool inRange = true;
                string errorData = string.Empty;
                if (int.Parse(checkBuffer) <= 0 || int.Parse(checkBuffer) > dimension) {
                    errorData = checkBuffer;
                    inRange = false;
                }
                if (!inRange) {
                    MessageBox.Show(string.Format("入力数字({0})が不適切です。1～{1}の半角数字を入力して下さい。",
                            errorData, dimension), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // flags 0 only checks the range; any other value also records an undo entry in mode 1.
            if (flags == 0)
                return true;

            if (placeMode == 1) {
                int x, y;
                x = currentIndex % gridDimensionX;
                y = currentIndex / gridDimensionX;
                // An entry is added only when the value really changed. It holds {x, y, previous
                // value}, with -1 standing for an empty cell. The entries that undo stepped back
                // over are dropped first.
                if (cvMode == 0 && !prevData.Equals(currentData[x, y])) {
                    int preData = prevData.Equals(string.Empty) ? -1 : int.Parse(prevData);
                    // Example: with 5 entries and cvCount 2, entries 3 and 4 are removed, the new
                    // one becomes entry 3 and cvCount becomes 3.
                    if (cvCount + 1 < cvData.Count) cvData.RemoveRange(cvCount + 1, cvData.Count - cvCount - 1);
                    cvData.Add(new int[3] { x, y, preData });
                    cvCount = cvData.Count - 1;
                }
            }
            return true;
        }
        // TextBox_MouseDown
        private void textBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Mode 1 clicks select a cell; modes 2 and 3 clicks toggle whether it is hidden.
            if (placeMode != 1 && placeMode != 2 && placeMode != 3) return;
            int i, index = -1;

            for (i = 0; i < textBox.Length; i++)
                if (textBox[i].Equals(sender))
                {
                    index = i; break;
                }
            if (index < 0) return;

            int x = index % gridDimensionX;
            int y = index / gridDimensionX;
            if (placeMode == 1)
            {
                // Turns recording on and saves the cell's current value as the baseline that later
                // edits are compared against.
                cvMode = 0;
                prevData = currentData[x, y];
                SelectTextBox(currentIndex, false);
                SelectTextBox(index, true);
            }
            else if (placeMode == 2 || placeMode == 3)
            {
                // Toggling is refused while the worker thread runs, since it writes isHide as
                // well.
                if (currentThread != null && currentThread.IsAlive) return;
                // A hidden cell gets backColor as its background; in mode 3 its text also takes
                // lineColor, and unhiding resets the text to black.
                if (isHide[x, y])
                {
                    textBox[index].BackColor = Color.Transparent;
                    if (placeMode == 3)
                        textBox[index].ForeColor = Color.Black;
                    isHide[x, y] = false;
                }
                else
                {
                    if (placeMode == 2)
                        textBox[index].BackColor = backColor;
                    else {
                        textBox[index].BackColor = backColor;
                        textBox[index].ForeColor = lineColor;
                    }
                    isHide[x, y] = true;
                }
                // Mode 2 records {x, y, hidden}. Mode 3 also stores the previous cvCount and sets
                // undoCount to the list length. A new click first drops the entries that undo
                // stepped back over, so redo ends there.
                if (placeMode == 2) {
                    if (cvCount + 1 < cvData.Count) cvData.RemoveRange(cvCount + 1, cvData.Count - cvCount - 1);
                    EnableButton(8, false);
                    cvData.Add(new int[3] { x, y, (isHide[x, y] ? 1 : 0) });
                    cvCount = cvData.Count - 1;
                }
                else if (placeMode == 3)
                {
                    // Mode 3 truncates by undoCount instead of cvCount. Example: 6 entries and
                    // undoCount 4 drop entries 4 and 5, then the new entry brings undoCount to 5.
                    // The fourth value keeps the cvCount from before this click.
                    if (undoCount < cvData.Count) cvData.RemoveRange(undoCount, cvData.Count - undoCount);
                    cvData.Add(new int[4] { x, y, (isHide[x, y] ? 1 : 0), cvCount });
                    ++cvCount;
                    undoCount = cvData.Count;
                }
                if (cvCount >= 0) EnableButton(7, true);
                else EnableButton(7, false);
            }
        }

        // textBox_MouseUp
        private void textBox_MouseUp(object sender, MouseEventArgs e)
        {
            // In mode 3 every click release checks whether the puzzle is solved, then calls
            // FollowSolvePuzzle with an empty list.
            if (placeMode == 3)
            {
                if (IsAllSolved())
                    MessageBox.Show("正解");
                FollowSolvePuzzle(new List<int[]>());
            }
        }

        // TextBox_KeyDown
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Down) || e.KeyCode.Equals(Keys.Left)
            || e.KeyCode.Equals(Keys.Right) || e.KeyCode.Equals(Keys.Up))
            {
                e.Handled = true;
                // Movement starts from shiftIndex, split into column and row.
                Point old = new Point(shiftIndex % gridDimensionX, shiftIndex / gridDimensionX);
                int index = old.Y * gridDimensionX + old.X;
                // Outside modes 2 and 3 the cursor wraps. Right past a row end goes to the start
                // of the next row, and Left to the end of the previous one. Up from the top row
                // goes to the bottom of the previous column, and Down from the bottom row goes to
                // the top of the next column. In a 7x7 grid, Up from index 3 gives 2 + 6*7 = 44.
                // At the far corners, and in modes 2 and 3, an edge press does nothing.
                if (e.KeyCode.Equals(Keys.Right))
                {
                    if (old.X < gridDimensionX - 1) index++;
                    else if (placeMode != 2 && placeMode != 3 && old.Y < gridDimensionY - 1)
                        index = (old.Y + 1) * gridDimensionX;
                    else return;
                }
                else if (e.KeyCode.Equals(Keys.Left))
                {
                    if (old.X > 0) index--;
                    else if (placeMode != 2 && placeMode != 3 && old.Y > 0)
                        index = (gridDimensionX - 1) + (old.Y - 1) * gridDimensionX;
                    else return;
                }
                else if (e.KeyCode.Equals(Keys.Up))
                {
                    if (old.Y > 0) index = old.X + (old.Y - 1) * gridDimensionX;
                    else if (placeMode != 2 && placeMode != 3 && old.X > 0)
                        index = old.X - 1 + (gridDimensionY - 1) * gridDimensionX;
                    else return;
                }
                else if (e.KeyCode.Equals(Keys.Down))
                {
                    if (old.Y < gridDimensionY - 1) index = old.X + (old.Y + 1) * gridDimensionX;
                    else if (placeMode != 2 && placeMode != 3 && old.X < gridDimensionX - 1)
                        index = old.X + 1;
                    else return;
                }
                // Before leaving a mode-1 cell, the pending edit is recorded; if that fails the
                // cursor stays, otherwise recording is switched on.
                if (placeMode == 1) {
                    if (currentIndex >= 0) {
                        bool verified = false;
                        if (cvMode == 0) {
                            if (!TextVerified(1)) {
                                e.Handled = true;
                                verified = true;
                            }
                        } else
                            cvMode = 0;
                        if (undoCount > 0) EnableButton(7, true);
                        else EnableButton(7, false);
                        if (redoCount > 0) EnableButton(8, true);
                        else EnableButton(8, false);
                        if (verified) return;
                    }
                    SelectTextBox(currentIndex, false);
                    SelectTextBox(index, true);
                    // prevData becomes the baseline for the cell now at currentIndex, read after
                    // the two selection calls.
                    prevData = currentData[currentIndex % gridDimensionX, currentIndex / gridDimensionX];
                }
            }
            else if (e.KeyCode.Equals(Keys.Return)) {
                if (placeMode == 2 || placeMode == 3) {
                    return;
                }
            }
            else if (e.KeyCode.Equals(Keys.Delete))
            {
                // Clearing the text raises textBox_TextChanged with empty text, which handles the
                // empty case.
                if (placeMode == 1 && !textBox[currentIndex].Text.Equals(string.Empty))
                {
                    textBox[currentIndex].Text = "";
                    textBox[currentIndex].BackColor = highlightColor;
                }
            }
        }

        // TextBox_PreviewKeyDown
        private void textBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The arrow keys would move the focus to a button; as input keys they reach
            // textBox_KeyDown, which moves the cell cursor.
            e.IsInputKey = e.KeyCode >= Keys.Left && e.KeyCode <= Keys.Down;
        }

        // TextBox_KeyUp
        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
        }

        // 呈示条件を作成
        private void button0_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            placeMode = 0;
            // A puzzle that is not saved needs confirmation before it is discarded.
            if (!saveData)
                if (MessageBox.Show("現在のパズルは破棄されます。よろしいですか？\n自動出題を実行しない場合は「キャンセル」をクリックしてください。", "現パズルの破棄",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK) return;
            ClearTableModification();
            ResetNumberTable();
            // A new Random is created for each generation run.
            rand = new Random();
            SetCurrentCell();
            // Only button 9 is put in buttonEnabled before EnableButtons applies the list.
            buttonEnabled.Clear();
            buttonEnabled.Add(9);
            EnableButtons();
            保存ToolStripMenuItem.Enabled = false;
            // Toolbar buttons at index 6 and above stay usable during generation; all lower ones
            // are disabled.
            for (int i = 0; i < toolStripButton.Length; i++)
                if (i >= 6) toolStripButton[i].Enabled = true;
                else toolStripButton[i].Enabled = false;
            SetStatusLabel(1, "パズル作成中...");
            SetStatusLabel(2, "");
            EnableTimer(true);
            // The flag is reset before the thread starts, so a stop request left from an earlier
            // run does not end this one at once.
            quitProcess = false;
            currentThread = new Thread(new ThreadStart(PlaceNumberOnTable));
            currentThread.Start();
        }

        // 出題用呈示条件表を作成(thread)
        private void PlaceNumberOnTable()
        {
            // Runs on the worker thread: each attempt clears isHide, builds a first pattern and
            // tries to finish a puzzle, repeating until AutoMakePuzzle returns true.
            int x, y;
            for (; ;) {
                // 出題用に非表示状態にし,テーブル初期化
                for (y = 0; y < gridDimensionY; y++)
                    for (x = 0; x < gridDimensionX; x++)
                        isHide[x, y] = false;
                // The stop flag is checked here, once per attempt.
                if (quitProcess) break;
                SetInitialPattern(); // 出題用呈示条件の仮組み
                if (AutoMakePuzzle()) break; // 乱数調整
            }
            // After a stop, the UI follow-up is skipped.
            if (quitProcess) return;
            // ﾗﾝﾀﾞﾑで左右&上下反転する
            int pattern = rand.Next(4);
            switch (pattern)
            {
                case 1: // 左右反転
                    HorizontalFlip(); break;
                case 2: // 上下反転
                    VerticalFlip(); break;
                case 3: // 左右反転＆上下反転
                    HorizontalFlip();
                    VerticalFlip(); break;
                case 0: break; // ﾊﾟﾀｰﾝ切替なし
            }
            // Invoke runs the follow-up on the UI thread, where the controls were created, and
            // blocks the worker until it returns.
            Invoke(followPlaceNumberDelegate);
        }
    }
}
