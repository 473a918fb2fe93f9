/*
 * Tests the KeyInterpreter library: roman and kana sentences fed key by key, the reading check,
 * loading and rejecting key files, and the short names of keys. xUnit builds a new instance for
 * each test, so the constructor's LoadDefault undoes any table that an earlier test loaded from a
 * file.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KeyInterpreter;
using Xunit;

// KeyManager.Instance and the static sentences are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class KeyInterpreterTests
    {
        public KeyInterpreterTests()
        {
            KeyManager.Instance.LoadDefault();
        }

        /// <summary>
        /// Types each character's key from the loaded table and returns the last result.
        /// </summary>
        static TypeResult Type(Sentence sentence, string keys)
        {
            // Starting at Continue means an empty key string returns Continue. A character with no
            // key in the table makes Value throw InvalidOperationException.
            var result = TypeResult.Continue;
            foreach (var c in keys)
                result = sentence.Check(KeyManager.Instance.GetKey(c).Value);
            return result;
        }

        /// <summary>
        /// Each row is one accepted spelling: shi or si, a doubled consonant for the small tsu, and
        /// nn or xn for ん.
        /// </summary>
        [Theory]
        [InlineData("しんぶん", "shinbunn")]
        [InlineData("しんぶん", "sinbunn")]
        [InlineData("がっこう", "gakkou")]
        [InlineData("きんえん", "kinnenn")]
        [InlineData("こんや", "konnya")]
        [InlineData("こんや", "koxnya")]
        public void RomanSentenceFinishesWithEverySpelling(string kana, string keys)
        {
            var sentence = Sentence.SentenceRoman.Regist(kana);
            Assert.Equal(TypeResult.FinishAll, Type(sentence, keys));
        }

        /// <summary>
        /// A single n followed by a vowel or y is a miss. The position does not move, so a second n
        /// is then accepted and gives Continue.
        /// </summary>
        [Theory]
        [InlineData("きんえん", "kine")]
        [InlineData("こんや", "kony")]
        public void RomanSingleNBeforeVowelOrYMisses(string kana, string keys)
        {
            var sentence = Sentence.SentenceRoman.Regist(kana);
            Assert.Equal(TypeResult.Miss, Type(sentence, keys));
            Assert.Equal(TypeResult.Continue, Type(sentence, "n"));
        }

        [Fact]
        public void RomanChunkEndsAndTypeNowFollows()
        {
            // Typing "cho" ends the first chunk, ちょ. TypeNow then holds the romaji still needed
            // for the rest, and finishing it reports っと as the last chunk.
            var sentence = Sentence.SentenceRoman.Regist("ちょっと", "ちょっと");
            Assert.Equal(TypeResult.EndChunk, Type(sentence, "cho"));
            Assert.Equal("ちょ", sentence.LastChunkText);
            Assert.Equal("tto", sentence.TypeNow);
            Assert.Equal(TypeResult.FinishAll, Type(sentence, "tto"));
            Assert.Equal("っと", sentence.LastChunkText);
        }

        [Fact]
        public void KanaSentenceTypesVoicedKanaAsBaseThenMark()
        {
            // In kana input, が is typed as か followed by the voiced mark. A wrong kana in between
            // is a miss, and the mark still ends the chunk.
            var sentence = Sentence.SentenceKana.Regist("がっこう");
            Assert.Equal(TypeResult.Continue, Type(sentence, "か"));
            Assert.Equal(TypeResult.Miss, Type(sentence, "こ"));
            Assert.Equal(TypeResult.EndChunk, Type(sentence, "゛"));
            Assert.Equal(TypeResult.FinishAll, Type(sentence, "っこう"));
            // Brackets around a voiced kana are typed as themselves.
            sentence = Sentence.SentenceKana.Regist("「が」");
            Assert.Equal(TypeResult.FinishAll, Type(sentence, "「か゛」"));
        }

        [Fact]
        public void IsValidRubyTakesKanaAndRejectsKanji()
        {
            Assert.True(Sentence.IsValidRuby("きょうはいいてんきです。"));
            Assert.False(Sentence.IsValidRuby("今日"));
        }

        [Fact]
        public void LoadFileReplacesTableAndBadLineKeepsIt()
        {
            // GetTempFileName creates an empty file. The file written here holds two entries only,
            // and 'b' has no key afterwards, so a load replaces the whole table.
            var good = Path.GetTempFileName();
            File.WriteAllText(good, "a00000042\r\n!00010031\r\n");
            Assert.True(KeyManager.Instance.LoadFile(good));
            Assert.Equal(Keys.B, KeyManager.Instance.GetKey('a'));
            Assert.Equal(Keys.Shift | Keys.D1, KeyManager.Instance.GetKey('!'));
            Assert.Null(KeyManager.Instance.GetKey('b'));

            var bad = Path.GetTempFileName();
            File.WriteAllText(bad, "b00000041\nxyz\n");
            Assert.False(KeyManager.Instance.LoadFile(bad));
            Assert.Contains("line 2", KeyManager.Instance.LastErrorMessage);
            Assert.Equal(Keys.B, KeyManager.Instance.GetKey('a'));

            // Two lines for the same character also fail the load, and no entry from this file is
            // added.
            File.WriteAllText(bad, "a00000041\na00000042\n");
            Assert.False(KeyManager.Instance.LoadFile(bad));
            Assert.Null(KeyManager.Instance.GetKey('b'));
        }

        [Fact]
        public void LoadFileOrDefaultFallsBackToBuiltInTable()
        {
            // LoadFileOrDefault returns true for a bad file and for a missing one. It keeps the
            // error text and falls back to the built-in table, where 'a' is Keys.A.
            var bad = Path.GetTempFileName();
            File.WriteAllText(bad, "xyz");
            Assert.True(KeyManager.Instance.LoadFileOrDefault(bad));
            Assert.Contains("xyz", KeyManager.Instance.LastErrorMessage);
            Assert.True(KeyManager.Instance.LoadFileOrDefault(Path.Combine(Path.GetTempPath(), "missing.key")));
            Assert.Equal(Keys.A, KeyManager.Instance.GetKey('a'));
        }

        /// <summary>
        /// Covers one case of each form: a letter, a digit key, the modifier prefixes (Alt before
        /// Control before the key), a function key, a numpad key and an OEM key.
        /// </summary>
        [Fact]
        public void ShortCodeNamesEachKind()
        {
            Assert.Equal("a", Keys.A.ShortCode());
            Assert.Equal("1", Keys.D1.ShortCode());
            Assert.Equal("S1", (Keys.Shift | Keys.D1).ShortCode());
            Assert.Equal("ACz", (Keys.Alt | Keys.Control | Keys.Z).ShortCode());
            Assert.Equal("F5", Keys.F5.ShortCode());
            Assert.Equal("#3", Keys.NumPad3.ShortCode());
            Assert.Equal("BD", Keys.OemMinus.ShortCode());
        }
    }
}
