using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// One window at a time: every test drives a Form1 on its own thread and pumps its messages.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnlyOne.Tests
{
    /// <summary>
    /// Drives a real Form1 as its window does: clicks through the buttons' and cells' own events,
    /// keys through the message loop's steps, and pumps Application.DoEvents while a worker
    /// thread Invokes back. Modal dialogs are answered from a WinForms timer.
    /// </summary>
    static class Ui
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // A puzzle made by the generator, with one solution.
        public static readonly string[] Puzzle = {
            "5,4,4,7,6,3,1", "6,3,2,4,4,4,7", "4,5,1,3,2,7,1", "2,1,4,5,4,6,2",
            "2,3,6,1,7,5,1", "2,7,4,4,4,1,6", "1,2,3,6,5,4,7" };

        public static string DataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "OnlyOne.Tests")).FullName;

        public static ApplicationSettingsBase Settings
        {
            get { return (ApplicationSettingsBase)typeof(Form1).Assembly.GetType("OnlyOne.Properties.Settings").GetProperty("Default", All).GetValue(null); }
        }

        /// <summary>A new window on the default settings, its data folder in the temp folder.</summary>
        public static Form1 Open(bool defaults = true)
        {
            if (defaults)
                Settings.Reset();
            // As in a new process, whose statics start at zero.
            Form1.placeMode = 0;
            Form1 form = new Form1();
            guard.Tick -= Guard;
            guard.Tick += Guard;
            guard.Start();
            Set(form, "currentDirectory", DataFolder);
            form.Show();
            Pump(100);
            return form;
        }

        public static object Get(object target, string name)
        {
            return target.GetType().GetField(name, All).GetValue(target);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Get(target, name);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, All).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            MethodInfo method = null;
            for (; method == null; type = type.BaseType)
                method = type.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method.Invoke(target, args);
        }

        public static Button Button(Form1 form, int index)
        {
            return Get<Button[]>(form, "button")[index];
        }

        public static ToolStripButton Tool(Form1 form, int index)
        {
            return Get<ToolStripButton[]>(form, "toolStripButton")[index];
        }

        public static string Status(Form1 form, int label)
        {
            return Get<ToolStripStatusLabel>(form, "toolStripStatusLabel" + label).Text;
        }

        public static void Click(Form1 form, int index)
        {
            Button(form, index).PerformClick();
            Pump(10);
        }

        /// <summary>自動出題, then waits for play.</summary>
        public static void Play(Form1 form)
        {
            Click(form, 0);
            WaitFor(() => Form1.placeMode == 3);
        }

        public static void ClickCell(int index)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            Call(Form1.textBox[index], "OnMouseDown", e);
            Call(Form1.textBox[index], "OnMouseUp", e);
            Pump(10);
        }

        /// <summary>A key down as the message loop hands it on: preview and dialog keys first.</summary>
        public static void PressKey(Control control, Keys key)
        {
            Message m = Message.Create(control.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            if (control.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                Call(control, "WndProc", m);
            Pump(10);
        }

        /// <summary>Types a puzzle in hand-made mode: each cell picked, then the number pad.</summary>
        public static void Type(Form1 form, string[] rows)
        {
            for (int y = 0; y < rows.Length; y++)
            {
                string[] numbers = rows[y].Split(',');
                for (int x = 0; x < numbers.Length; x++)
                {
                    ClickCell(x + y * form.gridDimensionX);
                    foreach (char digit in numbers[x])
                        Click(form, 12 + digit - '0');
                }
            }
        }

        public static string[] Numbers(Form1 form)
        {
            int width = form.gridDimensionX;
            return Enumerable.Range(0, form.gridDimensionY)
                .Select(y => string.Join(",", Enumerable.Range(0, width).Select(x => Form1.textBox[x + y * width].Text)))
                .ToArray();
        }

        public static List<int> Shaded(bool[,] hide)
        {
            List<int> cells = new List<int>();
            for (int y = 0; y < hide.GetLength(1); y++)
                for (int x = 0; x < hide.GetLength(0); x++)
                    if (hide[x, y])
                        cells.Add(x + y * hide.GetLength(0));
            return cells;
        }

        // A dialog that no answer expects would block the test: the guard cancels it, and the
        // next pump fails the test with its text.
        static System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 3000 };
        static List<Form> waiting = new List<Form>();
        static string unanswered;

        static void Guard(object sender, EventArgs e)
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                if (!waiting.Contains(dialog))
                {
                    waiting.Add(dialog);
                    continue;
                }
                unanswered = TextOf(dialog);
                dialog.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>A message box's message (Mono keeps it in msgbox_text), else the title.</summary>
        static string TextOf(Form dialog)
        {
            FieldInfo message = dialog.GetType().GetField("msgbox_text", All);
            return message != null ? (string)message.GetValue(dialog) : dialog.Text;
        }

        public static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (watch.ElapsedMilliseconds < milliseconds);
            string text = unanswered;
            unanswered = null;
            Assert.True(text == null, "unanswered dialog: " + text);
        }

        public static void WaitFor(Func<bool> done, int seconds = 180)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Pump(50);
        }

        /// <summary>Waits until the worker thread has ended and its Invoke has landed.</summary>
        public static void WaitIdle(Form1 form)
        {
            WaitFor(() => { Thread t = Get<Thread>(form, "currentThread"); return t == null || !t.IsAlive; });
        }

        /// <summary>
        /// Runs the action and hands each modal dialog it shows, in turn, to the next answer;
        /// returns the dialogs' texts (a message box's message).
        /// </summary>
        public static List<string> Answer(Action action, params Action<Form>[] answers)
        {
            List<string> texts = new List<string>();
            List<Form> seen = new List<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                if (dialog == null || texts.Count >= answers.Length) return;
                seen.Add(dialog);
                texts.Add(TextOf(dialog));
                answers[texts.Count - 1](dialog);
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            Assert.Equal(answers.Length, texts.Count);
            return texts;
        }

        public static Action<Form> Reply(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }

        /// <summary>Answers a file dialog with a path and its Save or Open button.</summary>
        public static Action<Form> FileName(string path)
        {
            return dialog =>
            {
                List<Control> controls = dialog.Controls.Cast<Control>().ToList();
                controls.OfType<ComboBox>().OrderBy(c => c.TabIndex).First().Text = path;
                controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }

        public static Action<Form> Press(string text)
        {
            return dialog => dialog.Controls.Cast<Control>().OfType<Button>().First(b => b.Text == text).PerformClick();
        }
    }
}
