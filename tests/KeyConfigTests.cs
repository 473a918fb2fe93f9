/*
 * Drives the key-configuration window only through its private event handlers, called by
 * reflection. One test presses a key for each alphanumeric character and then for each kana,
 * reading the prompt label between steps. It then joins the two registers' data, writes that text
 * as a .key file and loads it back into KeyManager. A second test checks that a register gives no
 * data until it is complete and that Clear sends it back to its first character.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using KeyInterpreter;
using WindowsFormsApplication1;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    public class KeyConfigTests
    {
        static void KeyUp(Form1 form, Keys code)
        {
            Call(form, "Form1_KeyUp", form, new KeyEventArgs(code));
        }

        [Fact]
        public void KeysPressedForEachCharacterSaveAsAKeyFileThatKeyManagerLoads()
        {
            // Loads the built-in table so that GetKey can supply the key the loop presses for each
            // requested character.
            KeyManager.Instance.LoadDefault();
            var form = new Form1();
            var label = Field<Label>(form, "labelMain");
            var alpha = Field<RegisterBase>(form, "alphaNumeric");
            var kana = Field<RegisterBase>(form, "kana");
            Call(form, "Form1_Load", form, EventArgs.Empty);
            Assert.Equal("（待機中）", label.Text);

            Call(form, "buttonAlphaNumeric_Click", form, EventArgs.Empty);
            // A lone Shift key-up must not count as a registration; the prompt still asks for the
            // first character.
            KeyUp(form, Keys.ShiftKey | Keys.Shift);
            Assert.Equal("「0」のキーを押してください。", label.Text);
            while (!alpha.Finished)
            {
                // The save button stays disabled until the alphanumeric register has taken every
                // entry.
                Assert.False(Field<Button>(form, "buttonSave").Enabled);
                var c = alpha.Text[0];
                // Each step presses the key for the character the register currently asks for, so
                // the loop ends exactly when Finished turns true.
                KeyUp(form, c == ' ' ? Keys.Space : KeyManager.Instance.GetKey(c).Value);
            }
            Assert.Equal(64, alpha.Size);
            Assert.True(Field<Button>(form, "buttonSave").Enabled);

            Call(form, "buttonKana_Click", form, EventArgs.Empty);
            Assert.Equal("「あ」のキーを押してください。", label.Text);
            while (!kana.Finished)
                KeyUp(form, KeyManager.Instance.GetKey(kana.Text[0]).Value);
            Assert.Equal("（待機中）", label.Text);

            // The saved file is the alphanumeric data followed by the kana data. The checks only
            // look for the expected entries inside that text.
            var text = alpha.GetData() + kana.GetData();
            Assert.StartsWith("000000030", text);
            Assert.Contains(" 00000020", text);
            Assert.Contains("!00010031", text);
            Assert.Contains("・000000BF", text);
            var path = WriteTemp(".key");
            File.WriteAllText(path, text, Encoding.UTF8);
            // Loading must succeed, and every kana the register listed must come back with a key.
            Assert.True(KeyManager.Instance.LoadFile(path));
            Assert.Equal(Keys.Space, KeyManager.Instance.GetKey(' '));
            Assert.All(KeyManager.KanaElements, c => Assert.NotNull(KeyManager.Instance.GetKey(c)));
        }

        [Fact]
        public void RegisterGivesNoDataUntilFinishedAndClearRestarts()
        {
            var kana = new RegisterKana();
            Assert.Equal(KeyManager.KanaElements.Length, kana.Size);
            // One key moves the register to its second kana. GetData stays null, because the
            // register is not finished.
            kana.Regist(Keys.D3);
            Assert.Equal("ぁ", kana.Text);
            Assert.Null(kana.GetData());
            kana.Clear();
            Assert.Equal("あ", kana.Text);
            Assert.Equal(0, kana.Position);
        }
    }
}
