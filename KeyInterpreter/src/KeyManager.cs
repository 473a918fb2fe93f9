/*
 * Builds and holds one shared table from characters to Windows Forms key codes, loaded either from
 * a UTF-8 text file or from the built-in jis table. Each load parses lines into the scratch
 * TmpDictionary through DictionaryFromText, DictionaryFromTextArray and ItemFromText. Only when
 * every line succeeds is that table swapped into KeyDictionary, so a failed load leaves the
 * previous table in place. GetKey, CheckPattern and the two Supported properties read
 * KeyDictionary, which stays null until a load succeeds, so one of the Load methods must run
 * first. Failures are reported by a false return plus LastErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;

namespace KeyInterpreter
{
	public class KeyManager
	{
		/// <summary>
		/// Active table read by GetKey and CheckPattern; a successful load replaces it as a whole
		/// and it is never edited in place.
		/// </summary>
		private Dictionary<char, Keys> KeyDictionary;
		/// <summary>
		/// Scratch table that each parse recreates; a failed parse can leave it half filled, which
		/// is why it is only promoted to KeyDictionary on success.
		/// </summary>
		private Dictionary<char, Keys> TmpDictionary;

		/// <summary>
		/// Character sets that RomanSupported and KanaSupported test against the loaded table, and
		/// that KanaInput adds to its available characters.
		/// </summary>
		public const string RomanElements = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-,.!?[]・";
		public const string KanaElements = "あぁいぃうぅえぇおぉかきくけこさしすせそたちつってとなにぬねのはひふへほまみむめもやゃゆゅよょらりるれろわをん゛゜ー、。「」";
		public bool RomanSupported { get { return CheckPattern(RomanElements); } }
		/// <summary>
		/// Kana support requires every Roman character as well as every kana character to have a
		/// key, so a table missing one Roman entry reports false here too.
		/// </summary>
		public bool KanaSupported { get { return CheckPattern(RomanElements + KanaElements); } }
		/// <summary>
		/// Not cleared by a later successful load, so it can still hold text from an earlier
		/// failure.
		/// </summary>
		public string LastErrorMessage { get; private set; }

		// 文字 + キーコード(16進8桁)

		string[] jis = new string[] {

			// ascii number
			"000000030","100000031","200000032","300000033","400000034","500000035","600000036","700000037","800000038","900000039",
			// ascii Big
			"a00000041","b00000042","c00000043","d00000044","e00000045","f00000046","g00000047","h00000048","i00000049","j0000004A",
			"k0000004B","l0000004C","m0000004D","n0000004E","o0000004F","p00000050","q00000051","r00000052","s00000053","t00000054",
			"u00000055","v00000056","w00000057","x00000058","y00000059","z0000005A",
			// ascii Small
			"A00010041","B00010042","C00010043","D00010044","E00010045","F00010046","G00010047","H00010048","I00010049","J0001004A",
			"K0001004B","L0001004C","M0001004D","N0001004E","O0001004F","P00010050","Q00010051","R00010052","S00010053","T00010054",
			"U00010055","V00010056","W00010057","X00010058","Y00010059","Z0001005A",

			// 約物(半)
			"-000000BD","!00010031","\"00010032","#00010033","$00010034","%00010035","&00010036","'00010037","(00010038",")00010039",
			"=000100BD","^000000DE","~000100DE","@000000C0","[000000DB","]000000DD",";000000BB",":000000BA","+000100BB","*000100BA",
			",000000BC",".000000BE","<000100BC",">000100BE","/000000BF","?000100BF",
			// 約物(全)
			"・000000BF",

			// かなパターン
			"あ00000033","い00000045","う00000034","え00000035","お00000036",
			"ぁ00010033","ぃ00010045","ぅ00010034","ぇ00010035","ぉ00010036",
			"か00000054","き00000047","く00000048","け000000BA","こ00000042",
			"さ00000058","し00000044","す00000052","せ00000050","そ00000043",
			"た00000051","ち00000041","つ0000005A","っ0001005A","て00000057","と00000053",
			"な00000055","に00000049","ぬ00000031","ね000000BC","の0000004B",
			"は00000046","ひ00000056","ふ00000032","へ000000DE","ほ000000BD",
			"ま0000004A","み0000004E","む000000DD","め000000BF","も0000004D",
			"や00000037","ゆ00000038","よ00000039","ゃ00010037","ゅ00010038","ょ00010039",
			"ら0000004F","り0000004C","る000000BE","れ000000BB","ろ000000E2","わ00000030",
			"を00010030","ん00000059","゛000000C0","゜000000DB","ー000000DC","、000100BC","。000100BE","「000100DB","」000100DD",
		};

		private KeyManager()
		{

		}

		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static KeyManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Created by the static field initializer; the private constructor makes this the only
		/// instance, and it starts with no table loaded.
		/// </summary>
		private static KeyManager _instance = new KeyManager();

		/// <summary>
		/// 入力文字に必要なキーのパターン知りたいな
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public Keys? GetKey(char ch)
		{
			// A character with no entry gives null rather than throwing, but KeyDictionary itself
			// must already be loaded.
			if (KeyDictionary.ContainsKey(ch)) {
				return KeyDictionary[ch];
			}

			return null;
		}

		/// <summary>
		/// その文字列は表現可能?
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool CheckPattern(string s)
		{
			// Every character must have an entry; an empty string gives true.
			return s.All(c => KeyDictionary.ContainsKey(c));
		}

		/// <summary>
		/// データファイルを読んで置き換えるよ
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool LoadFile(string path)
		{
			string source;
			try {
				// Any read failure, such as a missing file, a bad path or denied access, is caught
				// with its full exception text stored, and KeyDictionary is left untouched.
				source = File.ReadAllText(path, UTF8Encoding.UTF8);
			} catch(Exception ex) {
				LastErrorMessage = ex.ToString();
				return false;
			}

			if (!DictionaryFromText(source)) {
				return false;
			}

			// Swapped in only after every line parsed, so a load is all or nothing.
			KeyDictionary = TmpDictionary;
			return true;
		}

		/// <summary>
		/// デフォルトデータを読み込む
		/// </summary>
		/// <returns></returns>
		public bool LoadDefault()
		{
			// The built-in table goes through the same line parser as a file.
			if (!DictionaryFromTextArray(jis)) {
				return false;
			}

			KeyDictionary = TmpDictionary;
			return true;
		}

		/// <summary>
		/// ファイルパスが渡されたら優先してそれ、なければデフォルトで読み込むよ
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool LoadFileOrDefault(string path)
		{
			// Falls back to the built-in table when the path is null or empty, the file does not
			// exist, or loading it fails; in the last case LastErrorMessage keeps the file error
			// even if the default then loads.
			if (!string.IsNullOrEmpty(path) && File.Exists(path) && LoadFile(path)) {
				return true;
			}

			return LoadDefault();
		}

		/// <summary>
		/// 単一データ行
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		bool ItemFromText(string src)
		{
			// The greedy .+ makes the last eight uppercase hex digits the key code, with at least
			// one character before them; e.g. "・000000BF" gives group 1 "・" and group 2
			// "000000BF". Lowercase hex digits do not match.
			Match m = Regex.Match(src, @"(.+)([0-9A-F]{8})");
			if (!m.Success) {
				LastErrorMessage = "ItemFromText : Regex failed : " + src;
				return false;
			}

			try {
				// KeyAdd
				char ch = m.Groups[1].Value[0];
				// Only the first character of group 1 becomes the key, and any further prefix
				// characters are ignored. The parsed base-16 value is cast to Keys without
				// validation.
				int num = Convert.ToInt32(m.Groups[2].Value, 16);

				// Add throws on a repeated character, which the catch turns into a failure of the
				// whole load.
				TmpDictionary.Add(ch, (Keys)num);
			} catch (Exception ex) {
				LastErrorMessage = "ItemFromText : Translation Exception : " + ex.ToString();
				return false;
			}

			return true;
		}

		/// <summary>
		/// テキストを行分けして全部読むよ
		/// </summary>
		/// <param name="lines"></param>
		/// <returns></returns>
		bool DictionaryFromTextArray(string[] lines)
		{
			// A null or empty array fails without touching TmpDictionary or LastErrorMessage.
			if (lines == null || lines.Length < 1) {
				return false;
			}

			TmpDictionary = new Dictionary<char, Keys>();

			int count = 0;
			foreach (string p in lines) {
				// The count is 1-based and includes skipped lines, so it matches the line position
				// in the source.
				++count;

				// Blank lines, such as the one produced by a trailing newline, are skipped.
				if (string.IsNullOrEmpty(p)) {
					continue;
				}

				if (!ItemFromText(p)) {
					if (string.IsNullOrEmpty(LastErrorMessage)) {
						LastErrorMessage = string.Format("DictionaryFromTextArray line {0}/{1} : [{2}]", count, lines.Length, p);

					} else {
						LastErrorMessage = string.Format("DictionaryFromTextArray line {0}/{1}{2}", count, lines.Length, Environment.NewLine) + LastErrorMessage;
					}

					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 文字列からテキストを自動で切り出して作成するよ
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		bool DictionaryFromText(string src)
		{
			// CRLF and lone CR are turned into LF first, so files with any line-ending style split
			// into the same lines.
			string[] lines = src.Replace("\r\n", "\n").Replace('\r', '\n').Split(new char[] { '\n' });

			return DictionaryFromTextArray(lines);
		}
	}
}
