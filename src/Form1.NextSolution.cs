/*
 * Finds the next cells that can be shaded by running a fixed chain of deduction rules over the
 * tile values in currentData and the shading state in isHide. Each rule flips isHide entries on
 * trial, asks the route tests whether the grid still holds together, and then undoes the flips, so
 * isHide is shared, changing state for the whole search. The row and column pair passes come first
 * because they fill the closedPairs list that every later rule reads. Block shapes, group splits,
 * isolation trials and FindRouteClosingCells follow in that order. The first rule that finds a
 * tile returns its positions, and those tiles are already marked hidden in isHide.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace OnlyOne
{
    public partial class Form1 : Form
    {
        // Deduces the next cells to shade. The rules run in turn, and the first that finds any
        // cell returns them.
        private List<int[]> NextSolution()
        {
            // col, row, otherCol and otherRow are scratch coordinates shared by every pass. Each
            // pass assigns them before it reads them, so a value left over from an earlier pass or
            // an earlier cell never decides anything. In the row passes col and otherCol carry the
            // moving coordinate, while in the column passes row and otherRow do.
            int col;
            int row;
            int otherCol;
            int otherRow;
            bool found = false;
            // These flags hold the route-test answers of the trials in one rule. firstClosed and
            // secondClosed serve every two-way trial: the pair tests, the zigzags, the squares and
            // the three-of-a-kind square. thirdClosed and fourthClosed are only assigned in the
            // two look-ahead rules, which compare four combinations of two squares, and each rule
            // assigns all four before it reads them.
            bool firstClosed;
            bool secondClosed;
            bool thirdClosed;
            bool fourthClosed;
            // Pairs collected by the first two passes: removing either tile alone keeps the route
            // open, but removing both closes it. The later passes read this list, so the row and
            // column passes must run before them.
            List<Point[]> closedPairs = new List<Point[]>();
            // hint is reused in three roles: it first holds the group of same-value tiles being
            // scanned, then the positions being offered, and finally the value that is returned.
            // The list returned is whatever hint refers to at that moment, which in the last two
            // rules is the list built by FindRouteClosingCells and then refilled here.
            List<int[]> hint = new List<int[]>();
            // candidates holds single coordinates, columns in the row passes and rows in the
            // column passes, of group tiles that have no hidden neighbour. Tiles are added in scan
            // order, so the list is always increasing, and the gap and run tests in the later
            // rules depend on that order.
            List<int> candidates = new List<int>();
            // blocked is filled only by the isolation passes. It collects group tiles that sit
            // next to at least one hidden tile, and its count decides between the one-blocked
            // branch and the isolation trial that runs when none or several tiles are blocked.
            List<int> blocked = new List<int>();

            // Row pass of the pair test. For each row it forms the group of visible tiles with one
            // value, keeps those with no hidden neighbour, and then tests every pair of them that
            // has at least one column in between, first by removing each tile alone and then by
            // removing both together.
            for (int y = 0; y < this.gridDimensionY; y++)
            {
                for (int x = 0; x < this.gridDimensionX; x++)
                {
                    hint.Clear();
                    candidates.Clear();
                    // Every run of the cell loop starts with cleared lists, so no hint or
                    // candidate carries over from the previous cell.
                    if (!this.isHide[x, y])
                    {
                        // Only the leftmost visible tile of a value in this row starts a group.
                        // Each value is then grouped once per row, not once for every copy of it.
                        bool seenBefore = false;
                        // Example: in a row reading 5, 3, 5, 5, the scan at x = 2 finds the same
                        // value at column 0 and marks it as seen, so only the cell at x = 0 builds
                        // the group, which holds columns 0, 2 and 3.
                        for (int p = 0; p < x; p++)
                        {
                            // Hidden tiles are ignored by this test, so a hidden copy to the left
                            // never stops a visible copy from starting its own group. A row that
                            // reads 5 (hidden), 3, 5 therefore starts its group at column 2.
                            if (!this.isHide[p, y] && this.currentData[p, y].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            // The scan starts at x itself, so the group always includes the
                            // starting tile. A group needs at least two visible tiles before
                            // anything else is tried.
                            for (int q = x; q < this.gridDimensionX; q++)
                            {
                                // Hidden copies are left out of the group as well. For a row
                                // reading 5, 5 (hidden), 5 the group holds columns 0 and 2 only,
                                // and the neighbour test below then sees column 1 as hidden for
                                // both of them.
                                if (!this.isHide[q, y] && this.currentData[q, y].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { q, y });
                                }
                            }
                            // A single visible copy can be neither paired nor split, so a group of
                            // one is passed over and the cell loop moves on to the next x without
                            // touching any lists beyond the ones cleared at its start.
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    // row is set to y because this pass works within a single row.
                                    // The four neighbour tests below then read the tile's own row,
                                    // the row above and the row below.
                                    col = hint[j][0];
                                    row = y;
                                    // A tile becomes a candidate only if all four neighbours are
                                    // visible or lie off the grid. Each edge test checks bounds
                                    // before it indexes, so border tiles never read outside the
                                    // array.
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        // Example on a 6-wide grid: a tile at column 5 passes the
                                        // right-hand test through col == gridDimensionX - 1, so
                                        // isHide[6, row], which lies outside the array, is never
                                        // read. The left-hand test above does the same for column
                                        // 0.
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    // Only the column is stored, because the row is
                                                    // fixed at y for this pass.
                                                    candidates.Add(hint[j][0]);
                                                }
                                            }
                                        }
                                    }
                                }
                                // With fewer than two candidates there is no pair to test. The
                                // group's tiles are then left untouched, and the leftover group
                                // entries in hint are cleared at the start of the next cell.
                                if (candidates.Count >= 2)
                                {
                                    // From here on the hint list holds result positions, not the
                                    // group it held before.
                                    hint.Clear();
                                    // Pairs are taken as (first, second) with second always after
                                    // first, so each pair is tested once. With candidates 0, 2 and
                                    // 4 the pairs tested are (0, 2), (0, 4) and (2, 4), provided
                                    // both tiles are still visible when their turn comes.
                                    for (int first = 0; first < candidates.Count; first++)
                                    {
                                        col = candidates[first];
                                        // This check matters because an earlier pair in the same
                                        // loop may already have hidden this tile as a hint.
                                        if (!this.isHide[col, y])
                                        {
                                            for (int second = first + 1; second < candidates.Count; second++)
                                            {
                                                // Because candidates rise in order, otherCol is
                                                // always larger than col, so the difference tested
                                                // next is positive and measures how many columns
                                                // apart the two tiles are.
                                                otherCol = candidates[second];
                                                // Neighbouring columns are skipped: a pair must have
                                                // at least one tile between them. For example,
                                                // columns 2 and 3 are skipped, while 2 and 4 are
                                                // tested.
                                                if (!this.isHide[otherCol, y] && otherCol - col > 1)
                                                {
                                                    // Each tile is hidden alone, tested, then shown
                                                    // again. The two answers must describe the grid with
                                                    // only one of the pair removed.
                                                    this.isHide[col, y] = true;
                                                    firstClosed = this.IsClosedRoute();
                                                    this.isHide[col, y] = false;
                                                    this.isHide[otherCol, y] = true;
                                                    secondClosed = this.IsClosedRoute();
                                                    this.isHide[otherCol, y] = false;
                                                    // Each tile can be removed alone here. Only the
                                                    // joint removal is tested, and if it closes the
                                                    // route the pair is stored for the later passes.
                                                    if (!firstClosed && !secondClosed)
                                                    {
                                                        this.isHide[col, y] = true;
                                                        this.isHide[otherCol, y] = true;
                                                        if (this.IsClosedRoute())
                                                        {
                                                            closedPairs.Add(new Point[] { new Point(col, y), new Point(otherCol, y) });
                                                        }
                                                        this.isHide[col, y] = false;
                                                        this.isHide[otherCol, y] = false;
                                                    }
                                                    else if (secondClosed && !firstClosed && this.FreeCell(col, y))
                                                    {
                                                        // Hiding otherCol alone closes the route while
                                                        // hiding col alone does not, and FreeCell accepted
                                                        // col, so col stays hidden and is offered. Example:
                                                        // with columns 1 and 4, if removing column 4 alone
                                                        // cuts the route, column 1 is the result.
                                                        this.isHide[col, y] = true;
                                                        hint.Add(new int[] { col, y });
                                                        found = true;
                                                    }
                                                    else if (firstClosed && !secondClosed && this.FreeCell(otherCol, y))
                                                    {
                                                        // This is the mirror case: col alone closes the
                                                        // route, so otherCol is hidden and offered if
                                                        // FreeCell accepts it. When both tiles close the
                                                        // route on their own, neither branch runs, the pair
                                                        // is not stored and yields nothing.
                                                        this.isHide[otherCol, y] = true;
                                                        hint.Add(new int[] { otherCol, y });
                                                        found = true;
                                                    }
                                                }
                                            }
                                            // The break ends the pair search for this tile. The
                                            // following checks pass the stop outward through the
                                            // candidate, x and y loops.
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            // The row pass found a tile, so the column pass and the later rules are skipped.
            if (found)
            {
                return hint;
            }

            // The same pair test down each column.
            for (int x = 0; x < this.gridDimensionX; x++)
            {
                // Column pass: the same steps with x fixed and y moving. Groups start at the
                // topmost visible copy of a value, and candidates store rows instead of columns.
                // It runs only when the row pass found nothing, and it keeps adding to
                // closedPairs.
                for (int y = 0; y < this.gridDimensionY; y++)
                {
                    hint.Clear();
                    candidates.Clear();
                    // This pass adds its own pairs to closedPairs, with both points in the same
                    // column.
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < y; p++)
                        {
                            if (!this.isHide[x, p] && this.currentData[x, p].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = y; q < this.gridDimensionY; q++)
                            {
                                if (!this.isHide[x, q] && this.currentData[x, q].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { x, q });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    // Here both coordinates come from the group entry itself. The
                                    // column equals x for every entry, and the row is the one that
                                    // varies within the group.
                                    row = hint[j][1];
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    // Only the row is stored, because x is fixed in this
                                                    // pass. Rows are stored top to bottom, so for any
                                                    // later entry otherRow - row is positive and equals
                                                    // the number of rows between the two tiles.
                                                    candidates.Add(hint[j][1]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (candidates.Count >= 2)
                                {
                                    hint.Clear();
                                    for (int first = 0; first < candidates.Count; first++)
                                    {
                                        row = candidates[first];
                                        // A row hidden and offered earlier in this loop is not
                                        // used as the first tile of a further pair, so a tile
                                        // already chosen is not tested again.
                                        if (!this.isHide[x, row])
                                        {
                                            for (int second = first + 1; second < candidates.Count; second++)
                                            {
                                                otherRow = candidates[second];
                                                // Neighbouring rows are skipped in the same way as
                                                // neighbouring columns above. For example, rows 1
                                                // and 3 are tested, while rows 1 and 2 are not.
                                                if (!this.isHide[x, otherRow] && otherRow - row > 1)
                                                {
                                                    // Each single-removal trial shows its tile again
                                                    // before the next trial, so both trials and the
                                                    // joint trial that may follow start from the same
                                                    // grid.
                                                    this.isHide[x, row] = true;
                                                    firstClosed = this.IsClosedRoute();
                                                    this.isHide[x, row] = false;
                                                    this.isHide[x, otherRow] = true;
                                                    secondClosed = this.IsClosedRoute();
                                                    this.isHide[x, otherRow] = false;
                                                    if (!firstClosed && !secondClosed)
                                                    {
                                                        this.isHide[x, row] = true;
                                                        this.isHide[x, otherRow] = true;
                                                        if (this.IsClosedRoute())
                                                        {
                                                            // Both points of this stored pair share column x.
                                                            // The later column rules pick out such pairs by
                                                            // testing that closedPairs[p][0].X equals
                                                            // closedPairs[p][1].X.
                                                            closedPairs.Add(new Point[] { new Point(x, row), new Point(x, otherRow) });
                                                        }
                                                        this.isHide[x, row] = false;
                                                        this.isHide[x, otherRow] = false;
                                                    }
                                                    else if (secondClosed && !firstClosed && this.FreeCell(x, row))
                                                    {
                                                        // As in the row pass: removing otherRow alone closes
                                                        // the route while removing row alone does not, so
                                                        // row is hidden and offered if FreeCell accepts it.
                                                        this.isHide[x, row] = true;
                                                        hint.Add(new int[] { x, row });
                                                        found = true;
                                                    }
                                                    else if (firstClosed && !secondClosed && this.FreeCell(x, otherRow))
                                                    {
                                                        // The mirror case for columns: row alone closes the
                                                        // route, so otherRow is offered. Pairs where both
                                                        // tiles close the route alone give no result and are
                                                        // not stored.
                                                        this.isHide[x, otherRow] = true;
                                                        hint.Add(new int[] { x, otherRow });
                                                        found = true;
                                                    }
                                                }
                                            }
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            // Reaching the block rules means neither pass found a tile, so closedPairs now holds
            // every pair stored by both passes, all taken from the grid as it stands.
            if (found)
            {
                return hint;
            }

            // The block rules, tried at each cell in turn.
            for (int y = 0; y < this.gridDimensionY; y++)
            {
                // Each cell tries the shapes below in a fixed order: the 2x3 and 3x2 zigzags, the
                // two-pair square and its look-ahead, the three-of-a-kind square and its mirror,
                // the corner square, and the straight runs of three. The first shape that yields a
                // tile breaks out of the x loop.
                for (int x = 0; x < this.gridDimensionX; x++)
                {
                    // hint is cleared for every cell so a shape that fails leaves no positions
                    // behind for the next cell. candidates is not used by these rules.
                    hint.Clear();
                    // This shape is a 2-row by 3-column block where each column holds a matching
                    // pair. The bound x < gridDimensionX - 2 keeps x + 2 inside the grid.
                    if (y < this.gridDimensionY - 1 && x < this.gridDimensionX - 2
                    && !this.isHide[x, y]
                    && this.currentData[x, y].Equals(this.currentData[x, y + 1])
                    && this.currentData[x + 1, y].Equals(this.currentData[x + 1, y + 1])
                    && this.currentData[x + 2, y].Equals(this.currentData[x + 2, y + 1])
                    && !this.isHide[x, y + 1]
                    && !this.isHide[x + 1, y]
                    && !this.isHide[x + 1, y + 1]
                    && !this.isHide[x + 2, y]
                    && !this.isHide[x + 2, y + 1])
                    {
                        // First trial: hide the zigzag (x,y), (x+1,y+1), (x+2,y). The second trial
                        // hides the opposite zigzag. Both trials are undone before any decision is
                        // made.
                        this.isHide[x, y] = true;
                        this.isHide[x + 1, y + 1] = true;
                        this.isHide[x + 2, y] = true;
                        // Both trials pass the same point (x, y) and the same closedPairs list to
                        // IsClosedRouteAt, although (x, y) is hidden only in this first trial.
                        firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                        this.isHide[x, y] = false;
                        this.isHide[x + 1, y + 1] = false;
                        this.isHide[x + 2, y] = false;
                        this.isHide[x, y + 1] = true;
                        this.isHide[x + 1, y] = true;
                        this.isHide[x + 2, y + 1] = true;
                        secondClosed = this.IsClosedRouteAt(x, y, closedPairs);
                        this.isHide[x, y + 1] = false;
                        this.isHide[x + 1, y] = false;
                        this.isHide[x + 2, y + 1] = false;
                        // The first zigzag leaves the route open while the opposite one closes it,
                        // so the first zigzag is offered.
                        if (!firstClosed && secondClosed)
                        {
                            // All three tiles are hidden before FreeCell is asked about any of
                            // them, so each FreeCell call sees the other zigzag tiles already
                            // hidden, unless an earlier one was refused and shown again.
                            this.isHide[x, y] = true;
                            this.isHide[x + 1, y + 1] = true;
                            this.isHide[x + 2, y] = true;
                            // Each tile of the chosen zigzag is kept only if FreeCell accepts it.
                            // A rejected tile is shown again, so the hint may hold one, two or
                            // three of the three tiles.
                            if (this.FreeCell(x, y))
                            {
                                hint.Add(new int[] { x, y });
                                found = true;
                            }
                            else
                            {
                                // A refused tile is shown again at once, so the FreeCell calls
                                // that follow see it visible, and a refused tile never stays
                                // hidden without appearing in the hint list.
                                this.isHide[x, y] = false;
                            }
                            if (this.FreeCell(x + 1, y + 1))
                            {
                                hint.Add(new int[] { x + 1, y + 1 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 1, y + 1] = false;
                            }
                            if (this.FreeCell(x + 2, y))
                            {
                                hint.Add(new int[] { x + 2, y });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 2, y] = false;
                            }
                        }
                        else if (firstClosed && !secondClosed)
                        {
                            // The mirror outcome: only the opposite zigzag, (x, y+1), (x+1, y) and
                            // (x+2, y+1), keeps the route open, so it is hidden and each tile
                            // checked the same way. If both trials close, or both stay open,
                            // neither branch runs and no tile changes.
                            this.isHide[x, y + 1] = true;
                            this.isHide[x + 1, y] = true;
                            this.isHide[x + 2, y + 1] = true;
                            if (this.FreeCell(x, y + 1))
                            {
                                hint.Add(new int[] { x, y + 1 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x, y + 1] = false;
                            }
                            if (this.FreeCell(x + 1, y))
                            {
                                hint.Add(new int[] { x + 1, y });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 1, y] = false;
                            }
                            if (this.FreeCell(x + 2, y + 1))
                            {
                                hint.Add(new int[] { x + 2, y + 1 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 2, y + 1] = false;
                            }
                        }
                        // This break leaves the x loop. The check after that loop then ends the y
                        // loop.
                        if (found)
                        {
                            break;
                        }
                    }
                    // This is the same test turned on its side: a 3-row by 2-column block where
                    // each row holds a matching pair.
                    if (y < this.gridDimensionY - 2 && x < this.gridDimensionX - 1
                    && !this.isHide[x, y]
                    && this.currentData[x, y].Equals(this.currentData[x + 1, y])
                    && this.currentData[x, y + 1].Equals(this.currentData[x + 1, y + 1])
                    && this.currentData[x, y + 2].Equals(this.currentData[x + 1, y + 2])
                    && !this.isHide[x + 1, y]
                    && !this.isHide[x, y + 1]
                    && !this.isHide[x + 1, y + 1]
                    && !this.isHide[x, y + 2]
                    && !this.isHide[x + 1, y + 2])
                    {
                        // First trial hides (x,y), (x+1,y+1) and (x,y+2); the second trial hides
                        // the other three tiles of the block.
                        this.isHide[x, y] = true;
                        this.isHide[x + 1, y + 1] = true;
                        this.isHide[x, y + 2] = true;
                        // This trial passes (x, y) to the route test as well, the same point used
                        // by the second trial below.
                        firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                        this.isHide[x, y] = false;
                        this.isHide[x + 1, y + 1] = false;
                        this.isHide[x, y + 2] = false;
                        this.isHide[x + 1, y] = true;
                        this.isHide[x, y + 1] = true;
                        this.isHide[x + 1, y + 2] = true;
                        secondClosed = this.IsClosedRouteAt(x, y, closedPairs);
                        this.isHide[x + 1, y] = false;
                        this.isHide[x, y + 1] = false;
                        this.isHide[x + 1, y + 2] = false;
                        // The decision follows the 2x3 block: the trial that leaves the route open
                        // is applied, and each of its tiles is kept hidden only if FreeCell
                        // accepts it.
                        if (!firstClosed && secondClosed)
                        {
                            this.isHide[x, y] = true;
                            this.isHide[x + 1, y + 1] = true;
                            this.isHide[x, y + 2] = true;
                            if (this.FreeCell(x, y))
                            {
                                hint.Add(new int[] { x, y });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x, y] = false;
                            }
                            if (this.FreeCell(x + 1, y + 1))
                            {
                                hint.Add(new int[] { x + 1, y + 1 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 1, y + 1] = false;
                            }
                            if (this.FreeCell(x, y + 2))
                            {
                                hint.Add(new int[] { x, y + 2 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x, y + 2] = false;
                            }
                        }
                        else if (firstClosed && !secondClosed)
                        {
                            // Here the second set of tiles, (x+1, y), (x, y+1) and (x+1, y+2), is
                            // the open one, so those three are hidden and then checked one by one.
                            this.isHide[x + 1, y] = true;
                            this.isHide[x, y + 1] = true;
                            this.isHide[x + 1, y + 2] = true;
                            if (this.FreeCell(x + 1, y))
                            {
                                hint.Add(new int[] { x + 1, y });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 1, y] = false;
                            }
                            if (this.FreeCell(x, y + 1))
                            {
                                hint.Add(new int[] { x, y + 1 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x, y + 1] = false;
                            }
                            if (this.FreeCell(x + 1, y + 2))
                            {
                                hint.Add(new int[] { x + 1, y + 2 });
                                found = true;
                            }
                            else
                            {
                                this.isHide[x + 1, y + 2] = false;
                            }
                        }
                        // A tile from this shape ends the x loop before the square rules below run
                        // for the same cell.
                        if (found)
                        {
                            break;
                        }
                    }
                    // A 2x2 square made of two equal pairs.
                    if (y < this.gridDimensionY - 1 && x < this.gridDimensionX - 1)
                    {
                        // Two layouts count: the top and bottom rows each hold one value, or the
                        // left and right columns do. Example: values 4 4 over 7 7 match the first
                        // form, and 4 7 over 4 7 match the second. The same value in all four
                        // tiles matches both.
                        if ((this.currentData[x + 1, y].Equals(this.currentData[x, y]) && this.currentData[x, y + 1].Equals(this.currentData[x + 1, y + 1]))
                        || (this.currentData[x, y + 1].Equals(this.currentData[x, y]) && this.currentData[x + 1, y].Equals(this.currentData[x + 1, y + 1])))
                        {
                            // The square is tried only when all four tiles are visible.
                            if (!this.isHide[x, y] && !this.isHide[x + 1, y] && !this.isHide[x, y + 1] && !this.isHide[x + 1, y + 1])
                            {
                                // The first trial hides the main diagonal, (x, y) and (x+1, y+1);
                                // the second hides the other diagonal. Both are undone before
                                // either answer is read.
                                this.isHide[x, y] = true;
                                this.isHide[x + 1, y + 1] = true;
                                // The second trial passes (x+1, y) instead of (x, y), because the
                                // tile at (x, y) stays visible in that trial.
                                firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                this.isHide[x, y] = false;
                                this.isHide[x + 1, y + 1] = false;
                                this.isHide[x + 1, y] = true;
                                this.isHide[x, y + 1] = true;
                                secondClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                this.isHide[x + 1, y] = false;
                                this.isHide[x, y + 1] = false;
                                // One diagonal closes the route and the other keeps it open. The
                                // diagonal that keeps it open is offered, each tile only if
                                // FreeCell accepts it.
                                if (firstClosed && !secondClosed)
                                {
                                    // The main diagonal closes the route and the other keeps it
                                    // open, so (x+1, y) and (x, y+1) are offered. Here each tile
                                    // is hidden only after FreeCell accepts it, unlike the zigzag
                                    // rules, which hide first and show refused tiles again.
                                    if (this.FreeCell(x + 1, y))
                                    {
                                        this.isHide[x + 1, y] = true;
                                        hint.Add(new int[] { x + 1, y });
                                        found = true;
                                    }
                                    if (this.FreeCell(x, y + 1))
                                    {
                                        this.isHide[x, y + 1] = true;
                                        hint.Add(new int[] { x, y + 1 });
                                        found = true;
                                    }
                                }
                                else if (!firstClosed)
                                {
                                    // Reached only when firstClosed is false; with secondClosed
                                    // true, the main diagonal is the open one and is offered. When
                                    // both trials give the same answer, nothing is offered here
                                    // and the look-ahead below is tried.
                                    if (secondClosed)
                                    {
                                        if (this.FreeCell(x, y))
                                        {
                                            this.isHide[x, y] = true;
                                            hint.Add(new int[] { x, y });
                                            found = true;
                                        }
                                        if (this.FreeCell(x + 1, y + 1))
                                        {
                                            this.isHide[x + 1, y + 1] = true;
                                            hint.Add(new int[] { x + 1, y + 1 });
                                            found = true;
                                        }
                                    }
                                }
                                // The square rule gave a hint, so the look-ahead below is skipped.
                                if (found)
                                {
                                    break;
                                }
                                // Look-ahead: a second such square two rows below.
                                if (y < this.gridDimensionY - 3)
                                {
                                    // nextRow = y + 2 puts the lower square's top row just below
                                    // this square's bottom row. The bound y < gridDimensionY - 3
                                    // keeps nextRow + 1 = y + 3 inside the grid; on a 6-row grid y
                                    // can be at most 2, giving rows 4 and 5.
                                    int nextRow = y + 2;
                                    // The two guards drop left = x - 1 at the left border and left
                                    // = x + 1 when x + 2 would be the last column. Either would
                                    // index outside the grid.
                                    for (int left = x - 1; left < x + 2; left++)
                                    {
                                        // left runs over x - 1, x and x + 1, so the lower square
                                        // may sit one column left, directly below, or one column
                                        // right. Example: on a 6-wide grid with x = 4, left takes
                                        // 3 and 4, and left = 5 is dropped because column 6 would
                                        // be read.
                                        if (left != x - 1 || x >= 1)
                                        {
                                            if (left != x + 1 || x <= this.gridDimensionX - 3)
                                            {
                                                // The lower square must match one of the same two
                                                // layouts as the upper square, with left in place of
                                                // x and nextRow in place of y, and all four of its
                                                // tiles must be visible.
                                                if ((this.currentData[left + 1, nextRow].Equals(this.currentData[left, nextRow]) && this.currentData[left, nextRow + 1].Equals(this.currentData[left + 1, nextRow + 1]))
                                                || (this.currentData[left, nextRow + 1].Equals(this.currentData[left, nextRow]) && this.currentData[left + 1, nextRow].Equals(this.currentData[left + 1, nextRow + 1])))
                                                {
                                                    if (!this.isHide[left, nextRow] && !this.isHide[left + 1, nextRow] && !this.isHide[left, nextRow + 1] && !this.isHide[left + 1, nextRow + 1])
                                                    {
                                                        // Four trials pair a diagonal of the lower square
                                                        // with a diagonal of the upper one. Each trial
                                                        // restores its tiles before the next one, so only
                                                        // one combination is hidden at a time.
                                                        this.isHide[left, nextRow] = true;
                                                        this.isHide[left + 1, nextRow + 1] = true;
                                                        this.isHide[x, y] = true;
                                                        this.isHide[x + 1, y + 1] = true;
                                                        // If the lower square starts one column right (left
                                                        // == x + 1), this combination is counted as closed
                                                        // without calling the route test. The same rule
                                                        // forces the other three flags when the columns line
                                                        // up the same way.
                                                        if (x + 1 == left)
                                                        {
                                                            firstClosed = true;
                                                        }
                                                        else
                                                        {
                                                            firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                                        }
                                                        this.isHide[x, y] = false;
                                                        this.isHide[x + 1, y + 1] = false;
                                                        // Second combination: the same lower diagonal with
                                                        // the upper anti-diagonal, (x+1, y) and (x, y+1).
                                                        // Its flag is forced to closed when the two squares
                                                        // share their columns, that is, when left == x.
                                                        this.isHide[x + 1, y] = true;
                                                        this.isHide[x, y + 1] = true;
                                                        if (x == left)
                                                        {
                                                            secondClosed = true;
                                                        }
                                                        else
                                                        {
                                                            secondClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                                        }
                                                        this.isHide[x + 1, y] = false;
                                                        this.isHide[x, y + 1] = false;
                                                        this.isHide[left, nextRow] = false;
                                                        this.isHide[left + 1, nextRow + 1] = false;
                                                        // The lower square switches to its anti-diagonal,
                                                        // (left+1, nextRow) and (left, nextRow+1), for the
                                                        // third and fourth combinations, again paired with
                                                        // each upper diagonal in turn.
                                                        this.isHide[left + 1, nextRow] = true;
                                                        this.isHide[left, nextRow + 1] = true;
                                                        this.isHide[x, y] = true;
                                                        this.isHide[x + 1, y + 1] = true;
                                                        // x + 1 == left + 1 holds exactly when left == x, so
                                                        // the third flag is forced in the aligned case. The
                                                        // fourth flag is forced when left + 1 == x, that is,
                                                        // when the lower square sits one column to the left.
                                                        if (x + 1 == left + 1)
                                                        {
                                                            thirdClosed = true;
                                                        }
                                                        else
                                                        {
                                                            thirdClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                                        }
                                                        this.isHide[x, y] = false;
                                                        this.isHide[x + 1, y + 1] = false;
                                                        this.isHide[x + 1, y] = true;
                                                        this.isHide[x, y + 1] = true;
                                                        if (x == left + 1)
                                                        {
                                                            fourthClosed = true;
                                                        }
                                                        else
                                                        {
                                                            fourthClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                                        }
                                                        this.isHide[x + 1, y] = false;
                                                        this.isHide[x, y + 1] = false;
                                                        // All four lower-square tiles are visible again
                                                        // here, and the upper tiles were restored after each
                                                        // trial, so the grid is back to its state before the
                                                        // look-ahead when the table is read.
                                                        this.isHide[left + 1, nextRow] = false;
                                                        this.isHide[left, nextRow + 1] = false;
                                                        // Either the upper anti-diagonal pattern is the only
                                                        // open combination, or it is the single open one.
                                                        // Both results lead to offering (x+1, y) and (x,
                                                        // y+1).
                                                        if (firstClosed && !secondClosed && thirdClosed && fourthClosed || firstClosed && secondClosed && thirdClosed && !fourthClosed)
                                                        {
                                                            if (this.FreeCell(x + 1, y))
                                                            {
                                                                this.isHide[x + 1, y] = true;
                                                                hint.Add(new int[] { x + 1, y });
                                                                found = true;
                                                            }
                                                            if (this.FreeCell(x, y + 1))
                                                            {
                                                                this.isHide[x, y + 1] = true;
                                                                hint.Add(new int[] { x, y + 1 });
                                                                found = true;
                                                            }
                                                        }
                                                        else if (!firstClosed && secondClosed && thirdClosed && fourthClosed || firstClosed && secondClosed && !thirdClosed && fourthClosed)
                                                        {
                                                            // This branch covers the mirror table rows: only the
                                                            // first combination open, or only the third. Both
                                                            // hide the upper main diagonal, so (x, y) and (x+1,
                                                            // y+1) are offered, each one only if FreeCell
                                                            // accepts it.
                                                            if (this.FreeCell(x, y))
                                                            {
                                                                this.isHide[x, y] = true;
                                                                hint.Add(new int[] { x, y });
                                                                found = true;
                                                            }
                                                            if (this.FreeCell(x + 1, y + 1))
                                                            {
                                                                this.isHide[x + 1, y + 1] = true;
                                                                hint.Add(new int[] { x + 1, y + 1 });
                                                                found = true;
                                                            }
                                                        }
                                                        // This break ends the shift loop. The check below
                                                        // then leaves the x loop.
                                                        if (found)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A tile from the look-ahead leaves the x loop here, and the
                                    // check after the x loop then ends the y loop.
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // A 2x2 square holding three equal values.
                    if (!this.isHide[x, y] && y < this.gridDimensionY - 1)
                    {
                        // The flag stops the mirrored left-hand check from also running once the
                        // right-hand square has been fully evaluated for this cell.
                        bool squareChecked = false;
                        // The right-hand layouts need column x + 1, so they are skipped on the
                        // last column. The mirrored check below can still run there, because it
                        // looks to the left.
                        if (x < this.gridDimensionX - 1)
                        {
                            // The three accepted layouts: (x+1,y) with (x,y+1), (x+1,y) with
                            // (x+1,y+1), or (x,y+1) with (x+1,y+1). In each layout the remaining
                            // fourth tile has a different value.
                            if (
                                (this.currentData[x + 1, y].Equals(this.currentData[x, y])
                                && (this.currentData[x, y + 1].Equals(this.currentData[x, y])
                                && !this.currentData[x + 1, y + 1].Equals(this.currentData[x, y])
                                || (this.currentData[x + 1, y + 1].Equals(this.currentData[x, y])
                                && !this.currentData[x, y + 1].Equals(this.currentData[x, y]))))
                                || (this.currentData[x, y + 1].Equals(this.currentData[x, y])
                                && this.currentData[x + 1, y + 1].Equals(this.currentData[x, y])
                                && !this.currentData[x + 1, y].Equals(this.currentData[x, y]))
                            )
                            {
                                // Example: values 2 2 over 2 9 match the first layout, with (x+1,
                                // y+1) the odd one out. (x, y) was checked visible by the outer
                                // test, and here the other three tiles must be visible too.
                                if (!this.isHide[x + 1, y] && !this.isHide[x, y + 1] && !this.isHide[x + 1, y + 1])
                                {
                                    // The diagonal tile is hidden together with (x, y) only when
                                    // it matches. In the other layout the first trial removes (x,
                                    // y) alone.
                                    this.isHide[x, y] = true;
                                    if (this.currentData[x + 1, y + 1].Equals(this.currentData[x, y]))
                                    {
                                        this.isHide[x + 1, y + 1] = true;
                                    }
                                    firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                    this.isHide[x, y] = false;
                                    // This resets (x+1, y+1) to visible even when the first trial
                                    // did not hide it. The tile was checked visible above, so the
                                    // state is the same either way.
                                    this.isHide[x + 1, y + 1] = false;
                                    // The second trial hides whichever of (x, y+1) and (x+1, y)
                                    // matches (x, y). In 2 2 over 2 9 both are hidden; in 2 2 over
                                    // 9 2 only (x+1, y) is, and in 2 9 over 2 2 only (x, y+1).
                                    if (this.currentData[x, y + 1].Equals(this.currentData[x, y]))
                                    {
                                        this.isHide[x, y + 1] = true;
                                    }
                                    if (this.currentData[x + 1, y].Equals(this.currentData[x, y]))
                                    {
                                        this.isHide[x + 1, y] = true;
                                        // The route test is passed the tile that stays visible in
                                        // this trial.
                                        secondClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                    }
                                    else
                                    {
                                        // In this branch (x+1, y) differs from (x, y), so (x, y+1)
                                        // is the only tile hidden in the second trial, and it is
                                        // the point given to the route test.
                                        secondClosed = this.IsClosedRouteAt(x, y + 1, closedPairs);
                                    }
                                    this.isHide[x + 1, y] = false;
                                    this.isHide[x, y + 1] = false;
                                    // Only the tiles that match (x, y) are offered, because the
                                    // mismatched corner is not part of either move.
                                    if (firstClosed && !secondClosed)
                                    {
                                        // Example for 2 2 over 2 9 where hiding (x, y) alone
                                        // closes the route: both (x, y+1) and (x+1, y) match and
                                        // are offered, each only if FreeCell accepts it.
                                        if (this.currentData[x, y + 1].Equals(this.currentData[x, y]) && this.FreeCell(x, y + 1))
                                        {
                                            this.isHide[x, y + 1] = true;
                                            hint.Add(new int[] { x, y + 1 });
                                            found = true;
                                        }
                                        if (this.currentData[x + 1, y].Equals(this.currentData[x, y]) && this.FreeCell(x + 1, y))
                                        {
                                            this.isHide[x + 1, y] = true;
                                            hint.Add(new int[] { x + 1, y });
                                            found = true;
                                        }
                                    }
                                    else if (!firstClosed)
                                    {
                                        if (secondClosed)
                                        {
                                            if (this.FreeCell(x, y))
                                            {
                                                this.isHide[x, y] = true;
                                                hint.Add(new int[] { x, y });
                                                found = true;
                                            }
                                            // The diagonal tile joins the offer only when it
                                            // shares the value, the same condition under which the
                                            // first trial hid it together with (x, y).
                                            if (this.currentData[x + 1, y + 1].Equals(this.currentData[x, y]) && this.FreeCell(x + 1, y + 1))
                                            {
                                                this.isHide[x + 1, y + 1] = true;
                                                hint.Add(new int[] { x + 1, y + 1 });
                                                found = true;
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                    // The flag is set only when no hint came from this square,
                                    // since a hint would already have ended the loop.
                                    squareChecked = true;
                                }
                            }
                        }
                        // This is the mirrored layout: the matching tiles sit down and to the
                        // left, so x > 0 keeps x - 1 in range.
                        if (!squareChecked && x > 0 && this.currentData[x, y + 1].Equals(this.currentData[x, y])
                        && this.currentData[x - 1, y + 1].Equals(this.currentData[x, y])
                        && !this.currentData[x - 1, y].Equals(this.currentData[x, y])
                        && !this.isHide[x - 1, y]
                        && !this.isHide[x, y + 1]
                        && !this.isHide[x - 1, y + 1])
                        {
                            // First trial removes (x, y) with the diagonal tile (x-1, y+1). Second
                            // trial removes (x, y+1) alone.
                            this.isHide[x, y] = true;
                            this.isHide[x - 1, y + 1] = true;
                            firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                            this.isHide[x, y] = false;
                            this.isHide[x - 1, y + 1] = false;
                            this.isHide[x, y + 1] = true;
                            secondClosed = this.IsClosedRouteAt(x, y + 1, closedPairs);
                            this.isHide[x, y + 1] = false;
                            // The corner (x-1, y) holds a different value and is never hidden. (x,
                            // y+1) alone is offered when the first trial closes the route, and (x,
                            // y) with (x-1, y+1) when only the second does.
                            if (firstClosed && !secondClosed)
                            {
                                if (this.FreeCell(x, y + 1))
                                {
                                    this.isHide[x, y + 1] = true;
                                    hint.Add(new int[] { x, y + 1 });
                                    found = true;
                                }
                            }
                            else if (!firstClosed)
                            {
                                if (secondClosed)
                                {
                                    if (this.FreeCell(x, y))
                                    {
                                        this.isHide[x, y] = true;
                                        hint.Add(new int[] { x, y });
                                        found = true;
                                    }
                                    if (this.FreeCell(x - 1, y + 1))
                                    {
                                        this.isHide[x - 1, y + 1] = true;
                                        hint.Add(new int[] { x - 1, y + 1 });
                                        found = true;
                                    }
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                    }
                    // These flags are declared per cell and start false, so the corner rule's
                    // answers never reach the next cell. They are kept apart from firstClosed and
                    // secondClosed, which the earlier shapes of this cell may have set.
                    bool cornerFirstClosed = false;
                    bool cornerSecondClosed = false;
                    // Four equal tiles sit at the corners of a 3x3 area. Each diagonal of corners
                    // is tried as one removal, and the centre and edge tiles are ignored.
                    if (y < this.gridDimensionY - 2 && x < this.gridDimensionX - 2
                    && this.currentData[x + 2, y].Equals(this.currentData[x, y])
                    && this.currentData[x, y + 2].Equals(this.currentData[x, y])
                    && this.currentData[x + 2, y + 2].Equals(this.currentData[x, y])
                    && !this.isHide[x, y] && !this.isHide[x + 2, y]
                    && !this.isHide[x, y + 2]
                    && !this.isHide[x + 2, y + 2])
                    {
                        // Example: a value 6 at (1,1), (3,1), (1,3) and (3,3) is tested at x = 1,
                        // y = 1. First the diagonal (1,1) and (3,3) is hidden, then (3,1) and
                        // (1,3).
                        this.isHide[x, y] = true;
                        this.isHide[x + 2, y + 2] = true;
                        cornerFirstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                        this.isHide[x, y] = false;
                        this.isHide[x + 2, y + 2] = false;
                        this.isHide[x + 2, y] = true;
                        this.isHide[x, y + 2] = true;
                        // This trial passes (x+2, y), one of its own hidden corners, to the route
                        // test, where the first trial passed (x, y).
                        cornerSecondClosed = this.IsClosedRouteAt(x + 2, y, closedPairs);
                        this.isHide[x + 2, y] = false;
                        this.isHide[x, y + 2] = false;
                        // The first diagonal closes the route and the second does not, so the
                        // second diagonal, (x+2,y) and (x,y+2), is offered.
                        if (cornerFirstClosed && !cornerSecondClosed)
                        {
                            if (this.FreeCell(x + 2, y))
                            {
                                this.isHide[x + 2, y] = true;
                                hint.Add(new int[] { x + 2, y });
                                found = true;
                            }
                            if (this.FreeCell(x, y + 2))
                            {
                                this.isHide[x, y + 2] = true;
                                hint.Add(new int[] { x, y + 2 });
                                found = true;
                            }
                        }
                        else if (!cornerFirstClosed)
                        {
                            if (cornerSecondClosed)
                            {
                                // Only the second diagonal closes the route, so the first
                                // diagonal, (x, y) and (x+2, y+2), is offered. When both diagonals
                                // give the same answer, nothing is offered and the runs of three
                                // are tried next.
                                if (this.FreeCell(x, y))
                                {
                                    this.isHide[x, y] = true;
                                    hint.Add(new int[] { x, y });
                                    found = true;
                                }
                                if (this.FreeCell(x + 2, y + 2))
                                {
                                    this.isHide[x + 2, y + 2] = true;
                                    hint.Add(new int[] { x + 2, y + 2 });
                                    found = true;
                                }
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    // Three equal values stand in a row. An end tile is offered if hiding it alone
                    // keeps the route open. The middle tile is never hidden here, and its
                    // visibility is not checked.
                    if (x < this.gridDimensionX - 2 && this.currentData[x + 1, y].Equals(this.currentData[x, y]) && this.currentData[x + 2, y].Equals(this.currentData[x, y]))
                    {
                        // At least one end tile has to be visible, or there would be nothing to
                        // offer.
                        if (!this.isHide[x, y] || !this.isHide[x + 2, y])
                        {
                            // Example: values 8 8 8 at columns 2, 3 and 4 with x = 2: column 2 is
                            // tried first and column 4 after it, and both may be offered in one
                            // step.
                            if (!this.isHide[x, y] && this.FreeCell(x, y))
                            {
                                this.isHide[x, y] = true;
                                // The tile is hidden first and then tested. If the route closes,
                                // the tile is shown again and the other end is tried.
                                if (!this.IsClosedRoute())
                                {
                                    // The tile stays hidden when the route stays open, so the test
                                    // on the far end below runs with this end already removed.
                                    hint.Add(new int[] { x, y });
                                    found = true;
                                }
                                else
                                {
                                    this.isHide[x, y] = false;
                                }
                            }
                            // If column x was kept hidden by the step above, the far end is tested
                            // with both ends removed, so it is offered only if the route survives
                            // losing both.
                            if (!this.isHide[x + 2, y] && this.FreeCell(x + 2, y))
                            {
                                this.isHide[x + 2, y] = true;
                                if (!this.IsClosedRoute())
                                {
                                    hint.Add(new int[] { x + 2, y });
                                    found = true;
                                }
                                else
                                {
                                    this.isHide[x + 2, y] = false;
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                    }
                    // This is the vertical version: three equal values in a column, and only the
                    // end tiles at y and y + 2 can be offered.
                    if (y < this.gridDimensionY - 2 && this.currentData[x, y + 1].Equals(this.currentData[x, y]) && this.currentData[x, y + 2].Equals(this.currentData[x, y]))
                    {
                        // Same steps as the horizontal run. This one runs only when the horizontal
                        // run at this cell gave nothing, since a horizontal result breaks the loop
                        // first.
                        if (!this.isHide[x, y] || !this.isHide[x, y + 2])
                        {
                            if (!this.isHide[x, y] && this.FreeCell(x, y))
                            {
                                this.isHide[x, y] = true;
                                if (!this.IsClosedRoute())
                                {
                                    hint.Add(new int[] { x, y });
                                    found = true;
                                }
                                else
                                {
                                    this.isHide[x, y] = false;
                                }
                            }
                            if (!this.isHide[x, y + 2] && this.FreeCell(x, y + 2))
                            {
                                this.isHide[x, y + 2] = true;
                                if (!this.IsClosedRoute())
                                {
                                    hint.Add(new int[] { x, y + 2 });
                                    found = true;
                                }
                                else
                                {
                                    this.isHide[x, y + 2] = false;
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            // The block rules gave a hint, so the group rules below are skipped.
            if (found)
            {
                return hint;
            }

            // Groups of three or more candidates in a row, split by the stored pairs or by an
            // adjacent pair.
            for (int y = 0; y < this.gridDimensionY; y++)
            {
                // Pair-split rule over rows, used when a group has three or more candidates.
                // Groups and candidates are built exactly as in the row pass, against the grid as
                // it stands now.
                for (int x = 0; x < this.gridDimensionX; x++)
                {
                    hint.Clear();
                    candidates.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < x; p++)
                        {
                            if (!this.isHide[p, y] && this.currentData[p, y].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = x; q < this.gridDimensionX; q++)
                            {
                                if (!this.isHide[q, y] && this.currentData[q, y].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { q, y });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    row = y;
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    candidates.Add(hint[j][0]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (candidates.Count >= 2)
                                {
                                    hint.Clear();
                                    // With exactly two candidates nothing is done in this pass,
                                    // and the cell loop moves on.
                                    if (candidates.Count > 2)
                                    {
                                        // These are the columns of every stored pair in this row
                                        // whose first tile has the group's value. The check reads
                                        // currentData at this row, and the pair must lie in this
                                        // row.
                                        List<int> pairedCols = new List<int>();
                                        // Example: a stored pair at (1, y) and (4, y) whose first
                                        // tile matches the group adds columns 1 and 4. With
                                        // candidates 1, 4 and 6, column 6 is then hidden and
                                        // offered if FreeCell accepts it.
                                        for (int p = 0; p < closedPairs.Count; p++)
                                        {
                                            if (this.currentData[closedPairs[p][0].X, y].Equals(this.currentData[x, y]) && closedPairs[p][0].Y == closedPairs[p][1].Y && closedPairs[p][0].Y == y)
                                            {
                                                for (int k = 0; k < closedPairs[p].Length; k++)
                                                {
                                                    pairedCols.Add(closedPairs[p][k].X);
                                                }
                                            }
                                        }
                                        // When no stored pair falls in this row and value, the
                                        // step moves on to the adjacent-pair test below. It also
                                        // moves on when every outside candidate was refused by
                                        // FreeCell.
                                        if (pairedCols.Count > 0)
                                        {
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                // Every candidate outside those pairs is hidden and
                                                // offered if FreeCell accepts it. The pairs stay,
                                                // because removing both tiles of a pair closes the
                                                // route.
                                                if (!pairedCols.Contains(candidates[k]) && this.FreeCell(candidates[k], y))
                                                {
                                                    this.isHide[candidates[k], y] = true;
                                                    hint.Add(new int[] { candidates[k], y });
                                                }
                                            }
                                            if (hint.Count > 0)
                                            {
                                                found = true;
                                                // This break leaves the x loop, because it is not
                                                // inside any inner loop. The check after that loop
                                                // ends the y scan.
                                                break;
                                            }
                                        }
                                        bool runOfThree = false;
                                        for (int k = 0; k < candidates.Count; k++)
                                        {
                                            // candidates holds columns in increasing order,
                                            // because the group was scanned left to right. Three
                                            // consecutive columns, such as 3, 4, 5, turn off the
                                            // step below.
                                            if (k < candidates.Count - 2 && candidates[k + 1] - candidates[k] == 1 && candidates[k + 2] - candidates[k + 1] == 1)
                                            {
                                                runOfThree = true;
                                                break;
                                            }
                                        }
                                        if (!runOfThree)
                                        {
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                // This finds a run of exactly two adjacent columns.
                                                // All other candidates are hidden and offered, and
                                                // the adjacent pair is kept. For example, candidates
                                                // 1, 2, 5 give 1 and 2 as the pair, so column 5 is
                                                // hidden.
                                                if (k < candidates.Count - 1 && candidates[k + 1] - candidates[k] == 1)
                                                {
                                                    // The pair must not run into a third consecutive
                                                    // column: either k + 1 is the last candidate, or the
                                                    // next gap is not 1. Example: candidates 2, 3 and 6
                                                    // give k = 0, since 6 - 3 = 3.
                                                    if (k == candidates.Count - 2 || (k < candidates.Count - 2 && candidates[k + 2] - candidates[k + 1] != 1))
                                                    {
                                                        hint.Clear();
                                                        for (int other = 0; other < candidates.Count; other++)
                                                        {
                                                            if (other != k && other != k + 1)
                                                            {
                                                                // Unlike most rules, this step does not ask FreeCell
                                                                // or the route test before hiding.
                                                                this.isHide[candidates[other], y] = true;
                                                                hint.Add(new int[] { candidates[other], y });
                                                            }
                                                        }
                                                        if (hint.Count > 0)
                                                        {
                                                            found = true;
                                                            // This break ends the k loop after the first
                                                            // qualifying pair. The check below then leaves the x
                                                            // loop.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This is the column version of the pair-based rule: rows take the place of columns,
            // and stored pairs must lie in column x.
            for (int x = 0; x < this.gridDimensionX; x++)
            {
                // Column version of the pair-split rule. Groups start at their topmost visible
                // tile, and candidates hold rows.
                for (int y = 0; y < this.gridDimensionY; y++)
                {
                    hint.Clear();
                    candidates.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < y; p++)
                        {
                            if (!this.isHide[x, p] && this.currentData[x, p].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = y; q < this.gridDimensionY; q++)
                            {
                                if (!this.isHide[x, q] && this.currentData[x, q].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { x, q });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    row = hint[j][1];
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    candidates.Add(hint[j][1]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (candidates.Count >= 2)
                                {
                                    hint.Clear();
                                    if (candidates.Count > 2)
                                    {
                                        // pairedRows collects the rows of stored pairs in column
                                        // x. Both rows of each pair are added, so both tiles of a
                                        // pair are kept.
                                        List<int> pairedRows = new List<int>();
                                        for (int p = 0; p < closedPairs.Count; p++)
                                        {
                                            // The pair counts only if both points sit in column x
                                            // and the first one has the group's value.
                                            if (this.currentData[x, closedPairs[p][0].Y].Equals(this.currentData[x, y]) && closedPairs[p][0].X == closedPairs[p][1].X && closedPairs[p][0].X == x)
                                            {
                                                for (int k = 0; k < closedPairs[p].Length; k++)
                                                {
                                                    pairedRows.Add(closedPairs[p][k].Y);
                                                }
                                            }
                                        }
                                        if (pairedRows.Count > 0)
                                        {
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                // Example: candidates 0, 3 and 5 with a stored pair
                                                // at rows 0 and 3 leave row 5 to be hidden and
                                                // offered, if FreeCell accepts it.
                                                if (!pairedRows.Contains(candidates[k]) && this.FreeCell(x, candidates[k]))
                                                {
                                                    this.isHide[x, candidates[k]] = true;
                                                    hint.Add(new int[] { x, candidates[k] });
                                                }
                                            }
                                            if (hint.Count > 0)
                                            {
                                                found = true;
                                                // As in the row version, this break leaves the y
                                                // loop, and the check after it ends the x loop.
                                                break;
                                            }
                                        }
                                        bool runOfThree = false;
                                        for (int k = 0; k < candidates.Count; k++)
                                        {
                                            // A run of three consecutive rows, such as 4, 5 and 6,
                                            // turns off the adjacent-pair step, as in the row
                                            // version.
                                            if (k < candidates.Count - 2 && candidates[k + 1] - candidates[k] == 1 && candidates[k + 2] - candidates[k + 1] == 1)
                                            {
                                                runOfThree = true;
                                                break;
                                            }
                                        }
                                        if (!runOfThree)
                                        {
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                // The list is cleared on every k here, where the row
                                                // version clears it only when a pair qualifies. In
                                                // both versions, only the hidden tiles of the chosen
                                                // pair remain in it.
                                                hint.Clear();
                                                if (k < candidates.Count - 1 && candidates[k + 1] - candidates[k] == 1)
                                                {
                                                    // For rows 1, 2 and 5, the pair is rows 1 and 2, and
                                                    // row 5 is hidden and offered without a FreeCell or
                                                    // route test.
                                                    if (k == candidates.Count - 2 || (k < candidates.Count - 2 && candidates[k + 2] - candidates[k + 1] != 1))
                                                    {
                                                        for (int other = 0; other < candidates.Count; other++)
                                                        {
                                                            if (other != k && other != k + 1)
                                                            {
                                                                this.isHide[x, candidates[other]] = true;
                                                                hint.Add(new int[] { x, candidates[other] });
                                                            }
                                                        }
                                                        if (hint.Count > 0)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This pairs two side-by-side 2x2 squares: the left square at columns x..x+1, the
            // right one at columns x+2..x+3. The bound x < gridDimensionX - 3 keeps x + 3 in
            // range.
            for (int x = 0; x < this.gridDimensionX - 3; x++)
            {
                // y stops one short of the last row, so y + 1 stays inside the grid for the left
                // square.
                for (int y = 0; y < this.gridDimensionY - 1; y++)
                {
                    hint.Clear();
                    if ((this.currentData[x + 1, y].Equals(this.currentData[x, y]) && this.currentData[x, y + 1].Equals(this.currentData[x + 1, y + 1])) || (this.currentData[x, y + 1].Equals(this.currentData[x, y]) && this.currentData[x + 1, y].Equals(this.currentData[x + 1, y + 1])))
                    {
                        if (!this.isHide[x, y] && !this.isHide[x + 1, y] && !this.isHide[x, y + 1] && !this.isHide[x + 1, y + 1])
                        {
                            // right is the left column of the second square. Because x <
                            // gridDimensionX - 3, right + 1 = x + 3 is at most the last column.
                            int right = x + 2;
                            // The right square may sit one row above, level with, or one row below
                            // the left square. The guards drop the shifts whose rows fall outside
                            // the grid.
                            for (int top = y - 1; top < y + 2; top++)
                            {
                                // Example: at y = 0 the shift top = -1 is dropped; on a 5-row grid
                                // with y = 3, top = 4 is dropped, because row 5 would be read.
                                if (top != y - 1 || y >= 1)
                                {
                                    if (top != y + 1 || y <= this.gridDimensionY - 3)
                                    {
                                        // The right square must match one of the two layouts used
                                        // for the left square, with right and top in place of x
                                        // and y.
                                        if ((this.currentData[right, top + 1].Equals(this.currentData[right, top]) && this.currentData[right + 1, top].Equals(this.currentData[right + 1, top + 1])) || (this.currentData[right + 1, top].Equals(this.currentData[right, top]) && this.currentData[right, top + 1].Equals(this.currentData[right + 1, top + 1])))
                                        {
                                            if (!this.isHide[right, top] && !this.isHide[right + 1, top] && !this.isHide[right, top + 1] && !this.isHide[right + 1, top + 1])
                                            {
                                                // Four trials pair a diagonal of each square, as in
                                                // the vertical look-ahead above. Aligned cases are
                                                // forced to closed without calling the route test.
                                                this.isHide[right, top] = true;
                                                this.isHide[right + 1, top + 1] = true;
                                                this.isHide[x, y] = true;
                                                this.isHide[x + 1, y + 1] = true;
                                                // Forced cases: the first flag when top == y + 1,
                                                // the second when top == y, the third when top == y,
                                                // and the fourth when top == y - 1.
                                                if (y + 1 == top)
                                                {
                                                    firstClosed = true;
                                                }
                                                else
                                                {
                                                    firstClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                                }
                                                this.isHide[x, y] = false;
                                                this.isHide[x + 1, y + 1] = false;
                                                this.isHide[x + 1, y] = true;
                                                this.isHide[x, y + 1] = true;
                                                if (y == top)
                                                {
                                                    secondClosed = true;
                                                }
                                                else
                                                {
                                                    secondClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                                }
                                                this.isHide[x + 1, y] = false;
                                                this.isHide[x, y + 1] = false;
                                                // The right square switches to its other diagonal
                                                // for the third and fourth trials, and the left
                                                // square's tiles are restored after each trial.
                                                this.isHide[right, top] = false;
                                                this.isHide[right + 1, top + 1] = false;
                                                this.isHide[right + 1, top] = true;
                                                this.isHide[right, top + 1] = true;
                                                this.isHide[x, y] = true;
                                                this.isHide[x + 1, y + 1] = true;
                                                if (y + 1 == top + 1)
                                                {
                                                    thirdClosed = true;
                                                }
                                                else
                                                {
                                                    thirdClosed = this.IsClosedRouteAt(x, y, closedPairs);
                                                }
                                                this.isHide[x, y] = false;
                                                this.isHide[x + 1, y + 1] = false;
                                                this.isHide[x + 1, y] = true;
                                                this.isHide[x, y + 1] = true;
                                                if (y == top + 1)
                                                {
                                                    fourthClosed = true;
                                                }
                                                else
                                                {
                                                    fourthClosed = this.IsClosedRouteAt(x + 1, y, closedPairs);
                                                }
                                                this.isHide[x + 1, y] = false;
                                                this.isHide[x, y + 1] = false;
                                                // After this reset all eight tiles of both squares
                                                // are visible again, before the table is read.
                                                this.isHide[right + 1, top] = false;
                                                this.isHide[right, top + 1] = false;
                                                // This uses the same decision table as the vertical
                                                // look-ahead: these results offer the left square's
                                                // anti-diagonal.
                                                if ((firstClosed && !secondClosed && thirdClosed && fourthClosed) || (firstClosed && secondClosed && thirdClosed && !fourthClosed))
                                                {
                                                    if (this.FreeCell(x + 1, y))
                                                    {
                                                        this.isHide[x + 1, y] = true;
                                                        hint.Add(new int[] { x + 1, y });
                                                        found = true;
                                                    }
                                                    if (this.FreeCell(x, y + 1))
                                                    {
                                                        this.isHide[x, y + 1] = true;
                                                        hint.Add(new int[] { x, y + 1 });
                                                        found = true;
                                                    }
                                                }
                                                // Unlike the vertical version, this is a separate if
                                                // and not an else. The table never lets both
                                                // conditions hold at once, because the first needs
                                                // firstClosed true and the second needs it false, or
                                                // both need secondClosed true and thirdClosed false.
                                                if ((!firstClosed && secondClosed && thirdClosed && fourthClosed) || (firstClosed && secondClosed && !thirdClosed && fourthClosed))
                                                {
                                                    if (this.FreeCell(x, y))
                                                    {
                                                        this.isHide[x, y] = true;
                                                        hint.Add(new int[] { x, y });
                                                        found = true;
                                                    }
                                                    if (this.FreeCell(x + 1, y + 1))
                                                    {
                                                        this.isHide[x + 1, y + 1] = true;
                                                        hint.Add(new int[] { x + 1, y + 1 });
                                                        found = true;
                                                    }
                                                }
                                                // A tile breaks the shift loop. The check after it
                                                // leaves the y loop, and the one after that ends the
                                                // x loop.
                                                if (found)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This holds the stored pairs changed during one isolation trial, so exactly those
            // tiles can be reset afterwards.
            List<Point[]> savedPairs = new List<Point[]>();
            blocked.Clear();
            // Isolation rule over rows. Group tiles that touch a hidden tile are counted as
            // blocked, and tiles with only visible neighbours become candidates, except tiles at a
            // corner of a same-value 3x3 area.
            for (int y = 0; y < this.gridDimensionY; y++)
            {
                for (int x = 0; x < this.gridDimensionX; x++)
                {
                    hint.Clear();
                    candidates.Clear();
                    // blocked is cleared for every cell because its size decides which branch runs
                    // below.
                    blocked.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < x; p++)
                        {
                            if (!this.isHide[p, y] && this.currentData[p, y].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = x; q < this.gridDimensionX; q++)
                            {
                                if (!this.isHide[q, y] && this.currentData[q, y].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { q, y });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    row = y;
                                    // These four tests skip any tile at a corner of a 3x3 area
                                    // whose corners all hold the same visible value. The
                                    // corner-square rule handles those tiles, so this pass does
                                    // not treat them as candidates.
                                    if (row >= this.gridDimensionY - 2 || col >= this.gridDimensionX - 2 || !this.currentData[col + 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row + 2].Equals(this.currentData[col, row]) || !this.currentData[col + 2, row + 2].Equals(this.currentData[col, row]) || this.isHide[col + 2, row] || this.isHide[col, row + 2] || this.isHide[col + 2, row + 2])
                                    {
                                        // This test looks down and to the left. Example: a tile at
                                        // (4, 1) with the same visible value at (2, 1), (4, 3) and
                                        // (2, 3) is skipped.
                                        if (row >= this.gridDimensionY - 2 || col <= 1 || !this.currentData[col - 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row + 2].Equals(this.currentData[col, row]) || !this.currentData[col - 2, row + 2].Equals(this.currentData[col, row]) || this.isHide[col - 2, row] || this.isHide[col, row + 2] || this.isHide[col - 2, row + 2])
                                        {
                                            // Up and to the right: the corners are (col+2, row),
                                            // (col, row-2) and (col+2, row-2). row <= 1 drops
                                            // tiles too close to the top for row - 2 to exist.
                                            if (row <= 1 || col >= this.gridDimensionX - 2 || !this.currentData[col + 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row - 2].Equals(this.currentData[col, row]) || !this.currentData[col + 2, row - 2].Equals(this.currentData[col, row]) || this.isHide[col + 2, row] || this.isHide[col, row - 2] || this.isHide[col + 2, row - 2])
                                            {
                                                // Up and to the left; col <= 1 and row <= 1 guard
                                                // both minus-2 offsets.
                                                if (row <= 1 || col <= 1 || !this.currentData[col - 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row - 2].Equals(this.currentData[col, row]) || !this.currentData[col - 2, row - 2].Equals(this.currentData[col, row]) || this.isHide[col - 2, row] || this.isHide[col, row - 2] || this.isHide[col - 2, row - 2])
                                                {
                                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                                    {
                                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                                        {
                                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                                            {
                                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                                {
                                                                    candidates.Add(hint[j][0]);
                                                                    // continue ends this tile's turn, so a candidate is
                                                                    // never also counted as blocked.
                                                                    continue;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // This is reached only when at least one neighbour
                                                    // is hidden, so such a tile is recorded as blocked.
                                                    if ((col > 0 && this.isHide[col - 1, row]) || (col < this.gridDimensionX - 1 && this.isHide[col + 1, row]) || (row > 0 && this.isHide[col, row - 1]) || (row < this.gridDimensionY - 1 && this.isHide[col, row + 1]))
                                                    {
                                                        blocked.Add(hint[j][0]);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The group list is no longer needed, so hint is emptied to
                                // collect this rule's results.
                                hint.Clear();
                                // When exactly one group tile is blocked, each open candidate is
                                // offered if hiding it alone keeps the route open and FreeCell
                                // accepts it. With two or more blocked tiles, the isolation test
                                // below is used instead.
                                if (blocked.Count == 1)
                                {
                                    // Example: blocked holds one column and candidates hold
                                    // columns 0 and 5. Each candidate is hidden alone, tested with
                                    // the stored pairs, shown again, and hidden for good only if
                                    // the route stays open and FreeCell accepts it. Both may be
                                    // offered.
                                    for (int k = 0; k < candidates.Count; k++)
                                    {
                                        col = candidates[k];
                                        row = y;
                                        this.isHide[col, row] = true;
                                        bool closed = this.IsClosedRouteAt(col, row, closedPairs);
                                        this.isHide[col, row] = false;
                                        if (!closed && this.FreeCell(col, row))
                                        {
                                            this.isHide[col, row] = true;
                                            hint.Add(new int[] { col, row });
                                            found = true;
                                        }
                                    }
                                }
                                else if (candidates.Count > 1)
                                {
                                    // Reached when zero or two or more tiles are blocked and at
                                    // least two are open. Each candidate in turn is removed and
                                    // checked for isolation under the stored pairs.
                                    for (int k = 0; k < candidates.Count; k++)
                                    {
                                        // orgPoint, routeData and turnOver are shared by
                                        // IsIsolated. They are reset before every call so an
                                        // earlier search leaves nothing behind.
                                        this.orgPoint = new Point(candidates[k], y);
                                        savedPairs.Clear();
                                        this.isHide[candidates[k], y] = true;
                                        // Every stored pair not containing the trial tile is set
                                        // to one removal: its first tile hidden and its second
                                        // visible.
                                        for (int p = 0; p < closedPairs.Count; p++)
                                        {
                                            // Pairs that contain the trial tile are left as they
                                            // are, so no pair setting shows the trial tile again.
                                            if (!closedPairs[p][0].Equals(this.orgPoint) && !closedPairs[p][1].Equals(this.orgPoint))
                                            {
                                                this.isHide[closedPairs[p][0].X, closedPairs[p][0].Y] = true;
                                                this.isHide[closedPairs[p][1].X, closedPairs[p][1].Y] = false;
                                                savedPairs.Add(closedPairs[p]);
                                            }
                                        }
                                        this.routeData.Clear();
                                        this.routeData.Add(this.orgPoint);
                                        bool isolated = false;
                                        this.turnOver = 0;
                                        // orgPoint is passed as the start point, with (-1, -1), a
                                        // point off the grid, as the previous one. The answer
                                        // comes back through isolated.
                                        this.IsIsolated(ref isolated, this.orgPoint, new Point(-1, -1));
                                        // If the trial tile counts as isolated, the pairs are
                                        // flipped one by one to the opposite removal until the
                                        // tile is no longer isolated. Earlier flips are kept while
                                        // later pairs are tried.
                                        if (isolated)
                                        {
                                            for (int p = 0; p < savedPairs.Count; p++)
                                            {
                                                // Example with three saved pairs: the first call saw
                                                // all three in first-hidden form; then pair 0 is
                                                // flipped, then pairs 0 and 1, then all three,
                                                // stopping at the first call that reports not
                                                // isolated.
                                                this.isHide[savedPairs[p][0].X, savedPairs[p][0].Y] = false;
                                                this.isHide[savedPairs[p][1].X, savedPairs[p][1].Y] = true;
                                                this.routeData.Clear();
                                                this.routeData.Add(this.orgPoint);
                                                isolated = false;
                                                this.turnOver = 0;
                                                this.IsIsolated(ref isolated, this.orgPoint, new Point(-1, -1));
                                                if (!isolated)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // Every touched pair is set back to fully visible, and
                                        // then the trial tile is shown again. This leaves the grid
                                        // as it was before the trial.
                                        for (int p = 0; p < savedPairs.Count; p++)
                                        {
                                            this.isHide[savedPairs[p][0].X, savedPairs[p][0].Y] = false;
                                            this.isHide[savedPairs[p][1].X, savedPairs[p][1].Y] = false;
                                        }
                                        this.isHide[candidates[k], y] = false;
                                        // The trial tile stays isolated under every flip. The
                                        // other candidates are then offered, each one if FreeCell
                                        // accepts it and hiding it keeps the route open.
                                        if (isolated)
                                        {
                                            for (int other = 0; other < candidates.Count; other++)
                                            {
                                                if (other != k)
                                                {
                                                    col = candidates[other];
                                                    row = y;
                                                    // Each other candidate is hidden first and then
                                                    // tested with the stored pairs. A tile that closes
                                                    // the route is shown again, so only tiles that keep
                                                    // it open stay hidden.
                                                    if (this.FreeCell(col, row))
                                                    {
                                                        this.isHide[col, row] = true;
                                                        if (!this.IsClosedRouteAt(col, row, closedPairs))
                                                        {
                                                            hint.Add(new int[] { col, row });
                                                            found = true;
                                                        }
                                                        else
                                                        {
                                                            this.isHide[col, row] = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (found)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This is the column version of the isolation rule. It restores the trial tile before
            // the pairs, which ends in the same grid state.
            for (int x = 0; x < this.gridDimensionX; x++)
            {
                // Column version of the isolation rule. candidates and blocked hold rows, and
                // orgPoint is (x, row) for each trial.
                for (int y = 0; y < this.gridDimensionY; y++)
                {
                    hint.Clear();
                    candidates.Clear();
                    blocked.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < y; p++)
                        {
                            if (!this.isHide[x, p] && this.currentData[x, p].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = y; q < this.gridDimensionY; q++)
                            {
                                if (!this.isHide[x, q] && this.currentData[x, q].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { x, q });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = x;
                                    row = hint[j][1];
                                    // The same four 3x3 corner checks are applied, in a different
                                    // order than in the row version. The order does not change
                                    // which tiles are skipped.
                                    if (row >= this.gridDimensionY - 2 || col >= this.gridDimensionX - 2 || !this.currentData[col + 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row + 2].Equals(this.currentData[col, row]) || !this.currentData[col + 2, row + 2].Equals(this.currentData[col, row]) || this.isHide[col + 2, row] || this.isHide[col, row + 2] || this.isHide[col + 2, row + 2])
                                    {
                                        if (row <= 1 || col >= this.gridDimensionX - 2 || !this.currentData[col + 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row - 2].Equals(this.currentData[col, row]) || !this.currentData[col + 2, row - 2].Equals(this.currentData[col, row]) || this.isHide[col + 2, row] || this.isHide[col, row - 2] || this.isHide[col + 2, row - 2])
                                        {
                                            if (row >= this.gridDimensionY - 2 || col <= 1 || !this.currentData[col - 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row + 2].Equals(this.currentData[col, row]) || !this.currentData[col - 2, row + 2].Equals(this.currentData[col, row]) || this.isHide[col - 2, row] || this.isHide[col, row + 2] || this.isHide[col - 2, row + 2])
                                            {
                                                if (row <= 1 || col <= 1 || !this.currentData[col - 2, row].Equals(this.currentData[col, row]) || !this.currentData[col, row - 2].Equals(this.currentData[col, row]) || !this.currentData[col - 2, row - 2].Equals(this.currentData[col, row]) || this.isHide[col - 2, row] || this.isHide[col, row - 2] || this.isHide[col - 2, row - 2])
                                                {
                                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                                    {
                                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                                        {
                                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                                            {
                                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                                {
                                                                    candidates.Add(hint[j][1]);
                                                                    continue;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if ((col > 0 && this.isHide[col - 1, row]) || (col < this.gridDimensionX - 1 && this.isHide[col + 1, row]) || (row > 0 && this.isHide[col, row - 1]) || (row < this.gridDimensionY - 1 && this.isHide[col, row + 1]))
                                                    {
                                                        blocked.Add(hint[j][1]);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                hint.Clear();
                                // Same one-blocked branch as in the row version, with the column
                                // fixed at x.
                                if (blocked.Count == 1)
                                {
                                    for (int k = 0; k < candidates.Count; k++)
                                    {
                                        col = x;
                                        row = candidates[k];
                                        this.isHide[col, row] = true;
                                        bool closed = this.IsClosedRouteAt(col, row, closedPairs);
                                        this.isHide[col, row] = false;
                                        if (!closed && this.FreeCell(col, row))
                                        {
                                            this.isHide[col, row] = true;
                                            hint.Add(new int[] { col, row });
                                            found = true;
                                        }
                                    }
                                }
                                else if (candidates.Count > 1)
                                {
                                    for (int k = 0; k < candidates.Count; k++)
                                    {
                                        // The trial point takes column x and the candidate row.
                                        // Pairs holding it are again left untouched.
                                        this.orgPoint = new Point(x, candidates[k]);
                                        savedPairs.Clear();
                                        this.isHide[x, candidates[k]] = true;
                                        for (int p = 0; p < closedPairs.Count; p++)
                                        {
                                            if (!closedPairs[p][0].Equals(this.orgPoint) && !closedPairs[p][1].Equals(this.orgPoint))
                                            {
                                                this.isHide[closedPairs[p][0].X, closedPairs[p][0].Y] = true;
                                                this.isHide[closedPairs[p][1].X, closedPairs[p][1].Y] = false;
                                                savedPairs.Add(closedPairs[p]);
                                            }
                                        }
                                        this.routeData.Clear();
                                        this.routeData.Add(this.orgPoint);
                                        bool isolated = false;
                                        this.turnOver = 0;
                                        this.IsIsolated(ref isolated, this.orgPoint, new Point(-1, -1));
                                        if (isolated)
                                        {
                                            for (int p = 0; p < savedPairs.Count; p++)
                                            {
                                                this.isHide[savedPairs[p][0].X, savedPairs[p][0].Y] = false;
                                                this.isHide[savedPairs[p][1].X, savedPairs[p][1].Y] = true;
                                                this.routeData.Clear();
                                                this.routeData.Add(this.orgPoint);
                                                isolated = false;
                                                this.turnOver = 0;
                                                this.IsIsolated(ref isolated, this.orgPoint, new Point(-1, -1));
                                                if (!isolated)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        this.isHide[x, candidates[k]] = false;
                                        for (int p = 0; p < savedPairs.Count; p++)
                                        {
                                            this.isHide[savedPairs[p][0].X, savedPairs[p][0].Y] = false;
                                            this.isHide[savedPairs[p][1].X, savedPairs[p][1].Y] = false;
                                        }
                                        if (isolated)
                                        {
                                            for (int other = 0; other < candidates.Count; other++)
                                            {
                                                if (other != k)
                                                {
                                                    col = x;
                                                    row = candidates[other];
                                                    if (this.FreeCell(col, row))
                                                    {
                                                        this.isHide[col, row] = true;
                                                        if (!this.IsClosedRouteAt(col, row, closedPairs))
                                                        {
                                                            hint.Add(new int[] { col, row });
                                                            found = true;
                                                        }
                                                        else
                                                        {
                                                            this.isHide[col, row] = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (found)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This is the last row rule: FindRouteClosingCells picks which candidates to keep,
            // and every other one is offered.
            for (int y = 0; y < this.gridDimensionY; y++)
            {
                // Each group with at least two candidates is given to FindRouteClosingCells, whose
                // single result names the tiles to keep.
                for (int x = 0; x < this.gridDimensionX; x++)
                {
                    hint.Clear();
                    candidates.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < x; p++)
                        {
                            if (!this.isHide[p, y] && this.currentData[p, y].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = x; q < this.gridDimensionX; q++)
                            {
                                if (!this.isHide[q, y] && this.currentData[q, y].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { q, y });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    row = y;
                                    // If a tile is a corner of a same-value 3x3 area extending
                                    // right, either downward or upward, the break ends collecting.
                                    // Candidates then hold only tiles found before it.
                                    if (row < this.gridDimensionY - 2 && col < this.gridDimensionX - 2 && this.currentData[col + 2, row].Equals(this.currentData[col, row]) && this.currentData[col, row + 2].Equals(this.currentData[col, row]) && this.currentData[col + 2, row + 2].Equals(this.currentData[col, row]) && !this.isHide[col + 2, row] && !this.isHide[col, row + 2] && !this.isHide[col + 2, row + 2]
                                    || row > 1 && col < this.gridDimensionX - 2 && this.currentData[col + 2, row].Equals(this.currentData[col, row]) && this.currentData[col, row - 2].Equals(this.currentData[col, row]) && this.currentData[col + 2, row - 2].Equals(this.currentData[col, row]) && !this.isHide[col + 2, row] && !this.isHide[col, row - 2] && !this.isHide[col + 2, row - 2])
                                    {
                                        break;
                                    }
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    candidates.Add(hint[j][0]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (candidates.Count >= 2)
                                {
                                    // The result is used only when it holds one entry. A 2-value
                                    // entry is read as (column, row) of one tile to keep. A
                                    // 4-value entry gives two columns to keep, at [0] and [2], and
                                    // both are read against the row in [1].
                                    hint = this.FindRouteClosingCells(0, y, candidates, closedPairs);
                                    // Results with zero or several entries are not used, and the
                                    // list is cleared further down.
                                    if (hint.Count == 1)
                                    {
                                        if (hint[0].Length == 2)
                                        {
                                            // Example: a result {3, y} with candidates 1, 3 and 6
                                            // keeps column 3 and offers columns 1 and 6, each if
                                            // FreeCell accepts it.
                                            col = hint[0][0];
                                            row = hint[0][1];
                                            hint.Clear();
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                if (candidates[k] != col && this.FreeCell(candidates[k], row))
                                                {
                                                    // Every candidate other than the kept ones is hidden
                                                    // if FreeCell accepts it.
                                                    this.isHide[candidates[k], row] = true;
                                                    hint.Add(new int[] { candidates[k], row });
                                                    found = true;
                                                }
                                            }
                                        }
                                        else if (hint[0].Length == 4)
                                        {
                                            // Example: a result {1, y, 4, y} with candidates 1, 4
                                            // and 7 keeps columns 1 and 4 and offers column 7.
                                            // Entry [3] is not read in this branch.
                                            col = hint[0][0];
                                            row = hint[0][1];
                                            otherCol = hint[0][2];
                                            hint.Clear();
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                if (candidates[k] != col && candidates[k] != otherCol && this.FreeCell(candidates[k], row))
                                                {
                                                    this.isHide[candidates[k], row] = true;
                                                    hint.Add(new int[] { candidates[k], row });
                                                    found = true;
                                                }
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                    // This clears the list when nothing was found, because the
                                    // call above replaced the hint list with its own result.
                                    hint.Clear();
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            if (found)
            {
                return hint;
            }
            // This is the column version. The first argument 1 selects the column form, and the
            // kept rows are read from [1] and [3].
            for (int x = 0; x < this.gridDimensionX; x++)
            {
                // Column form of the last rule. FindRouteClosingCells gets 1 and the column x, and
                // its results are read as (column, row).
                for (int y = 0; y < this.gridDimensionY; y++)
                {
                    hint.Clear();
                    candidates.Clear();
                    if (!this.isHide[x, y])
                    {
                        bool seenBefore = false;
                        for (int p = 0; p < y; p++)
                        {
                            if (!this.isHide[x, p] && this.currentData[x, p].Equals(this.currentData[x, y]))
                            {
                                seenBefore = true;
                                break;
                            }
                        }
                        if (!seenBefore)
                        {
                            for (int q = y; q < this.gridDimensionY; q++)
                            {
                                if (!this.isHide[x, q] && this.currentData[x, q].Equals(this.currentData[x, y]))
                                {
                                    hint.Add(new int[] { x, q });
                                }
                            }
                            if (hint.Count >= 2)
                            {
                                for (int j = 0; j < hint.Count; j++)
                                {
                                    col = hint[j][0];
                                    row = hint[j][1];
                                    // In this version the corners are looked for to the right and
                                    // to the left, always extending downward.
                                    if (row < this.gridDimensionY - 2 && col < this.gridDimensionX - 2 && this.currentData[col + 2, row].Equals(this.currentData[col, row]) && this.currentData[col, row + 2].Equals(this.currentData[col, row]) && this.currentData[col + 2, row + 2].Equals(this.currentData[col, row]) && !this.isHide[col + 2, row] && !this.isHide[col, row + 2] && !this.isHide[col + 2, row + 2]
                                    || row < this.gridDimensionY - 2 && col > 1 && this.currentData[col - 2, row].Equals(this.currentData[col, row]) && this.currentData[col, row + 2].Equals(this.currentData[col, row]) && this.currentData[col - 2, row + 2].Equals(this.currentData[col, row]) && !this.isHide[col - 2, row] && !this.isHide[col, row + 2] && !this.isHide[col - 2, row + 2])
                                    {
                                        break;
                                    }
                                    if (col == 0 || (col > 0 && !this.isHide[col - 1, row]))
                                    {
                                        if (col == this.gridDimensionX - 1 || (col < this.gridDimensionX - 1 && !this.isHide[col + 1, row]))
                                        {
                                            if (row == 0 || (row > 0 && !this.isHide[col, row - 1]))
                                            {
                                                if (row == this.gridDimensionY - 1 || (row < this.gridDimensionY - 1 && !this.isHide[col, row + 1]))
                                                {
                                                    candidates.Add(hint[j][1]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (candidates.Count >= 2)
                                {
                                    // Example for a 2-value result {x, 4} with candidates 1, 4 and
                                    // 6: row 4 is kept, and rows 1 and 6 are offered.
                                    hint = this.FindRouteClosingCells(1, x, candidates, closedPairs);
                                    if (hint.Count == 1)
                                    {
                                        if (hint[0].Length == 2)
                                        {
                                            col = hint[0][0];
                                            row = hint[0][1];
                                            hint.Clear();
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                if (candidates[k] != row && this.FreeCell(col, candidates[k]))
                                                {
                                                    this.isHide[col, candidates[k]] = true;
                                                    hint.Add(new int[] { col, candidates[k] });
                                                    found = true;
                                                }
                                            }
                                        }
                                        else if (hint[0].Length == 4)
                                        {
                                            // For {x, 2, x, 5}, rows 2 and 5 stay and every other
                                            // candidate is offered, each if FreeCell accepts it.
                                            col = hint[0][0];
                                            row = hint[0][1];
                                            otherRow = hint[0][3];
                                            hint.Clear();
                                            for (int k = 0; k < candidates.Count; k++)
                                            {
                                                if (candidates[k] != row && candidates[k] != otherRow && this.FreeCell(col, candidates[k]))
                                                {
                                                    this.isHide[col, candidates[k]] = true;
                                                    hint.Add(new int[] { col, candidates[k] });
                                                    found = true;
                                                }
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                    hint.Clear();
                                }
                            }
                        }
                    }
                }
                if (found)
                {
                    break;
                }
            }
            // closedPairs are only valid for this grid state, so they are dropped before
            // returning.
            closedPairs.Clear();
            // found is false only when every rule failed. The hint list is then cleared, so the
            // caller always gets an empty list rather than leftover trial entries.
            if (!found)
            {
                hint.Clear();
            }
            candidates.Clear();
            // On success the returned positions are already hidden in isHide, and each one is a
            // two-element {column, row} array.
            return hint;
        }
    }
}
