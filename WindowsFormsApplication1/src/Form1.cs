/*
 * Drives a key-capture window in which one of two registration lists is started by its button, and
 * each key release records one key code. When a list is complete the form returns to waiting. The
 * register field is the shared state; null means waiting, and each handler redraws the window from
 * it. Saving writes the alphanumeric results, plus the kana results if that list is also complete,
 * to one UTF-8 file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /* メインフォーム */
    public partial class Form1 : Form
    {
        /* 修飾キー一覧（Shift、Ctrl）。独立して登録処理しないために登録する */
        HashSet<Keys> modifierKeys =
            new HashSet<Keys>()
            {
                Keys.ShiftKey, Keys.LShiftKey, Keys.RShiftKey,
                Keys.ControlKey, Keys.LControlKey, Keys.RControlKey
            };

        /* 英数字用登録クラス */
        RegisterAlphaNumeric alphaNumeric;
        /* かな用登録クラス */
        RegisterKana kana;
        /* 登録中のクラス */
        RegisterBase register;

        /* デザイナで GUI が作られた後の初期化 */
        public Form1()
        {
            InitializeComponent();
            alphaNumeric = new RegisterAlphaNumeric();
            kana = new RegisterKana();
            // Start out waiting; no keys are recorded until a start button picks a list.
            register = null;
        }

        /* 画面の更新 */
        void UpdateWindow()
        {
            /* 英数中なら、登録する英数の数とかを表示する */
            if (register == alphaNumeric)
            {
                // Position is zero-based, so a fresh list shows 0/64 in the alphanumeric case.
                statusLabel.Text = string.Format("英数記号登録中 {0}/{1}", register.Position, register.Size);
                labelMain.Text = string.Format("「{0}」のキーを押してください。", register.Text);
            }
            /* かな中なら、登録するかなの数とかを表示する */
            else if (register == kana)
            {
                statusLabel.Text = string.Format("かな登録中 {0}/{1}", register.Position, register.Size);
                labelMain.Text = string.Format("「{0}」のキーを押してください。", register.Text);
            }
            /* 待機中は「待機中」 */
            else
            {
                statusLabel.Text = "待機中";
                labelMain.Text = "（待機中）";
            }
            /* 保存ボタンは英数が終了した時点で有効になる（先に英数を登録させる） */
            buttonSave.Enabled = alphaNumeric.Finished;
        }

        /* キーを入力したら */
        void HandleKey(Keys code)
        {
            /* 待機中はスルー */
            if (register == null) return;
            /* 登録する */
            register.Regist(code);
            /* 登録が終わったら、次の入力を待ち受けるために、待機中にする */
            if (register.Finished) register = null;
        }

        /* キーを押して離した時のイベント。どっちのイベントでもいいんだけどなんとなく */
        private void Form1_KeyUp(object sender, KeyEventArgs e)
        {
            /* 修飾キー単独じゃなければ登録する */
            Keys code = e.KeyData & Keys.KeyCode;
            // Only the key part, with modifier bits masked off, is checked, so pressing Shift or
            // Ctrl alone is ignored rather than recorded as a character.
            if (!modifierKeys.Contains(code))
            {
                // The full KeyData, modifiers included, is recorded, so Shift+1 is stored as D1
                // with the Shift bit set.
                HandleKey(e.KeyData);
                // HandleKey has already set register to null on the last key, so register.Text is
                // never read past the end of the list.
                UpdateWindow();
            }
            e.Handled = true;
        }

        /* 「英数文字開始」ボタンを押したら */
        private void buttonAlphaNumeric_Click(object sender, EventArgs e)
        {
            // Clear restarts the list at its first character, so pressing the button again during
            // or after capture starts over.
            alphaNumeric.Clear();
            register = alphaNumeric;
            UpdateWindow();
        }

        /* かな開始 */
        private void buttonKana_Click(object sender, EventArgs e)
        {
            kana.Clear();
            register = kana;
            UpdateWindow();
        }

        /* 起動時に画面を更新 */
        private void Form1_Load(object sender, EventArgs e)
        {
            UpdateWindow();
        }

        /* 保存 */
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
            string code = alphaNumeric.GetData();
            // Kana results are appended only when that list is complete; otherwise the file holds
            // the alphanumeric lines alone.
            if (kana.Finished) code += kana.GetData();
            try
            {
                System.IO.File.WriteAllText(saveFileDialog1.FileName, code, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存できませんでした : " + ex.Message);
            }
        }
    }
}
