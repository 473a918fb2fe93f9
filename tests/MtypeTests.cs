/*
 * Exercises mtype's main window from start until Escape closes it. The typing and sentence-input
 * screens are hosted in a test form and fed keys through their private handlers. Drill and input
 * files are written to the temp folder. Config is saved to and loaded from its real file in the
 * application data folder, and the helpers for shuffling, unique file names and list scrolling are
 * checked. Some tests change the shared Config.D and KeyManager.Instance.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KeyInterpreter;
using mtype;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    public class MtypeTests
    {
        /// <summary>
        /// A menu counts as fully shown once its fade clock has reached 100 percent.
        /// </summary>
        static bool FadedIn(KeyOperateControl menu)
        {
            return Field<AnimationTimer>(menu, "_animation").IsMax;
        }

        [Fact]
        public void StartLoadsKeyFileAndWalksTheMenusUntilEscapeCloses()
        {
            // Form1's constructor reads this key file, so the table already maps 'a' to Keys.B
            // before the window is shown.
            Config.D.KeyFile = WriteTemp(".key", "a00000042");
            var form = new Form1();
            Assert.Equal(Keys.B, KeyManager.Instance.GetKey('a'));
            form.Show();
            // The main menu is created only by the Shown event and then fades in, so the timer
            // needs pumped messages.
            PumpUntil(() => form.Controls.Count > 0 && FadedIn((KeyOperateControl)form.Controls[0]));
            var menu = (KeyOperateControl)form.Controls[0];
            Assert.Equal(new[] { "ローマ字入力", "かな入力", "文章入力", "ファイル追加", "ファイル削除" }, menu.Items);

            // Enter on the first entry opens the drill list. Selected is handled through
            // BeginInvoke, so the new items arrive only after pumping.
            Press(menu, Keys.Return);
            PumpUntil(() => menu.Items[0] == "基本ドリル" && FadedIn(menu));
            // Escape in a list goes back to the five-entry main menu. Escape there closes the
            // window, and FormClosing saves the bounds.
            Press(menu, Keys.Escape);
            PumpUntil(() => menu.Items.Count == 5 && FadedIn(menu));
            Press(menu, Keys.Escape);
            PumpUntil(() => form.IsDisposed);
            // Config.Load reads the file again, so this checks the saved width rather than the
            // cached Config.D.
            Assert.Equal(form.Width, Config.Load().Bounds.Width);
            // Clears the shared setting in memory for the tests that follow.
            Config.D.KeyFile = "";
        }

        [Fact]
        public void FontSizeOfAnAreaSmallerThanThePaddingIsUsable()
        {
            // A zero-size area is smaller than the 10-pixel padding on each side, yet the computed
            // size must still be positive.
            using (var control = new Control { ClientSize = new Size(0, 0) })
                Assert.True(Utility.GetFontSize(control, SystemFonts.DefaultFont.FontFamily, new Padding(10), 20, 6) > 0);
        }

        [Fact]
        public void BrokenKeyFileIsLoggedAndTheBuiltInTableUsed()
        {
            // Form1 falls back to the built-in table and logs a warning. The warning's error text
            // quotes the bad line, so "broken" reaches the log file.
            Config.D.KeyFile = WriteTemp(".key", "broken");
            using (new Form1())
            {
                Assert.Equal(Keys.A, KeyManager.Instance.GetKey('a'));
                Assert.Contains("broken", File.ReadAllText(Log.d.FilePath));
            }
            Config.D.KeyFile = "";
        }

        [Fact]
        public void TypingCountsEveryChunkOfTheSentence()
        {
            KeyManager.Instance.LoadDefault();
            var typing = new TypingControl();
            using (Host(typing))
            {
                typing.SetInputStyle(TypingControl.ROMAN);
                // A drill titled T with one item, ちょっと, whose reading is the same text.
                typing.SetDrill(new Drill(WriteTemp(".dat", "T", "ちょっと")));
                typing.FadeIn();
                // Keys are pressed only after the fade-in has moved the private State to Typing.
                PumpUntil(() => Field<object>(typing, "State").ToString() == "Typing");
                foreach (var c in "chott")
                    Press(typing, KeyManager.Instance.GetKey(c).Value);
                // CharCount grows when a chunk ends. "cho" ends ちょ and adds 2, while "tt" is still
                // inside っと.
                Assert.Equal(2, typing.CharCount);
                // A wrong key counts one miss and leaves the position where it was, so o still
                // completes っと and adds its 2, giving 4.
                Press(typing, Keys.Q);
                Assert.Equal(1, typing.MissCount);
                Press(typing, Keys.O);
                Assert.Equal(4, typing.CharCount);
            }
        }

        [Fact]
        public void InputClearModeCountsEachSentenceOnce()
        {
            // Two settings lines are followed by the targets abc and de.
            var targets = new InputTargets(WriteTemp(".itx", "T", "ChooseMode=1", "FinishMode=1", "abc", "de"));
            var input = new InputControl();
            var finished = false;
            input.Finished += (s, e) => finished = true;
            using (Host(input))
            {
                input.SetInputDrill(targets);
                input.FadeIn();
                PumpUntil(() => targets.State == InputTargets.StateType.Input);
                var box = Field<TextBox>(input, "InputArea");
                // "abx" does not match abc and adds nothing, so abc is asked again. Then abc and
                // de add 3 + 2 = 5 and end the targets, yet the screen raises no Finished yet.
                foreach (var typed in new[] { "abx", "abc", "de" })
                {
                    box.Text = typed;
                    Call(input, "InputArea_KeyPress", box, new KeyPressEventArgs('\r'));
                    Assert.False(finished);
                }
                Assert.Equal(InputTargets.StateType.Finished, targets.State);
                Assert.Equal(5, Field<int>(input, "_totalCount"));
                // Character 27 is Escape. Finished comes only after the screen's fade-out, hence
                // the pump.
                Call(input, "InputArea_KeyPress", input, new KeyPressEventArgs((char)27));
                PumpUntil(() => finished);
            }
        }

        [Fact]
        public void DrillSplitsAtTabSkipsBadReadingsAndPreviewsTheNext()
        {
            // 今日 reads きょう and あいう is typed as written. 漢字 with a kanji reading and 空 with an
            // empty reading are dropped, leaving two items.
            var drill = new Drill(WriteTemp(".dat", "タイトル", "// comment", "", "今日\tきょう", "あいう", "漢字\t漢字", "空\t"));
            Assert.Equal("タイトル", drill.Title);
            drill.Reset();
            // NextText previews what GetNewItem returns. With two items the order repeats, so
            // after two calls the preview is the first item again.
            var next = drill.NextText;
            var first = drill.GetNewItem();
            Assert.Equal(next, first.Text);
            var second = drill.GetNewItem();
            Assert.Equal(first.Text, drill.NextText);
            var items = new[] { first, second }.ToDictionary(i => i.Text, i => i.Ruby);
            Assert.Equal("きょう", items["今日"]);
            Assert.Equal("あいう", items["あいう"]);
        }

        [Fact]
        public void DrillWithoutItemsThrowsAndTakesItsTitleFromTheFileName()
        {
            // The empty first line makes the file name the title. The only data line is a kanji
            // text read as itself, which is not a valid reading, so Reset finds no item and
            // throws.
            var path = WriteTemp(".dat", "", "// nothing", "漢字");
            var drill = new Drill(path);
            Assert.Equal(Path.GetFileNameWithoutExtension(path), drill.Title);
            Assert.Throws<ApplicationException>(() => drill.Reset());
        }

        [Fact]
        public void ConfigKeepsRecordsKeyFileAndBoundsAcrossSaveAndLoad()
        {
            var config = new Config();
            // Only a count above the record counts: 10 replaces 0, a second 10 does not, and the
            // input record takes 5 but not 4.
            Assert.True(config.AddScore(10, 2));
            Assert.False(config.AddScore(10, 0));
            Assert.True(config.AddInputScore(5));
            Assert.False(config.AddInputScore(4));
            config.KeyFile = "my.key";
            // Bounds converts from Rectangle here and back to one below, and must survive the JSON
            // round trip unchanged.
            config.Bounds = new Rectangle(1, 2, 300, 400);
            config.Save();

            var loaded = Config.Load();
            Assert.Equal(10, loaded.GetCurrentHiScoreChar());
            Assert.Equal(5, loaded.GetCurrentInputHiScoreChar());
            Assert.Equal("my.key", loaded.KeyFile);
            Assert.Equal(new Rectangle(1, 2, 300, 400), (Rectangle)loaded.Bounds);
        }

        [Fact]
        public void ConfigFileThatLacksValuesOrIsBrokenGivesDefaults()
        {
            // The file sets only KeyFile; the other members must keep their defaults after
            // loading.
            File.WriteAllText(Config.FilePath, "{\"KeyFile\":\"x.key\"}");
            var config = Config.Load();
            Assert.Equal("x.key", config.KeyFile);
            Assert.Equal(Color.Black.ToArgb(), config.BackColor.ToArgb());
            Assert.Equal(new Config().UIFont, config.UIFont);
            Assert.NotNull(config.TypeFont);

            // Broken JSON is logged, and Load returns a new Config, so KeyFile is empty again.
            File.WriteAllText(Config.FilePath, "{broken");
            config = Config.Load();
            Assert.Equal("", config.KeyFile);
            Assert.Equal(Color.White.ToArgb(), config.TextColor.ToArgb());
        }

        [Fact]
        public void SequentialStartsAtTheFirstTargetAndClearEndsAfterTheLast()
        {
            // The three targets after the settings lines come out in file order. A fourth request
            // raises Finished once and sets the state to Finished.
            var targets = new InputTargets(WriteTemp(".itx", "T", "ChooseMode=1", "FinishMode=1", "first", "second", "third"));
            var finished = 0;
            targets.Finished += (s, e) => finished++;
            targets.Start();
            Assert.Equal(new[] { "first", "second", "third" }, new[] { targets.NextTarget(), targets.NextTarget(), targets.NextTarget() });
            Assert.Equal(0, finished);
            targets.NextTarget();
            Assert.Equal(1, finished);
            Assert.Equal(InputTargets.StateType.Finished, targets.State);
        }

        [Fact]
        public void MalformedModeLineIsATargetAndTimeModeWraps()
        {
            // ChooseMode=1 is taken as a setting, while "ChooseMode=x" and "FinishMode=" do not
            // parse and become targets. The third call returns the first target again instead of
            // finishing.
            var path = WriteTemp(".itx", "", "ChooseMode=1", "ChooseMode=x", "FinishMode=");
            var targets = new InputTargets(path);
            Assert.Equal(Path.GetFileNameWithoutExtension(path), targets.Title);
            targets.Start();
            Assert.Equal(new[] { "ChooseMode=x", "FinishMode=", "ChooseMode=x" }, new[] { targets.NextTarget(), targets.NextTarget(), targets.NextTarget() });
            // A file with only a title and a comment has no targets, so Prepare throws.
            Assert.Throws<ApplicationException>(() => new InputTargets(WriteTemp(".itx", "T", "// only")).Prepare());
        }

        [Fact]
        public void ShuffleGivesEveryOrder()
        {
            // Seeds 0 to 199 on three items must produce all 3! = 6 orders.
            var orders = Enumerable.Range(0, 200).Select(seed => string.Join("", Utility.MakeShuffledList(3, seed))).Distinct();
            Assert.Equal(6, orders.Count());
        }

        [Fact]
        public void MakeUniquePathNumbersATakenName()
        {
            // Writes an empty file only to learn the temp folder's path.
            var folder = Path.GetDirectoryName(WriteTemp(".dat"));
            var body = Guid.NewGuid().ToString("N");
            Assert.Equal(Path.Combine(folder, body + ".dat"), DrillManager.MakeUniquePath(folder, body, 2, ".dat"));
            File.WriteAllText(Path.Combine(folder, body + ".dat"), "");
            // Once body.dat exists, width 2 gives the suffix _00. Width 0 gives null, and so does
            // a folder that does not exist.
            Assert.Equal(Path.Combine(folder, body + "_00.dat"), DrillManager.MakeUniquePath(folder, body, 2, ".dat"));
            Assert.Null(DrillManager.MakeUniquePath(folder, body, 0, ".dat"));
            Assert.Null(DrillManager.MakeUniquePath(Path.Combine(folder, body), body, 2, ".dat"));
        }

        [Fact]
        public void StepSelecterScrollsKeepingOneRowBeyondTheSelection()
        {
            // Ten items with five rows shown. After 4 steps the selection is 4 and the top is 1,
            // so row 5 stays visible below it. Nine more steps stop at the last item, 9, with the
            // top at 5 instead of wrapping. Four steps back give 5 with the top at 4, so one row
            // shows above.
            var selecter = new StepSelecter(10, 5);
            for (int i = 0; i < 4; i++)
                selecter.GoNext();
            Assert.Equal(new[] { 4, 1 }, new[] { selecter.SelectedIndex, selecter.TopIndex });
            for (int i = 0; i < 9; i++)
                selecter.GoNext();
            Assert.Equal(new[] { 9, 5 }, new[] { selecter.SelectedIndex, selecter.TopIndex });
            for (int i = 0; i < 4; i++)
                selecter.GoBack();
            Assert.Equal(new[] { 5, 4 }, new[] { selecter.SelectedIndex, selecter.TopIndex });
            // Three items in two rows is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => new StepSelecter(3, 2));
        }
    }
}
