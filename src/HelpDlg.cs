/*
 * Shows the puzzle's rules and the use of every button and toolbar item as fixed, read-only text
 * in a multiline box that fills a 440 by 420 window; it keeps no state besides that box and takes
 * no input.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OnlyOne
{
    /// <summary>
    /// ヘルプ: the rules of the puzzle and what each button and toolbar item does, shown beside
    /// the board.
    /// </summary>
    public class HelpDlg : Form
    {
        TextBox helpText;

        public HelpDlg()
        {
            helpText = new TextBox();
            helpText.Multiline = true;
            helpText.ReadOnly = true;
            helpText.ScrollBars = ScrollBars.Vertical;
            helpText.Dock = DockStyle.Fill;
            // The lines are joined with \r\n because a Windows Forms TextBox breaks lines only at
            // CR LF; each entry, the empty section separators included, becomes one line.
            helpText.Text = string.Join("\r\n", new string[] {
                "【ルール】",
                "・同じ行・列に同じ数字が残らないように、マスを塗りつぶします。",
                "・塗ったマス同士は上下左右に隣り合ってはいけません。",
                "・塗っていない白マスは、すべて上下左右につながっていなければなりません。",
                "",
                "【ボタン】",
                "自動出題: 解がひとつだけのパズルを作り、解答を始めます。",
                "入力出題: マスをクリックし、数字ボタンで数字を入れます（×で消去）。矢印キーでマスを移動し、Deleteキーで消去します。「出題完了」で検証して解答を始めます。",
                "パターン出題: 塗るマスをクリックして模様を決めます。「出題完了」で数字を埋めて解答を始めます。",
                "作問支援: 次に塗れるマスを塗ります。",
                "解答検証: 解答をすべて表示します。",
                "リセット: 塗ったマスをすべて戻します。",
                "元に戻す / やり直し: 一手戻す / 戻した手をやり直します。",
                "中止: 実行中の処理を止めます。",
                "設定: 読込・保存・印刷のメニューを開きます。",
                "",
                "【解答】",
                "マスをクリックすると、塗る / 戻すが切り替わります。すべて解けると「正解」と表示されます。",
                "",
                "【ツールバー】",
                "読込 / 保存: パズルをファイルから読み込みます / ファイルに保存します。",
                "ページ設定 / プレビュー / 印刷: 盤面を印刷します。",
                "盤面カスタマイズ: 盤の大きさと色を変えます。",
                "中断: 実行中の処理を止めます。",
                "ヘルプ: この画面を開きます。",
                "終了: プログラムを終了します。" });
            // Leaves the caret at the start with nothing selected, so the text is not shown all
            // highlighted when the box first takes focus.
            helpText.Select(0, 0);

            ClientSize = new Size(440, 420);
            Controls.Add(helpText);
            ShowInTaskbar = false;
            Text = "俺だけパズル ヘルプ";
        }
    }
}
