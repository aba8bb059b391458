using System;
using System.Drawing;
using System.Windows.Forms;

namespace OnlyOne
{
    public partial class Form1
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes the controls and wires their events. ResizeGridDimension places the buttons and
        /// builds the board, so only sizes are set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButton = new ToolStripButton[9];
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.読込ToolStripMenuItem = new ToolStripMenuItem();
            保存ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.ページ設定ToolStripMenuItem = new ToolStripMenuItem();
            this.プレビューToolStripMenuItem = new ToolStripMenuItem();
            this.印刷ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.閉じるToolStripMenuItem = new ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new ToolStripStatusLabel();
            this.SuspendLayout();

            // toolStripButton: 0 to 4 share the context menu's handlers.
            string[] toolTexts = { "読込", "保存", "ページ設定", "プレビュー", "印刷", "盤面カスタマイズ", "中断", "ヘルプ", "終了" };
            EventHandler[] toolHandlers = {
                this.読込ToolStripMenuItem_Click, this.保存ToolStripMenuItem_Click,
                this.ページ設定ToolStripMenuItem_Click, this.プレビューToolStripMenuItem_Click,
                this.印刷ToolStripMenuItem_Click, this.toolStripButton5_Click,
                this.toolStripButton6_Click, this.toolStripButton7_Click, this.toolStripButton8_Click };
            for (int i = 0; i < this.toolStripButton.Length; i++)
            {
                this.toolStripButton[i] = new ToolStripButton(toolTexts[i]);
                this.toolStripButton[i].DisplayStyle = ToolStripItemDisplayStyle.Text;
                this.toolStripButton[i].Click += toolHandlers[i];
                // Saving and stopping have nothing to act on until a puzzle is made.
                this.toolStripButton[i].Enabled = (i != 1 && i != 6);
            }

            // toolStrip1
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripButton[0], this.toolStripButton[1], this.toolStripSeparator1,
                this.toolStripButton[2], this.toolStripButton[3], this.toolStripButton[4], this.toolStripSeparator2,
                this.toolStripButton[5], this.toolStripButton[6], this.toolStripSeparator3,
                this.toolStripButton[7], this.toolStripButton[8] });
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";

            // contextMenuStrip1
            this.読込ToolStripMenuItem.Text = "読込";
            this.読込ToolStripMenuItem.Click += new EventHandler(this.読込ToolStripMenuItem_Click);
            保存ToolStripMenuItem.Text = "保存";
            保存ToolStripMenuItem.Enabled = false;
            保存ToolStripMenuItem.Click += new EventHandler(this.保存ToolStripMenuItem_Click);
            this.ページ設定ToolStripMenuItem.Text = "ページ設定";
            this.ページ設定ToolStripMenuItem.Click += new EventHandler(this.ページ設定ToolStripMenuItem_Click);
            this.プレビューToolStripMenuItem.Text = "プレビュー";
            this.プレビューToolStripMenuItem.Click += new EventHandler(this.プレビューToolStripMenuItem_Click);
            this.印刷ToolStripMenuItem.Text = "印刷";
            this.印刷ToolStripMenuItem.Click += new EventHandler(this.印刷ToolStripMenuItem_Click);
            this.閉じるToolStripMenuItem.Text = "閉じる";
            this.閉じるToolStripMenuItem.Click += new EventHandler(this.閉じるToolStripMenuItem_Click);
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.読込ToolStripMenuItem, 保存ToolStripMenuItem, this.toolStripSeparator4,
                this.ページ設定ToolStripMenuItem, this.プレビューToolStripMenuItem, this.印刷ToolStripMenuItem,
                this.toolStripSeparator5, this.閉じるToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";

            // button: 11 is ×, 12 to 21 are the digits 0 to 9; 3 and 22 to 24 are never shown.
            string[] buttonTexts = { "自動出題", "入力出題(&M)", "パターン出題(&P)", "button3", "作問支援",
                "解答検証", "リセット", "元に戻す", "やり直し", "中止", "設定", "×" };
            for (int i = 0; i < this.button.Length; i++)
            {
                this.button[i] = new Button();
                this.button[i].Name = "button" + i;
                if (i < buttonTexts.Length)
                    this.button[i].Text = buttonTexts[i];
                else if (i < 22)
                    this.button[i].Text = (i - 12).ToString();
                else
                    this.button[i].Visible = false;
                this.button[i].Size = new Size(i < 3 ? 112 : (i < 7 ? 92 : (i < 11 ? 76 : 24)), 23);
                this.button[i].UseVisualStyleBackColor = true;
                // The start state is the idle one: making a puzzle and the menu only.
                this.button[i].Enabled = (i < 3 || i == 10);
                if (i > 10)
                    this.button[i].Click += new EventHandler(this.button_Click);
            }
            this.button[0].Click += new EventHandler(this.button0_Click);
            this.button[1].Click += new EventHandler(this.button1_Click);
            this.button[2].Click += new EventHandler(this.button2_Click);
            this.button[3].Click += new EventHandler(this.button3_Click);
            this.button[4].Click += new EventHandler(this.button4_Click);
            this.button[5].Click += new EventHandler(this.button5_Click);
            this.button[6].Click += new EventHandler(this.button6_Click);
            this.button[7].Click += new EventHandler(this.button7_Click);
            this.button[8].Click += new EventHandler(this.button8_Click);
            this.button[9].Click += new EventHandler(this.button9_Click);
            this.button[10].Click += new EventHandler(this.button10_Click);

            // timer1: four ticks a second, as timer1_Tick counts them.
            this.timer1.Interval = 250;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);

            // statusStrip1: messages on the left, the clock on the right.
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = ContentAlignment.MiddleLeft;
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripStatusLabel1, this.toolStripStatusLabel2 });
            this.statusStrip1.Name = "statusStrip1";

            // Form1
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "俺だけパズル";
            this.Load += new EventHandler(this.Form1_Load);
            this.SizeChanged += new EventHandler(this.Form1_SizeChanged);
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
