using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KeyInterpreter;

namespace mtype
{
    /// <summary>
    /// The main window. It shows one screen at a time: the keyboard menu, the typing drill or the
    /// sentence-input drill, and each screen hands back through its event after its fade-out.
    /// </summary>
    public class Form1 : Form
    {
        private KeyOperateControl MenuScreen = new KeyOperateControl();
        private TypingControl TypingScreen = new TypingControl();
        private InputControl InputScreen = new InputControl();
        private DrillManager Drills = new DrillManager();
        private InputTargetsManager InputDrills = new InputTargetsManager();
        private Action<SelectedEventArgs> OnMenuSelected;

        public Form1()
        {
            Text = "mtype";
            BackColor = Color.Black;
            ClientSize = new Size(640, 480);
            if (Config.D.Bounds.Width > 0 && Config.D.Bounds.Height > 0)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = Config.D.Bounds;
            }

            // A key file that fails to load leaves its message here, and the built-in table is used.
            KeyManager.Instance.LoadFileOrDefault(Config.D.KeyFile);
            if (!string.IsNullOrEmpty(KeyManager.Instance.LastErrorMessage))
                Log.Warn("KeyFile [{0}] : {1}", Config.D.KeyFile, KeyManager.Instance.LastErrorMessage);

            // The menu raises Selected inside its last animation tick and clears its pending action
            // after that, so the next menu is shown once the tick has returned.
            MenuScreen.Selected += (s, e) => BeginInvoke(new Action(() => OnMenuSelected(e)));
            TypingScreen.Finished += (s, e) => ShowMainMenu();
            InputScreen.Finished += (s, e) => ShowMainMenu();
            Shown += (s, e) => ShowMainMenu();
            FormClosing += (s, e) =>
            {
                Config.D.Bounds = this.NormalBounds();
                Config.D.Save();
            };
        }

        private void ShowMainMenu()
        {
            ShowMenu(new List<string> { "ローマ字入力", "かな入力", "文章入力", "ファイル追加", "ファイル削除" }, e =>
            {
                switch (e.Selected)
                {
                    case SelectedEventArgs.ESCAPED:
                        Close();
                        break;
                    case 0:
                        ShowDrillList(TypingControl.ROMAN);
                        break;
                    case 1:
                        ShowDrillList(TypingControl.KANA);
                        break;
                    case 2:
                        ShowList(InputDrills.GetDrills().Select(t => (t.Title, new Action(() =>
                        {
                            InputScreen.SetInputDrill(t);
                            ShowScreen(InputScreen);
                        }))));
                        break;
                    case 3:
                        AddFile();
                        break;
                    case 4:
                        // The first, main entry of each manager is not removable.
                        ShowList(Drills.GetDrills().Skip(1).Select(d => (d.Title, new Action(() =>
                        {
                            Drills.RemoveDrill(d);
                            ShowMainMenu();
                        }))).Concat(InputDrills.GetDrills().Skip(1).Select(t => (t.Title, new Action(() =>
                        {
                            InputDrills.RemoveDrill(t);
                            ShowMainMenu();
                        })))));
                        break;
                }
            });
        }

        private void ShowDrillList(int style)
        {
            ShowList(Drills.GetDrills().Select(d => (d.Title, new Action(() =>
            {
                TypingScreen.SetInputStyle(style);
                TypingScreen.SetDrill(d);
                ShowScreen(TypingScreen);
            }))));
        }

        /// <summary>
        /// A list menu: Enter runs the chosen entry, Escape goes back to the main menu.
        /// </summary>
        private void ShowList(IEnumerable<(string Title, Action Run)> entries)
        {
            var list = entries.ToList();
            if (list.Count < 1)
            {
                MessageBox.Show("ファイルがありません。", Text);
                ShowMainMenu();
                return;
            }
            ShowMenu(list.Select(p => p.Title).ToList(), e =>
            {
                if (e.Selected == SelectedEventArgs.ESCAPED)
                    ShowMainMenu();
                else
                    list[e.Selected].Run();
            });
        }

        private void ShowMenu(List<string> items, Action<SelectedEventArgs> onSelected)
        {
            MenuScreen.Items = items;
            OnMenuSelected = onSelected;
            ShowScreen(MenuScreen);
        }

        private void ShowScreen(CentralUserControl screen)
        {
            Controls.Clear();
            Controls.Add(screen);
            // FadeIn needs the screen's Load to have run.
            screen.CreateControl();
            try
            {
                screen.FadeIn();
            }
            catch (ApplicationException e)
            {
                MessageBox.Show("開始できませんでした : " + e.Message, Text);
                ShowMainMenu();
            }
        }

        private void AddFile()
        {
            using (var dialog = new OpenFileDialog { Filter = "練習ファイル|*.dat;*.itx" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    var added = Path.GetExtension(dialog.FileName).ToLower() == ".itx"
                        ? InputDrills.AddDrill(dialog.FileName)
                        : Drills.AddDrill(dialog.FileName);
                    if (!added)
                        MessageBox.Show("ファイルを追加できませんでした。", Text);
                }
            }
            ShowMainMenu();
        }
    }
}
