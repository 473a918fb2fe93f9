/*
 * Turns a kana string into typing chunks for romaji input, each chunk carrying the romaji
 * spellings accepted for it. The constructor builds a kana-to-spellings table from patternSource,
 * then extends every two-kana entry with spellings that type its two kana separately. Dissolve
 * walks the string from left to right. At each position MakeChunk takes the longest table key, or
 * joins a leading っ or ん to the unit after it, using the extra spellings that GetLtuCandidates and
 * GetNnCandidates produce. Every lookup reads the table, so it must be built before any chunking.
 */
using System.Collections.Generic;
using System.Linq;

namespace KeyInterpreter {

    public class RomanInput : TypeStyle {

        /// <summary>
        /// Maps a kana key of one or two characters to its accepted romaji spellings, kept in table
        /// order.
        /// </summary>
        Dictionary<string, List<string>> patterns;

        public List<Chunk> Dissolve (string source) {
            var ix = 0;
            var len = source.Length;
            var result = new List<Chunk>();
            while (ix < len) {
                var chunk = MakeChunk(source, ix, len);
                result.Add(chunk);
                // MakeChunk always consumes at least one character, so the loop always moves
                // forward; for "かった" it builds chunks from "か" and then "った".
                ix += chunk.Text.Length;
            }
            return result;
        }

        public Chunk MakeChunk (string source, int ix, int len) {
            // The ix < len - 1 test sends a final っ through the ordinary lookup, so it gets only
            // its own spellings such as ltu. An inner っ joins the next unit instead, so "た"
            // becomes "った".
            if (source[ix] == 'っ' && ix < len - 1) {
                var rest = GetMaximumString(source, ix + 1);
                return new Chunk("っ" + rest, GetLtuCandidates(rest).ToList());
            }
            // Likewise, a final ん accepts only nn or xn. An inner ん is merged with the following
            // unit, so a single n can be offered in front of it.
            if (source[ix] == 'ん' && ix < len - 1) {
                var rest = GetMaximumString(source, ix + 1);
                return new Chunk("ん" + rest, GetNnCandidates(rest).ToList());
            }
            var ch = GetMaximumString(source, ix);
            List<TypePattern> candidates;
            // A character missing from the table, such as a kanji, gets one candidate that is the
            // character itself.
            if (!patterns.ContainsKey(ch)) {
                candidates = new List<TypePattern>();
                candidates.Add(new TypePattern(ch));
            }
            else {
                candidates = patterns[ch].Select(p => new TypePattern(p)).ToList();
            }
            return new Chunk(ch, candidates);
        }

        /// <summary>
        /// Each entry is a kana key followed by its romaji spellings, all separated by single
        /// spaces; candidates keep this order, with extended spellings after them.
        /// </summary>
        List<string> patternSource = new List<string>() {
            "あ a", "い i yi", "う u wu whu", "え e", "お o",
            "ぁ la xa", "ぃ li xi lyi xyi", "ぅ lu xu", "ぇ le xe lye xye", "ぉ lo xo",
            "いぇ ye", "うぁ wha", "うぃ wi whi", "うぇ we whe", "うぉ who",
            "か ka ca", "き ki", "く ku cu qu", "け ke", "こ ko co",
            "が ga", "ぎ gi", "ぐ gu", "げ ge", "ご go",
            "きぃ kyi", "きぇ kye", "きゃ kya", "きゅ kyu", "きょ kyo",
            "ぎぃ gyi", "ぎぇ gye", "ぎゃ gya", "ぎゅ gyu", "ぎょ gyo",
            "くぁ qa kwa qwa", "くぃ qi qwi qyi", "くぅ qwu", "くぇ qe qwe qye", "くぉ qo qwo",
            "くゃ qya", "くゅ qyu", "くょ qyo",
            "ぐぁ gwa", "ぐぃ gwi", "ぐぅ gwu", "ぐぇ gwe", "ぐぉ gwo",
            "さ sa", "し si ci shi", "す su", "せ se ce", "そ so",
            "ざ za", "じ zi ji", "ず zu", "ぜ ze", "ぞ zo",
            "しぃ syi", "しぇ sye she", "しゃ sha sya", "しゅ shu syu", "しょ sho syo",
            "じぃ jyi zyi", "じぇ je jye zye", "じゃ ja jya zya", "じゅ ju jyu zyu", "じょ jo jyo zyo",
            "すぁ swa", "すぃ swi", "すぅ swu", "すぇ swe", "すぉ swo",
            "た ta", "ち ti chi", "つ tu tsu", "て te", "と to",
            "っ ltu xtu ltsu xtsu",
            "だ da", "ぢ di", "づ du", "で de", "ど do",
            "ちぃ cyi tyi", "ちぇ che cye tye", "ちゃ cha cya tya", "ちゅ chu cyu tyu", "ちょ cho cyo tyo",
            "ぢぃ dyi", "ぢぇ dye", "ぢゃ dya", "ぢゅ dyu", "ぢょ dyo",
            "つぁ tsa", "つぃ tsi", "つぇ tse", "つぉ tso",
            "てぃ thi", "てぇ the", "てゃ tha", "てゅ thu", "てょ tho",
            "でぃ dhi", "でぇ dhe", "でゃ dha", "でゅ dhu", "でょ dho",
            "とぁ twa", "とぃ twi", "とぅ twu", "とぇ twe", "とぉ two",
            "どぁ dwa", "どぃ dwi", "どぅ dwu", "どぇ dwe", "どぉ dwo",
            "な na", "に ni", "ぬ nu", "ね ne", "の no",
            "にぃ nyi", "にぇ nye", "にゃ nya", "にゅ nyu", "にょ nyo",
            "は ha", "ひ hi", "ふ fu hu", "へ he", "ほ ho",
            "ば ba", "び bi", "ぶ bu", "べ be", "ぼ bo",
            "ぱ pa", "ぴ pi", "ぷ pu", "ぺ pe", "ぽ po",
            "ひぃ hyi", "ひぇ hye", "ひゃ hya", "ひゅ hyu", "ひょ hyo",
            "びぃ byi", "びぇ bye", "びゃ bya", "びゅ byu", "びょ byo",
            "ぴぃ pyi", "ぴぇ pye", "ぴゃ pya", "ぴゅ pyu", "ぴょ pyo",
            "ふぁ fa fwa", "ふぃ fi fwi fyi", "ふぅ fwu", "ふぇ fe fwe fye", "ふぉ fo fwo",
            "ふゃ fya", "ふゅ fyu", "ふょ fyo",
            "ま ma", "み mi", "む mu", "め me", "も mo",
            "みぃ myi", "みぇ mye", "みゃ mya", "みゅ myu", "みょ myo",
            "や ya", "ゆ yu", "よ yo",
            "ゃ lya xya", "ゅ lyu xyu", "ょ lyo xyo",
            "ら ra", "り ri", "る ru", "れ re", "ろ ro",
            "りぃ ryi", "りぇ rye", "りゃ rya", "りゅ ryu", "りょ ryo",
            "わ wa", "を wo",
            "ん nn xn",
            "ゎ lwa xwa",
            "ヴぁ va", "ヴぃ vi vyi", "ヴ vu", "ヴぇ ve vye", "ヴぉ vo",
            "ヴゃ vya", "ヴゅ vyu", "ヴょ vyo",
            "ー -", "！ !", "” \"", "＃ #", "＄ $",
            "％ %", "＆ &", "’ '", "（ (", "） )",
            "＝ =", "＾ ^", "～ ~", "＠ @", "「 [",
            "」 ]", "； ;", "： :", "＋ +", "＊ *",
            "、 ,", "。 .", "＜ <", "＞ >", "／ /",
            "？ ?"
        };

        void MakePatterns () {

            patterns = new Dictionary<string, List<string>>();
            foreach (var p in patternSource) {
                var s = p.Split(' ');
                patterns[s[0]] = new List<string>();
                for(int n=1; n<s.Length; n++) patterns[s[0]].Add(s[n]);
            }
        }

        public RomanInput() {
            MakePatterns();
            ExtendPatterns();
        }

        /// <summary>
        /// Must run after MakePatterns. It appends every pairing of the first kana's spellings with
        /// the second's, so "きゃ" gains "kilya" and "kixya" after "kya". The lookup throws
        /// KeyNotFoundException if either kana has no entry of its own.
        /// </summary>
        void ExtendPatterns () {
            var ps = patterns.Keys.Where(k=> k.Length == 2).ToList();
            foreach (var key in ps) {
                // 子音と母音の組み合わせ
                var ex = from p0 in patterns[key[0].ToString()]
                         from p1 in patterns[key[1].ToString()]
                         select p0 + p1;
                patterns[key].AddRange(ex);
            }
        }

        /// <summary>
        /// Static, so the set is filled once and shared by every RomanInput. It holds
        /// KeyManager.RomanElements plus every character that appears in a table key.
        /// </summary>
        static HashSet<char> _availableChars;

        public IEnumerable<char> EnumerateAvailableChars () {
            if (_availableChars == null || _availableChars.Count == 0) FillAvailableChars();
            if (_availableChars == null || _availableChars.Count == 0) yield break;
            foreach (var c in _availableChars) yield return c;
        }

        void FillAvailableChars () {
            if (_availableChars != null && _availableChars.Count > 0) return;
            _availableChars = new HashSet<char>();
            foreach (var c in KeyManager.RomanElements) _availableChars.Add(c);
            foreach (var ch in patterns.Keys) {
                foreach (var c in ch) _availableChars.Add(c);
            }
        }

        /// <summary>
        /// Prefers a two-character table key at index, otherwise takes one character; for "しゃし" at
        /// 0 this gives "しゃ". SubStringEx clamps at the end of the string, so at the last index
        /// both calls return that last character.
        /// </summary>
        string GetMaximumString (string target, int index) {
            var s2 = target.SubStringEx(index, 2);
            if (patterns.ContainsKey(s2)) return s2;
            return target.SubStringEx(index, 1);
        }

        /// <summary>
        /// Spellings that start with one of these letters also get a form with that letter doubled;
        /// vowels and n are absent, so "っな" gets no "nna".
        /// </summary>
        const string ltuSpecialChars = "bcdfghjklmpqrstvwxyz";

        /// <summary>
        /// Yields the doubled-letter forms first, then each explicit っ spelling put in front of
        /// each spelling of the rest: "た" gives "tta", then "ltuta", "xtuta", "ltsuta", "xtsuta".
        /// Text missing from the table gets only the explicit prefixes.
        /// </summary>
        IEnumerable<TypePattern> GetLtuCandidates (string targetWithoutLtu) {
            if (patterns.ContainsKey(targetWithoutLtu)) {
                var ex = from p in patterns[targetWithoutLtu]
                     where ltuSpecialChars.Contains(p[0])
                     select p;
                foreach (var p in ex) {
                    yield return new TypePattern(p[0] + p);
                }
                foreach (var target in patterns[targetWithoutLtu]) {
                    foreach (var lp in patterns["っ"]) yield return new TypePattern(lp + target);
                }
            } else {
                foreach (var lp in patterns["っ"]) yield return new TypePattern(lp + targetWithoutLtu);
            }
        }

        /// <summary>
        /// Spellings that start with a vowel, n or y get no single-n form, so "んな" must be typed as
        /// "nnna" or "xnna".
        /// </summary>
        const string NnSpecialChars = "aeinouy";

        /// <summary>
        /// For "か" this yields "nka", "nca", then "nnka", "xnka", "nnca", "xnca". Text missing from
        /// the table is always one character here, so the string Contains test acts as a character
        /// test.
        /// </summary>
        IEnumerable<TypePattern> GetNnCandidates(string targetWithoutNn) {
            if (patterns.ContainsKey(targetWithoutNn)) {
                var ex = from p in patterns[targetWithoutNn]
                         where !NnSpecialChars.Contains(p[0])
                         select p;
                foreach (var p in ex) {
                    yield return new TypePattern("n" + p);
                }
                foreach (var target in patterns[targetWithoutNn]) {
                    foreach (var lp in patterns["ん"]) yield return new TypePattern(lp + target);
                }
            } else {
                if (!NnSpecialChars.Contains(targetWithoutNn)) {
                    yield return new TypePattern("n" + targetWithoutNn);
                }
                foreach (var lp in patterns["ん"]) yield return new TypePattern(lp + targetWithoutNn);
            }
        }
    }
}
