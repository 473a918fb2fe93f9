/*
 * Tracks progress through one spelling. Check compares a key with the character at Index without
 * moving, and Proceed moves Index on, so callers call Proceed after each matching Check.
 */
using System;
using System.Windows.Forms;

namespace KeyInterpreter {
    public class TypePattern {

        public string Pattern { get; private set;}
        public int Index { get; private set; }

        public TypePattern() {
            Init();
        }

        public TypePattern (string pattern) {
            Init();
            Pattern = pattern;
        }

        public void SetPattern (string pattern) {
            Pattern = pattern;
        }

        /// <summary>
        /// For "ka", K at Index 0 gives Continue; after Proceed, A gives EndChunk because it is the
        /// last character.
        /// </summary>
        public TypeResult Check (Keys key) {
            if (Index >= Pattern.Length) return TypeResult.EndChunk;
            var code = KeyManager.Instance.GetKey(Pattern[Index]);
            if (key != code) return TypeResult.Miss;
            if (Index + 1 >= Pattern.Length) return TypeResult.EndChunk;
            return TypeResult.Continue;
        }

        public TypeResult Proceed () {
            if (Index >= Pattern.Length) return TypeResult.EndChunk;
            Index++;
            if (Index >= Pattern.Length) return TypeResult.EndChunk;
            return TypeResult.Continue;
        }

        public override string ToString() {
            return String.Format("TypePattern : {0} ({1})", Pattern, Index);
        }

        void Init () {
            Pattern = "";
            Index = 0;
        }
    }
}
