/*
 * Drives a real Form1 through its buttons and toolbar items, picked by index, waits for background
 * work to end, then checks the form's static state (textBox cells, colours, placeMode, saveData)
 * and private fields read by name. Those statics are shared, so each test opens its own form
 * inside using. Most play tests start from the 7 by 7 Ui.Puzzle, whose cells are indexed row * 7 +
 * column; Solution cells 2 and 8 are row 0 column 2 and row 1 column 1, diagonal neighbours that
 * the rules allow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OnlyOne.Tests
{
    /// <summary>One test a job, each started as a user starts it.</summary>
    public class JobTests
    {
        // The solution of Ui.Puzzle, the only one.
        static readonly List<int> Solution = new List<int> { 2, 8, 10, 12, 20, 21, 25, 34, 35, 37, 39, 48 };

        /// <summary>Loads Ui.Puzzle from a file, which starts play with its solution known.</summary>
        static void PlayPuzzle(Form1 form)
        {
            string file = Path.Combine(Ui.DataFolder, "puzzle.txt");
            File.WriteAllLines(file, Ui.Puzzle);
            // Toolbar item 0 is 読込; the test waits for idle before it clicks any cell.
            Ui.Answer(() => Ui.Tool(form, 0).PerformClick(), Ui.FileName(file));
            Ui.WaitIdle(form);
        }

        static List<int> Coloured()
        {
            // Cells are returned in index order, so the result compares with Solution as a plain
            // list; a selected cell's highlight colour does not count.
            return Enumerable.Range(0, Form1.textBox.Length).Where(i => Form1.textBox[i].BackColor == Form1.backColor).ToList();
        }

        [Fact]
        public void StartOpensAnEmptyBoardOfTheSavedSizeInTheIdleState()
        {
            using (Form1 form = Ui.Open())
            {
                Assert.Equal("俺だけパズル (7x7)", form.Text);
                Assert.Equal(49, Form1.textBox.Length);
                Assert.All(Form1.textBox, cell => Assert.Equal("", cell.Text));
                // At idle only buttons 0 to 2 and 10 of the 25 are enabled, and of the nine
                // toolbar items only 1 (保存) and 6 (中断) are off.
                for (int i = 0; i < 25; i++)
                    Assert.Equal(i < 3 || i == 10, Ui.Button(form, i).Enabled);
                for (int i = 0; i < 9; i++)
                    Assert.Equal(i != 1 && i != 6, Ui.Tool(form, i).Enabled);
                Assert.False(Form1.保存ToolStripMenuItem.Enabled);
            }
        }

        [Fact]
        public void AutoPuzzleFillsTheBoardAndStartsPlay()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Button(form, 0).PerformClick();
                Assert.Equal("パズル作成中...", Ui.Status(form, 1));
                Ui.WaitFor(() => Form1.placeMode == 3);
                Assert.All(Form1.textBox, cell => Assert.InRange(int.Parse(cell.Text), 1, 7));
                Assert.NotEmpty(Ui.Shaded(Ui.Get<bool[,]>(form, "orgHide")));
                // A generated puzzle counts as unsaved: saveData is false and 保存 becomes
                // available.
                Assert.False(Form1.saveData);
                Assert.True(Form1.保存ToolStripMenuItem.Enabled);
                Ui.ClickCell(0);
                Assert.Equal(Form1.backColor, Form1.textBox[0].BackColor);
            }
        }

        [Fact]
        public void HandMadePuzzleIsTypedThenVerifiedAndPlayed()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                Assert.Equal("出題完了(&M)", Ui.Button(form, 1).Text);
                Ui.Type(form, Ui.Puzzle);
                Ui.ClickCell(0);
                // Button 11 clears the selected cell 0 and 12 + n enters digit n, so 12 + 5
                // restoring the whole board shows that cell 0 of Ui.Puzzle holds 5.
                Ui.Click(form, 11);
                Assert.Equal("", Form1.textBox[0].Text);
                Ui.Click(form, 12 + 5);
                Assert.Equal(Ui.Puzzle, Ui.Numbers(form));

                Ui.Click(form, 1);
                Ui.WaitIdle(form);
                Assert.Equal(3, Form1.placeMode);
                Assert.Equal("入力出題(&M)", Ui.Button(form, 1).Text);
                Assert.Equal("", Ui.Status(form, 1));
                // Verification stores the unique solution in orgHide, while isHide, the player's
                // shading, starts empty.
                Assert.Equal(Solution, Ui.Shaded(Ui.Get<bool[,]>(form, "orgHide")));
                Assert.Empty(Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
            }
        }

        [Fact]
        public void PatternPuzzleRejectsEmptyAndBadPatternsThenFillsNumbersForIt()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 2);
                Assert.StartsWith("パターンを指定していません。", Ui.Answer(() => Ui.Click(form, 2), Ui.Reply(DialogResult.OK))[0]);
                Ui.ClickCell(0);
                Ui.ClickCell(1);
                // Cells 0 and 1 are side by side, which the rules forbid, so this pattern is
                // refused and the button stays on 出題完了.
                Assert.StartsWith("着色マスのパターンが不適切です。", Ui.Answer(() => Ui.Click(form, 2), Ui.Reply(DialogResult.OK))[0]);
                Assert.Equal("出題完了(&P)", Ui.Button(form, 2).Text);

                // Clicking 0 and 1 again unshades them, leaving exactly the Solution pattern.
                Ui.ClickCell(0);
                Ui.ClickCell(1);
                foreach (int cell in Solution)
                    Ui.ClickCell(cell);
                Ui.Click(form, 2);
                Ui.WaitFor(() => Form1.placeMode == 3);
                Assert.Equal(Solution, Ui.Shaded(Ui.Get<bool[,]>(form, "orgHide")));
                Assert.All(Form1.textBox, cell => Assert.InRange(int.Parse(cell.Text), 1, 7));
                Assert.Empty(Coloured());
            }
        }

        [Fact]
        public void PlayShadesAndUnshadesAndASolvedBoardSaysCorrectAndStopsTheClock()
        {
            using (Form1 form = Ui.Open())
            {
                PlayPuzzle(form);
                Ui.ClickCell(Solution[0]);
                Assert.Equal(Form1.lineColor, Form1.textBox[Solution[0]].ForeColor);
                Ui.ClickCell(Solution[0]);
                Assert.Equal(Color.Transparent, Form1.textBox[Solution[0]].BackColor);

                // Eleven of the twelve Solution cells are shaded and the clock still runs; the
                // last click brings up 正解 and stops timer1.
                foreach (int cell in Solution.Take(Solution.Count - 1))
                    Ui.ClickCell(cell);
                Assert.True(Ui.Get<System.Windows.Forms.Timer>(form, "timer1").Enabled);
                Assert.Equal(new[] { "正解" }, Ui.Answer(() => Ui.ClickCell(Solution.Last()), Ui.Reply(DialogResult.OK)));
                Assert.False(Ui.Get<System.Windows.Forms.Timer>(form, "timer1").Enabled);
                Assert.Equal(Solution, Coloured());
            }
        }

        [Fact]
        public void HintShadesCellsOfTheOnlySolution()
        {
            using (Form1 form = Ui.Open())
            {
                PlayPuzzle(form);
                // A second click while the first hint still runs is ignored: one step, one undo.
                Ui.Button(form, 4).PerformClick();
                Ui.Button(form, 4).PerformClick();
                Ui.WaitIdle(form);
                // Every hint cell belongs to Solution, and one undo removes the whole hint and
                // leaves undo disabled.
                Assert.NotEmpty(Coloured());
                Assert.Subset(new HashSet<int>(Solution), new HashSet<int>(Coloured()));
                Assert.Equal("", Ui.Status(form, 1));
                Ui.Click(form, 7);
                Assert.Empty(Coloured());
                Assert.False(Ui.Button(form, 7).Enabled);

                // After a wrong move the hints run into the search, which leaves the board as
                // shown and the puzzle's pattern as it was.
                Ui.ClickCell(14);
                // Cell 14 is row 2, column 0, outside Solution. Hints repeat up to 20 times until
                // the status shows text, which must be 解答不可.
                for (int i = 0; i < 20 && Ui.Status(form, 1) == ""; i++)
                {
                    Ui.Click(form, 4);
                    Ui.WaitIdle(form);
                }
                Assert.Equal("解答不可", Ui.Status(form, 1));
                Assert.Equal(Coloured(), Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
                Assert.Equal(Solution, Ui.Shaded(Ui.Get<bool[,]>(form, "orgHide")));
            }
        }

        [Fact]
        public void SolveAllShowsTheSolutionFromAnUnshadedBoard()
        {
            using (Form1 form = Ui.Open())
            {
                PlayPuzzle(form);
                // Neither cell 0 nor 1 is in Solution; 解答検証 replaces that shading with exactly
                // Solution and then disables itself.
                Ui.ClickCell(0);
                Ui.ClickCell(1);
                Ui.Click(form, 5);
                Ui.WaitIdle(form);
                Assert.Equal(Solution, Coloured());
                Assert.Equal(Solution, Ui.Shaded(Ui.Get<bool[,]>(form, "orgHide")));
                Assert.False(Ui.Button(form, 5).Enabled);
                Assert.Equal("", Ui.Status(form, 1));
            }
        }

        [Fact]
        public void UndoAndRedoStepThroughPlayMovesAndHintGroupsAndResetClearsThem()
        {
            using (Form1 form = Ui.Open())
            {
                PlayPuzzle(form);
                // A move undone before the hint is dropped from the history.
                Ui.ClickCell(0);
                Ui.Click(form, 7);
                Ui.Click(form, 4);
                Ui.WaitIdle(form);
                List<int> hint = Coloured();
                // move is the first Solution cell the hint left unshaded, so it is a legal move
                // that changes the board.
                int move = Solution.First(i => !hint.Contains(i));
                Ui.ClickCell(move);

                // The first undo takes back move and the second the whole hint; undo is then
                // disabled because the earlier click on cell 0 was dropped.
                Ui.Click(form, 7);
                Assert.Equal(hint, Coloured());
                Ui.Click(form, 7);
                Assert.Empty(Coloured());
                Assert.False(Ui.Button(form, 7).Enabled);
                Ui.Click(form, 8);
                Assert.Equal(hint, Coloured());
                // A new move after an undo ends the undone one.
                Ui.ClickCell(move);
                // Two undos empty the board and one redo brings back only the hint, since the new
                // move replaced the undone one.
                Ui.Click(form, 7);
                Ui.Click(form, 7);
                Assert.Empty(Coloured());
                Ui.Click(form, 8);
                Assert.Equal(hint, Coloured());

                // Button 6 is リセット: it clears the shading and isHide and disables both undo and
                // redo.
                Ui.Click(form, 6);
                Assert.Empty(Coloured());
                Assert.Empty(Ui.Shaded(Ui.Get<bool[,]>(form, "isHide")));
                Assert.False(Ui.Button(form, 7).Enabled);
                Assert.False(Ui.Button(form, 8).Enabled);
            }
        }

        [Fact]
        public void StopEndsTheRunningGeneratorAndGoesIdle()
        {
            // A 15 by 15 board keeps the generator busy for seconds.
            Ui.Settings.Reset();
            Ui.Settings["GridDimension"] = new Point(15, 15);
            using (Form1 form = Ui.Open(false))
            {
                // After 300 ms the generator thread must still be running, so stop (button 9) has
                // something to end; Join waits at most 30000 ms.
                Ui.Click(form, 0);
                Ui.Pump(300);
                Thread worker = Ui.Get<Thread>(form, "currentThread");
                Assert.True(worker.IsAlive);
                Ui.Click(form, 9);
                Assert.True(worker.Join(30000));
                // Pumping lets the form handle what follows the stop before its idle state and the
                // first 12 buttons are checked.
                Ui.Pump(1500);
                Assert.Equal(-1, Form1.placeMode);
                Assert.Equal("スレッドを中止しました。", Ui.Status(form, 1));
                Assert.All(Form1.textBox, cell => Assert.Equal("", cell.Text));
                for (int i = 0; i < 12; i++)
                    Assert.Equal(i < 3 || i == 10, Ui.Button(form, i).Enabled);
                Thread last = Ui.Get<Thread>(form, "currentThread");
                Assert.False(last.IsAlive);
            }
        }

        [Fact]
        public void SavedPuzzleLoadsIntoANewWindowAndIsPlayed()
        {
            string file = Path.Combine(Ui.DataFolder, "saved.txt");
            File.Delete(file);
            string[] numbers;
            using (Form1 form = Ui.Open())
            {
                Ui.Play(form);
                numbers = Ui.Numbers(form);
                // Saving writes the numbers as the file's lines and marks the puzzle saved, which
                // disables both save entries.
                Ui.Answer(() => Ui.Tool(form, 1).PerformClick(), Ui.FileName(file));
                Assert.Equal(numbers, File.ReadAllLines(file));
                Assert.True(Form1.saveData);
                Assert.False(Form1.保存ToolStripMenuItem.Enabled);
                Assert.False(Ui.Tool(form, 1).Enabled);
            }
            // A second window loads the file and starts play with nothing to save, and the hint
            // button is available.
            using (Form1 form = Ui.Open())
            {
                Ui.Answer(() => Ui.Tool(form, 0).PerformClick(), Ui.FileName(file));
                Ui.WaitIdle(form);
                Assert.Equal(numbers, Ui.Numbers(form));
                Assert.Equal(3, Form1.placeMode);
                Assert.True(Form1.saveData);
                Assert.False(Ui.Tool(form, 1).Enabled);
                Assert.True(Ui.Button(form, 4).Enabled);
            }
        }

        [Fact]
        public void PageSetupIsKeptAndPrintLeavesAPdfPageAndPreviewShowsTheBoard()
        {
            string pdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");
            // A new .pdf in Documents\PDF, counted against the files there before, is taken as the
            // sign that printing finished.
            int before = Directory.Exists(pdf) ? Directory.GetFiles(pdf, "*.pdf").Length : 0;
            using (Form1 form = Ui.Open())
            {
                Ui.Play(form);
                // Page setup is answered by checking its Landscape radio button and pressing OK;
                // the form then holds landScape and a leftMargin of 118.
                Ui.Answer(() => Ui.Tool(form, 2).PerformClick(), dialog =>
                {
                    dialog.Controls.OfType<GroupBox>().SelectMany(box => box.Controls.OfType<RadioButton>())
                        .First(radio => radio.Text == "L&andscape").Checked = true;
                    Ui.Press("OK")(dialog);
                });
                Assert.True(Ui.Get<bool>(form, "landScape"));
                Assert.Equal(118, Ui.Get<int>(form, "leftMargin"));
                Ui.Answer(() => Ui.Tool(form, 3).PerformClick(), dialog =>
                {
                    Assert.IsType<PrintPreviewDialog>(dialog);
                    dialog.Close();
                });
                Ui.Answer(() => Ui.Tool(form, 4).PerformClick(), Ui.Press("OK"));
                Ui.WaitFor(() => Directory.Exists(pdf) && Directory.GetFiles(pdf, "*.pdf").Length > before, 60);
            }
        }

        [Fact]
        public void BoardOptionsResizeAndRecolourAndAreKeptForTheNextStart()
        {
            using (Form1 form = Ui.Open())
            {
                // The dialog's private controls and colors array are set directly, so no colour
                // dialog is shown.
                Ui.Answer(() => Ui.Tool(form, 5).PerformClick(), dialog =>
                {
                    Ui.Get<NumericUpDown>(dialog, "columnBox").Value = 9;
                    Ui.Get<NumericUpDown>(dialog, "rowBox").Value = 8;
                    Ui.Get<Color[]>(dialog, "colors")[0] = Color.Green;
                    Ui.Get<CheckBox>(dialog, "saveBox").Checked = true;
                    Ui.Press("OK")(dialog);
                });
                Assert.Equal("俺だけパズル (9x8)", form.Text);
                Assert.Equal(72, Form1.textBox.Length);
                // The board now has one PictureBox; cell 71 is the last of 9 × 8 = 72 and, shaded
                // in pattern mode, takes the new green.
                Assert.Single(form.Controls.OfType<PictureBox>());
                Ui.Click(form, 2);
                Ui.ClickCell(71);
                Assert.Equal(Color.Green, Form1.textBox[71].BackColor);

                Ui.Answer(() => Ui.Tool(form, 5).PerformClick(), dialog =>
                {
                    Ui.Get<NumericUpDown>(dialog, "columnBox").Value = 5;
                    Ui.Get<Color[]>(dialog, "colors")[0] = Color.Red;
                    Ui.Press("キャンセル")(dialog);
                });
                Assert.Equal(72, Form1.textBox.Length);
                Assert.Equal(Color.Green, Form1.textBox[71].BackColor);
                // saveBox was checked, so closing stores the settings that Reload then reads back.
                form.Close();
            }
            Ui.Settings.Reload();
            using (Form1 form = Ui.Open(false))
            {
                Assert.Equal("俺だけパズル (9x8)", form.Text);
                // ToArgb is compared because a colour read back from settings need not equal
                // Color.Green by name.
                Assert.Equal(Color.Green.ToArgb(), Form1.backColor.ToArgb());
            }
        }

        [Fact]
        public void HelpOpensWithItsTextAndClosesWithTheWindow()
        {
            using (Form1 form = Ui.Open())
            {
                // The help window opens without blocking, so a short pump lets it appear; closing
                // the main form must dispose it.
                Ui.Tool(form, 7).PerformClick();
                Ui.Pump(100);
                HelpDlg help = Application.OpenForms.OfType<HelpDlg>().Single();
                Assert.True(help.Visible);
                Assert.Contains("【ルール】", Ui.Get<TextBox>(help, "helpText").Text);
                form.Close();
                Assert.True(help.IsDisposed);
            }
        }

        [Fact]
        public void QuitAsksToSaveAnUnsavedPuzzleCancelStaysYesSaves()
        {
            string file = Path.Combine(Ui.DataFolder, "quit.txt");
            File.Delete(file);
            using (Form1 form = Ui.Open())
            {
                Ui.Play(form);
                // Cancel on the save question keeps the window; the later close answers Yes and a
                // file name, saving 7 lines, one a row.
                List<string> asked = Ui.Answer(() => Ui.Tool(form, 8).PerformClick(), Ui.Reply(DialogResult.Cancel));
                Assert.StartsWith("現在のパズルは保存されていません。保存しますか", asked[0]);
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);

                Ui.Answer(() => form.Close(), Ui.Reply(DialogResult.Yes), Ui.FileName(file));
                Assert.True(form.IsDisposed);
                Assert.Equal(7, File.ReadAllLines(file).Length);
            }
        }

        [Fact]
        public void ClockCountsSecondsWhileMaking()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 0);
                // Status slot 2 is the clock, and reaching 00:00:02 must take over 1.5 s; stop is
                // clicked at the end so the generator does not outlive the test.
                Assert.Equal("00:00:00", Ui.Status(form, 2));
                DateTime start = DateTime.Now;
                Ui.WaitFor(() => Ui.Status(form, 2) == "00:00:02", 10);
                Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(1.5));
                Ui.Click(form, 9);
            }
        }

        [Fact]
        public void ArrowKeysMoveTheCellCursorAndDeleteClearsInHandMadeMode()
        {
            using (Form1 form = Ui.Open())
            {
                Ui.Click(form, 1);
                Ui.ClickCell(0);
                // Right, Down, Left from cell 0 go 0 to 1 to 8 to 7; the highlight follows the
                // cursor and cell 0 goes back to Transparent.
                Ui.PressKey(Form1.textBox[0], Keys.Right);
                Ui.PressKey(Form1.textBox[1], Keys.Down);
                Ui.PressKey(Form1.textBox[8], Keys.Left);
                Assert.Equal(7, Ui.Get<int>(form, "currentIndex"));
                Assert.Equal(Form1.highlightColor, Form1.textBox[7].BackColor);
                Assert.Equal(Color.Transparent, Form1.textBox[0].BackColor);

                Ui.Click(form, 12 + 3);
                Assert.Equal("3", Form1.textBox[7].Text);
                Ui.PressKey(Form1.textBox[7], Keys.Delete);
                Assert.Equal("", Form1.textBox[7].Text);
                // Cell 7 is column 0, row 1, so currentData is indexed [column, row]; undo brings
                // the deleted 3 back.
                Assert.Equal("", Ui.Get<string[,]>(form, "currentData")[0, 1]);
                Ui.Click(form, 7);
                Assert.Equal("3", Form1.textBox[7].Text);
            }
        }
    }
}
