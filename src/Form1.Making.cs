/*
 * Authoring and checking flow of the puzzle form: the buttons switch between hand entry of numbers
 * and entry of a shading pattern, set which controls are enabled at each stage, and hand long work
 * (SolveAllAtOnce, StartAutoMakePuzzle, SolvePuzzle) to currentThread, which reports back to the
 * UI through Invoke. The shading rules checked here are that shaded cells in isHide may not touch
 * orthogonally and may not close off unshaded cells. IsClosedRoute, IsClosedRouteAt, FreeCell and
 * LocalIsolate read isHide and currentData. The first two also set orgPoint, routeData, halfClosed
 * and turnOver before each IsClosedChain call. Undo history lives in cvData with undoCount,
 * redoCount and cvCount; the entry, abandon and verify paths reset it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

#pragma warning disable 1591

namespace OnlyOne {
	public partial class Form1 : Form {

		/// <summary>
		/// 孤立チェック
		/// </summary>
		private bool IsClosedRouteAt(int col, int row, List<Point[]> pairs) {
			// Returns true at once when the current shading already breaks the rules; otherwise it
			// tests whether shading around (col, row) would split the board. The caller's pairs
			// list is extended below and rebuilt from savedPairs before returning, so it comes
			// back with the same entries.
			if (IsClosedRoute()) {
				return true;
			}

			// Shallow copy: the Point[] arrays stay shared, and only the list itself is restored
			// later.
			List<Point[]> savedPairs = new List<Point[]>(); 
			for (int i = 0; i < pairs.Count; i++) {
				savedPairs.Add(pairs[i]);
			}

			// Right side: the diagonal cells (col+1,row-1) and (col+1,row+1) hold equal values and
			// are unshaded, and (col+1,row) between them is bounded beyond by the right edge or a
			// shaded cell. The pair is added only if LocalIsolate flags neither cell. E.g. col=3
			// on a 5-wide grid gives col == gridDimensionX - 2, so the edge check passes.
			if (row > 0 && row < gridDimensionY - 1 && col < gridDimensionX - 1 &&
				currentData[col + 1, row - 1].Equals(currentData[col + 1, row + 1]) &&
				!isHide[col + 1, row - 1] && !isHide[col + 1, row + 1]) {
				if ((col == gridDimensionX - 2)||
					(col < gridDimensionX - 2 && isHide[col + 2, row])) {
					if (!LocalIsolate(col + 1, row - 1) && !LocalIsolate(col + 1, row + 1)) {
						pairs.Add(new Point[] { new Point(col + 1, row - 1), new Point(col + 1, row + 1) });
					}
				}
			}
			// Same test mirrored to column col-1; col == 1 means the far side of (col-1,row) is
			// the left edge.
			if (row > 0 && row < gridDimensionY - 1 && col > 0 &&
				currentData[col - 1, row - 1].Equals(currentData[col - 1, row + 1]) &&
				!isHide[col - 1, row - 1] && !isHide[col - 1, row + 1]) {
				if ((col == 1)||
					(col > 1 && isHide[col - 2, row])) {
					if (!LocalIsolate(col - 1, row - 1) && !LocalIsolate(col - 1, row + 1)) {
						pairs.Add(new Point[] { new Point(col - 1, row - 1), new Point(col - 1, row + 1) });
					}
				}
			}
			// Same test for the two cells side by side in the row above, row-1.
			if (col > 0 && col < gridDimensionX - 1 && row > 0 &&
				currentData[col - 1, row - 1].Equals(currentData[col + 1, row - 1]) &&
				!isHide[col - 1, row - 1] && !isHide[col + 1, row - 1]) {
				if ((row == 1)||
					(row > 1 && isHide[col, row - 2])) {
					if (!LocalIsolate(col - 1, row - 1) && !LocalIsolate(col + 1, row - 1)) {
						pairs.Add(new Point[] { new Point(col - 1, row - 1), new Point(col + 1, row - 1) });
					}
				}
			}
			// Same test for the row below, row+1.
			if (col > 0 && col < gridDimensionX - 1 && row < gridDimensionY - 1 &&
				currentData[col - 1, row + 1].Equals(currentData[col + 1, row + 1]) &&
				!isHide[col - 1, row + 1] && !isHide[col + 1, row + 1]) {
				if ((row == gridDimensionY - 2)||
					(row < gridDimensionY - 2 && isHide[col, row + 2])) {
					if (!LocalIsolate(col - 1, row + 1) && !LocalIsolate(col + 1, row + 1)) {
						pairs.Add(new Point[] { new Point(col - 1, row + 1), new Point(col + 1, row + 1) });
					}
				}
			}

			// Each pair not touching orgPoint is applied to isHide as a trial: its first cell is
			// shaded when its second is unshaded, otherwise the first is unshaded. Pairs that
			// touch orgPoint take no part in the trial.
			orgPoint = new Point(col, row);
			List<Point[]> separatedPoint = new List<Point[]>();
			for (int i = 0; i < pairs.Count; i++) {
				if (!pairs[i][0].Equals(orgPoint) && !pairs[i][1].Equals(orgPoint)) {
					if (!isHide[pairs[i][1].X, pairs[i][1].Y]) {
						isHide[pairs[i][0].X, pairs[i][0].Y] = true;
					} else {
						isHide[pairs[i][0].X, pairs[i][0].Y] = false;
					}
					separatedPoint.Add(pairs[i]);
				}
			}

			// These shared fields are reset before every IsClosedChain call, as IsClosedRoute also
			// does. halfClosed starts true only when orgPoint lies on the board edge, and (-1,-1)
			// as the previous point matches no cell.
			bool isSeparated = false;
			routeData.Clear();
			routeData.Add(orgPoint);
			if (orgPoint.X != 0 && orgPoint.X != gridDimensionX - 1 &&
				orgPoint.Y != 0 && orgPoint.Y != gridDimensionY - 1 ) {
				halfClosed = false;
			} else {
				halfClosed = true;
			}
			turnOver = 0;
			IsClosedChain(ref isSeparated, orgPoint, new Point(-1, -1));
			// If the first trial splits the board, each pair in turn is flipped (first cell
			// unshaded, second shaded), and any pair left with both cells unshaded gets its second
			// cell shaded. Flips accumulate, so pair 0 stays flipped while pair 1 is tried. The
			// chain check reruns after each flip and stops at the first arrangement that does not
			// split; isSeparated stays true only if every arrangement fails.
			if (isSeparated) {
				for (int i = 0; i < separatedPoint.Count; i++) {
					isHide[separatedPoint[i][0].X, separatedPoint[i][0].Y] = false;
					isHide[separatedPoint[i][1].X, separatedPoint[i][1].Y] = true;
					for (int j = 0; j < separatedPoint.Count; j++) {
						if (!isHide[separatedPoint[j][0].X, separatedPoint[j][0].Y] &&
							!isHide[separatedPoint[j][1].X, separatedPoint[j][1].Y]) {
							isHide[separatedPoint[j][1].X, separatedPoint[j][1].Y] = true;
						}
					}
					isSeparated = false;
					routeData.Clear();
					routeData.Add(orgPoint);
					if (orgPoint.X != 0 && orgPoint.X != gridDimensionX - 1 &&
						orgPoint.Y != 0 && orgPoint.Y != gridDimensionY - 1) {
						halfClosed = false;
					} else {
						halfClosed = true;
					}
					turnOver = 0;
					IsClosedChain(ref isSeparated, orgPoint, new Point(-1, -1));
					if (!isSeparated) {
						break;
					}
				}
			}

			// Undo the trial: both cells of each trial pair end unshaded, and the caller's list is
			// refilled.
			for (int i = 0; i < separatedPoint.Count; i++) {
				isHide[separatedPoint[i][0].X, separatedPoint[i][0].Y] = false;
				isHide[separatedPoint[i][1].X, separatedPoint[i][1].Y] = false;
			}
			pairs.Clear();
			for (int i = 0; i < savedPairs.Count; i++) {
				pairs.Add(savedPairs[i]);
			}
			savedPairs.Clear();

			return isSeparated;
		}

		/// <summary>
		/// Returns true when (col, row) may be shaded by local rules: no orthogonal neighbour is
		/// shaded, and shading it would not close the last open side of a neighbouring cell whose
		/// other three sides are already shaded cells or the board edge.
		/// </summary>
		private bool FreeCell(int col, int row) {
			bool isIsolate = true;
			if (col > 0 && isHide[col - 1, row] || col < gridDimensionX - 1 && isHide[col + 1, row] ||
				row > 0 && isHide[col, row - 1] || row < gridDimensionY - 1 && isHide[col, row + 1]) {
				isIsolate = false;
			}

			// Column cases: for the left neighbour (col-1,row), shaded cells above and below it
			// plus a shaded cell or the edge beyond it (col == 1) mean shading here would enclose
			// it. On the left edge one shaded diagonal is enough; e.g. col=0,row=2 with (1,1) and
			// (0,0) shaded would seal (0,1).
			if (row > 0 && row < gridDimensionY - 1 &&
				(col == 0 && isHide[col + 1, row - 1] && (row == 1 || row > 1 && isHide[col, row - 2]) ||
				col == 0 && isHide[col + 1, row + 1] && (row == gridDimensionY - 2 || row < gridDimensionY - 2 && isHide[col, row + 2]) ||
				col > 0 && isHide[col - 1, row - 1] && isHide[col - 1, row + 1] && (col == 1 || col > 1 && isHide[col - 2, row]) ||
				col == gridDimensionX - 1 && isHide[col - 1, row - 1] && (row == 1 || row > 1 && isHide[col, row - 2]) ||
				col == gridDimensionX - 1 && isHide[col - 1, row + 1] && (row == gridDimensionY - 2 || row < gridDimensionY - 2 && isHide[col, row + 2]) ||
				col < gridDimensionX - 1 && isHide[col + 1, row - 1] && isHide[col + 1, row + 1] && (col == gridDimensionX - 2 || col < gridDimensionX - 2 && isHide[col + 2, row]))
			) { isIsolate = false; }
			// Same cases turned for the cells above and below, with row 0 and the last row acting
			// as the walls.
			if (col > 0 && col < gridDimensionX - 1 &&
				(row == 0 && isHide[col - 1, row + 1] && (col == 1 || col > 1 && isHide[col - 2, row]) ||
				row == 0 && isHide[col + 1, row + 1] && (col == gridDimensionX - 2 || col < gridDimensionX - 2 && isHide[col + 2, row]) ||
				row > 0 && isHide[col - 1, row - 1] && isHide[col + 1, row - 1] && (row == 1 || row > 1 && isHide[col, row - 2]) ||
				row == gridDimensionY - 1 && isHide[col - 1, row - 1] && (col == 1 || col > 1 && isHide[col - 2, row]) ||
				row == gridDimensionY - 1 && isHide[col + 1, row - 1] && (col == gridDimensionX - 2 || col < gridDimensionX - 2 && isHide[col + 2, row]) ||
				row < gridDimensionY - 1 && isHide[col - 1, row + 1] && isHide[col + 1, row + 1] && (row == gridDimensionY - 2 || row < gridDimensionY - 2 && isHide[col, row + 2]))
			) { isIsolate = false; }

			return isIsolate;
		}

		/// <summary>
		/// Returns true when some orthogonal neighbour of (col, row) already has its other three
		/// neighbours shaded, so shading (col, row) would enclose it. Unlike FreeCell, all three
		/// must be shaded cells inside the grid; the edge never counts as a wall here. E.g. (3,2)
		/// is true when (2,1), (2,3) and (1,2) are shaded.
		/// </summary>
		private bool LocalIsolate(int col, int row) {
			bool ret = false;
			if (row > 0 && row < gridDimensionY - 1 && col > 1 &&
				isHide[col-1, row - 1] && isHide[col-1, row + 1] && isHide[col-2, row] ||
				row > 0 && row < gridDimensionY - 1 && col < gridDimensionX - 2 &&
				isHide[col+1, row - 1] && isHide[col+1, row + 1] && isHide[col+2, row] ||
				col > 0 && col < gridDimensionX - 1 && row > 1 &&
				isHide[col-1, row - 1] && isHide[col+1, row - 1] && isHide[col, row-2] ||
				col > 0 && col < gridDimensionX - 1 && row < gridDimensionY - 2 &&
				isHide[col-1, row + 1] && isHide[col+1, row + 1] && isHide[col, row+2]
			) { ret = true; }
			return ret;
		}

		/// <summary>
		/// 着色セル包括性チェック
		/// </summary>
		/// <param name="isolate">非包括ならtrue</param>
		/// <param name="pts">処理中着色件名</param>
		/// <param name="pts0">手繰り元着色件名</param>
		private void IsSeparated(ref bool isolate, Point pts, Point pts0) {
			// Depth-first walk over diagonally adjacent shaded cells from pts. isolate becomes
			// true when LocalIsolate flags any cell collected so far, or when the walk reaches a
			// shaded cell on the board edge. pts0 is the cell just left and is skipped; routeData
			// gains each reached cell once.
			for (int i = 0; i < routeData.Count; i++) {
				if (LocalIsolate(routeData[i].X, routeData[i].Y)) {
					isolate = true;
					break;
				}
			}
			if (isolate) { return; }

			List<Point> nPts = new List<Point>();
			Point newPts = new Point();

			// The four diagonals are checked in turn; a neighbour on the edge it faces sets
			// isolate but is still collected. E.g. pts=(1,1) with (0,0) shaded: X == 0, so isolate
			// is set.
			if (pts.X > 0 && pts.Y > 0 && isHide[pts.X - 1, pts.Y - 1]) {
				newPts = new Point(pts.X - 1, pts.Y - 1);
				if (!newPts.Equals(pts0)) {
					if (newPts.X == 0 || newPts.Y == 0) {
						isolate = true;
					}
					nPts.Add(newPts);
				}
			}
			if (pts.X < gridDimensionX - 1 && pts.Y > 0 && isHide[pts.X + 1, pts.Y - 1]) {
				newPts = new Point(pts.X + 1, pts.Y - 1);
				if (!newPts.Equals(pts0)) {
					if (newPts.X == gridDimensionX - 1 || newPts.Y == 0) {
						isolate = true;
					}
					nPts.Add(newPts);
				}
			}
			if (pts.X < gridDimensionX - 1 && pts.Y < gridDimensionY - 1 && isHide[pts.X + 1, pts.Y + 1]) {
				newPts = new Point(pts.X + 1, pts.Y + 1);
				if (!newPts.Equals(pts0)) {
					if (newPts.X == gridDimensionX - 1 || newPts.Y == gridDimensionY - 1) {
						isolate = true;
					}
					nPts.Add(newPts);
				}
			}
			if (pts.X > 0 && pts.Y < gridDimensionY - 1 && isHide[pts.X - 1, pts.Y + 1]) {
				newPts = new Point(pts.X - 1, pts.Y + 1);
				if (!newPts.Equals(pts0)) {
					if (newPts.X == 0 || newPts.Y == gridDimensionY - 1) {
						isolate = true;
					}
					nPts.Add(newPts);
				}
			}

			for (int i = 0; i < nPts.Count; i++) {
				if (routeData.IndexOf(nPts[i]) == -1) {
					routeData.Add(nPts[i]);
				}
			}

			// Each new neighbour is walked with pts as its origin, and the loop ends as soon as
			// any branch sets isolate.
			for (int i = 0; i < nPts.Count; i++) {
				if (isolate) {
					nPts.Clear();
					return;
				}
				IsSeparated(ref isolate, nPts[i], pts);
			}

		}

		/// <summary>
		/// 着色パターンチェック
		/// </summary>
		private bool IsClosedRoute() {
			// Two passes. The first looks for a shaded cell with a shaded right or lower
			// neighbour, or an inner unshaded cell whose four neighbours are all shaded; either
			// returns true. E.g. isHide[2,3] and isHide[2,4] both true ends the check at once.
			bool isClosed = false;
			for (int row = 0; row < gridDimensionY; row++) {
				for (int col = 0; col < gridDimensionX; col++) {
					if (isHide[col, row]) {
						if (row < gridDimensionY - 1 && isHide[col, row + 1] ||
							col < gridDimensionX - 1 && isHide[col + 1, row]) {
							isClosed = true;
							break;
						}
					} else {
						if (row > 0 && row < gridDimensionY - 1 &&
							col > 0 && col < gridDimensionX - 1 &&
							isHide[col - 1, row] && isHide[col + 1, row] &&
							isHide[col, row - 1] && isHide[col, row + 1]) {
							isClosed = true;
							break;
						}
					}
				}
				if (isClosed) { break; }
			}
			if (isClosed) { return isClosed; }

			// Second pass: an IsClosedChain walk starts from each shaded cell in row-major order,
			// with the shared fields reset, until one reports true.
			for (int row = 0; row < gridDimensionY; row++) {
				for (int col = 0; col < gridDimensionX; col++) {
					if (isHide[col, row]) {
						orgPoint = new Point(col, row);
						routeData.Clear();
						routeData.Add(orgPoint);
						if (col != 0 && col != gridDimensionX - 1 &&
							row != 0 && row != gridDimensionY - 1) {
							halfClosed = false;
						} else {
							halfClosed = true;
						}
						turnOver = 0;
						IsClosedChain(ref isClosed, orgPoint, new Point(-1, -1));
						if (isClosed) { break; }
					}
				}
				if (isClosed) { break; }
			}
			return isClosed;
		}

		#region コントロールイベント
		/// <summary>
		/// Toggles hand entry. With the start label it offers to keep the entered numbers;
		/// otherwise it finishes entry: numbers are checked, blanks are refused, and a full board
		/// goes to SolveAllAtOnce on a worker thread.
		/// </summary>
		private void button1_Click(object sender, EventArgs e) {
			if (currentThread != null && currentThread.IsAlive) {
				return;
			}

			// placeMode is set before the dialogs and put back to orgMode on Cancel or when
			// ConfirmSaveData returns 1.
			if (button[1].Text.Equals("入力出題(&M)")) {
				int orgMode = placeMode;
				placeMode = 1;
				bool isExistPlace = false;
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						if (!currentData[col, row].Equals(string.Empty)) {
							isExistPlace = true;
							break;
						}
					}
					if (isExistPlace) { break; }
				}
				if (isExistPlace) {
					DialogResult ch1 = MessageBox.Show("現在のパズルを利用しますか？", "",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (ch1.Equals(DialogResult.Yes)) {
						// Yes keeps the numbers and only clears shading (flags 0); No resets the
						// table (flags 1) after the unsaved-data prompt.
						HandMakePuzzle(0);
					} else if (ch1.Equals(DialogResult.No)) {
						if (!saveData) {
							int ch2 = ConfirmSaveData(1);
							if (ch2 == 1) { placeMode = orgMode; return; }
						}
						HandMakePuzzle(1);
					} else {
						placeMode = orgMode;
					}
				} else {
					HandMakePuzzle(1);
				}
			} else {							// 完了ボタン
				SetStatusLabel(1, "");
				if (currentIndex >= 0) {
					textBox[currentIndex].BackColor = Color.Transparent;
				}

				// TextVerified(1) runs once per non-empty box and the scan stops at its first
				// false; on failure only buttons 7 and 8 are re-enabled from undoCount and
				// redoCount.
				bool isPlaceTest = true;
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						int index = col + row * gridDimensionX;
						if (!textBox[index].Text.Equals(string.Empty)) {
							isPlaceTest = TextVerified(1);
							if (!isPlaceTest) {
								break;
							}
						}
					}
					if (!isPlaceTest) { break; }
				}
				if (!isPlaceTest) {
					if (undoCount > 0) {
						EnableButton(7, true);
					} else {
						EnableButton(7, false);
					}
					if (redoCount > 0) {
						EnableButton(8, true);
					} else {
						EnableButton(8, false);
					}

					return;
				}

				bool isExistBlank = false;
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						if (currentData[col, row].Equals(string.Empty)) {
							isExistBlank = true;
							break;
						}
					}
					if (isExistBlank) { break; }
				}
				// OK returns to editing. Cancel leaves authoring: placeMode -1, saveData true,
				// history cleared, every tool strip button except 1 and 6 enabled and the label
				// restored.
				if (isExistBlank) {
					SelectTextBox(currentIndex, false);
					DialogResult ch1 = MessageBox.Show("出題を完了するには空白マスをすべて埋める必要があります。\n" +
						"出題を続けますか？\n", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					if (ch1 != DialogResult.OK) {
						placeMode = -1;
						saveData = true;
						cvData.Clear();
						cvMode = -1;
						undoCount = redoCount = cvCount = 0;
						SetCurrentCell();
						SelectTextBox(currentIndex, false);
						ButtonStatus(3);
						for (int i = 0; i < toolStripButton.Length; i++) {
							if (i == 1 || i == 6) {
								toolStripButton[i].Enabled = false;
							} else {
								toolStripButton[i].Enabled = true;
							}
						}
						button[1].Text = "入力出題(&M)";
					} else {
						SelectTextBox(currentIndex, false);
					}
				} else {
					// While the worker runs only button 9 and tool strip buttons 6 onward stay
					// enabled.
					buttonEnabled.Clear();
					buttonEnabled.Add(9);
					EnableButtons();
					for (int i = 0; i < toolStripButton.Length; i++) {
						if (i >= 6) {
							toolStripButton[i].Enabled = true;
						} else {
							toolStripButton[i].Enabled = false;
						}
					}
					SetStatusLabel(1, "解答検証中...");

					quitProcess = false;
					Cursor = Cursors.WaitCursor;
					currentThread = new Thread(new ThreadStart(SolveAllAtOnce));
					currentThread.Start();
				}
			}
		}

		/// <summary>
		/// flags 0 keeps currentData and clears all shading; any other value calls
		/// ResetNumberTable. Enabled are button 1 and buttons 11 up to 12 + maxGridDimension, the
		/// larger grid side capped at 10: an 8x6 grid enables 11 to 20, a 12x12 grid 11 to 22.
		/// </summary>
		private void HandMakePuzzle(int flags) {
			ClearTableModification();
			if (flags == 0) {
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						if (isHide[col, row]) {
							isHide[col, row] = false;
						}
					}
				}
			} else {
				ResetNumberTable();
			}

			button[1].Text = "出題完了(&M)";
			cvData.Clear();
			cvMode = undoCount = redoCount = 0;
			EnableTimer(false);

			int maxGridDimension = gridDimensionX > gridDimensionY ? gridDimensionX : gridDimensionY;
			maxGridDimension = maxGridDimension < 10 ? maxGridDimension : 10;
			buttonEnabled.Clear();
			for (int i = 0; i < button.Length; i++) {
				if (i == 1 || i >= 11 && i < 13 + maxGridDimension) {
					buttonEnabled.Add(i);
				}
			}
			EnableButtons();
			保存ToolStripMenuItem.Enabled = false;
			for (int i = 0; i < toolStripButton.Length; i++) {
				if (i < 2 || i == 5 || i == 6) {
					toolStripButton[i].Enabled = false;
				} else {
					toolStripButton[i].Enabled = true;
				}
			}
			SetStatusLabel(1, "出題が完了したら「出題完了」ボタンをクリックして下さい。");
			SetStatusLabel(2, "");
		}

		/// <summary>
		/// Toggles pattern entry. Starting offers to reuse orgHide (flags 0) or start over (flags
		/// 1). Finishing refuses an empty pattern or one IsClosedRoute rejects, and Cancel on
		/// either dialog leaves authoring; a valid pattern goes to StartAutoMakePuzzle on a worker
		/// thread with the timer running.
		/// </summary>
		private void button2_Click(object sender, EventArgs e) {	// パターン出題
			if (currentThread != null && currentThread.IsAlive) {
				return;
			}
			if (button[2].Text.Equals("パターン出題(&P)")) {
				int orgMode = placeMode;
				placeMode = 2;
				// isExistHide ends false when orgHide holds at least one shaded cell, the case
				// that offers reuse.
				bool isExistHide = true;
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						if (orgHide[col, row]) { isExistHide = false; break; }
					}
					if (!isExistHide) { break; }
				}
				if (!isExistHide) {
					DialogResult ch1 = MessageBox.Show("現在のパズルパターンを利用しますか？", "",
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (ch1.Equals(DialogResult.Yes)) {
						MakePatternedPuzzle(0);
					} else if (ch1.Equals(DialogResult.No)) {
						if (!saveData) {
							int ch2 = ConfirmSaveData(1);
							if(ch2 == 1){ placeMode = orgMode; return; }
						}
						MakePatternedPuzzle(1);
					} else {
						placeMode = orgMode;
					}
				} else {
					MakePatternedPuzzle(1);
				}
			} else {             // 出題完了
				SetStatusLabel(1, "");
				bool isEmpty = true;
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						if (isHide[col, row]) {
							isEmpty = false; break;
						}
					}
					if (!isEmpty) { break; }
				}
				if (isEmpty) {
					DialogResult ch1 = MessageBox.Show("パターンを指定していません。\n" +
						"出題を続けますか？\n", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					if (ch1 != DialogResult.OK) {
						placeMode = -1;
						saveData = true;
						cvData.Clear();
						cvMode = -1;
						undoCount = redoCount = cvCount = 0;
						ButtonStatus(3);
						for (int i = 0; i < toolStripButton.Length; i++) {
							if (i == 1 || i == 6) {
								toolStripButton[i].Enabled = false;
							} else {
								toolStripButton[i].Enabled = true;
							}
						}
						button[2].Text = "パターン出題(&P)";
					}
					return;
				}
				if (IsClosedRoute()) {
					DialogResult ch2 = MessageBox.Show("着色マスのパターンが不適切です。\n" +
						"（着色マスを上下左右に接続したり, 白マスを囲ったりできません）\n" +
						"出題を続けますか？\n", "エラー", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
					if (ch2 != DialogResult.OK) {
						placeMode = -1;
						cvData.Clear();
						cvMode = -1;
						undoCount = redoCount = cvCount = 0;
						ButtonStatus(3);
						for (int i = 0; i < textBox.Length; i++) {
							if (!textBox[i].BackColor.Equals(Color.Transparent)) {
								textBox[i].BackColor = Color.Transparent;
							}
						}
						button[2].Text = "パターン出題(&P)";
					}
					return;
				}

				button[2].Text = "パターン出題(&P)";
				// A new Random is made for each generation run.
				rand = new Random();
				SetCurrentCell();

				buttonEnabled.Clear();
				buttonEnabled.Add(9);
				EnableButtons();
				for (int i = 0; i < toolStripButton.Length; i++) {
					if (i >= 6) {
						toolStripButton[i].Enabled = true;
					} else {
						toolStripButton[i].Enabled = false;
					}
				}
				EnableTimer(true);

				quitProcess = false;
				currentThread = new Thread(new ThreadStart(StartAutoMakePuzzle));
				currentThread.Start();
			}
		}

		/// <summary>
		/// flags 0 copies the saved pattern orgHide into isHide, blanks every number and paints
		/// shaded cells with backColor; Array.Copy treats both 2D arrays as flat row-major
		/// sequences of orgHide.Length elements. Other values clear the table. Only button 2 stays
		/// enabled, so the next click finishes the pattern.
		/// </summary>
		private void MakePatternedPuzzle(int flags) {
			if (flags == 0) {
				Array.Copy(orgHide, isHide, orgHide.Length);
				for (int row = 0; row < gridDimensionY; row++) {
					for (int col = 0; col < gridDimensionX; col++) {
						int index = col + row * gridDimensionX;
						textBox[index].Text = currentData[col, row] = string.Empty;
						if (isHide[col, row]) {
							textBox[index].BackColor = backColor;
						}
					}
				}
			} else {
				ClearTableModification();
				ResetNumberTable();
			}
			button[2].Text = "出題完了(&P)";
			currentIndex = -1;
			cvData.Clear();
			cvMode = -1;
			undoCount = redoCount = 0;
			EnableTimer(false);
			buttonEnabled.Clear();
			buttonEnabled.Add(2);
			EnableButtons();
			保存ToolStripMenuItem.Enabled = false;
			for (int i = 0; i < toolStripButton.Length; i++) {
				if (i < 2 || i == 5 || i == 6) {
					toolStripButton[i].Enabled = false;
				} else {
					toolStripButton[i].Enabled = true;
				}
			}
			SetStatusLabel(1, "出題が完了したら「出題完了」ボタンをクリックして下さい。");
			SetStatusLabel(2, "");
		}

		// 自動で出題（配点）
		private void StartAutoMakePuzzle() {
			// Runs on the worker thread. Nothing is shown when AutoMakePuzzle returns false or
			// quitProcess was set meanwhile; otherwise followPlaceNumberDelegate runs on the UI
			// thread through Invoke, which waits for it to finish.
			if (!AutoMakePuzzle()) { return; }
			if (quitProcess) { return; }
			Invoke(followPlaceNumberDelegate);
		}

		private void button3_Click(object sender, EventArgs e) {
			SetStatusLabel(1, "no action");
		}
		#endregion

		#region 配点
		/// <summary>
		/// Shows the generated puzzle: numbers go to the text boxes, the shading moves into orgHide
		/// and isHide is cleared, so play starts unshaded while the pattern is kept. placeMode
		/// becomes 3 only if the run was not stopped; saveData false marks the puzzle unsaved, and
		/// history and timeCount restart at zero.
		/// </summary>
		private void FollowPlaceNumberOnTable() {
			for (int row = 0; row < gridDimensionY; row++) {
				for (int col = 0; col < gridDimensionX; col++) {
					int index = col + row * gridDimensionX;
					if (placeMode == 2) {
						textBox[index].BackColor = Color.Transparent;
						textBox[index].ForeColor = Color.Black;
					}
					textBox[index].Text = currentData[col, row];
					orgHide[col, row] = isHide[col, row];
					isHide[col, row] = false;
				}
			}
			if (!quitProcess) {
				placeMode = 3;
			}
			timeCount = 0;
			cvData.Clear();
			cvMode = -1;
			undoCount = redoCount = cvCount = 0;
			SetCurrentCell();
			SelectTextBox(currentIndex, true);
			SetStatusLabel(1, "");
			ButtonStatus(6);
			saveData = false;
			if (!保存ToolStripMenuItem.Enabled) {
				保存ToolStripMenuItem.Enabled = true;
			}
			for (int i = 0; i < toolStripButton.Length; i++) {
				if (i == 6) {
					toolStripButton[i].Enabled = false;
				} else {
					toolStripButton[i].Enabled = true;
				}
			}
		}
		#endregion

		#region 盤反転
		/// <summary>
		/// Mirrors the board top to bottom. Both grids are copied first because writing in place
		/// would overwrite rows still to be read; with gridDimensionY = 5, row 0 takes row 4, row 1
		/// takes row 3 and row 2 stays.
		/// </summary>
		private void VerticalFlip() {
			string[,] tmpData = new string[gridDimensionX, gridDimensionY];
			bool[,] tmpHide = new bool[gridDimensionX, gridDimensionY];
			Array.Copy(isHide, tmpHide, isHide.Length);
			Array.Copy(currentData, tmpData, currentData.Length);
			for (int col = 0; col < gridDimensionX; col++) {
				for (int row = 0; row < gridDimensionY; row++) {
					currentData[col, row] = tmpData[col, gridDimensionY - 1 - row];
					isHide[col, row] = tmpHide[col, gridDimensionY - 1 - row];
				}
			}
		}
		/// <summary>
		/// Left-right mirror using the same copy-first approach; on a 6-wide grid column 0 swaps
		/// with 5 and column 2 with 3.
		/// </summary>
		private void HorizontalFlip() {
			string[,] tmpData = new string[gridDimensionX, gridDimensionY];
			bool[,] tmpHide = new bool[gridDimensionX, gridDimensionY];
			Array.Copy(isHide, tmpHide, isHide.Length);
			Array.Copy(currentData, tmpData, currentData.Length);
			for (int row = 0; row < gridDimensionY; row++) {
				for (int col = 0; col < gridDimensionX; col++) {
					currentData[col, row] = tmpData[gridDimensionX - 1 - col, row];
					isHide[col, row] = tmpHide[gridDimensionX - 1 - col, row];
				}
			}
		}
		#endregion

		#region 作問支援ソルバー
		/// <summary>
		/// Runs on the worker thread from button4_Click. Every cell NextSolution returns is shaded
		/// and logged in cvData as {col, row, 1, cvCount}; the shared cvCount groups them as one
		/// step, then cvCount advances and undoCount points past the new entries. UI updates go
		/// through Invoke.
		/// </summary>
		private void SolvePuzzle() {
			List<int[]> addCell = NextSolution();

			if (addCell.Count > 0) {
				for (int i = 0; i < addCell.Count; i++) {
					isHide[addCell[i][0], addCell[i][1]] = true;
					cvData.Add(new int[] { addCell[i][0], addCell[i][1], 1, cvCount });
				}
				cvCount++;
				undoCount = cvData.Count;

				Invoke(followSolvePuzzleDelegate, new object[] { addCell });
				Invoke(setStatusLabelDelegate, new object[] { 1, "" });
			} else {
				// The search below may change isHide freely. A copy holds the board state and
				// restores it afterwards, so orgHide keeps the puzzle's pattern.
				bool[,] savedHide = (bool[,])isHide.Clone();
				addCell = IterativelySolvePuzzle();
				Array.Copy(savedHide, isHide, isHide.Length);
				// The fallback is accepted only when it yields exactly one cell that FreeCell
				// allows; more than one cell shows the no-unique-solution message, while none, or
				// one FreeCell rejects, shows the unsolvable message.
				if (addCell.Count == 1 && FreeCell(addCell[0][0], addCell[0][1])) {
					isHide[addCell[0][0], addCell[0][1]] = true;
					cvData.Add(new int[] { addCell[0][0], addCell[0][1], 1, cvCount });
					cvCount++;
					undoCount = cvData.Count;

					Invoke(followSolvePuzzleDelegate, new object[] { addCell });
					Invoke(setStatusLabelDelegate, new object[] { 1, "" });
				} else {
					string msg = addCell.Count > 1 ? "唯一解がありません" : "解答不可";
					Invoke(setStatusLabelDelegate, new object[] { 1, msg });
				}
			}
		}
		#endregion

		// 作問支援ソルバー
		private void button4_Click(object sender, EventArgs e) {
			// Entries past undoCount are undone steps and are dropped so the new step follows the
			// current state; e.g. 5 entries with undoCount 3 removes the last 2.
			if (currentThread != null && currentThread.IsAlive) { return; }
			if (undoCount < cvData.Count) { cvData.RemoveRange(undoCount, cvData.Count - undoCount); }
			quitProcess = false;
			currentThread = new Thread(new ThreadStart(SolvePuzzle));
			currentThread.Start();
		}

		// 解答検証
		private void button5_Click(object sender, EventArgs e) {
			// Clears all shading and history, leaves only button 9 and tool strip buttons 6 onward
			// enabled, and checks the whole puzzle with SolveAllAtOnce on a worker thread under a
			// wait cursor.
			ClearTableModification();
			for (int row = 0; row < gridDimensionY; row++) {
				for (int col = 0; col < gridDimensionX; col++) {
					if (isHide[col, row]) {
						isHide[col, row] = false;
					}
				}
			}
			cvData.Clear();
			undoCount = redoCount = cvCount = 0;

			quitProcess = false;
			buttonEnabled.Clear();
			buttonEnabled.Add(9);
			EnableButtons();
			for (int i = 0; i < toolStripButton.Length; i++) {
				if (i >= 6) {
					toolStripButton[i].Enabled = true;
				} else {
					toolStripButton[i].Enabled = false;
				}
			}
			Cursor = Cursors.WaitCursor;
			currentThread = new Thread(new ThreadStart(SolveAllAtOnce));
			currentThread.Start();
		}
	}
}
