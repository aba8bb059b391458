/*
 * Builds a number puzzle on Form1's grid, where isHide marks shaded cells and currentData holds
 * each cell's number as text. SetInitialPattern chooses the shading cell by cell: it tests each
 * candidate with the diagonal walks IsIsolated and IsClosedChain, then applies a random rule.
 * AutoMakePuzzle then gives the visible cells random numbers that differ from those already placed
 * to their left and above, and gives each hidden cell a copy of a visible number in its row or
 * column. It then clears the shading and lets the solver methods shade the grid again, retrying
 * the whole pass until the solver's result holds. All of these methods share Form1 fields (isHide,
 * currentData, routeData, orgPoint, turnOver, halfClosed, rand, quitProcess), so a walk must reset
 * routeData and turnOver before it starts. Program starts the form on an STA thread.
 */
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
            // maxDimension is the larger grid side and bounds every number used: in a 7 by 5 grid
            // numbers run from 1 to 7, so a row of 7 can hold every value once.
            int maxDimension = (gridDimensionX > gridDimensionY) ? gridDimensionX : gridDimensionY;
            // counter counts passes for the placeMode 0 limit. x and y are reused as indices by
            // every phase below, so each loop sets them again rather than relying on earlier
            // values.
            int counter = 0, number = 0, x, y, hiddenCount, shadedCount;
            bool rowFree, columnFree, canCopy, failed;
            // lineNumbers holds numbers as strings, matching currentData. Phase 1 and the
            // last-number phase both use it and clear it before each use.
            var lineNumbers = new List<string>();
            // ensure safety of preserving bool array
            var savedHide = new bool[gridDimensionX, gridDimensionY];
            // savedHide keeps the caller's hidden-cell layout; every pass edits isHide and restores
            // it from this copy before looping or returning, so a retry always starts from the
            // same layout.
            Array.Copy(isHide, savedHide, isHide.Length);

            // One pass per iteration: fill numbers, then test the puzzle. The loop only exits with
            // true when a pass leaves failed false; a failed pass is retried.
            while (true)
            {
                // the initial number pattern is determined by the number of hidden cells placement
                if (placeMode == 0 && counter > 50)
                {
                    // The check comes before the increment, so with placeMode 0 at most 51 passes
                    // run before the method gives up. Any other placeMode retries without a limit,
                    // stopping only on quitProcess or success.
                    return false;
                }

                // failed is reset for each pass; any phase below may set it, and the pass is kept
                // only if it is still false at the end.
                counter++;
                failed = false;

                // clear the cell state
                for (y = 0; y < gridDimensionY; y++)
                {
                    // Every cell starts empty so that the emptiness tests below can tell placed
                    // numbers from unfilled ones. Without this, a retried pass would still see the
                    // numbers left by the failed pass.
                    for (x = 0; x < gridDimensionX; x++)
                        currentData[x, y] = string.Empty;
                }
                // set initial number pattern
                for (int y0 = 0; y0 < gridDimensionY; y0++)
                {
                    for (int x0 = 0; x0 < gridDimensionX; x0++)
                    {
                        // Only visible cells that are still empty get a number here. A visible
                        // cell already filled by a diagonal copy below is skipped, and hidden
                        // cells stay empty for the later phases.
                        if (!isHide[x0, y0] && currentData[x0, y0].Equals(string.Empty))
                        {
                            // lineNumbers collects the distinct values above this cell in its
                            // column and to its left in its row. These are the same cells the
                            // random draw is checked against.
                            lineNumbers.Clear();
                            // upstream of vertical axis
                            for (y = 0; y < y0; y++)
                            {
                                if (!currentData[x0, y].Equals(string.Empty) && lineNumbers.IndexOf(currentData[x0, y]) == -1)
                                {
                                    lineNumbers.Add(currentData[x0, y]);
                                }
                            }
                            // upstream of horizontal axis
                            for (x = 0; x < x0; x++)
                            {
                                if (!currentData[x, y0].Equals(string.Empty) && lineNumbers.IndexOf(currentData[x, y0]) == -1)
                                {
                                    lineNumbers.Add(currentData[x, y0]);
                                }
                            }
                            // When these values already cover every number from 1 to maxDimension,
                            // no draw can fit, so the pass is marked failed. For example, in a 4
                            // by 4 grid, 1 and 2 to the left plus 3 and 4 above give a count of 4.
                            // Because this case is excluded, some number stays free and the draw
                            // loop below ends.
                            if (lineNumbers.Count == maxDimension)
                            {
                                failed = true;
                                break;
                            }
                            // set an initial number that does not duplicate preceding itens of row and column 
                            // in vertical axis
                            while (true)
                            {
                                // quitProcess can stop generation from outside; it is checked
                                // inside each long loop so that the method can return promptly.
                                if (quitProcess)
                                    break;
                                rowFree = columnFree = true;
                                // This is a uniform draw from 1 to maxDimension. A draw that
                                // clashes is thrown away and the loop draws again.
                                number = rand.Next(maxDimension) + 1;
                                try
                                {
                                    // rowFree becomes false if the draw equals any filled cell to
                                    // the left in this row.
                                    for (x = 0; x < x0; x++)
                                    {
                                        if (!currentData[x, y0].Equals(string.Empty) && number == int.Parse(currentData[x, y0]))
                                        {
                                            rowFree = false;
                                            break;
                                        }
                                    }
                                    // in horizontal axis
                                    for (y = 0; y < y0; y++)
                                    {
                                        // columnFree becomes false if the draw equals any filled
                                        // cell above in this column.
                                        if (!currentData[x0, y].Equals(string.Empty) && number == int.Parse(currentData[x0, y]))
                                        {
                                            columnFree = false;
                                            break;
                                        }
                                    }
                                    // The number is kept only when it clashes with neither line.
                                    // Otherwise control falls to the end of the loop body and a
                                    // new number is drawn.
                                    if (rowFree)
                                    {
                                        if (columnFree)
                                        {
                                            // provisionally pattern
                                            currentData[x0, y0] = number.ToString();
                                            // diagonal space initial number modi
                                            if (y0 < gridDimensionY - 2)
                                            {
                                                // This case applies when the cells two to the right
                                                // and two down are hidden and the cell diagonally
                                                // two steps away is visible. Half the time, this
                                                // number is also copied to that diagonal cell, so
                                                // the two visible corners of the 3 by 3 square share
                                                // it. The copied cell is then skipped when the scan
                                                // reaches it, because it is no longer empty.
                                                if (x0 < gridDimensionX - 2 && isHide[x0 + 2, y0] && isHide[x0, y0 + 2] && !isHide[x0 + 2, y0 + 2])
                                                {
                                                    rowFree = columnFree = true;
                                                    try
                                                    {
                                                        // The copy is allowed only if no other visible,
                                                        // filled cell in row y0 + 2 already holds the
                                                        // number.
                                                        for (x = 0; x < gridDimensionX; x++)
                                                        {
                                                            if (!isHide[x, y0 + 2] && x != x0 + 2 && !currentData[x, y0 + 2].Equals(string.Empty) && number == int.Parse(currentData[x, y0 + 2]))
                                                            {
                                                                rowFree = false;
                                                                break;
                                                            }
                                                        }
                                                        // The copy also requires that no other visible,
                                                        // filled cell in column x0 + 2 already holds the
                                                        // number.
                                                        for (y = 0; y < gridDimensionY; y++)
                                                        {
                                                            if (!isHide[x0 + 2, y] && y != y0 + 2 && !currentData[x0 + 2, y].Equals(string.Empty) && number == int.Parse(currentData[x0 + 2, y]))
                                                            {
                                                                columnFree = false;
                                                                break;
                                                            }
                                                        }
                                                        if (rowFree)
                                                        {
                                                            if (columnFree)
                                                            {
                                                                // A coin flip decides whether the allowed copy is
                                                                // made.
                                                                if (rand.Next(2) == 1)
                                                                    currentData[x0 + 2, y0 + 2] = currentData[x0, y0];
                                                            }
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }
                                                // This is the mirror case toward the left; x0 > 1
                                                // keeps x0 - 2 inside the grid.
                                                if (x0 > 1 && isHide[x0 - 2, y0] && isHide[x0, y0 + 2] && !isHide[x0 - 2, y0 + 2])
                                                {
                                                    rowFree = columnFree = true;
                                                    try
                                                    {
                                                        for (x = 0; x < gridDimensionX; x++)
                                                        {
                                                            if (!isHide[x, y0 + 2] && x != x0 - 2 && !currentData[x, y0 + 2].Equals(string.Empty) && number == int.Parse(currentData[x, y0 + 2]))
                                                            {
                                                                rowFree = false;
                                                                break;
                                                            }
                                                        }
                                                        for (y = 0; y < gridDimensionY; y++)
                                                        {
                                                            if (!isHide[x0 - 2, y] && y != y0 + 2 && !currentData[x0 - 2, y].Equals(string.Empty) && number == int.Parse(currentData[x0 - 2, y]))
                                                            {
                                                                columnFree = false;
                                                                break;
                                                            }
                                                        }
                                                        if (rowFree)
                                                        {
                                                            if (columnFree)
                                                            {
                                                                if (rand.Next(2) == 1)
                                                                    currentData[x0 - 2, y0 + 2] = currentData[x0, y0];
                                                            }
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                }
                                            }
                                            // A number was placed, so the draw loop ends and the
                                            // scan moves to the next cell.
                                            break;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // if there is no enough numbers,then retry from the first step
                                    failed = true;
                                    break;
                                }
                            }
                            // forcibly move to the outside of the loop
                            if (failed || quitProcess)
                                break;
                        }
                    }
                    // forcibly move to the outside of the loop
                    if (failed || quitProcess)
                        break;
                }
                // Phase 1 never writes to isHide, so returning here leaves the layout exactly as
                // it was at the start of the pass.
                if (quitProcess)
                    return false;
                // if there is no enough numbers,
                // fill in the blank space next to the same numbers to the same numbers
                if (!failed)
                {
                    // Phase 1 finished without failure, so every visible cell is filled and each
                    // empty cell here is a hidden cell. Each one is given a copy of a visible
                    // number in its row or column, so that the repeat marks it as a cell to shade.
                    // The patterns below are tried in order, and `continue` ends the work on a
                    // cell once a pattern fills it.
                    for (y = 0; y < gridDimensionY; y++)
                    {
                        for (x = 0; x < gridDimensionX; x++)
                        {
                            if (quitProcess)
                                break;
                            // A cell already filled by an earlier pattern (some patterns also fill
                            // cells further right or lower) is skipped.
                            if (currentData[x, y].Equals(string.Empty))
                            {
                                canCopy = false;
                                // for right
                                for (int x0 = 0; x0 < gridDimensionX; x0++)
                                {
                                    // A candidate x0 in the same row must be visible and have all
                                    // four orthogonal neighbours visible. This also rules out the
                                    // first and last column and the first and last row.
                                    if (!isHide[x0, y] && x0 > 0 && !isHide[x0 - 1, y] && x0 < gridDimensionX - 1 && !isHide[x0 + 1, y]
                                            && y > 0 && !isHide[x0, y - 1] && y < gridDimensionY - 1 && !isHide[x0, y + 1])
                                    {
                                        // isHide[x0, y] is set only for the IsClosedRoute call and
                                        // is put back straight after, so the shared grid is
                                        // unchanged whatever the result.
                                        isHide[x0, y] = true;
                                        canCopy = IsClosedRoute();
                                        isHide[x0, y] = false;
                                        if (canCopy)
                                        {
                                            // The hidden cell copies the number at x0 in the same
                                            // row, so row y now holds that number twice.
                                            currentData[x, y] = currentData[x0, y];
                                            break;
                                        }
                                        else
                                        {
                                            isHide[x0, y] = true;
                                            // This is a second test, again with x0 hidden only for
                                            // the call: FreeCell on the empty cell decides whether
                                            // the copy is made.
                                            canCopy = FreeCell(x, y);
                                            isHide[x0, y] = false;
                                            if (canCopy)
                                            {
                                                currentData[x, y] = currentData[x0, y];
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!canCopy)
                                {
                                    // for down
                                    for (int y0 = 0; y0 < gridDimensionY; y0++)
                                    {
                                        // This is the same search down column x. A match copies
                                        // from that column, so column x holds the number twice.
                                        if (!isHide[x, y0] && x > 0 && !isHide[x - 1, y0] && x < gridDimensionX - 1 && !isHide[x + 1, y0]
                                && y0 > 0 && !isHide[x, y0 - 1] && y0 < gridDimensionY - 1 && !isHide[x, y0 + 1])
                                        {
                                            isHide[x, y0] = true;
                                            canCopy = IsClosedRoute();
                                            isHide[x, y0] = false;
                                            if (canCopy)
                                            {
                                                currentData[x, y] = currentData[x, y0];
                                                break;
                                            }
                                            else
                                            {
                                                isHide[x, y0] = true;
                                                canCopy = FreeCell(x, y);
                                                isHide[x, y0] = false;
                                                if (canCopy)
                                                {
                                                    currentData[x, y] = currentData[x, y0];
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // set pattern for detecting diagonal space
                                    if (!canCopy)
                                    {
                                        // If the cells two to the right and two down are visible
                                        // and hold equal numbers, and the cell two right and two
                                        // down is hidden, both hidden corners take that number.
                                        // Example: (x+2, y) and (x, y+2) both hold 5. Then (x, y)
                                        // repeats 5 in row y and column x, and (x+2, y+2) repeats
                                        // it in row y+2 and column x+2.
                                        if (y < gridDimensionY - 2)
                                        {
                                            if (x < gridDimensionX - 2 && !isHide[x + 2, y] && !isHide[x, y + 2] && isHide[x + 2, y + 2]
                                                    && currentData[x + 2, y] == currentData[x, y + 2])
                                            {
                                                currentData[x, y] = currentData[x + 2, y + 2] = currentData[x + 2, y];
                                            }
                                            // This is the mirror toward the left; x > 1 keeps x -
                                            // 2 in range. It can overwrite a value set by the
                                            // right-hand case.
                                            if (x > 1 && !isHide[x - 2, y] && !isHide[x, y + 2] && isHide[x - 2, y + 2]
                                                    && currentData[x - 2, y] == currentData[x, y + 2])
                                            {
                                                currentData[x, y] = currentData[x - 2, y + 2] = currentData[x - 2, y];
                                            }
                                        }
                                        // The cell is checked again because the diagonal step
                                        // above may have filled it.
                                        if (currentData[x, y].Equals(string.Empty))
                                        {
                                            if (y < gridDimensionY - 1)
                                            {
                                                // This case covers a 2 by 2 block whose main
                                                // diagonal, (x, y) and (x+1, y+1), is hidden. The
                                                // test briefly swaps the shading onto the other
                                                // diagonal, calls IsClosedRoute, and restores all
                                                // four cells before acting on the result.
                                                if (x < gridDimensionX - 1 && isHide[x + 1, y + 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x + 1, y + 1] = false;
                                                    isHide[x + 1, y] = true;
                                                    isHide[x, y + 1] = true;
                                                    canCopy = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x + 1, y + 1] = true;
                                                    isHide[x + 1, y] = false;
                                                    isHide[x, y + 1] = false;
                                                    if (canCopy)
                                                    {
                                                        // A coin flip chooses the direction of the copies.
                                                        // Either each hidden cell copies its visible
                                                        // neighbour in the same row, or each copies its
                                                        // visible neighbour in the same column. Either way,
                                                        // both lines of the block repeat a number.
                                                        if (rand.Next(2) == 0)
                                                        {
                                                            currentData[x, y] = currentData[x + 1, y];
                                                            currentData[x + 1, y + 1] = currentData[x, y + 1];
                                                        }
                                                        else
                                                        {
                                                            currentData[x, y] = currentData[x, y + 1];
                                                            currentData[x + 1, y + 1] = currentData[x + 1, y];
                                                        }
                                                        // `continue` moves on to the next x, so none of the
                                                        // later patterns touch this cell.
                                                        continue;
                                                    }
                                                }
                                                else if (x > 0 && isHide[x - 1, y + 1] && isHide[x, y])
                                                {
                                                    // This is the down-left version of the block test.
                                                    // It is considered only when the down-right
                                                    // condition is false, not when that test merely
                                                    // returned false.
                                                    isHide[x, y] = false;
                                                    isHide[x - 1, y + 1] = false;
                                                    isHide[x - 1, y] = true;
                                                    isHide[x, y + 1] = true;
                                                    canCopy = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x - 1, y + 1] = true;
                                                    isHide[x - 1, y] = false;
                                                    isHide[x, y + 1] = false;
                                                    if (canCopy)
                                                    {
                                                        if (rand.Next(2) == 0)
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
                                            // These are the same two block tests with the hidden
                                            // partner above, at (x+1, y-1) or (x-1, y-1). They are
                                            // reached only if no lower block pattern was applied.
                                            if (y > 0)
                                            {
                                                // The swap again hides the other diagonal of the
                                                // block only for the IsClosedRoute call.
                                                if (x < gridDimensionX - 1 && isHide[x + 1, y - 1] && isHide[x, y])
                                                {
                                                    isHide[x, y] = false;
                                                    isHide[x + 1, y - 1] = false;
                                                    isHide[x, y - 1] = true;
                                                    isHide[x + 1, y] = true;
                                                    canCopy = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x + 1, y - 1] = true;
                                                    isHide[x, y - 1] = false;
                                                    isHide[x + 1, y] = false;
                                                    if (canCopy)
                                                    {
                                                        if (rand.Next(2) == 0)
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
                                                    // Here the partner is up-left; the four cells are
                                                    // restored before the result is used.
                                                    isHide[x, y] = false;
                                                    isHide[x - 1, y - 1] = false;
                                                    isHide[x, y - 1] = true;
                                                    isHide[x - 1, y] = true;
                                                    canCopy = IsClosedRoute();
                                                    isHide[x, y] = true;
                                                    isHide[x - 1, y - 1] = true;
                                                    isHide[x, y - 1] = false;
                                                    isHide[x - 1, y] = false;
                                                    if (canCopy)
                                                    {
                                                        if (rand.Next(2) == 0)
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
                                            // When the cell two to the right is hidden, half the
                                            // time both it and this cell copy the cell between
                                            // them, so row y holds that number three times. The
                                            // vertical version is tested only when the horizontal
                                            // condition is false.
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
                                            // These are staircase shapes over two rows. Each
                                            // hidden, still-empty cell in the shape copies the
                                            // visible cell directly above or below it, so every
                                            // column the shape covers repeats a number.
                                            if (y < gridDimensionY - 1)
                                            {
                                                // This shape needs (x, y+1), (x+1, y) and (x+2, y+1)
                                                // visible, and (x+1, y+1) and (x+2, y) hidden and
                                                // empty. Each of those two hidden cells, and this
                                                // one, takes the number from its column neighbour.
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
                                                // This is the symmetric shape centred on column x,
                                                // so it needs x between 1 and gridDimensionX - 2.
                                                // The hidden cells at the lower left and lower right
                                                // copy the visible cells above them.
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
                                            // This applies the same idea over three rows, where
                                            // each hidden cell copies its visible row neighbour.
                                            // The coin flip sits inside the condition, so a failed
                                            // flip falls through to the left-hand test instead of
                                            // skipping both.
                                            if (y < gridDimensionY - 2)
                                            {
                                                if (x < gridDimensionX - 1 && !isHide[x + 1, y] && !isHide[x, y + 1]
                                                        && !isHide[x + 1, y + 2] && isHide[x + 1, y + 1]
                                                        && currentData[x + 1, y + 1].Equals(string.Empty) && isHide[x, y + 2]
                                                        && currentData[x, y + 2].Equals(string.Empty) && rand.Next(2) == 1)
                                                {
                                                    // (x, y), (x+1, y+1) and (x, y+2) each take the
                                                    // number beside them in their own row.
                                                    currentData[x, y] = currentData[x + 1, y];
                                                    currentData[x + 1, y + 1] = currentData[x, y + 1];
                                                    currentData[x, y + 2] = currentData[x + 1, y + 2];
                                                }
                                                else if (x > 0 && !isHide[x - 1, y] && !isHide[x, y + 1] && !isHide[x - 1, y + 2]
                                                        && isHide[x - 1, y + 1] && currentData[x - 1, y + 1].Equals(string.Empty)
                                                        && isHide[x, y + 2] && currentData[x, y + 2].Equals(string.Empty) && rand.Next(2) == 1)
                                                {
                                                    // This is the left-hand form: (x, y), (x-1, y+1) and
                                                    // (x, y+2) copy their visible row neighbours to the
                                                    // left or right.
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
                                // Any cell still empty gets a random number that already appears
                                // among the visible cells of its row or column. Example: visible
                                // row values 3, 1, 4 and a visible column value 2 mean the draw
                                // repeats until it gives 1, 2, 3 or 4.
                                lineNumbers.Clear();
                                for (int i = 0; i < gridDimensionX; i++)
                                {
                                    if (!isHide[i, y])
                                        lineNumbers.Add(currentData[i, y]);
                                }
                                for (int i = 0; i < gridDimensionY; i++)
                                {
                                    if (!isHide[x, i])
                                        lineNumbers.Add(currentData[x, i]);
                                }
                                // Here the loop keeps drawing while the number is absent from
                                // lineNumbers, which is the reverse of phase 1. It ends only on a
                                // hit or on quitProcess.
                                do
                                {
                                    if (quitProcess)
                                        break;
                                    number = rand.Next(maxDimension) + 1;
                                } while (lineNumbers.IndexOf(number.ToString()) == -1);
                                if (quitProcess)
                                    break;
                                // provisionally allocating a random number
                                currentData[x, y] = number.ToString();
                            }
                        }
                        if (quitProcess)
                            break;
                    }

                    // generating combinatorial algorithm
                    var cells = new List<int[]>();
                    // hiddenCount counts the cells that were hidden; shadedCount counts the cells
                    // re-hidden by the solver. The pass succeeds only when both counts meet.
                    hiddenCount = shadedCount = 0;
                    // Every hidden cell is made visible and counted in hiddenCount, so the solver
                    // starts from a grid with no shading at all.
                    for (y = 0; y < gridDimensionY; y++)
                    {
                        for (x = 0; x < gridDimensionX; x++)
                        {
                            if (isHide[x, y])
                            {
                                // retentions without hiding
                                isHide[x, y] = false;
                                hiddenCount++;
                            }
                        }
                    }

                    // perform iterations
                    do
                    {
                        // NextSolution returns the cells to shade next. Each entry is read as x at
                        // index 0 and y at index 1, and each cell is shaded and counted.
                        cells = NextSolution();
                        if (cells.Count > 0)
                        {
                            for (int i = 0; i < cells.Count; i++)
                            {
                                isHide[cells[i][0], cells[i][1]] = true;
                                shadedCount++;
                            }
                        }
                        else
                        {
                            // When NextSolution returns nothing, isHide is copied to orgHide
                            // before IterativelySolvePuzzle and copied back after it. That way
                            // isHide after the call is what it was before, whatever the call does.
                            // Its result is accepted only if it names exactly one cell and
                            // FreeCell allows that cell.
                            Array.Copy(isHide, orgHide, isHide.Length);
                            cells = IterativelySolvePuzzle(); 
                            Array.Copy(orgHide, isHide, orgHide.Length);
                            if (cells.Count == 1 && FreeCell(cells[0][0], cells[0][1]))
                            {
                                isHide[cells[0][0], cells[0][1]] = true;
                                shadedCount++;
                            }
                            else
                            {
                                // The solver is stuck, so the pass fails and the loop stops before
                                // the counts meet.
                                failed = true;
                                break;
                            }
                        }
                    } while (shadedCount < hiddenCount);

                    // verification
                    if (!failed && !IsAllSolved())
                        failed = true;
                    // placeMode 2 also demands that the solver's shading equal the saved layout
                    // cell for cell. Other modes accept any shading that IsAllSolved approves once
                    // the shaded count reaches the hidden count.
                    if (placeMode == 2 && !failed)
                    {
                        for (y = 0; y < gridDimensionY; y++)
                        {
                            for (x = 0; x < gridDimensionX; x++)
                            {
                                if (!savedHide[x, y].Equals(isHide[x, y]))
                                {
                                    failed = true;
                                    break;
                                }
                            }
                            if (failed)
                                break;
                        }
                    }
                    // The layout is restored after every pass, whether it failed or succeeded.
                    // currentData keeps this pass's numbers.
                    Array.Copy(savedHide, isHide, savedHide.Length);

                    // A successful pass leaves the retry loop, and its numbers stay in
                    // currentData.
                    if (!failed)
                        break;
                }
            }

            // This line is reached only through the break above, after a pass that did not fail.
            return true;
        }

        /// <summary>Set initial pattern</summary>
        private void SetInitialPattern()
        {
            // rejected receives the result of both diagonal walks for the current candidate cell.
            bool rejected;
            int rndNum;
            // maxDimension sets the range of rndNum, which chooses among the shading rules below.
            int maxDimension = (gridDimensionX > gridDimensionY) ? gridDimensionX : gridDimensionY;

            // set in the cell starting from the upper left
            for (int y = 0; y < gridDimensionY; y++)
            {
                for (int x = 0; x < gridDimensionX; x++)
                {
                    // Only cells that FreeCell accepts are considered. Cells are visited row by
                    // row from the top left, so each test sees the shading already decided for
                    // earlier cells.
                    if (FreeCell(x, y))
                    {
                        // orgPoint is the start point that both walks compare against to detect a
                        // chain looping back. routeData and turnOver are reset before each walk
                        // because the walks only add to them.
                        orgPoint = new Point(x, y);

                        // detecting initial number contiguous space(for the existing data)
                        rejected = false;
                        routeData.Clear();
                        routeData.Add(orgPoint);
                        turnOver = 0;
                        // The candidate is hidden only during IsIsolated, so that walk treats it
                        // as shaded. It is visible again before IsClosedChain runs.
                        isHide[x, y] = true;
                        IsIsolated(ref rejected, orgPoint, new Point(-1, -1));
                        isHide[x, y] = false;

                        if (!rejected)
                        {
                            // detecting separated number diagonal space
                            routeData.Clear();
                            routeData.Add(orgPoint);
                            // A candidate on the border already counts as one border touch. Any
                            // chain from it that reaches a border in IsClosedChain therefore sets
                            // rejected.
                            if (orgPoint.X == 0 || orgPoint.X == gridDimensionX - 1
                                   || orgPoint.Y == 0 || orgPoint.Y == gridDimensionY - 1)
                                halfClosed = true;
                            else
                                halfClosed = false;
                            turnOver = 0;
                            // This walk starts from the unshaded candidate and follows shaded
                            // diagonal neighbours. The candidate stays eligible only if no closed
                            // ring and no second border touch is found.
                            IsClosedChain(ref rejected, orgPoint, new Point(-1, -1));

                            if (!rejected)
                            {
                                // rndNum runs from 0 to maxDimension - 1 and picks one of three
                                // rules. With maxDimension 6: values 0 to 2 shade outright, 3 and
                                // 4 use the pattern test, and 5 uses the last test. With 5: values
                                // 0 and 1 shade, 2 and 3 test, and 4 is last.
                                rndNum = rand.Next(maxDimension);
                                if (rndNum < maxDimension / 2)
                                    isHide[x, y] = true;
                                else if (rndNum >= maxDimension / 2 && rndNum < maxDimension - 1)
                                {
                                    // The cell is shaded when the cell two above (or two below) is
                                    // visible and both diagonal cells between them are shaded or
                                    // beyond the edge. Because && binds tighter than ||, x == 0 on
                                    // its own satisfies the left-hand part.
                                    if (((y > 1 && !isHide[x, y - 2] && ((x == 0 || x > 0 && isHide[x - 1, y - 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && isHide[x + 1, y - 1])))
                                        || (y < gridDimensionY - 2 && !isHide[x, y + 2] && (x == 0 || x > 0 && isHide[x - 1, y + 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && isHide[x + 1, y + 1]))))
                                        isHide[x, y] = true;
                                    // This is the same test turned sideways, using the cell two to
                                    // the left or right. Either test on its own can shade the
                                    // cell.
                                    if (((x > 1 && !isHide[x - 2, y] && ((y == 0 || y > 0 && isHide[x - 1, y - 1])
                                        && (y == gridDimensionY - 1 || y < gridDimensionY - 1 && isHide[x - 1, y + 1])))
                                        || (x < gridDimensionX - 2 && !isHide[x + 2, y] && (y == 0 || y > 0 && isHide[x + 1, y - 1])
                                        && (y == gridDimensionY - 1 || y < gridDimensionY - 1 && isHide[x + 1, y + 1]))))
                                        isHide[x, y] = true;
                                }
                                else if (rndNum == maxDimension - 1)
                                {
                                    // In the last rule, the cell is shaded when the cell two above
                                    // is shaded and both upper diagonals are visible or beyond the
                                    // edge, or when the cell two to the left is shaded.
                                    if ((y > 1 && isHide[x, y - 2] && ((x == 0 || x > 0 && !isHide[x - 1, y - 1])
                                        && (x == gridDimensionX - 1 || x < gridDimensionX - 1 && !isHide[x + 1, y - 1])))
                                        || (x > 1 && isHide[x - 2, y]))
                                        isHide[x, y] = true;

                                    // These are edge cases. On row 1, the cell is shaded at column
                                    // 1 or at the second-to-last column when the top corner
                                    // diagonal to it is shaded. On the bottom row, the first or
                                    // last column is shaded when its inward upper diagonal is
                                    // shaded.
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
            // Once the flag is set, every pending recursive call returns at once.
            if (isolate)
                return;
            // turnOver counts calls across the whole walk. More calls than grid cells is treated
            // as isolation. This also bounds the recursion, because neighbours already in
            // routeData are walked again.
            turnOver++;
            if (turnOver > gridDimensionX * gridDimensionY)
            {
                isolate = true;
                return;
            }

            try
            {
                // Every cell reached so far is passed to LocalIsolate on each call. A true result,
                // or any exception such as an index out of range, marks isolation.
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
                isolate = true;
            }
            if (isolate)
                return;

            // next holds the shaded diagonal neighbours of pts, leaving out pts0, the cell the
            // walk came from. The starting Point(-1, -1) matches no cell, so nothing is left out
            // on the first call.
            var next = new List<Point>();

            // left up
            if (pts.X > 0 && pts.Y > 0 && isHide[pts.X - 1, pts.Y - 1])
            {
                var upLeft = new Point(pts.X - 1, pts.Y - 1);
                if (!upLeft.Equals(pts0))
                {
                    // Reaching orgPoint again means the diagonal chain of shaded cells has looped
                    // back to its start.
                    if (upLeft.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    // The neighbour is added even when the flag was just set; the loop at the end
                    // stops before recursing.
                    next.Add(upLeft);
                }
            }

            // right up
            if (pts.X < gridDimensionX - 1 && pts.Y > 0 && isHide[pts.X + 1, pts.Y - 1])
            {
                var upRight = new Point(pts.X + 1, pts.Y - 1);
                if (!upRight.Equals(pts0))
                {
                    if (upRight.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    next.Add(upRight);
                }
            }

            // right down
            if (pts.X < gridDimensionX - 1 && pts.Y < gridDimensionY - 1 && isHide[pts.X + 1, pts.Y + 1])
            {
                var downRight = new Point(pts.X + 1, pts.Y + 1);
                if (!downRight.Equals(pts0))
                {
                    if (downRight.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    next.Add(downRight);
                }
            }

            // left down
            if (pts.X > 0 && pts.Y < gridDimensionY - 1 && isHide[pts.X - 1, pts.Y + 1])
            {
                var downLeft = new Point(pts.X - 1, pts.Y + 1);
                if (!downLeft.Equals(pts0))
                {
                    if (downLeft.Equals(orgPoint))
                    {
                        isolate = true;
                    }
                    next.Add(downLeft);
                }
            }

            // routeData gains only new cells, so it lists each reached cell once for the
            // LocalIsolate checks.
            for (int i = 0; i < next.Count; i++)
            {
                if (routeData.IndexOf(next[i]) == -1)
                    routeData.Add(next[i]);
            }
            // The walk is depth first: each neighbour is followed to the end before the next one.
            // Once the flag is set, the remaining neighbours are dropped.
            for (int i = 0; i < next.Count; i++)
            {
                if (isolate)
                {
                    next.Clear();
                    return;
                }
                IsIsolated(ref isolate, next[i], pts);
            }
        }

        /// <summary>
        /// Walks the diagonal chain of shaded cells from pt; isClosed is set when the chain comes
        /// back to orgPoint or touches the border twice, since either cuts the white cells apart.
        /// </summary>
        private void IsClosedChain(ref bool isClosed, Point pt, Point pt0)
        {
            if (isClosed)
                return;
            // This uses the same call limit as IsIsolated: more calls than cells counts as closed,
            // which bounds the recursion.
            turnOver++;
            if (turnOver > gridDimensionX * gridDimensionY)
            {
                isClosed = true;
                return;
            }

            try
            {
                // Each call rechecks every reached cell with LocalIsolate, and an exception counts
                // as closed.
                for (int j = 0; j < routeData.Count; j++)
                {
                    if (LocalIsolate(routeData[j].X, routeData[j].Y))
                    {
                        isClosed = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                isClosed = true;
            }
            if (isClosed)
                return;

            // next holds the shaded diagonal neighbours except pt0. Each one is checked for a
            // border touch and for a return to orgPoint before being added.
            var next = new List<Point>();

            // left up
            if (pt.X > 0 && pt.Y > 0 && isHide[pt.X - 1, pt.Y - 1])
            {
                var upLeft = new Point(pt.X - 1, pt.Y - 1);
                if (!upLeft.Equals(pt0))
                {
                    // The first border touch only sets halfClosed; a second touch anywhere in the
                    // walk sets isClosed. halfClosed is shared by the whole walk, so the caller
                    // must reset it before each call.
                    if (upLeft.X == 0 || upLeft.Y == 0)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isClosed = true;
                    }
                    if (upLeft.Equals(orgPoint))
                    {
                        isClosed = true;
                    }
                    next.Add(upLeft);
                }
            }

            // right up
            if (pt.X < gridDimensionX - 1 && pt.Y > 0 && isHide[pt.X + 1, pt.Y - 1])
            {
                var upRight = new Point(pt.X + 1, pt.Y - 1);
                if (!upRight.Equals(pt0))
                {
                    // For this direction only the right column and the top row count as a touch,
                    // which are the edges the step moves toward.
                    if (upRight.X == gridDimensionX - 1 || upRight.Y == 0)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isClosed = true;
                    }
                    if (upRight.Equals(orgPoint))
                    {
                        isClosed = true;
                    }
                    next.Add(upRight);
                }
            }

            // right down
            if (pt.X < gridDimensionX - 1 && pt.Y < gridDimensionY - 1 && isHide[pt.X + 1, pt.Y + 1])
            {
                var downRight = new Point(pt.X + 1, pt.Y + 1);
                if (!downRight.Equals(pt0))
                {
                    // A step down and to the right touches the border on the last column or the
                    // last row.
                    if (downRight.X == gridDimensionX - 1 || downRight.Y == gridDimensionY - 1)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isClosed = true;
                    }
                    if (downRight.Equals(orgPoint))
                    {
                        isClosed = true;
                    }
                    next.Add(downRight);
                }
            }

            // left down
            if (pt.X > 0 && pt.Y < gridDimensionY - 1 && isHide[pt.X - 1, pt.Y + 1])
            {
                var downLeft = new Point(pt.X - 1, pt.Y + 1);
                if (!downLeft.Equals(pt0))
                {
                    // A step down and to the left touches the border on the first column or the
                    // last row.
                    if (downLeft.X == 0 || downLeft.Y == gridDimensionY - 1)
                    {
                        if (!halfClosed)
                            halfClosed = true;
                        else
                            isClosed = true;
                    }

                    // Coming back to orgPoint closes the ring even if no border was touched.
                    if (downLeft.Equals(orgPoint))
                    {
                        isClosed = true;
                    }
                    next.Add(downLeft);
                }
            }

            // New cells join routeData once, so they are included in later LocalIsolate checks.
            for (int i = 0; i < next.Count; i++)
            {
                if (routeData.IndexOf(next[i]) == -1)
                    routeData.Add(next[i]);
            }
            // The recursion stops as soon as any branch sets isClosed, because halfClosed and
            // isClosed are shared by all branches.
            for (int i = 0; i < next.Count; i++)
            {
                if (isClosed)
                {
                    next.Clear();
                    return;
                }
                IsClosedChain(ref isClosed, next[i], pt);
            }
        }
    }

    // Handlers that a worker thread hands back to the UI thread through Invoke.
    delegate void FollowPlaceNumberDelegate();
    delegate void FollowSolvePuzzleDelegate(List<int[]> list);
    delegate void SetStatusLabelDelegate(int flags, string str);

    static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread in a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be turned on before any control is created so that the form uses
            // themed drawing.
            Application.EnableVisualStyles();
            // This must run before the first window is created. false makes controls that support
            // it draw text with GDI through TextRenderer.
            Application.SetCompatibleTextRenderingDefault(false);
            // This runs the message loop on this thread until the Form1 instance closes, and then
            // Main returns.
            Application.Run(new Form1());
        }
    }
}
