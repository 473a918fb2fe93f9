/*
 * Turns source text into typing units and tracks key presses against them. KanaInput.Dissolve
 * makes one Chunk per character, each holding a single TypePattern built from the character itself
 * or from its kanaDict expansion. A caller then feeds each key to Chunk.Check, which drops
 * candidates that miss and answers Miss, Continue or EndChunk. KanaInput also lists the characters
 * it accepts, built once into a static set shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows.Forms;


////////////////////
namespace KeyInterpreter
{
	/// <summary>
	/// チャンク。一つの単語、文字をタイプするのに必要なキーパターン候補を一まとめにして管理するのに使う。
	/// パターンを文字数分生成して、それらの終了状態を監視する。
	/// </summary>
	public class Chunk
	{
		public string Text { get; private set; }
		/// <summary>
		/// Empty when there are no candidates; otherwise the first surviving candidate's full
		/// pattern, which can change as candidates are removed.
		/// </summary>
		public string TypeExample { get { return (Candidates == null || Candidates.Count < 1) ? "" : Candidates[0].Pattern; } }
		/// <summary>
		/// Remaining part of the first candidate's pattern from TypeIndex on, taken through
		/// Util.SubStringEx; empty once the chunk has finished.
		/// </summary>
		public string TypeExampleNow { get { return (Candidates == null || Candidates.Count < 1 || FinishedIndex.HasValue) ? "" : Util.SubStringEx(Candidates[0].Pattern, TypeIndex, 999); } }
		public List<TypePattern> Candidates { get; private set; }
		public int TypeIndex { get; private set; }
		/// <summary>
		/// Index into Candidates, counted after removals, of the candidate that completed; null
		/// while typing continues.
		/// </summary>
		public int? FinishedIndex { get; private set; }

		/// <summary>
		/// インスタンスを生成。普通は件数指定で使います
		/// </summary>
		/// <param name="text">表示に使用してね TypeStyle 用</param>
		/// <param name="cans">予め到達候補となるパターンインスタンスを作成しておく</param>
		public Chunk(string text, List<TypePattern> cans)
		{
			Text = text;
			// Copied so that RemoveAll in Check shrinks only this chunk's list and not the
			// caller's; the TypePattern objects themselves are shared.
			Candidates = new List<TypePattern>(cans);
			TypeIndex = 0;
			FinishedIndex = null;
		}

		/// <summary>
		/// タイプ。いずれかのパターンが完遂したら EndChunk、
		/// 全パターンが失敗したら Miss、それ以外は Continue を返す
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		public TypeResult Check(Keys code)
		{
			// もう成功してるならそのまま通す
			if (FinishedIndex.HasValue) {
				// Keys arriving after completion are accepted without touching the candidates.
				return TypeResult.EndChunk;
			}

			// 全員なんか失敗してたら終了できない
			if (Candidates.All(tp => tp.Check(code) == TypeResult.Miss)) {
				// A miss keeps every candidate and TypeIndex as they were, so the same position
				// can be retried. With no candidates All is true, so the result is always Miss.
				return TypeResult.Miss;
			}

			// 失敗したパターンを消して、進める
			Candidates.RemoveAll(tp => tp.Check(code) == TypeResult.Miss);

			TypeIndex++;
			// Check runs again on each candidate in RemoveAll, so it must give the same answer for
			// the same key. FindIndex calls Proceed in order and stops at the first candidate
			// reporting EndChunk, so candidates after it are not advanced.
			int finished = Candidates.FindIndex(tp => tp.Proceed() == TypeResult.EndChunk);

			if (finished < 0) {
				// No candidate finished, and TypeIndex has already moved forward by one.
				return TypeResult.Continue;
			}

			FinishedIndex = finished;
			return TypeResult.EndChunk;
		}

		public override string ToString()
		{
			StringBuilder ret = new StringBuilder("Chunk / Text : " + Text + " Candidates");
			foreach (TypePattern p in Candidates) {
				ret.Append(" " + p.Pattern);
			}
			return ret.ToString();
		}
	}

	////////////////////
	// かな入力
	public class KanaInput : TypeStyle
	{
		/// <summary>
		/// ディクショナリ
		/// </summary>
		Dictionary<string, string> kanaDict = new Dictionary<string, string>
		{
			{"が","か゛"},
			{"ぎ","き゛"},
			{"ぐ","く゛"},
			{"げ","け゛"},
			{"ご","こ゛"},
			{"ざ","さ゛"},
			{"じ","し゛"},
			{"ず","す゛"},
			{"ぜ","せ゛"},
			{"ぞ","そ゛"},
			{"だ","た゛"},
			{"ぢ","ち゛"},
			{"づ","つ゛"},
			{"で","て゛"},
			{"ど","と゛"},
			{"ば","は゛"},
			{"び","ひ゛"},
			{"ぶ","ふ゛"},
			{"べ","へ゛"},
			{"ぼ","ほ゛"},
			{"ぱ","は゜"},
			{"ぴ","ひ゜"},
			{"ぷ","ふ゜"},
			{"ぺ","へ゜"},
			{"ぽ","ほ゜"},
			{"ヴ","う゛"},

			// 小文字
			{"ゎ","わ"}, // わ : 書体として分かれていれば、小書きを独立させます
			
			// 記号
			{"！", "!"},
			{"”", "\""},
			{"＃", "#"},
			{"＄", "$"},
			{"％", "%"},
			{"＆", "&"},
			{"’", "'"},
			{"（", "("},
			{"）", ")"},
			{"＝", "="},
			{"＾", "^"},
			{"～", "~"},
			{"＠", "@"},
			{"「", "「"},
			{"」", "」"},
			{"；", ";"},
			{"：", ":"},
			{"＋", "+"},
			{"＊", "*"},
			{"＜", "<"},
			{"＞", ">"},
			{"／", "/"},
			{"？", "?"},
		};

		/// <summary>
		/// Static, so it is built once from the kanaDict of whichever instance enumerates first and
		/// is then shared.
		/// </summary>
		static HashSet<char> _availableChars = null;

		/// <summary>
		/// 文章を分解する
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public List<Chunk> Dissolve(string source)
		{
			List<Chunk> chunks = new List<Chunk>();

			// Walks UTF-16 code units, one chunk each; an empty source yields an empty list.
			foreach (char ch in source) {
				string s = ch.ToString();

				// Voiced and semi-voiced kana become base kana plus a mark, e.g. "が" is typed as
				// "か" then "゛"; full-width symbols map to their half-width key, but 「 and 」 keep
				// their own shifted kana keys.
				if (kanaDict.ContainsKey(s)) {
					TypePattern pat = new TypePattern(kanaDict[s]);
					chunks.Add(new Chunk(s, new List<TypePattern>() { pat }));

				} else {
					// Characters outside kanaDict are used as their own pattern, whether or not
					// the key table can type them.
					TypePattern pat = new TypePattern(s);
					chunks.Add(new Chunk(s, new List<TypePattern>() { pat }));
				}
			}

			return chunks;
		}

		/// <summary>
		/// 利用可能文字を含む文字を列挙する
		/// 呼ぶ場合は利用不可のものを排除する方なので, 無駄に大きなセットを作らないように注意する
		/// </summary>
		/// <returns></returns>
		public IEnumerable<char> EnumerateAvailableChars()
		{
			// Being an iterator, this body runs only when enumeration starts, so the set is filled
			// lazily on first use.
			if (_availableChars == null || _availableChars.Count == 0) {
				FillAvailableChars();
			}

			// FillAvailableChars が失敗していたらおわり
			if (_availableChars == null || _availableChars.Count == 0) {
				yield break;
			}

			foreach (char p in _availableChars) {
				yield return p;
			}
		}

		/// <summary>
		/// Kana入力の場合は直接入力と、左辺にくる文字が使用可能か？
		/// </summary>
		private void FillAvailableChars()
		{
			if (_availableChars != null && _availableChars.Count > 0) {
				return;
			}

			// The HashSet drops duplicates such as 「 and 」, which appear both as kanaDict keys and
			// in KanaElements.
			_availableChars = new HashSet<char>();

			// 半角文字群
			foreach (char ch in KeyManager.RomanElements) {
				_availableChars.Add(ch);
			}

			// 全角文字群
			foreach (char ch in KeyManager.KanaElements) {
				_availableChars.Add(ch);
			}

			// 変換パターンの左辺値を加える
			foreach (string from in kanaDict.Keys) {
				foreach (char ch in from) {
					_availableChars.Add(ch);
				}
			}
		}

		public KanaInput()
		{
		}
	}
}
