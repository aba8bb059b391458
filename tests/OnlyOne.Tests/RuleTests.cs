/*
 * Drives the puzzle form through the Ui helpers to pin down its rule checks and the entries it
 * turns away. Check tests a rule method directly: it clears and refills the form's shaded-cell
 * grid, calls the rule by name and reads back its bool. The other tests click buttons and cells
 * and type rows. Ui.Answer replies to each dialog in order, and the tests then assert on the
 * messages shown and on the board, mode and undo state left behind. Each test opens its own form,
 * so no state carries from one test to the next.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace OnlyOne.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        // Every number once in each row and column: nothing needs shading.
        static readonly string[] LatinSquare = Enumerable.Range(0, 7)
            .Select(y => string.Join(",", Enumerable.Range(0, 7).Select(x => (x + y) % 7 + 1))).ToArray();

        /// <summary>
        /// Cells are numbered row by row on the 7x7 board, so cell 16 is x 2, y 2 and cell 23 is x
        /// 2, y 3. The grid is cleared first, so shading from an earlier call never leaks into the
        /// next rule check.
        /// </summary>
        static bool Check(Form1 form, string rule, params int[] shaded)
        {
            bool[,] hide = Ui.Get<bool[,]>(form, "isHide");
            System.Array.Clear(hide, 0, hide.Length);
            foreach (int cell in shaded)
                hide[cell % 7, cell / 7] = true;
            return (bool)Ui.Call(form, rule);
        }

        [Fact]
        public void ClosedRouteRefusesSideBySideShadingAndWalledInWhiteCells()
        {
            using (Form1 form = Ui.Open())
            {
                // A true result means the rule is broken: 16 and 17 sit side by side in row 2, and
                // 16 and 23 share column 2.
                Assert.True(Check(form, "IsClosedRoute", 16, 17));
                Assert.True(Check(form, "IsClosedRoute", 16, 23));
                // 9, 15, 17 and 23 ring cell 16 on all four sides. 2, 8 and 14 run corner to
                // corner, cutting cells 0, 1 and 7 off from the rest.
                Assert.True(Check(form, "IsClosedRoute", 9, 15, 17, 23));
                Assert.True(Check(form, "IsClosedRoute", 2, 8, 14));
                // No two of 8, 24, 12 and 40 touch, even at a corner, so the rule holds.
                Assert.False(Check(form, "IsClosedRoute", 8, 24, 12, 40));
            }
        }

        [Fact]
        public void BoardIsNotSolvedWhileANumberRepeatsUnshaded()
        {
            using (Form1 form = Ui.Open())
            {
                // currentData is indexed [x, y], like the shaded grid.
                string[,] data = Ui.Get<string[,]>(form, "currentData");
                for (int y = 0; y < 7; y++)
                    for (int x = 0; x < 7; x++)
                        data[x, y] = LatinSquare[y].Split(',')[x];
                Assert.True(Check(form, "IsAllSolved"));
                // Row 0 now holds 1 at x 0 and at x 3, so the check fails until cell 3, which is x
                // 3, y 0, is shaded.
                data[3, 0] = data[0, 0];
                Assert.False(Check(form, "IsAllSolved"));
                Assert.True(Check(form, "IsAllSolved", 3));
                // Column 0 now holds 1 at y 0 and y 3, and shading cell 3 covers neither, so the
                // board is unsolved again.
                data[0, 3] = data[0, 0];
                Assert.False(Check(form, "IsAllSolved", 3));
            }
        }

        [Fact]
        public void EntryOutsideOneToTheLargerSideIsRefused()
        {
            using (Form1 form = Ui.Open())
            {
                // Button 1 opens entry, and button 12 plus a digit enters that digit. Button 12
                // alone enters 0, which is refused and leaves the cell blank.
                Ui.Click(form, 1);
                Ui.ClickCell(0);
                Assert.Equal(new[] { "入力数字(0)が不適切です。1～7の半角数字を入力して下さい。" },
                    Ui.Answer(() => Ui.Click(form, 12), Ui.Reply(DialogResult.OK)));
                Assert.Equal("", Form1.textBox[0].Text);
                // Digits build up in the cell: 1 then 0 makes 10, above the 7 allowed, and it is
                // refused the same way.
                Ui.Click(form, 12 + 1);
                Assert.Equal(new[] { "入力数字(10)が不適切です。1～7の半角数字を入力して下さい。" },
                    Ui.Answer(() => Ui.Click(form, 12), Ui.Reply(DialogResult.OK)));
                Ui.ClickCell(0);
                Ui.Click(form, 11);
                Ui.Click(form, 12 + 7);
                // An accepted entry reaches both the text box and currentData.
                Assert.Equal("7", Form1.textBox[0].Text);
                Assert.Equal("7", Ui.Get<string[,]>(form, "currentData")[0, 0]);
            }
        }

        [Fact]
        public void HandMadePuzzleWithAClearedCellIsNotFinished()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                Ui.Type(form, Ui.Puzzle);
                // Deleting cell 0's number leaves a blank, so pressing button 1 again shows a
                // warning and entry mode 1 stays on.
                Ui.ClickCell(0);
                Ui.PressKey(Form1.textBox[0], Keys.Delete);
                List<string> warning = Ui.Answer(() => Ui.Click(form, 1), Ui.Reply(DialogResult.OK));
                Assert.StartsWith("出題を完了するには空白マスをすべて埋める必要があります。", warning[0]);
                Assert.Equal(1, Form1.placeMode);
            }
        }

        [Fact]
        public void SecondAdjacentPairOfANumberInALineIsRefused()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                // Row 0 already holds one side-by-side pair of 1s. The row is padded out with
                // empty cells to seven columns.
                Ui.Type(form, new[] { "1,1,,1" });
                Assert.Equal("1,1,,1,,,", Ui.Numbers(form)[0]);
                // Cell 4 sits next to the 1 at x 3, so a 1 there would make a second pair in the
                // row. It is turned away, and the cell stays blank.
                Ui.ClickCell(4);
                List<string> error = Ui.Answer(() => Ui.Click(form, 12 + 1), Ui.Reply(DialogResult.OK));
                Assert.StartsWith("同じ数字(1)が縦(または横)方向に隣り合うペアを", error[0]);
                Assert.Equal("", Form1.textBox[4].Text);
                Assert.Equal("", Ui.Get<string[,]>(form, "currentData")[4, 0]);
            }
        }

        [Fact]
        public void UndoAndRedoStepThroughEntriesAndPatternClicks()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                Ui.Type(form, new[] { "3,5" });
                // Button 7 undoes the last entry and button 8 redoes it. With nothing left to
                // redo, button 8 is disabled.
                Ui.Click(form, 7);
                Assert.Equal("3,,,,,,", Ui.Numbers(form)[0]);
                Ui.Click(form, 8);
                Assert.Equal("3,5,,,,,", Ui.Numbers(form)[0]);
                Assert.False(Ui.Button(form, 8).Enabled);
                // A new entry after an undo ends the undone one: it does not come back.
                Ui.Click(form, 7);
                Ui.Type(form, new[] { ",,4" });
                // Undoing twice removes the 4 and then the 3, leaving row 0 empty.
                Ui.Click(form, 7);
                Ui.Click(form, 7);
                Assert.Equal(",,,,,,", Ui.Numbers(form)[0]);
            }
            using (Form1 form = Ui.Open())
            {
                // In mode 2 a cell click shades the cell. Undo clears the shading and sets the
                // cell's back colour to Transparent.
                Ui.Click(form, 2);
                Ui.ClickCell(0);
                Ui.ClickCell(2);
                Ui.Click(form, 7);
                Assert.Equal(new[] { 0 }, Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
                Assert.Equal(Color.Transparent, Form1.textBox[2].BackColor);
                Ui.Click(form, 8);
                Assert.Equal(new[] { 0, 2 }, Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
                Assert.Equal(Form1.backColor, Form1.textBox[2].BackColor);
                Ui.Click(form, 7);
                // A fresh shading after an undo empties the redo list, as with entries. Two undos
                // then clear cells 4 and 0.
                Ui.ClickCell(4);
                Assert.False(Ui.Button(form, 8).Enabled);
                Ui.Click(form, 7);
                Ui.Click(form, 7);
                Assert.Empty(Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
            }
        }

        [Fact]
        public void PuzzleWithNothingToShadeIsReportedUnsolvableByVerifyAndHint()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                Ui.Type(form, LatinSquare);
                // Finishing the Latin square starts a solve, which WaitIdle waits out. With
                // nothing to shade, the status reports the puzzle cannot be solved, and the form
                // moves to mode 3.
                Ui.Click(form, 1);
                Ui.WaitIdle(form);
                Assert.Equal("解答不可", Ui.Status(form, 1));
                Assert.Equal(3, Form1.placeMode);
                // A click on cell 0 here brings up a single solved message.
                Assert.Equal(new[] { "正解" }, Ui.Answer(() => Ui.ClickCell(0), Ui.Reply(DialogResult.OK)));
                Ui.Click(form, 6);
                Assert.Equal("", Ui.Status(form, 1));
                // Button 6 clears the status. Button 4 then searches again and gets the same
                // result.
                Ui.Click(form, 4);
                Ui.WaitIdle(form);
                Assert.Equal("解答不可", Ui.Status(form, 1));
            }
        }

        [Fact]
        public void FileThatIsNotABoardIsRefusedAndTheBoardStays()
        {
            string file = Path.Combine(Ui.DataFolder, "bad.txt");
            using (Form1 form = Ui.Open())
            {
                // Ui.Play loads a playable 7x7 board, whose numbers must survive every refused
                // file.
                Ui.Play(form);
                string[] numbers = Ui.Numbers(form);
                // The three bad files are rows of unequal length, a 2x2 board, and a row holding a
                // non-number.
                foreach (string[] bad in new[] { new[] { "1,2,3", "3,1" }, new[] { "1,2", "2,3" }, new[] { "1,x", "2,1" } })
                {
                    File.WriteAllLines(file, bad);
                    // Three dialogs come in order: an OK, then the file name, then an OK for the
                    // error, so the error is the third message.
                    List<string> error = Ui.Answer(() => Ui.Tool(form, 0).PerformClick(),
                        Ui.Reply(DialogResult.OK), Ui.FileName(file), Ui.Reply(DialogResult.OK));
                    Assert.EndsWith("はパズルのファイルではありません。", error[2]);
                    // The title, the numbers and mode 3 all stay as they were.
                    Assert.Equal("俺だけパズル (7x7)", form.Text);
                    Assert.Equal(numbers, Ui.Numbers(form));
                    Assert.Equal(3, Form1.placeMode);
                }
            }
        }
    }
}
