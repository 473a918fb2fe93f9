/*
 * Supplies the alphanumeric list in order: ten digits, the lowercase letters, then the symbols.
 * Only the first character of each entry is saved, so " （空白）" saves a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsFormsApplication1
{
    /* 英数字登録 */
    public class RegisterAlphaNumeric : RegisterBase
    {
        /* 0～9、a～z、および記号を一覧にする */
        protected override void MakeCharactersList()
        {
            Characters = new List<string>();
            Characters.AddRange(Enumerable.Range(0, 10).Select(n => n.ToString()));
            Characters.AddRange(Enumerable.Range(0, 26).Select(n => ((Char)('a' + n)).ToString()));
            // CharactersExt is already filled here, though this runs from the base constructor,
            // because C# runs a derived class's field initializers before the base constructor.
            Characters.AddRange(CharactersExt);
        }

        /* 記号一覧 */
        List<string> CharactersExt = new List<string>()
        {
            /* 空白を含む記号一覧 */
            " （空白）", "-", "!", "\"", "#", "$", "%", "&", "'", "(", ")", "=", "^", "~", "@",
            "[", "]", ";", ":", "+", "*", ",", ".", "<", ">", "/", "?", "・（中黒）"
        };
    }
}
