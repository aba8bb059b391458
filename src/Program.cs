using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace OnlyOne
{
    /// <summary>Main form</summary>
    public partial class Form1 : Form
    {
        /// <summary>Auto make puzzle</summary>
        private bool AutoMakePuzzle()
        {
            int maxDimension = (gridDimensionX > gridDimensionY) ? gridDimensionX : gridDimensionY;
            int counter = 0, r_hide = 0, x, y, cnt1, cnt2;
            bool dim_flg1, dim_flg2, solved;
            var lst_number = new List<string>();
            // ensure safety of preserving bool array
            var solHide = new bool[gridDimensionX, gridDimensionY];
            // solHide keeps the caller's hidden-cell layout; every pass edits isHide and restores
            // it from this copy before looping or returning, so a retry always starts from the
            // same layout.
            Array.Copy(isHide, solHide, isHide.Length);

            // One pass per iteration: fill numbers, then test the puzzle. The loop only exits with
            // true when a pass leaves solved false; solved doubles as a "this pass failed, retry"
            // flag.
            while (true)
            {
                // the initial number pattern is determined by the number of hidden cells placement
                if (placeMode == 0 && counter > 50)
                {
                    return false;
                }

                counter++;
                solved = false;

                // clear the cell state
                for (y = 0; y < gridDimensionY; y++)
                {
                    for (x = 0; x < gridDimensionX; x++)
                        currentData[x, y] = string.Empty;
                }
                // set initial number pattern
                for (int y0 = 0; y0 < gridDimensionY; y0++)
                {
                    for (int x0 = 0; x0 < gridDimensionX; x0++)
                    {
                        // Cells already filled by the diagonal copy below are skipped, so a copied
                        // value is never overwritten.
                        if (!isHide[x0, y0] && currentData[x0, y0].Equals(string.Empty))
                        {
                            lst_number.Clear();
                            // upstream of vertical axis
                            for (y = 0; y < y0; y++)
                            {
                                if (!currentData[x0, y].Equals(string.Empty) && lst_number.IndexOf(currentData[x0, y]) == -1)
                                {
                                    lst_number.Add(currentData[x0, y]);
                                }
                            }
                            // upstream of horizontal axis
                            for (x = 0; x < x0; x++)
                            {
                                if (!currentData[x, y0].Equals(string.Empty) && lst_number.IndexOf(currentData[x, y0]) == -1)
                                {
                                    lst_number.Add(currentData[x, y0]);
                                }
                            }
                            // When the earlier row and column cells already hold maxDimension
                            // distinct numbers, no value 1..maxDimension is free, so the pass is
                            // abandoned. Example: on a 4x4 grid with 1,2 above and 3,4 to the
                            // left, nothing fits.
                            if (lst_number.Count == maxDimension)
                            {
                                solved = true;
                                break;
                            }
                            // set an initial number that does not duplicate preceding itens of row and column 
                            // in vertical axis
                            while (true)
                            {
                                // Without this check the redraw could spin forever when no free
                                // value exists.
                                if (quitProcess)
                                    break;
                                dim_flg1 = dim_flg2 = true;
                                // Draws from 1..maxDimension; on a 5x3 grid that is 1..5 even for
                                // columns of height 3.
                                r_hide = rand.Next(maxDimension) + 1;
                                try
                                {
                                    for (x = 0; x < x0; x++)
                                    {
                                        if (!currentData[x, y0].Equals(string.Empty) && r_hide == int.Parse(currentData[x, y0]))
                                        {
                                            dim_flg1 = false;
                                            break;
                                        }
                                    }
                                    // in horizontal axis
                                    for (y = 0; y < y0; y++)
                                    {
                                        if (!currentData[x0, y].Equals(string.Empty) && r_hide == int.Parse(currentData[x0, y]))
                                        {
                                            dim_flg2 = false;
                                            break;
                                        }
                                    }
                                    // The value is kept only when it is unused among the earlier
                                    // cells of both its row and its column.
                                    if (dim_flg1)
                                    {
                                        if (dim_flg2)
                                        {
                                            // provisionally pattern
                                            currentData[x0, y0] = r_hide.ToString();
                                            // diagonal space initial number modi
                                            if (y0 < gridDimensionY - 2)
                                            {
                                                // The corner copy is made only when the number is
                                                // not already used elsewhere in that corner's row or
                                                // column.
                                                if (x0 < gridDimensionX - 2 && isHide[x0 + 2, y0] && isHide[x0, y0 + 2] && !isHide[x0 + 2, y0 + 2])
                                                {
                                                    dim_flg1 = dim_flg2 = true;
                                                    try
                                                    {
                                                        for (x = 0; x < gridDimensionX; x++)
                                                        {
                                                            if (!isHide[x, y0 + 2] && x != x0 + 2 && !currentData[x, y0 + 2].Equals(string.Empty) && r_hide == int.Parse(currentData[x, y0 + 2]))
                                                            {
                                                                dim_flg1 = false;
                                                                break;
                                                            }
                                                        }
                                                        for (y = 0; y < gridDimensionY; y++)
                                                        {
                                                            if (!isHide[x0 + 2, y] && y != y0 + 2 && !currentData[x0 + 2, y].Equals(string.Empty) && r_hide == int.Parse(currentData[x0 + 2, y]))
                                                            {
                                                                dim_flg2 = false;
                                                                break;
                                                            }
                                                        }
                                                        if (dim_flg1)
                                                        {
                                                            if (dim_flg2)
                                                            {
                                                                if (rand.Next(2) == 1)
                                                                    currentData[x0 + 2, y0 + 2] = currentData[x0, y0];
                                                            }
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }
                                                // Mirror of the case above for the corner two to the
                                                // left and two below; x0 > 1 keeps x0 - 2 within
                                                // bounds.
                                                if (x0 > 1 && isHide[x0 - 2, y0] && isHide[x0, y0 + 2] && !isHide[x0 - 2, y0 + 2])
                                                {
                                                    dim_flg1 = dim_flg2 = true;
                                                    try
                                                    {
                                                        for (x = 0; x < gridDimensionX; x++)
                                                        {
                                                            if (!isHide[x, y0 + 2] && x != x0 - 2 && !currentData[x, y0 + 2].Equals(string.Empty) && r_hide == int.Parse(currentData[x, y0 + 2]))
                                                            {
                                                                dim_flg1 = false;
                                                                break;
                                                            }
                                                        }
                                                        for (y = 0; y < gridDimensionY; y++)
                                                        {
                                                            if (!isHide[x0 - 2, y] && y != y0 + 2 && !currentData[x0 - 2, y].Equals(string.Empty) && r_hide == int.Parse(currentData[x0 - 2, y]))
                                                            {
                                                                dim_flg2 = false;
                                                                break;
                                                            }
                                                        }
                                                        if (dim_flg1)
                                                        {
                                                            if (dim_flg2)
                                                            {
                                                                if (rand.Next(2) == 1)
                                                                    currentData[x0 - 2, y0 + 2] = currentData[x0, y0];
                                                            }
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }
                                            }
                                            // The value is accepted, so the redraw loop ends and
                                            // the scan moves to the next cell.
                                            break;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // if there is no enough numbers,then retry from the first step
                                    solved = true;
                                    break;
                                }
                            }
                            // forcibly move to the outside of the loop
                            if (solved || quitProcess)
                                break;
                        }
                    }
                    // forcibly move to the outside of the loop
                    if (solved || quitProcess)
                        break;
                }
                // Checked before the fill phase so a stopped run returns without touching the
                // grid.
                if (quitProcess)
                    return false;
                // if there is no enough numbers,
                // fill in the blank space next to the same numbers to the same numbers
                if (!solved)
                {
                    for (y = 0; y < gridDimensionY; y++)
                    {
                        for (x = 0; x < gridDimensionX; x++)
                        {
                            if (quitProcess)
                                break;
                            if (currentData[x, y].Equals(string.Empty))
                            {
                                dim_flg1 = false;
                                // for right
                                for (int x0 = 0; x0 < gridDimensionX; x0++)
                                {
                                    // Only an open cell with open neighbours on all four sides is
                                    // tried as a source, so hiding it cannot touch another hidden
                                    // cell orthogonally.
                                    if (!isHide[x0, y] && x0 > 0 && !isHide[x0 - 1, y] && x0 < gridDimensionX - 1 && !isHide[x0 + 1, y]
                                            && y > 0 && !isHide[x0, y - 1] && y < gridDimensionY - 1 && !isHide[x0, y + 1])
                                    {
                                        // The cell is hidden only for the check and restored right
                                        // after, leaving isHide unchanged whatever the result.
                                        isHide[x0, y] = true;
                                        // When IsClosedRoute returns true for the trial layout,
                                        // the hidden cell copies the number from that row
                                        // position.
                                        dim_flg1 = IsClosedRoute();
                                        isHide[x0, y] = false;
                                        if (dim_flg1)
                                        {
                                            currentData[x, y] = currentData[x0, y];
                                            break;
                                        }
                                        else
                                        {
                                            // If the trial fails, FreeCell decides on the same
                                            // trial layout whether the copy is still allowed.
                                            isHide[x0, y] = true;
                                            dim_flg1 = FreeCell(x, y);
                                            isHide[x0, y] = false;
                                            if (dim_flg1)
                                            {
                                                currentData[x, y] = currentData[x0, y];
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!dim_flg1)
                                {
                                    // for down
                                    for (int y0 = 0; y0 < gridDimensionY; y0++)
                                    {
                                        // Same source test as above, searching down column x
                                        // instead of along row y.
                                        if (!isHide[x, y0] && x > 0 && !isHide[x - 1, y0] && x < gridDimensionX - 1 && !isHide[x + 1, y0]
                                && y0 > 0 && !isHide[x, y0 - 1] && y0 < gridDimensionY - 1 && !isHide[x, y0 + 1])
                                        {
                                            isHide[x, y0] = true;
                                            dim_flg1 = IsClosedRoute();
                                            isHide[x, y0] = false;
                                            if (dim_flg1)
                                            {
                                                currentData[x, y] = currentData[x, y0];
                                                break;
                                            }
                                            else
                                            {
                                                isHide[x, y0] = true;
                                                dim_flg1 = FreeCell(x, y);
                                                isHide[x, y0] = false;
                                                if (dim_flg1)
                                                {
                                                    currentData[x, y] = currentData[x, y0];
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // set pattern for detecting diagonal space
                                    if (!dim_flg1)
                                    {
                                        // Fallback when no row or column source was found: try the
                                        // diagonal ring pattern seeded earlier.
                                        if (y < gridDimensionY - 2)
                                        {
                                            // Equal numbers at (x+2,y) and (x,y+2) with (x+2,y+2)
                                            // hidden: this cell and that corner both take the
                                            // shared number.
                                            if (x < gridDimensionX - 2 && !isHide[x + 2, y] && !isHide[x, y + 2] && isHide[x + 2, y + 2]
                                                    && currentData[x + 2, y] == currentData[x, y + 2])
                                            {
                                                currentData[x, y] = currentData[x + 2, y + 2] = currentData[x + 2, y];
                                            }
                                            if (x > 1 && !isHide[x - 2, y] && !isHide[x, y + 2] && isHide[x - 2, y + 2]
                                                    && currentData[x - 2, y] == currentData[x, y + 2])
                                            {
                                                currentData[x, y] = currentData[x - 2, y + 2] = currentData[x - 2, y];
                                            }
                                        }
                                        // Still empty means no pattern matched, so try swapping
                                        // the hidden pair along a 2x2 diagonal.
                                        if (currentData[x, y].Equals(string.Empty))
                                        {
                                            if (y < gridDimensionY - 1)
                                            {
                                                // The swapped layout, with hidden cells on the other
                                                // diagonal, is tested and then reverted. If it is
                                                // accepted, copying numbers across gives two
                                                // solutions that differ only in which diagonal is
                                                // hidden.
                                                if (x < gridDimensionX - 1 && isHide[x + 1, y + 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x + 1, y + 1] = false;
                                                    isHide[x + 1, y] = true;
                                                    isHide[x, y + 1] = true;
                                                    dim_flg1 = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x + 1, y + 1] = true;
                                                    isHide[x + 1, y] = false;
                                                    isHide[x, y + 1] = false;
                                                    if (dim_flg1)
                                                    {
                                                        // A random choice between row and column copy keeps
                                                        // the generated grids varied.
                                                        cnt1 = rand.Next(2);
                                                        if (cnt1 == 0)
                                                        {
                                                            currentData[x, y] = currentData[x + 1, y];
                                                            currentData[x + 1, y + 1] = currentData[x, y + 1];
                                                        }
                                                        else
                                                        {
                                                            currentData[x, y] = currentData[x, y + 1];
                                                            currentData[x + 1, y + 1] = currentData[x + 1, y];
                                                        }
                                                        // The next cell is processed as soon as this one has
                                                        // been filled.
                                                        continue;
                                                    }
                                                }
                                                else if (x > 0 && isHide[x - 1, y + 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x - 1, y + 1] = false;
                                                    isHide[x - 1, y] = true;
                                                    isHide[x, y + 1] = true;
                                                    dim_flg1 = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x - 1, y + 1] = true;
                                                    isHide[x - 1, y] = false;
                                                    isHide[x, y + 1] = false;
                                                    if (dim_flg1)
                                                    {
                                                        cnt1 = rand.Next(2);
                                                        if (cnt1 == 0)
                                                        {
                                                            currentData[x, y] = currentData[x - 1, y];
                                                            currentData[x - 1, y + 1] = currentData[x, y + 1];
                                                        }
                                                        else
                                                        {
                                                            currentData[x, y] = currentData[x, y + 1];
                                                            currentData[x - 1, y + 1] = currentData[x - 1, y];
                                                        }
                                                        continue;
                                                    }
                                                }
                                            }
                                            // Same diagonal swap test for the 2x2 square above
                                            // this cell.
                                            if (y > 0)
                                            {
                                                if (x < gridDimensionX - 1 && isHide[x + 1, y - 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x + 1, y - 1] = false;
                                                    isHide[x, y - 1] = true;
                                                    isHide[x + 1, y] = true;
                                                    dim_flg1 = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x + 1, y - 1] = true;
                                                    isHide[x, y - 1] = false;
                                                    isHide[x + 1, y] = false;
                                                    if (dim_flg1)
                                                    {
                                                        cnt1 = rand.Next(2);
                                                        if (cnt1 == 0)
                                                        {
                                                            currentData[x, y] = currentData[x + 1, y];
                                                            currentData[x + 1, y - 1] = currentData[x, y - 1];
                                                        }
                                                        else
                                                        {
                                                            currentData[x, y] = currentData[x, y - 1];
                                                            currentData[x + 1, y - 1] = currentData[x + 1, y];
                                                        }
                                                        continue;
                                                    }
                                                }
                                                else if (x > 0 && isHide[x - 1, y - 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x - 1, y - 1] = false;
                                                    isHide[x, y - 1] = true;
                                                    isHide[x - 1, y] = true;
                                                    dim_flg1 = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x - 1, y - 1] = true;
                                                    isHide[x, y - 1] = false;
                                                    isHide[x - 1, y] = false;
                                                    if (dim_flg1)
                                                    {
                                                        cnt1 = rand.Next(2);
                                                        if (cnt1 == 0)
                                                        {
                                                            currentData[x, y] = currentData[x - 1, y];
                                                            currentData[x - 1, y - 1] = currentData[x, y - 1];
                                                        }
                                                        else
                                                        {
                                                            currentData[x, y] = currentData[x, y - 1];
                                                            currentData[x - 1, y - 1] = currentData[x - 1, y];
                                                        }
                                                        continue;
                                                    }
                                                }
                                            }
                                            // For a hidden cell two steps right, half the time
                                            // both it and this cell take the number between them.
                                            if (x < gridDimensionX - 2 && isHide[x + 2, y])
                                            {
                                                if (rand.Next(2) == 1)
                                                {
                                                    currentData[x + 2, y] = currentData[x, y] = currentData[x + 1, y];
                                                    continue;
                                                }
                                            }
                                            else if (y < gridDimensionY - 2 && isHide[x, y + 2])
                                            {
                                                if (rand.Next(2) == 1)
                                                {
                                                    currentData[x, y + 2] = currentData[x, y] = currentData[x, y + 1];
                                                    continue;
                                                }
                                            }
                                            if (y < gridDimensionY - 1)
                                            {
                                                // Three-cell zigzag pattern: this cell, (x+1,y+1)
                                                // and (x+2,y) are hidden and still empty, with open
                                                // cells around them.
                                                if (x < gridDimensionX - 2 && !isHide[x, y + 1] && !isHide[x + 1, y]
                                                        && !isHide[x + 2, y + 1] && isHide[x + 1, y + 1]
                                                        && currentData[x + 1, y + 1].Equals(string.Empty) && isHide[x + 2, y]
                                                        && currentData[x + 2, y].Equals(string.Empty))
                                                {
                                                    if (rand.Next(2) == 1)
                                                    {
                                                        currentData[x, y] = currentData[x, y + 1];
                                                        currentData[x + 1, y + 1] = currentData[x + 1, y];
                                                        currentData[x + 2, y] = currentData[x + 2, y + 1];
                                                        continue;
                                                    }
                                                }
                                                if (x > 0 && x < gridDimensionX - 1 && !isHide[x - 1, y] && !isHide[x, y + 1]
                                                        && !isHide[x + 1, y] && isHide[x - 1, y + 1]
                                                        && currentData[x - 1, y + 1].Equals(string.Empty) && isHide[x + 1, y + 1]
                                                        && currentData[x + 1, y + 1].Equals(string.Empty))
                                                {
                                                    if (rand.Next(2) == 1)
                                                    {
                                                        currentData[x, y] = currentData[x, y + 1];
                                                        currentData[x - 1, y + 1] = currentData[x - 1, y];
                                                        currentData[x + 1, y + 1] = currentData[x + 1, y];
                                                        continue;
                                                    }
                                                }
                                            }
                                            // Vertical form of the zigzag: this cell, (x+1,y+1)
                                            // and (x,y+2), each copying an open neighbour.
                                            if (y < gridDimensionY - 2)
                                            {
                                                if (x < gridDimensionX - 1 && !isHide[x + 1, y] && !isHide[x, y + 1]
                                                        && !isHide[x + 1, y + 2] && isHide[x + 1, y + 1]
                                                        && currentData[x + 1, y + 1].Equals(string.Empty) && isHide[x, y + 2]
                                                        && currentData[x, y + 2].Equals(string.Empty) && rand.Next(2) == 1)
                                                {
                                                    currentData[x, y] = currentData[x + 1, y];
                                                    currentData[x + 1, y + 1] = currentData[x, y + 1];
                                                    currentData[x, y + 2] = currentData[x + 1, y + 2];
                                                }
                                                else if (x > 0 && !isHide[x - 1, y] && !isHide[x, y + 1] && !isHide[x - 1, y + 2]
                                                        && isHide[x - 1, y + 1] && currentData[x - 1, y + 1].Equals(string.Empty)
                                                        && isHide[x, y + 2] && currentData[x, y + 2].Equals(string.Empty) && rand.Next(2) == 1)
                                                {
                                                    currentData[x, y] = currentData[x - 1, y];
                                                    currentData[x - 1, y + 1] = currentData[x, y + 1];
                                                    currentData[x, y + 2] = currentData[x - 1, y + 2];
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (quitProcess)
                            break;
                    }
                    // Confusing the last cell numbers
                    for (y = 0; y < gridDimensionY; y++)
                    {
                        for (x = 0; x < gridDimensionX; x++)
                        {
                            if (quitProcess)
                                break;
                            if (currentData[x, y].Equals(string.Empty))
                            {
                                lst_number.Clear();
                                for (cnt1 = 0; cnt1 < gridDimensionX; cnt1++)
                                {
                                    // Open cells that are still empty add an empty string to the
                                    // list; it never matches a drawn number.
                                    if (!isHide[cnt1, y])
                                        lst_number.Add(currentData[cnt1, y]);
                                }
                                for (cnt1 = 0; cnt1 < gridDimensionY; cnt1++)
                                {
                                    if (!isHide[x, cnt1])
                                        lst_number.Add(currentData[x, cnt1]);
                                }
                                // Repeats until the draw is in the list. If the list holds no
                                // number, only quitProcess ends the loop.
                                do
                                {
                                    if (quitProcess)
                                        break;
                                    r_hide = rand.Next(maxDimension) + 1;
                                } while (lst_number.IndexOf(r_hide.ToString()) == -1);
                                if (quitProcess)
                                    break;
                                // provisionally allocating a random number
                                currentData[x, y] = r_hide.ToString();
                            }
                        }
                        if (quitProcess)
                            break;
                    }

                    // generating combinatorial algorithm
                    var lst = new List<int[]>();
                    // cnt1 counts the cells that were hidden; cnt2 counts the cells re-hidden by
                    // the solver. The pass succeeds only when both counts meet.
                    cnt1 = cnt2 = 0;
                    for (y = 0; y < gridDimensionY; y++)
                    {
                        for (x = 0; x < gridDimensionX; x++)
                        {
                            // Every hidden cell is shown again so the solver starts from the full
                            // number grid, the way a player sees it.
                            if (isHide[x, y])
                            {
                                // retentions without hiding
                                isHide[x, y] = false;
                                cnt1++;
                            }
                        }
                    }

                    // perform iterations
                    do
                    {
                        // NextSolution returns cells that must be hidden by deduction; all of them
                        // are hidden at once.
                        lst = NextSolution();
                        if (lst.Count > 0)
                        {
                            for (int i = 0; i < lst.Count; i++)
                            {
                                isHide[lst[i][0], lst[i][1]] = true;
                                cnt2++;
                            }
                        }
                        else
                        {
                            // The trial solve may change isHide, so it is saved in orgHide and
                            // restored afterwards.
                            Array.Copy(isHide, orgHide, isHide.Length);
                            lst = IterativelySolvePuzzle(); 
                            Array.Copy(orgHide, isHide, orgHide.Length);
                            // Guessing is accepted only when exactly one cell is left and FreeCell
                            // allows it; any other result means the puzzle cannot be pinned down,
                            // and the pass is rejected.
                            if (lst.Count == 1 && FreeCell(lst[0][0], lst[0][1]))
                            {
                                isHide[lst[0][0], lst[0][1]] = true;
                                cnt2++;
                            }
                            else
                            {
                                solved = true;
                                break;
                            }
                        }
                    } while (cnt2 < cnt1);

                    // verification
                    if (!solved && !IsAllSolved())
                        solved = true;
                    // Mode 2 also requires the solver to reach exactly the starting layout; any
                    // cell that differs fails the pass.
                    if (placeMode == 2 && !solved)
                    {
                        for (y = 0; y < gridDimensionY; y++)
                        {
                            for (x = 0; x < gridDimensionX; x++)
                            {
                                if (!solHide[x, y].Equals(isHide[x, y]))
                                {
                                    solved = true;
                                    break;
                                }
                            }
                            if (solved)
                                break;
                        }
                    }
                    // The starting layout is restored on success or failure, so isHide leaves this
                    // method as it came in.
                    Array.Copy(solHide, isHide, solHide.Length);

                    if (!solved)
                        break;
                }
            }

            return true;
        }

        /// <summary>Set initial pattern</summary>
        private void SetInitialPattern()
        {
            bool rtnVal;
            int rndNum;
            // maxDimension / 2 splits the random draw below into three bands. Example:
            // maxDimension 6 gives 0..2 "hide", 3..4 "hide if pattern", 5 "special".
            int maxDimension = (gridDimensionX > gridDimensionY) ? gridDimensionX : gridDimensionY;

            // set in the cell starting from the upper left
            for (int y = 0; y < gridDimensionY; y++)
            {
                for (int x = 0; x < gridDimensionX; x++)
                {
                    // Only cells that FreeCell allows are considered, row by row from the top
                    // left, so each test sees the hides placed above and to the left.
                    if (FreeCell(x, y))
                    {
                        orgPoint = new Point(x, y);

                        // detecting initial number contiguous space(for the existing data)
                        rtnVal = false;
                        routeData.Clear();
                        routeData.Add(orgPoint);
                        // turnOver counts recursive steps; IsIsolated treats more than
                        // width*height steps as isolation, which also stops runaway recursion.
                        turnOver = 0;
                        // The cell is hidden only for the isolation test and shown again right
                        // after, whatever the outcome.
                        isHide[x, y] = true;
                        IsIsolated(ref rtnVal, orgPoint, new Point(-1, -1));
                        isHide[x, y] = false;

                        if (!rtnVal)
                        {
                            // detecting separated number diagonal space
                            routeData.Clear();
                            routeData.Add(orgPoint);
                            // A start on the border counts as one edge touch already, so one more
                            // edge reached by the diagonal chain ends the test.
                            if (orgPoint.X == 0 || orgPoint.X == gridDimensionX - 1
                                   || orgPoint.Y == 0 || orgPoint.Y == gridDimensionY - 1)
                                halfClosed = true;
                            else
                                halfClosed = false;
                            turnOver = 0;
                            IsClosedChain(ref rtnVal, orgPoint, new Point(-1, -1));

                            if (!rtnVal)
                            {
                                rndNum = rand.Next(maxDimension);
                                // Lower band: hide without further conditions.
                                if (rndNum < maxDimension / 2)
                                    isHide[x, y] = true;
                                else if (rndNum >= maxDimension / 2 && rndNum < maxDimension - 1)
                                {
                                    // Middle band: hide when a column neighbour two away is open
                                    // and both diagonal corners on that side are hidden or off the
                                    // grid, which bridges a diagonal chain.
                                    if (((y > 1 && !isHide[x, y - 2] && ((x == 0 || x > 0 && isHide[x - 1, y - 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && isHide[x + 1, y - 1])))
                                        || (y < gridDimensionY - 2 && !isHide[x, y + 2] && (x == 0 || x > 0 && isHide[x - 1, y + 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && isHide[x + 1, y + 1]))))
                                        isHide[x, y] = true;
                                    if (((x > 1 && !isHide[x - 2, y] && ((y == 0 || y > 0 && isHide[x - 1, y - 1])
                                        && (y == gridDimensionY - 1 || y < gridDimensionY - 1 && isHide[x - 1, y + 1])))
                                        || (x < gridDimensionX - 2 && !isHide[x + 2, y] && (y == 0 || y > 0 && isHide[x + 1, y - 1])
                                        && (y == gridDimensionY - 1 || y < gridDimensionY - 1 && isHide[x + 1, y + 1]))))
                                        isHide[x, y] = true;
                                }
                                else if (rndNum == maxDimension - 1)
                                {
                                    // Top value: hide when it extends a hidden cell two above with
                                    // open corners, or a hidden cell two to the left.
                                    if ((y > 1 && isHide[x, y - 2] && ((x == 0 || x > 0 && !isHide[x - 1, y - 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && !isHide[x + 1, y - 1])))
                                        || (x > 1 && isHide[x - 2, y]))
                                        isHide[x, y] = true;

                                    // Near-corner cases on rows 1 and gridDimensionY-1 that join a
                                    // hidden cell on the diagonal to the corner.
                                    if ((y == 1 && (x == 1 && isHide[x - 1, y - 1] || x == gridDimensionX - 2 && isHide[x + 1, y - 1]))
                                        || (y == gridDimensionY - 1 && (x == 0 && isHide[x + 1, y - 1] || x == gridDimensionX - 1 && isHide[x - 1, y - 1])))
                                        isHide[x, y] = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Detecting isolation of cells. FBN check</summary>
        private void IsIsolated(ref bool isolate, Point pts, Point pts0)
        {
            if (isolate)
                return;
            turnOver++;
            if (turnOver > gridDimensionX * gridDimensionY)
            {
                isolate = true;
                return;
            }

            try
            {
                // Every visited cell is rechecked each step, so the cost grows with the route
                // length squared.
                for (int j = 0; j < routeData.Count; j++)
                {
                    if (LocalIsolate(routeData[j].X, routeData[j].Y))
                    {
                        isolate = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // An exception from LocalIsolate counts as isolation, so an unexpected failure
                // rejects the hide.
                isolate = true;
            }
            if (isolate)
                return;

            var lst = new List<Point>();

            // left up
            if (pts.X > 0 && pts.Y > 0 && isHide[pts.X - 1, pts.Y - 1])
            {
                var pt_UpLeft = new Point(pts.X - 1, pts.Y - 1);
                // Skipping the cell just came from stops the walk from bouncing straight back; any
                // other route back to orgPoint closes a ring.
                if (!pt_UpLeft.Equals(pts0))
                {
                    if (pt_UpLeft.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    lst.Add(pt_UpLeft);
                }
            }

            // right up
            if (pts.X < gridDimensionX - 1 && pts.Y > 0 && isHide[pts.X + 1, pts.Y - 1])
            {
                var pt_UpRight = new Point(pts.X + 1, pts.Y - 1);
                if (!pt_UpRight.Equals(pts0))
                {
                    if (pt_UpRight.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    lst.Add(pt_UpRight);
                }
            }

            // right down
            if (pts.X < gridDimensionX - 1 && pts.Y < gridDimensionY - 1 && isHide[pts.X + 1, pts.Y + 1])
            {
                var pt_DownRight = new Point(pts.X + 1, pts.Y + 1);
                if (!pt_DownRight.Equals(pts0))
                {
                    if (pt_DownRight.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    lst.Add(pt_DownRight);
                }
            }

            // left down
            if (pts.X > 0 && pts.Y < gridDimensionY - 1 && isHide[pts.X - 1, pts.Y + 1])
            {
                var pt_DownLeft = new Point(pts.X - 1, pts.Y + 1);
                if (!pt_DownLeft.Equals(pts0))
                {
                    if (pt_DownLeft.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    lst.Add(pt_DownLeft);
                }
            }

            // All neighbours are recorded before any recursion so the deeper LocalIsolate checks
            // see the whole frontier.
            for (int i = 0; i < lst.Count; i++)
            {
                // routeData only records visited cells without duplicates. It does not stop the
                // walk from revisiting cells, so the turnOver limit is what ends it.
                if (routeData.IndexOf(lst[i]) == -1)
                    routeData.Add(lst[i]);
            }
            for (int i = 0; i < lst.Count; i++)
            {
                if (isolate)
                {
                    lst.Clear();
                    return;
                }
                IsIsolated(ref isolate, lst[i], pts);
            }
        }

        /// <summary>Detects that there are no cells separated in the diagonal direction from during checking route</summary>
        private void IsClosedChain(ref bool isclosed, Point pt, Point pt0)
        {
            if (isclosed)
                return;
            turnOver++;
            if (turnOver > gridDimensionX * gridDimensionY)
            {
                isclosed = true;
                return;
            }

            try
            {
                for (int j = 0; j < routeData.Count; j++)
                {
                    if (LocalIsolate(routeData[j].X, routeData[j].Y))
                    {
                        isclosed = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                isclosed = true;
            }
            if (isclosed)
                return;

            var lst = new List<Point>();

            // left up
            if (pt.X > 0 && pt.Y > 0 && isHide[pt.X - 1, pt.Y - 1])
            {
                var pt_UpLeft = new Point(pt.X - 1, pt.Y - 1);
                if (!pt_UpLeft.Equals(pt0))
                {
                    // The first border touch only sets halfClosed; a second touch anywhere in the
                    // walk sets isclosed. halfClosed is shared by the whole walk, so the caller
                    // must reset it before each call.
                    if (pt_UpLeft.X == 0 || pt_UpLeft.Y == 0)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isclosed = true;
                    }
                    if (pt_UpLeft.Equals(orgPoint))
                    {
                        isclosed = true;
                    }
                    lst.Add(pt_UpLeft);
                }
            }

            // right up
            if (pt.X < gridDimensionX - 1 && pt.Y > 0 && isHide[pt.X + 1, pt.Y - 1])
            {
                var pt_UpRight = new Point(pt.X + 1, pt.Y - 1);
                if (!pt_UpRight.Equals(pt0))
                {
                    if (pt_UpRight.X == gridDimensionX - 1 || pt_UpRight.Y == 0)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isclosed = true;
                    }
                    if (pt_UpRight.Equals(orgPoint))
                    {
                        isclosed = true;
                    }
                    lst.Add(pt_UpRight);
                }
            }

            // right down
            if (pt.X < gridDimensionX - 1 && pt.Y < gridDimensionY - 1 && isHide[pt.X + 1, pt.Y + 1])
            {
                var pt_DownRight = new Point(pt.X + 1, pt.Y + 1);
                if (!pt_DownRight.Equals(pt0))
                {
                    if (pt_DownRight.X == gridDimensionX - 1 || pt_DownRight.Y == gridDimensionY - 1)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isclosed = true;
                    }
                    if (pt_DownRight.Equals(orgPoint))
                    {
                        isclosed = true;
                    }
                    lst.Add(pt_DownRight);
                }
            }

            // left down
            if (pt.X > 0 && pt.Y < gridDimensionY - 1 && isHide[pt.X - 1, pt.Y + 1])
            {
                var pt_DownLeft = new Point(pt.X - 1, pt.Y + 1);
                if (!pt_DownLeft.Equals(pt0))
                {
                    if (pt_DownLeft.X == 0 || pt_DownLeft.Y == gridDimensionY - 1)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isclosed = true;
                    }

                    if (pt_DownLeft.Equals(orgPoint))
                    {
                        isclosed = true;
                    }
                    lst.Add(pt_DownLeft);
                }
            }

            for (int i = 0; i < lst.Count; i++)
            {
                if (routeData.IndexOf(lst[i]) == -1)
                    routeData.Add(lst[i]);
            }
            for (int i = 0; i < lst.Count; i++)
            {
                if (isclosed)
                {
                    lst.Clear();
                    return;
                }
                IsClosedChain(ref isclosed, lst[i], pt);
            }
        }
    }

    // Handlers that a worker thread hands back to the UI thread through Invoke.
    delegate void FollowPlaceNumberDelegate();
    delegate void FollowSolvePuzzleDelegate(List<int[]> list);
    delegate void SetStatusLabelDelegate(int flags, string str);

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
