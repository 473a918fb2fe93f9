/*
 * Holds the state shared by both lists. Position walks through Characters, and each Regist call
 * appends one key code to Codes. The list is finished once Position reaches its length, and only
 * then does GetData produce output.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /* キー登録処理の基底クラス */
    public abstract class RegisterBase
    {
        /* （子クラスで準備）登録する文字の一覧 */
        protected List<string> Characters;
        /* 登録した文字の一覧 */
        protected List<Keys> Codes;

        /* （子クラスで実装）文字一覧の準備 */
        protected abstract void MakeCharactersList();

        /* 現在登録中の文字 */
        public int Position { get; private set; }
        public int Size { get { return Characters.Count; } }
        /* 現在の文字 */
        public string Text { get { return Characters[Position]; } }
        /* 終了したかどうか */
        public bool Finished { get { return Position >= Characters.Count; } }

        /* リセット */
        public void Clear()
        {
            Position = 0;
            Codes = new List<Keys>();
        }

        /* キーを登録 */
        public void Regist(Keys code)
        {
            if (Finished) return;
            Codes.Add(code);
            ++Position;
        }

        /* 登録結果をファイルに保存する書式に変換 */
        public string GetData()
        {
            if (!Finished) return null;
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < Characters.Count; ++i)
                builder.AppendLine(Characters[i][0] + ((int)Codes[i]).ToString("X8"));
            return builder.ToString();
        }

        public RegisterBase ()
        {
            // The list must exist before Clear, since Size, Text and Finished read it.
            MakeCharactersList();
            Clear();
        }
    }
}
