/*
 * Drives the automatic solver for a grid puzzle in which cells are hidden until no row or column
 * shows a visible value twice. SolveAllAtOnce repeatedly takes the moves NextSolution gives. When
 * none remain it falls back to IterativelySolvePuzzle's trial search, records each committed move
 * in cvData, and stops when IsAllSolved succeeds or no single move is found. The history is then
 * passed through Invoke to FollowSolvePuzzle, which recolours the moved cells and sets the
 * buttons; outside play mode it instead clears the board and history and switches placeMode to 3.
 * All methods share isHide, currentData, cvData and the grid dimensions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace OnlyOne
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each pass commits at most one batch of moves. Every committed cell appends a row {x, y,
        /// 1, cvCount}, so all cells of one batch share a step number, and undoCount is then set to
        /// the new history length.
        /// </summary>
        private void SolveAllAtOnce()
        {
            List<int[]> list = new List<int[]>();
            while (true)
            {
                list = NextSolution();
                if (list.Count>0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Cells returned by NextSolution are hidden directly.
                        isHide[list[i][0], list[i][1]] = true;

                        // List操作
                        cvData.Add(new int[] { list[i][0], list[i][1], 1, cvCount });
                    }

                    cvCount++;
                    undoCount = cvData.Count;
                }
                else
                {
                    // 初期状態の隠す取り組みだけにする
                    bool[,] savedHide = (bool[,])isHide.Clone();

                    // 論理的に1手ずつ
                    list = IterativelySolvePuzzle();

                    // 隠す取り組みを戻す
                    Array.Copy(savedHide, isHide, isHide.Length);

                    // The search may hide cells while trying, and isHide was restored just above,
                    // so a move is committed only when exactly one cell is returned and FreeCell
                    // accepts it.
                    if (list.Count == 1&& FreeCell(list[0][0], list[0][1]))
                    {
                        isHide[list[0][0], list[0][1]] = true;

                        // List操作
                        cvData.Add(new int[] { list[0][0], list[0][1], 1, cvCount });

                        cvCount++;
                        undoCount = cvData.Count;
                    }
                    else
                    {
                        string msg;
                        // More than one returned cell means several candidates ("no unique
                        // solution"); an empty list means nothing could be proved ("cannot
                        // solve").
                        if (list.Count>1)
                        {
                            msg = "唯一解がありません";
                        }
                        else
                        {
                            msg = "解答不可";
                        }

                        // After any commit in this call undoCount equals cvData.Count, so this
                        // removes only history rows past undoCount that existed before the call.
                        cvData.RemoveRange(undoCount, cvData.Count - undoCount);

                        // Invoke runs the status delegate on the thread that owns the form, with
                        // arguments 1 and the message.
                        Invoke(setStatusLabelDelegate, new object[] { 1, msg});

                        break;
                    }
                }

                // Checked after every commit, so the loop ends as soon as the board is solved.
                if (IsAllSolved())
                {
                    Invoke(setStatusLabelDelegate, new object[] { 1, "" });
                    break;
                }
            };

            // The history is wrapped in a one-element array so that Invoke passes it as the single
            // List<int[]> argument.
            Invoke(followSolvePuzzleDelegate, new List<int[]>[] { cvData });
        }

        #region FollowSolvePuzzle?(パズルを解く程よい処理)
        /// <summary>
        /// Called with cvData from SolveAllAtOnce; in play mode (placeMode 3) the first two values
        /// of each entry are x and y.
        /// </summary>
        private void FollowSolvePuzzle(List<int[]> list)
        {
            Cursor = Cursors.Arrow;

            if (placeMode == 3)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Text boxes are stored row by row, for example cell (2,1) on a 5-wide grid is
                    // index 2 + 1*5 = 7.
                    int index = list[i][0] + list[i][1] * gridDimensionX;
                    textBox[index].BackColor = backColor;
                    textBox[index].ForeColor = lineColor;
                }

                // firstDisabled is where the disabled block of buttons begins: 6 while playing, 3
                // once solved, which also disables buttons 3 to 5.
                int firstDisabled = 6;

                if (IsAllSolved())
                {
                    // On a solved board the hide state is copied to orgHide and the timer stops.
                    firstDisabled = 3;

                    //初期状態の隠す取り組みだけにする
                    Array.Copy(isHide, orgHide, isHide.Length);

                    EnableTimer(false);
                }

                buttonEnabled.Clear();
                // Example: a solved board with history gives firstDisabled 3, enabling buttons 0,
                // 1, 2, 6, 7 and 10; an unsolved board with an empty history enables 0 to 5 and
                // 10.
                for (int i = 0; i < button.Length; i++)
                {
                    // With an empty history buttons from firstDisabled to 9 and above 10 stay off;
                    // otherwise 8 and 9 also stay off, so 6 and 7 are allowed.
                    if (cvData.Count==0)
                    {
                        if (i >= firstDisabled && i < 10)
                        {
                            continue;
                        }
                        else if (i > 10)
                        {
                            continue;
                        }
                    }
                    else if (cvData.Count > 0 && (i >= firstDisabled && i < 6 || i > 7 && i < 10 ||i>10))
                    {
                        continue;
                    }

                    buttonEnabled.Add(i);
                }
                
                EnableButtons();

                for (int i = 0; i < toolStripButton.Length; i++)
                {
                    // Tool strip button 6 is disabled and every other one is enabled.
                    if (i == 6)
                    {
                        toolStripButton[i].Enabled = false;
                    }
                    else
                    {
                        toolStripButton[i].Enabled = true;
                    }
                }
                return;
            }

            // Outside play mode, a solved board's hide state is saved to orgHide before the board
            // is cleared below.
            if (IsAllSolved())
            {
                //初期状態の隠す取り組みだけにする
                Array.Copy(isHide, orgHide, isHide.Length);
            }

            for (int y = 0; y < gridDimensionY; y++)
            {
                for (int x = 0; x < gridDimensionX; x++)
                {
                    isHide[x, y] = false;
                }
            }

            // History and all step counters restart, so undo and redo begin empty.
            cvData.Clear();

            cvMode = -1;
            redoCount = 0;
            cvCount = 0;
            undoCount = cvData.Count;

            ButtonStatus(6);
            // placeMode 4 marks the data as saved and disables the save menu; placeMode 1 clears
            // saveData, re-enables saving and relabels button 1.
            if (placeMode == 4)
            {
                saveData = true;
                保存ToolStripMenuItem.Enabled = false;
            }
            else if (placeMode == 1)
            {
                saveData = false;
                if (!保存ToolStripMenuItem.Enabled)
                {
                    保存ToolStripMenuItem.Enabled = true;
                }

                button[1].Text = "入力出題(&M)";
            }

            for (int i = 0; i < toolStripButton.Length; i++)
            {
                if (i == 6)
                {
                    toolStripButton[i].Enabled = false;
                }
                else
                {
                    toolStripButton[i].Enabled = true;

                    // In placeMode 4, tool strip button 1 also stays disabled.
                    if (placeMode == 4 && i == 1)
                    {
                        toolStripButton[i].Enabled = false;
                    }
                }
            }

            // Play mode begins and the timer runs.
            placeMode = 3;

            EnableTimer(true);
        }
        #endregion

        #region IterativelySolvePuzzle

        //論理的に1手で解く部分 
        private List<int[]> IterativelySolvePuzzle()
        {
            // Searches for a single provable move by trial. In each row it groups visible cells
            // that have no hidden orthogonal neighbour and share a value. It hides each candidate
            // in turn, runs NextSolution, and counts the candidates after which the board is
            // solved without a closed route or a recursive search finds a move.
            bool moveFound = false;
            List<int[]> list = new List<int[]>();
            List<int> sameCells = new List<int>();

            for (int i = 0; i < gridDimensionY; i++)
            {
                // j stops one short of the last column, because a group needs some later cell k in
                // the same row.
                for (int j = 0; j < gridDimensionX - 1; j++)
                {
                    sameCells.Clear();

                    if (!isHide[j, i])
                    {
                        // A cell is a candidate only if it is visible and every orthogonal
                        // neighbour inside the grid is visible; positions past the edge count as
                        // visible.
                        if (i <= 0 || !isHide[j, i-1])
                        {
                            if (i >= gridDimensionY - 1 || !isHide[j, i + 1])
                            {
                                if (j <= 0 || !isHide[j-1, i])
                                {
                                    if (j >= gridDimensionX - 1 || !isHide[j + 1, i])
                                    {
                                        sameCells.Add(j);

                                        for (int k = j + 1; k < gridDimensionX; k++)
                                        {
                                            if (!isHide[k, i])
                                            {
                                                if (i <= 0 || !isHide[k, i - 1])
                                                {
                                                    if (i >= gridDimensionY - 1 || !isHide[k, i + 1])
                                                    {
                                                        if (k <= 0 || !isHide[k - 1, i])
                                                        {
                                                            if (k >= gridDimensionX - 1 || !isHide[k + 1, i])
                                                            {
                                                                // A later cell joins the group only if it is in the
                                                                // same row and has the same value, so only
                                                                // horizontal duplicates are searched here.
                                                                if (currentData[k, i].Equals(currentData[j, i]))
                                                                {
                                                                    sameCells.Add(k);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // sameCells always holds j, so this means at least one
                                        // other matching candidate exists.
                                        if (sameCells.Count != 1)
                                        {
                                            int workableCount = 0;
                                            for (int l = 0; l < sameCells.Count; l++)
                                            {
                                                // Every candidate is visible, so a trial runs only
                                                // when placeMode is 3.
                                                if (placeMode==3||isHide[sameCells[l], i])
                                                {
                                                    bool workable = false;

                                                    // Each trial keeps its own copy of the state before
                                                    // it, so a recursive call cannot replace it; the
                                                    // board is restored from it when the trial ends.
                                                    bool[,] trialHide = (bool[,])isHide.Clone();

                                                    // Hides the candidate on the current board for this
                                                    // trial.
                                                    isHide[sameCells[l], i] = true;
                                                    
                                                    // NextSolution is called until it returns an empty
                                                    // list; whatever it leaves in isHide remains until
                                                    // the restore below.
                                                    while (NextSolution().Count > 0)
                                                    {
                                                    };

                                                    // A trial that solves the board outright, with no
                                                    // closed route, records the candidate.
                                                    if (IsAllSolved()&& !IsClosedRoute())
                                                    {
                                                        list.Add(new int[] { sameCells[l], i });
                                                        workable = true;
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the search recurses from the trial
                                                        // board; its result replaces list and counts as
                                                        // workable when it is non-empty.
                                                        list = IterativelySolvePuzzle();

                                                        if (list.Count > 0)
                                                        {
                                                            workable = true;
                                                        }
                                                    }

                                                    if (workable)
                                                    {
                                                        workableCount++;
                                                    }

                                                    // Restores the board from the trial's own copy
                                                    // before the next candidate is tried.
                                                    Array.Copy(trialHide, isHide, isHide.Length);
                                                }
                                            }
                                            // Exactly one workable candidate ends both loops. list
                                            // is returned as it stands, and SolveAllAtOnce commits
                                            // it only if it holds one free cell.
                                            if (workableCount == 1)
                                            {
                                                moveFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (moveFound)
                {
                    break;
                }
            }

            return list;
        }
        #endregion

        #region IsAllSolved?(全部削除できているか)
        //全部削除できているか
        private bool IsAllSolved()
        {
            // Starts true and turns false on the first failure; the column pass runs only if the
            // row pass succeeded.
            bool isAllSolved = true;

            // マスの縦横を左上からチェックして回る
            for (int y=0;y<gridDimensionY;y++)
            {
                for (int x=0; x<gridDimensionX;x++)
                {
                    // isHide[x, y]で消されているか
                    if (!isHide[x, y])
                    {
                        // 消されていない部分を右へ移動させて
                        for (int z= x + 1; z < gridDimensionX; z++)
                        {
                            // For each visible cell, any later cell in the same row with the same
                            // value must be hidden, and IsClosedRoute must then be false.
                            // IsClosedRoute is consulted only when such a hidden duplicate exists,
                            // so a board with no duplicates passes without it.
                            if (currentData[z,y].Equals(currentData[x,y]))
                            {
                                // 消えていなかったら
                                if (!isHide[z, y])
                                {
                                    // 消えてないとダメです
                                    isAllSolved = false;
                                    // This break leaves only the z scan; the check after the row
                                    // loop stops the outer search.
                                    break;
                                }

                                // 消されているなら「回る」場合もNG
                                if (IsClosedRoute())
                                {
                                    // 回ってるのでNO！
                                    isAllSolved = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (!isAllSolved)
                {
                    break;
                }
            }

            if (isAllSolved)
            {
                // x,yの順番を逆に(縦のチェック)
                for (int x = 0; x < gridDimensionX; x++)
                {
                    // The column pass applies the same rule downward, comparing cell (x, y) with
                    // (x, z) for every z below y.
                    for (int y = 0; y < gridDimensionY; y++)
                    {
                        if (!isHide[x, y])
                        {
                            for (int z = y + 1; z < gridDimensionY; z++)
                            {
                                if (currentData[x, z].Equals(currentData[x, y]))
                                {
                                    if (!isHide[x, z])
                                    {
                                        isAllSolved = false;
                                        break;
                                    }
                                    else if (IsClosedRoute())
                                    {
                                        isAllSolved = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!isAllSolved)
                    {
                        break;
                    }
                }
            }

            // True only when no row or column holds two visible cells with the same value and
            // every IsClosedRoute check returned false.
            return isAllSolved;
        }
        #endregion
    }
}
