/*
 * String and Keys extension helpers: a clamping substring, a compact key name and a separator
 * join.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace KeyInterpreter {
    public static class Util {

        // index: 0から始まる位置。負数なら末尾から数える。
        public static string SubStringEx(this string source, int index, int length) {

            int l = source.Length;
            if (length <= 0) return "";
            if (index >= l) return "";
            if (index < 0) {
                index += l;
                if (index < 0) index = 0;
            }
            // Clamps instead of throwing: ("abc", 1, 5) gives "bc", and ("abc", -5, 2) starts at 0
            // and gives "ab".
            if (index + length >= l) return source.Substring(index);
            return source.Substring(index, length);
        }

        /// <summary>
        /// Modifiers come first in A, C, S order, then the key: Ctrl+Shift+A gives "CSa", F5 gives
        /// "F5", and keys outside the named ranges give the key code in hex.
        /// </summary>
        public static string ShortCode(this Keys keys) {
            string c = "";
            if ((keys & Keys.Alt) == Keys.Alt) c += "A";
            if ((keys & Keys.Control) == Keys.Control) c += "C";
            if ((keys & Keys.Shift) == Keys.Shift) c += "S";
            var kn = (int)(keys & Keys.KeyCode);
            if ((int)Keys.D0 <= kn && kn <= (int)Keys.D9) c += (char)kn;
            else if ((int)Keys.A <= kn && kn <= (int)Keys.Z) c += (char)('a' + (kn - (int)Keys.A));
            else if ((int)Keys.NumPad0 <= kn && kn <= (int)Keys.NumPad9) c += "#" + (char)('0' + (kn - (int)Keys.NumPad0));
            else if ((int)Keys.F1 <= kn && kn <= (int)Keys.F24) c += "F" + (1 + kn - (int)Keys.F1);
            else if (kn <= 0xff) c += kn.ToString("X2");
            else c += kn.ToString("X4");
            return c;
        }

        /// <summary>
        /// The separator goes only between items, an empty source gives "", and a null item throws
        /// on ToString.
        /// </summary>
        public static string JoinString<T> (this IEnumerable<T> source, string separator = "") {
            var joiner = "";
            var sb = new StringBuilder();
            foreach (var s in source) {
                sb.AppendFormat("{0}{1}", joiner, s.ToString());
                joiner = separator;
            }
            return sb.ToString();
        }

    }
}
