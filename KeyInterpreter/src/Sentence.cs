/*
 * Holds one target sentence for typing, split into chunks by a TypeStyle, and tracks which chunk
 * the next key goes to. Regist must come before Check, which passes each key to the current chunk
 * and advances when that chunk ends. A static, lazily built set of the characters that both
 * RomanInput and KanaInput accept backs IsValidRuby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace KeyInterpreter {
    public class Sentence {
        public readonly TypeStyle Style;
        /// <summary>
        /// True only when every character is in the shared set; an empty string passes.
        /// </summary>
        public static bool IsValidRuby (string ruby) {
            foreach (var c in ruby) {
                if (!AvailableCharsHash.Contains(c)) return false;
            }
            return true;
        }

        static string _availableChars = null;
        static HashSet<char> _availableCharsHash;
        public static string AvailableChars {
            get {
                MakeAvailableChars();
                return _availableChars;
            }
        }
        static HashSet<char> AvailableCharsHash {
            get {
                MakeAvailableChars();
                return _availableCharsHash;
            }
        }

        /// <summary>
        /// Builds the sorted characters common to both styles. If that set is empty,
        /// _availableChars stays empty and is rebuilt on every access.
        /// </summary>
        static void MakeAvailableChars() {
            if (string.IsNullOrEmpty(_availableChars)) {
                var roman = new RomanInput();
                var kana = new KanaInput();
                var common = roman.EnumerateAvailableChars().Intersect(kana.EnumerateAvailableChars()).OrderBy(c=>c);
                _availableChars = new string(common.ToArray());
                _availableCharsHash = new HashSet<char>();
                foreach(var c in common) _availableCharsHash.Add(c);
            }
        }

        public string Keyword { get; private set; }
        public string Text { get; private set; }
        public string TypeNow => Chunks == null || Chunks.Count < 1 ? "" :
            Chunks.Select(ch=>ch.TypeExampleNow).JoinString("");
        public int Position { get; private set; }
        public string LastChunkText { get; private set; }

        public bool Finished {
            get {
                if (Chunks == null) return true;
                return Position >= Chunks.Count;
            }
        }

        public Sentence(TypeStyle s) {
            Style = s;
        }

        /// <summary>
        /// s is the text that gets dissolved into chunks; t is only the displayed text and defaults
        /// to s. Returns this so calls can be chained.
        /// </summary>
        public Sentence Regist (string s, string t = null) {
            Keyword = s;
            Text = string.IsNullOrEmpty(t) ? s : t;
            Chunks = Style.Dissolve(s);
            Position = 0;
            return this;
        }

        /// <summary>
        /// Leaves Chunks and Text as they were, so Finished stays false while chunks remain.
        /// </summary>
        public void Clear() {
            Keyword = "";
            Position = 0;
        }

        /// <summary>
        /// After the last chunk, every key returns FinishAll. Completing the final chunk turns
        /// EndChunk into FinishAll.
        /// </summary>
        public TypeResult Check (Keys code) {
            if (Finished) return TypeResult.FinishAll;
            var result = Chunks[Position].Check(code);
            if(result == TypeResult.EndChunk) {
                LastChunkText = Chunks[Position].Text;
                Position++;
                if (Finished) result = TypeResult.FinishAll;
            }
            return result;
        }

        List<Chunk> Chunks;
        public static Sentence SentenceRoman = new Sentence(new RomanInput());
        public static Sentence SentenceKana = new Sentence(new KanaInput());
    }
}
