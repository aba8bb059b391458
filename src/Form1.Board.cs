/*
 * Runs the board side of a grid number puzzle form: ResizeGridDimension must run first, because it
 * allocates the cell arrays, builds one Label per cell on a PictureBox and lays out the numbered
 * buttons that every other method indexes. Cell state lives in currentData (text), isHide (hidden
 * flag) and the Labels' colours, and all of these are kept in step by the handlers. Undo and redo
 * walk the shared cvData history with undoCount, redoCount and cvCount, and the entry layout
 * depends on placeMode (1: values, 2: single toggles, 3: grouped toggles). Most handlers do
 * nothing while currentThread is alive. timer1_Tick drives the clock and, in placeMode 0, starts
 * PlaceNumberOnTable on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace OnlyOne
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Tries each cell of one line (a row when mode is 0, a column otherwise) as a hidden
        /// candidate; positions holds the varying coordinate and line the fixed one. Returns a
        /// single pair route when exactly one qualifies, otherwise every single-cell route found.
        /// </summary>
        private List<int[]> FindRouteClosingCells(int mode, int line, List<int> positions, List<Point[]> pairs)
        {
            bool isClosed;
            List<Point[]> pairsCopy = new List<Point[]>();
            int x1, y1, x2, y2;
            List<int[]> routes = new List<int[]>();
            int n, p, m;

            // The pair pass needs at least three cells; with two or fewer, routes stays empty and
            // control falls through to the single-cell pass.
            if (positions.Count > 2)
            {
                for (n = 0; n < positions.Count; n++)
                {
                    x1 = (mode == 0 ? positions[n] : line);
                    y1 = (mode == 0 ? line : positions[n]);
                    // The last index wraps to positions[0], so with cells {a,b,c} the pairs tried
                    // are a-b, b-c and c-a.
                    if (n < positions.Count - 1)
                    {
                        x2 = (mode == 0 ? positions[n + 1] : line);
                        y2 = (mode == 0 ? line : positions[n + 1]);
                    }
                    else
                    {
                        x2 = (mode == 0 ? positions[0] : line);
                        y2 = (mode == 0 ? line : positions[0]);
                    }

                    // Both cells are hidden only for the IsClosedRouteAt check and are unhidden
                    // again below, so isHide is back as it was on return.
                    this.isHide[x1, y1] = true;
                    this.isHide[x2, y2] = true;

                    // A fresh copy of pairs is passed for each tried pair, so anything
                    // IsClosedRouteAt does to its list does not carry into the next one.
                    pairsCopy.Clear();
                    for (p = 0; p < pairs.Count; p++)
                        pairsCopy.Add(pairs[p]);

                    // Only the first cell of the pair is given to IsClosedRouteAt, with both cells
                    // hidden while it runs.
                    if (this.IsClosedRouteAt(x1, y1, pairsCopy))
                    {
                        routes.Add(new int[] { x1, y1, x2, y2 });
                    }

                    this.isHide[x1, y1] = false;
                    this.isHide[x2, y2] = false;
                }
            }

            // Exactly one pair route is returned as is. Zero or several pair routes are thrown
            // away and the line is tried again one cell at a time.
            if (routes.Count == 1)
            {
                return routes;
            }

            routes.Clear();

            for (m = 0; m < positions.Count; m++)
            {
                x1 = (mode == 0 ? positions[m] : line);
                y1 = (mode == 0 ? line : positions[m]);

                this.isHide[x1, y1] = true;

                // Here pairs itself is passed, not a copy, so any change IsClosedRouteAt makes to
                // it carries into the next cell.
                isClosed = this.IsClosedRouteAt(x1, y1, pairs);
                if (isClosed)
                {
                    // Single-cell entries hold two values and pair entries hold four, so a caller
                    // can tell the two result kinds apart by array length.
                    routes.Add(new int[] { x1, y1 });
                }

                this.isHide[x1, y1] = false;
            }

            return routes;
        }

        #region [ Reset ]
        private void button6_Click(object sender, EventArgs e)
        {
            // Reset is ignored while a worker thread is running, so the board is not changed under
            // it.
            if (this.currentThread != null && this.currentThread.IsAlive)
            {
                return;
            }

            // The cells are unhidden and recoloured, but currentData is kept, so the numbers on
            // the board stay.
            this.ClearTableModification();
            for (int i = 0; i < gridDimensionY; i++)
            {
                for (int j = 0; j < gridDimensionX; j++)
                {
                    if (isHide[j, i])
                        isHide[j, i] = false;
                }
            }

            // Moves the current cell to the first empty cell in row-major order.
            this.SetCurrentCell();

            // Emptying the history and zeroing all three counters leaves nothing to undo or redo,
            // so buttons 6 to 8 are disabled next.
            this.cvData.Clear();
            undoCount = redoCount = cvCount = 0;

            EnableButton(6, false);
            EnableButton(7, false);
            EnableButton(8, false);
            // In placeMode 3, buttons 3 to 5 come back. The clock label is cleared only when the
            // timer has stopped, so a running clock keeps showing.
            if (placeMode == 3)
            {
                if (!button[3].Enabled)
                    EnableButton(3, true);
                if (!button[4].Enabled)
                    EnableButton(4, true);
                if (!button[5].Enabled)
                    EnableButton(5, true);

                if (!this.timer1.Enabled)
                    SetStatusLabel(2, "");

                SetStatusLabel(1, "");
            }
        }
        #endregion

        #region [ Undo ]
        private void button7_Click(object sender, EventArgs e)
        {
            if (this.currentThread != null && this.currentThread.IsAlive)
            {
                return;
            }

            SetStatusLabel(1, "");
            // Outside placeMode 3, undo starts at cvCount, the newest applied entry. In placeMode
            // 3 it steps back one from undoCount and stops at 0.
            if (placeMode != 3)
                undoCount = cvCount;
            else
                undoCount = (undoCount > 0 ? undoCount - 1 : 0);

            this.cvMode = 1;

            if (placeMode == 1)
            {
                // In placeMode 1 an entry is {x, y, value}, with -1 standing for an empty cell.
                if (cvData.Count < 1)
                    return;

                int x = cvData[undoCount][0];
                int y = cvData[undoCount][1];

                // The highlight moves off the old cell before currentIndex is pointed at the
                // undone cell.
                this.SelectTextBox(currentIndex, false);

                currentIndex = shiftIndex = x + y * gridDimensionX;
                this.prevData = textBox[currentIndex].Text;
                textBox[currentIndex].Text = cvData[undoCount][2] == -1 ? string.Empty : cvData[undoCount][2].ToString();
                this.currentData[x, y] = textBox[currentIndex].Text;
                this.TextVerified(1);
                this.SelectTextBox(currentIndex, true);

                // The entry is overwritten with the text that was there before the undo, so the
                // same slot can be replayed by redo. Example: undoing {2,3,5} over a cell showing
                // 7 writes 5 into the cell and stores {2,3,7}.
                this.cvData.RemoveAt(undoCount);
                cvData.Insert(undoCount, new int[] { x, y, prevData.Equals(string.Empty) ? -1 : int.Parse(prevData) });

                // After undoing entry 0, cvCount becomes -1, and the check below then disables
                // button 7.
                undoCount--;
                cvCount = undoCount;
            }
            else if (placeMode == 2)
            {
                int x = cvData[undoCount][0];
                int y = cvData[undoCount][1];

                currentIndex = x + y * gridDimensionX;
                // In placeMode 2 an entry is {x, y, state}. Undo flips isHide and the colour back,
                // and stores the flipped state so redo flips it again.
                if (isHide[x, y])
                    textBox[currentIndex].BackColor = Color.Transparent;
                else
                    textBox[currentIndex].BackColor = backColor;

                isHide[x, y] = !isHide[x, y];
                this.cvData.RemoveAt(undoCount);
                this.cvData.Insert(undoCount, new int[] { x, y, isHide[x, y] ? 1 : 0 });
                undoCount--;
                cvCount = undoCount;
            }
            else if (placeMode == 3)
            {
                // In placeMode 3 an entry is {x, y, state, group}. State 0 records that the cell
                // was unhidden and 1 that it was hidden, so undo applies the opposite.
                if (cvData.Count < 1)
                    return;

                int group = cvData[undoCount][3];

                // Walks backwards through every entry that shares the group of the starting one.
                // It stops on the first different group, stepping back onto the group's first
                // index, or at index 0.
                while (true)
                {
                    if (cvData[undoCount][3] != group)
                    {
                        undoCount++;
                        break;
                    }

                    int x = cvData[undoCount][0];
                    int y = cvData[undoCount][1];
                    currentIndex = shiftIndex = x + y * gridDimensionX;
                    switch(cvData[undoCount][2])
                    {
                        case 0 :
                            textBox[currentIndex].BackColor = backColor;
                            textBox[currentIndex].ForeColor = lineColor;
                            isHide[x, y] = true;
                            break;
                        case 1 :
                            textBox[currentIndex].BackColor = Color.Transparent;
                            textBox[currentIndex].ForeColor = Color.Black;
                            isHide[x, y] = false;
                            break;
                    }

                    // The entry is swapped for a new array holding the same four values, so the
                    // history content does not change.
                    this.cvData.Insert(undoCount, new int[] { x, y, cvData[undoCount][2], group });
                    this.cvData.RemoveAt(undoCount + 1);

                    if (undoCount == 0)
                        break;
                    else
                        undoCount--;
                }

                // This leaves undoCount on the first index of the undone group and redoCount just
                // before it. Example: groups [A,A,B,B,B] with undoCount 5 undo indices 4, 3 and 2,
                // ending with undoCount 2 and redoCount 1. A second undo ends with undoCount 0 and
                // redoCount -1.
                redoCount = undoCount - 1;

                // Buttons 3 to 5 are available only while the puzzle is not fully solved.
                bool isSolved = this.IsAllSolved();
                for (int i = 3; i < 6; i++)
                {
                    if (isSolved)
                        button[i].Enabled = false;
                    else
                        button[i].Enabled = true;
                }

                // With undoCount at 0 the whole history has been undone, so buttons 6 and 7 are
                // turned off.
                if (undoCount == 0)
                {
                    EnableButton(6, false);
                    EnableButton(7, false);
                }
                else
                    EnableButton(6, true);
            }

            if (placeMode != 3 && undoCount < 0)
                EnableButton(7, false);
            // Any undo leaves something to redo, so button 8 is always turned on.
            if (!button[8].Enabled)
                EnableButton(8, true);
        }
        #endregion

        #region [ Redo ]
        private void button8_Click(object sender, EventArgs e)
        {
            if (this.currentThread != null && this.currentThread.IsAlive)
            {
                return;
            }

            SetStatusLabel(1, "");
            // placeMode 3 moves one past redoCount, capped at the last index. The other modes
            // replay the entry just after cvCount, e.g. cvCount -1 replays entry 0.
            redoCount = (placeMode == 3 ? (redoCount < cvData.Count - 1 ? redoCount + 1 : cvData.Count - 1) : cvCount + 1);
            this.cvMode = 1;

            if (placeMode == 1)
            {
                int x = cvData[redoCount][0];
                int y = cvData[redoCount][1];

                this.SelectTextBox(currentIndex, false);

                currentIndex = shiftIndex = x + y * gridDimensionX;
                this.prevData = textBox[currentIndex].Text;
                textBox[currentIndex].Text = cvData[redoCount][2] == -1 ? string.Empty : cvData[redoCount][2].ToString();
                this.currentData[x, y] = textBox[currentIndex].Text;
                this.TextVerified(1);
                cvCount = redoCount;
                this.SelectTextBox(currentIndex, true);

                // As in undo, the slot is overwritten with the text being replaced, so the entry
                // toggles between the two values on each undo and redo.
                this.cvData.RemoveAt(redoCount);
                this.cvData.Insert(redoCount, new int[] { x, y, prevData.Equals(string.Empty) ? -1 : int.Parse(prevData) });
            }
            else if (placeMode == 2)
            {
                int x = cvData[redoCount][0];
                int y = cvData[redoCount][1];

                currentIndex = x + y * gridDimensionX;
                if (isHide[x, y])
                    textBox[currentIndex].BackColor = Color.Transparent;
                else
                    textBox[currentIndex].BackColor = backColor;

                // A redo in placeMode 2 is the same flip as an undo, applied to the next entry.
                isHide[x, y] = !isHide[x, y];
                cvCount = redoCount;
                this.cvData.RemoveAt(redoCount);
                this.cvData.Insert(redoCount, new int[] { x, y, isHide[x, y] ? 1 : 0 });
            }
            else if (placeMode == 3)
            {
                int group = cvData[redoCount][3];
                // Walks forward through the group and applies each recorded action again: state 0
                // unhides, state 1 hides. It stops on the first different group, stepping back
                // onto the group's last index, or at the end of the list.
                while (true)
                {
                    if (cvData[redoCount][3] != group)
                    {
                        redoCount--;
                        break;
                    }

                    int x = cvData[redoCount][0];
                    int y = cvData[redoCount][1];
                    currentIndex = shiftIndex = x + y * gridDimensionX;
                    switch(cvData[redoCount][2])
                    {
                        case 0 :
                            textBox[currentIndex].BackColor = Color.Transparent;
                            textBox[currentIndex].ForeColor = Color.Black;
                            isHide[x, y] = false;
                            break;
                        case 1 :
                            textBox[currentIndex].BackColor = backColor;
                            textBox[currentIndex].ForeColor = lineColor;
                            isHide[x, y] = true;
                            break;
                    }

                    this.cvData.Insert(redoCount, new int[] { x, y, cvData[redoCount][2], group });
                    this.cvData.RemoveAt(redoCount + 1);

                    if (redoCount == cvData.Count - 1)
                        break;
                    else
                        redoCount++;
                }

                // undoCount is set one past the redone group. Example: with [A,A,B,B,B] and
                // redoCount -1, redo covers indices 0 and 1 and ends with redoCount 1 and
                // undoCount 2. The next redo reaches index 4 and sets undoCount 5, which equals
                // the count, so button 8 is disabled.
                undoCount = redoCount + 1;

                bool isSolved = this.IsAllSolved();
                for (int i = 3; i < 6; i++)
                {
                    if (isSolved)
                        button[i].Enabled = false;
                    else
                        button[i].Enabled = true;
                }
                if (!button[6].Enabled)
                    EnableButton(6, true);
                if (undoCount == cvData.Count)
                    EnableButton(8, false);
                else
                    EnableButton(8, true);
            }

            if (!button[7].Enabled)
                EnableButton(7, true);
            // For modes 1 and 2, cvCount at the last index (greater than Count - 2) means nothing
            // is left to redo.
            if (placeMode != 3 && cvCount > cvData.Count - 2)
                EnableButton(8, false);
        }
        #endregion

        #region [ Exit ]
        private void button9_Click(object sender, EventArgs e)
        {
            // false takes the in-game path of QuitProcess: no save prompt, and the board state is
            // cleared.
            QuitProcess(false);
        }
        #endregion 

        #region [ Set ]
        private void button10_Click(object sender, EventArgs e)
        {
            if (currentThread != null && currentThread.IsAlive) return;
            // The button toggles the menu. It opens just right of button 9, converted from client
            // to screen coordinates through the form Location and the tool strip height.
            if (!this.contextMenuStrip1.Visible)
            {
                this.contextMenuStrip1.Show(new Point(Location.X + this.button[9].Right + 2, Location.Y + 6 + this.toolStrip1.Height + button[9].Top), ToolStripDropDownDirection.BelowRight);
            }
            else
                this.contextMenuStrip1.Hide();
        }
        #endregion

        #region [ Numbering Buttons ]
        private void button_Click(object sender, EventArgs e)
        {
            // The digit buttons only act in placeMode 1.
            if (placeMode != 1)
            {
                return;
            }

            if (this.currentIndex < 0)
            {
                MessageBox.Show("入力するマスをクリックして下さい。");
                return;
            }

            int buttonNumber = 0;
            // buttonNumber becomes the sender's index in button. A sender not found in the array
            // gives button.Length.
            foreach (Button control in this.button)
            {
                if (control.Equals(sender))
                    break;
                else
                    buttonNumber++;
            }

            // Index 11 clears the cell, and indices 12 to 21 append the digits 0 to 9. Example:
            // button[15] gives num 4, minus 1, so "3" is appended. Appending lets a cell hold
            // numbers of more than one digit.
            if (buttonNumber > 10)
            {
                int num = buttonNumber - 11;
                if (num == 0)
                {
                    textBox[currentIndex].Text = string.Empty;
                }
                else
                {
                    num--;
                    textBox[currentIndex].Text = textBox[currentIndex].Text + num;
                }
                textBox[currentIndex].Focus();
            }
        }
        #endregion

        public void ResizeGridDimension(int x, int y)
        {
            // The timer is stopped before the arrays are replaced, so a tick cannot read the old
            // board sizes.
            EnableTimer(false);
            gridDimensionX = x;
            gridDimensionY = y;

            currentData = new string[x, y];
            isHide = new bool[x, y];
            orgHide = new bool[x, y];

            // The new Labels get every input handler here. Their size and position are set further
            // down, once cellSize is known.
            textBox = new Label[x * y];
            for (int i = 0; i < textBox.Length; i++)
            {
                textBox[i] = new Label();
                textBox[i].TextAlign = ContentAlignment.MiddleCenter;
                textBox[i].MouseDown += new MouseEventHandler(this.textBox_MouseDown);
                textBox[i].MouseUp += new MouseEventHandler(this.textBox_MouseUp);
                textBox[i].KeyDown += new KeyEventHandler(this.textBox_KeyDown);
                textBox[i].PreviewKeyDown += new PreviewKeyDownEventHandler(this.textBox_PreviewKeyDown);
                textBox[i].KeyUp += new KeyEventHandler(this.textBox_KeyUp);
                textBox[i].TextChanged += new EventHandler(this.textBox_TextChanged);
            }

            // The base window is 385 by 570 for 10 by 10 cells, scaled with the grid. The integer
            // division happens before the conversion to double.
            double width = (385 * gridDimensionX) / 10;
            double height = (570 * gridDimensionY) / 10;

            int screenWidth = Screen.PrimaryScreen.Bounds.Width;
            // Width is capped at the screen width. The height cap is the screen width scaled by
            // the height-to-width ratio, so a capped window keeps its shape.
            formWidth = (width < screenWidth ? width : screenWidth);
            formHeight = (height < screenWidth * height / width ? height : screenWidth * height / width);

            // cvMode is held at -1 while the board is rebuilt and restored to its earlier value at
            // the end, so handlers that read it see -1 during layout.
            int cvModeNow = cvMode;
            if (cvMode > -1) 
                cvMode = -1;

            width = formWidth * 0.94;
            height = formHeight * 0.75;
            // The cell size is the smaller of the two fits, with the grid taking 94% of the width
            // and 75% of the height. Example: 10x10 on a wide screen gives min(361.9/10, 427.5/10)
            // = 36.19.
            cellSize = ((width / gridDimensionX) < (height / gridDimensionY) ? (width / gridDimensionX) : (height / gridDimensionY));

            // The window is then resized around the grid, leaving 100 pixels of side margin and
            // 178 pixels for the rows of controls.
            formWidth = (cellSize * gridDimensionX + 3) + 100;
            formHeight = (cellSize * gridDimensionY) + 3 + 178;

            double f;
            // The font point size follows the cell size. It is cellSize/2.2 above 36 or from 2.2
            // to just under 35, cellSize/2 from 35 to 36, and 1 below 2.2. Example: 36.19 gives
            // about 16.45.
            if (cellSize > 36 || (cellSize < 35 && cellSize >= 2.2))
                f = cellSize / 2.2;
            else if (cellSize >= 35)
                f = cellSize / 2;
            else
                f = 1;

            // The rows are laid out top-down: buttons 7 to 10 under the tool strip, buttons 11 to
            // 21 below them, then the canvas. Each row is centred and spaced by 0.3 of a digit
            // button's width.
            double buttonHeight = button[10].Height;
            double hpos = toolStrip1.Bottom + 10;
            width = button[11].Width;
            double wpos = 0.3 * width; 

            width = button[7].Width + button[8].Width + button[9].Width + button[10].Width + 2*wpos;

            button[7].Location = new Point((int)((formWidth - width) * 0.5), (int)hpos);
            for (int i = 8; i < 11; i++)
                button[i].Location = new Point(button[i - 1].Right + (int)wpos, (int)hpos);

            hpos += 1.3 * buttonHeight;

            width = button[11].Width + 10 * button[12].Width + 10 * wpos;
            button[11].Location = new Point((int)((formWidth - width) / 2), (int)hpos);
            for (int i = 12; i < 22; i++)
                button[i].Location = new Point(button[i - 1].Right + (int)wpos, (int)hpos);

            hpos += 1.3 * buttonHeight;

            this.canvas = new PictureBox();
            
            // The canvas is 2 pixels larger than the grid so the outer border drawn at offset 1
            // fits.
            this.canvas.ClientSize = new Size((int)(gridDimensionX * cellSize) + 2, (int)(gridDimensionY * cellSize) + 2);
            this.canvas.Location = new Point((int)((formWidth - this.canvas.Width) * 0.5), (int)hpos);

            Font font = new Font("MS UI Gothic", (float)f, FontStyle.Bold, GraphicsUnit.Point, 128);
            for (int i = 0; i < textBox.Length; i++)
            {
                int xPos = i % gridDimensionX;
                int yPos = i / gridDimensionX;
                textBox[i].Font = font;
                textBox[i].Width = (int)cellSize;
                textBox[i].Height = (int)cellSize;

                // Each Label sits directly right of its left neighbour and below the Label above
                // it, starting at 1. Casting cellSize to int keeps the cells on whole pixels.
                if (yPos == 0)
                {
                    hpos = 1;
                }
                else
                {
                    hpos = textBox[i - gridDimensionX].Bottom;
                }
                if (xPos == 0)
                {
                    width = 1;
                }
                else
                {
                    width = textBox[i - 1].Right;
                }
                textBox[i].Location = new Point((int)width, (int)hpos);
                textBox[i].BackColor = Color.Transparent;
                this.canvas.Controls.Add(textBox[i]);
            }

            this.Controls.Add(this.canvas);

            // Buttons 0 to 2 and then 4 to 6 are centred in two rows under the canvas. Button 3 is
            // made invisible and is not added to the form.
            width = button[0].Width + button[1].Width + button[2].Width + 2 * wpos;
            hpos = this.canvas.Bottom + wpos;
            button[0].Location = new Point((int)((formWidth - width) / 2), (int)hpos);
            for (int i = 1; i < 3; i++)
                button[i].Location = new Point(button[i - 1].Right + (int)wpos, (int)hpos);

            width = button[4].Width + button[5].Width + button[6].Width + 2 * wpos;
            hpos += (int)(1.3f * buttonHeight);
            button[4].Location = new Point((int)((formWidth - width) / 2), (int)hpos);
            for (int i = 5; i < 7; i++)
                button[i].Location = new Point(button[i - 1].Right + (int)wpos, (int)hpos);

            for (int i = 0; i < button.Length; i++)
            {
                if (i == 3)
                    button[i].Visible = false;
                else
                    this.Controls.Add(button[i]);
            }
            this.ClientSize = new Size((int)formWidth, (int)formHeight);
            cvMode = cvModeNow;

            this.Cursor = Cursors.Arrow;

            // The grid lines are drawn into a bitmap that becomes the canvas background behind the
            // transparent Labels.
            Bitmap image = new Bitmap(canvas.Width, canvas.Height);
            gr = Graphics.FromImage(image);
            // DrawCanvas disposes the Graphics passed in, so gr is not usable after this call.
            this.DrawCanvas(gr, PointF.Empty);
            this.canvas.Image = image;
            // Clears all cell text and hidden flags for the new board.
            this.ResetNumberTable();

            this.Text = string.Format("俺だけパズル ({0}x{1})", gridDimensionX, gridDimensionY);
        }

        private void ClearTableModification()
        {
            for (int i = 0; i < gridDimensionY; i++)
            {
                for (int j = 0; j < gridDimensionX; j++)
                {
                    // Only colours are reset here. Text and isHide are left as they are.
                    textBox[j + i * gridDimensionX].BackColor = Color.Transparent;
                    textBox[j + i * gridDimensionX].ForeColor = Color.Black;
                }
            }
        }

        private void ResetNumberTable()
        {
            for (int i = 0; i < gridDimensionY; i++)
            {
                for (int j = 0; j < gridDimensionX; j++)
                {
                    currentData[j, i] = string.Empty;
                    textBox[j + i * gridDimensionX].Text = string.Empty;
                    this.isHide[j, i] = this.orgHide[j, i] = false;
                }
            }

            // Selection goes back to the first cell, and both status labels are cleared.
            this.currentIndex = 0;
            SetStatusLabel(2, "");
            SetStatusLabel(1, "");
        }

        public void DrawCanvas(Graphics gr, PointF po)
        {
            try
            {
                // PointF.Empty draws only the lines, shifted by 1 pixel to match the Labels at
                // offset 1 on the canvas. Any other origin also paints each cell's back colour and
                // text, so the whole board can be drawn at that point.
                if (po.Equals(PointF.Empty))
                {
                    // Lines step by the cell size cast to int, which keeps them on the same pixels
                    // as the Label edges.
                    for (int i = 1; i < gridDimensionY; i++)
                        gr.DrawLine(new Pen(SystemColors.WindowFrame), po.X, (po.Y + i * (int)this.cellSize + 1), po.X + (int)(gridDimensionX * this.cellSize) - 1, po.Y + i * (int)this.cellSize + 1);
                    for (int i = 1; i < gridDimensionX; i++)
                        gr.DrawLine(new Pen(SystemColors.WindowFrame), (po.X + i * (int)this.cellSize + 1), po.Y + 1, po.X + i * (int)this.cellSize + 1, po.Y + (int)(gridDimensionY * cellSize));

                    gr.DrawRectangle(new Pen(SystemColors.WindowText, 2), new Rectangle((int)po.X + 1, (int)po.Y + 1, (int)cellSize * gridDimensionX, (int)cellSize * gridDimensionY));
                }
                else
                {
                    for (int i = 1; i < gridDimensionY; i++)
                        gr.DrawLine(new Pen(SystemColors.WindowFrame), po.X, (po.Y + i * (int)this.cellSize), po.X + (int)(gridDimensionX * this.cellSize), po.Y + i * (int)this.cellSize);
                    for (int i = 1; i < gridDimensionX; i++)
                        gr.DrawLine(new Pen(SystemColors.WindowFrame), (po.X + i * (int)this.cellSize), po.Y, po.X + i * (int)this.cellSize, po.Y + (int)(gridDimensionY * cellSize));

                    gr.DrawRectangle(new Pen(SystemColors.WindowText, 2), new Rectangle((int)po.X, (int)po.Y, (int)cellSize * gridDimensionX, (int)cellSize * gridDimensionY));

                    int index;
                    for (int i = 0; i < gridDimensionY; i++)
                    {
                        for (int j = 0; j < gridDimensionX; j++)
                        {
                            index = j + i * gridDimensionX;
                            // The text is centred from its measured size, with small fixed offsets
                            // of 1 and 3 pixels. Cells whose back colour is not Transparent are
                            // filled first.
                            SizeF size = gr.MeasureString(currentData[j, i], textBox[0].Font);

                            if (!textBox[index].BackColor.Equals(Color.Transparent))
                                gr.FillRectangle(new SolidBrush(textBox[index].BackColor), (int)po.X + j * (int)cellSize, (int)po.Y + i * (int)cellSize, (int)cellSize, (int)cellSize);
                            gr.DrawString(textBox[index].Text, textBox[0].Font, new SolidBrush(textBox[index].ForeColor), new PointF(po.X + j * (int)cellSize + ((int)cellSize - size.Width) / 2 + 1, po.Y + i * (int)cellSize + ((int)cellSize - size.Height) / 2 + 3));
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
            }
            // The Graphics is disposed when drawing finishes or after an ArgumentException has
            // been swallowed.
            gr.Dispose();
        }

        public bool QuitProcess(bool exit)
        {
            this.Cursor = Cursors.Arrow;
            if (exit)
            {
                // When the application is closing and the data is unsaved, the user is asked. 0
                // exports, and the quit fails if the export fails. 2 cancels. Any other answer
                // goes on without saving.
                if (!saveData)
                {
                    int confirm = ConfirmSaveData(0);
                    switch (confirm)
                    {
                        case 0: //Yes
                            if (!ExportData())
                                return false;
                            break;
                        case 2: //Cancel
                            return false;
                    }
                }
                this.EnableTimer(false);
            }

            // A running job is stopped only once the save question has not cancelled the quit.
            if (currentThread != null && currentThread.IsAlive)
                currentThread.Abort();

            // quitProcess is set on both paths, before the in-game reset below.
            this.quitProcess = true;

            if (!exit)
            {
                // In placeMode 3 buttons 0 to 5 stay enabled, and in other modes 0 to 2. Button 10
                // is enabled in both.
                int firstDisabled = (placeMode == 3 ? 6 : 3);
                // SetStatusLabel treats any flag other than 1 as label 2, so this clears label 2.
                SetStatusLabel(3, "");
                // Modes 0 and 2 throw away the generated numbers and the original hidden pattern.
                // Mode 2 also sets button 2's caption back.
                if (placeMode == 0 || placeMode == 2)
                {
                    for (int i = 0; i < gridDimensionY; i++)
                    {
                        for (int j = 0; j < gridDimensionX; j++)
                        {
                            currentData[j, i] = string.Empty;
                            this.orgHide[j, i] = false;
                        }
                    }
                    if (placeMode == 2)
                        button[2].Text = "パターン出題(&P)";
                }
                
                // Outside placeMode 3, the timer stops and placeMode becomes -1, leaving no active
                // mode.
                if (placeMode != 3)
                {
                    this.EnableTimer(false);
                    placeMode = -1;
                }

                ButtonStatus(firstDisabled);

                // Nothing is left to save, so the save menu item is disabled. Every tool strip
                // button except 1 and 6 is enabled.
                saveData = true;
                保存ToolStripMenuItem.Enabled = false;

                for (int i = 0; i < this.toolStripButton.Length; i++)
                {
                    if (i == 6 || i == 1)
                        toolStripButton[i].Enabled = false;
                    else
                        toolStripButton[i].Enabled = true;
                }

                SetStatusLabel(1, "スレッドを中止しました。");
                SetStatusLabel(2, "");
            }

            return true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The clock counts one second for every four ticks and updates only on those ticks.
            // Example: timeCount 15000 is 3750 s, shown as 01:02:30. Hours do not wrap.
            timeCount++;
            if (timeCount % 4 == 0)
            {
                int[] clock = { timeCount / 4 % 60, timeCount / 4 / 60 % 60, timeCount / 4 / 60 / 60 };
                string[] clockText = new string[4];
                for (int i = 0; i < 3; i++)
                    clockText[i] = (clock[i] < 10 ? "0" + clock[i] : clock[i].ToString());
                clockText[3] = string.Format("{0}:{1}:{2}", clockText[2], clockText[1], clockText[0]);
                // The label is set through Invoke with setStatusLabelDelegate, unlike the direct
                // SetStatusLabel calls below.
                this.Invoke(setStatusLabelDelegate, 2, clockText[3]);
            }

            if (placeMode == 0 || placeMode == 2)
            {
                // In modes 0 and 2 the progress message appears once, on the fourth tick.
                if (timeCount == 4)
                    SetStatusLabel(1, "パズル作成中...");

                if (placeMode == 0 && timeCount % 4 == 0)
                {
                    // In mode 0 a new generation thread starts every fourth tick when none is
                    // running, so generation keeps restarting until the mode changes.
                    if (currentThread == null || !currentThread.IsAlive)
                    {
                        currentThread = new Thread(new ThreadStart(this.PlaceNumberOnTable));
                        currentThread.Start();
                    }
                }
            }
        }

        private void EnableTimer(bool enable)
        {
            if (enable)
            {
                // Enabling always restarts the count from zero, even if the timer is already
                // running.
                this.timeCount = 0;
                SetStatusLabel(2, "00:00:00");
                if (!this.timer1.Enabled)
                    this.timer1.Enabled = true;
            }
            else
            {
                if (this.timer1.Enabled)
                    this.timer1.Enabled = false;
                // Disabling also clears status label 1.
                SetStatusLabel(1, "");
            }
        }

        private void SetCurrentCell()
        {
            try
            {
                bool found = false;
                for (int i = 0; i < gridDimensionY; i++)
                {
                    for (int j = 0; j < gridDimensionX; j++)
                    {
                        // Finds the first empty cell in row-major order. If none is empty,
                        // currentIndex keeps its old value.
                        if (currentData[j, i].Equals(string.Empty))
                        {
                            currentIndex = j + i * gridDimensionX;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        break;
                }

                shiftIndex = currentIndex;
                textBox[currentIndex].Focus();
            }
            catch (Exception)
            {
            }
        }

        private void SelectTextBox(int index, bool select)
        {
            // A negative index means no cell is selected, so nothing happens.
            if (index < 0)
                return;

            if (placeMode == 1)
                textBox[index].Enabled = true;

            if (select)
            {
                // Only placeMode 1 shows the highlight colour. Deselecting sets the cell back to
                // Transparent in every mode.
                if (placeMode == 1)
                    textBox[index].BackColor = highlightColor;
                textBox[index].Focus();
                this.currentIndex = shiftIndex = index;
            }
            else
                textBox[index].BackColor = Color.Transparent;
        }

        private void EnableButton(int index, bool enable)
        {
            button[index].Enabled = enable;
        }

        private void EnableButtons()
        {
            // A button is enabled only if its index is in buttonEnabled. All other buttons are
            // disabled.
            for (int i = 0; i < this.button.Length; i++)
            {
                if (buttonEnabled.IndexOf(i) != -1)
                    button[i].Enabled = true;
                else
                    button[i].Enabled = false;
            }
        }

        public void ButtonStatus(int firstDisabled)
        {
            // The list is rebuilt from scratch on each call, so earlier settings do not carry
            // over.
            buttonEnabled.Clear();
            for (int i = 0; i < this.button.Length; i++)
            {
                // Buttons below firstDisabled plus button 10 are enabled: firstDisabled of 3
                // enables 0, 1, 2 and 10.
                if (i < firstDisabled || i == 10)
                    buttonEnabled.Add(i);
            }
            this.EnableButtons();
        }

        private void SetStatusLabel(int flags, string str)
        {
            // Flag 1 targets the first status label, and any other value targets the second.
            if (flags == 1)
                toolStripStatusLabel1.Text = str;
            else
                toolStripStatusLabel2.Text = str;
        }
    }
}
