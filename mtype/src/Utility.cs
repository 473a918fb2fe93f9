/*
 * Static helpers for a Windows Forms program: paths of the running assembly and its roaming
 * application data folder, a search for the largest font size at which a character grid fits a
 * control, colour blending, a non-negative modulo, seeded shuffling, lenient dictionary reads,
 * reflection dumps, a rough encoding guess, and JSON conversion. Shared state is limited to the
 * cached path strings, the font height ratio read by the font search, and LastFullCharSize, which
 * that search leaves behind. Folder creation and JSON failures become null or default results
 * rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;

namespace mtype
{
    public static class Utility
    {
        /// <summary>
        /// Multiplies the measured line height when fitting rows. The setter silently ignores
        /// values outside 1.0 to 2.0 and keeps the current ratio.
        /// </summary>
        private static float _fontHeightRatio = 1.3f;
        public static float FontHeightRatio
        {
            get { return _fontHeightRatio; }
            private set
            {
                if (value < 1.0f || value > 2.0f) return;
                _fontHeightRatio = value;
            }
        }

        /// <summary>
        /// Reports the normal-state rectangle. A normal form gives its live bounds; a minimized or
        /// maximized form gives RestoreBounds.
        /// </summary>
        public static Rectangle NormalBounds(this Form form)
        {
            return form.WindowState == FormWindowState.Normal
                ? form.Bounds
                : form.RestoreBounds;
        }

        public static float GetFontSize(Control ctrl, string fontName, Padding labelPadding, int column, int row)
        {
            using (var fontFamily = new FontFamily(fontName))
                return GetFontSize(ctrl, fontFamily, labelPadding, column, row);
        }

        /// <summary>
        /// Holds the per-character advance width and single-character height measured at the size
        /// the last search ended on. An early return for an empty area leaves it unchanged.
        /// </summary>
        public static SizeF LastFullCharSize { get; private set; }

        /// <summary>
        /// Finds the largest size, to within about 0.2, at which column characters across and row
        /// lines down fit the client area. The horizontal padding is taken off once and the
        /// vertical padding once per row.
        /// </summary>
        public static float GetFontSize(Control ctrl, FontFamily fontFamily, Padding labelPadding, int column, int row)
        {
            // フォームサイズ - マージン
            var formSize = ctrl.ClientSize;
            var areaWidth = formSize.Width - labelPadding.Horizontal;
            var areaHeight = formSize.Height - row * labelPadding.Vertical;

            // 2キー間隔固定。文字数ｘ・キー数ｙ。
            float fs = 14f;
            float efs = fs;
            float fsMin = 0;
            // fsMin holds the latest size that overflowed and fsMax the latest that fit. While
            // fsMin is still zero, a fitting size simply doubles.
            float fsMax = fs + 1f;
            // No size fits an empty area, such as a minimized form's, so the first size is kept.
            if (areaWidth <= 0 || areaHeight <= 0)
                return fs;
            Graphics gc = ctrl.CreateGraphics();

            // 二分探索で決める
            while (true)
            {
                var font = new Font(fontFamily, fs);
                // 幅は最初のキーを基準にする、
                var sizeFull = gc.MeasureString("国", font);
                // 2番目のキーは変わる文字を確認して、最大値を確認する
                var size = gc.MeasureString("国国", font);
                font.Dispose();
                // それで一文字幅を再計測
                LastFullCharSize = new SizeF(size.Width - sizeFull.Width, sizeFull.Height);
                // 先頭2文字分は全幅で計算する
                var width = sizeFull.Width * 2 + (size.Width - sizeFull.Width) * (column - 2f);
                // 高さ最高基準を合わせる
                var height = sizeFull.Height * row * FontHeightRatio;
                // Tracing from 14: if 14 fits, try 28; if 28 overflows, try (28 + 14) / 2 = 21; if
                // 21 fits, try (21 + 28) / 2 = 24.5. If 14 itself overflows, it halves to 7,
                // because 14 is below the starting fsMax of 15.
                if (width >= areaWidth || height >= areaHeight)
                {
                    // 大きすぎた場合
                    efs = fs > fsMax ? (fs + fsMax) / 2 : fs / 2;
                    fsMin = fs;
                }
                else
                {
                    // 小さすぎた場合
                    efs = fs < fsMin ? (fs + fsMin) / 2 : fs * 2;
                    fsMax = fs;
                    // Only a fitting size can break out of the loop, so the size returned is one
                    // that was measured to fit.
                    if (Math.Abs(fs - efs) < 0.2f)
                    {
                        break;
                    }
                }
                fs = efs;
            }
            // gcを解放
            gc.Dispose();

            // 条件の合う範囲内でフォントサイズの最大値が求められた
            return fs;
        }

        // 間の位置の色を出します
        public static Color InterpolateColor(Color c1, Color c2, double position)
        {
            // c1:c2を position:(1-position) のように混ぜた色を取得します
            int nr = (int)(c1.R * (1 - position) + c2.R * position);
            // Position 0 gives c1 and 1 gives c2. For example, red channels 0 and 200 at 0.25 give
            // 50, with fractions truncated.
            int ng = (int)(c1.G * (1 - position) + c2.G * position);
            int nb = (int)(c1.B * (1 - position) + c2.B * position);
            // Alpha is not blended, so the result is opaque. FromArgb throws if a position outside
            // 0 to 1 drives a channel past 0 to 255.
            return Color.FromArgb(nr, ng, nb);
        }

        // ファイル系のメソッド
        private static string _myFullPath;
        public static string MyFullPath
        {
            get
            {
                // An empty Location counts as unset, so it is fetched again on every read.
                if (string.IsNullOrEmpty(_myFullPath))
                {
                    _myFullPath = Assembly.GetExecutingAssembly().Location;
                }
                return _myFullPath;
            }
        }

        public static string MyName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(MyFullPath);
            }
        }
        public static string MyShortName
        {
            get
            {
                // Keeps the name up to and including its first dot, so "app.tool" gives "app.". A
                // name with no dot, or one starting with a dot, is returned whole.
                var shortName = MyName;
                var index = shortName.IndexOf('.');
                return index <= 0 ? shortName : shortName.Substring(0, index + 1);
            }
        }

        public static string MyFolder
        {
            get
            {
                return Path.GetDirectoryName(MyFullPath);
            }
        }

        /// <summary>
        /// Success to get the folder path, or null if false.
        /// </summary>
        /// <param name="folderPath"></param>
        public static string ForceExists(string folderPath)
        {
            // Null or empty input, or a failed creation, gives null. An existing folder is
            // returned untouched, and CreateDirectory also makes any missing parent folders.
            if (string.IsNullOrEmpty(folderPath)) return null;
            if (Directory.Exists(folderPath)) return folderPath;
            try
            {
                Directory.CreateDirectory(folderPath);
            }
            catch (Exception e)
            {
                DebugLog("Failed to make log dir [{0}] ... Exception {1}", folderPath, e);
                return null;
            }

            return folderPath;
        }

        private static string _appData;
        public static string AppData
        {
            get
            {
                if (string.IsNullOrEmpty(_appData))
                {
                    _appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }
                return _appData;
            }
        }

        public static string AppDataFolder
        {
            get
            {
                // Creation is attempted on every read, and the path is returned whether or not it
                // succeeded.
                var folder = Path.Combine(AppData, MyShortName);
                ForceExists(folder);
                return folder;
            }
        }

        /// <summary>
        /// Mod関数　（負数を考慮した）正数で返す数の関数を返す。
        /// </summary>
        /// <param name="dividend"></param>
        /// <param name="divisor"></param>
        /// <returns></returns>
        public static int ModPlus(int dividend, int divisor)
        {
            // A zero divisor returns the dividend instead of throwing, and a negative divisor acts
            // as its absolute value. For example, (-7, 3) gives -1 + 3 = 2, and (-7, -3) gives 2
            // as well.
            if (divisor == 0) return dividend;

            // abs(divsor)で動作する
            var d = divisor > 0 ? divisor : (-divisor);
            var n = dividend % d;
            if (n < 0) n += d;
            return n;
        }

        /// <summary>
        /// Returns 0 to size-1 in shuffled order, or null when size is not positive. The same seed
        /// repeats the same order.
        /// </summary>
        public static List<int> MakeShuffledList(int size, int? seed = null)
        {
            if (size <= 0) return null;
            if (size == 1) return new List<int> { 0 };
            var r = MakeRandom(seed);
            var list = Enumerable.Range(0, size).ToList();
            for (int i = size - 1; i > 0; i--)
            {
                // Draws from 0..i, so an element may stay at its own index.
                var j = r.Next(i + 1);
                var temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
            return list;
        }

        public static Random MakeRandom(int? seed = null)
        {
            if (seed == null) return new Random();
            return new Random(seed.Value);
        }

        /// <summary>
        /// 辞書 IDictionary<KeyType,ValueType>から、Key を指定して、　該当キーが存在しなかった場合はデフォルト値 を返す。
        /// ValueType を［object］で宣言しておけば、キャストでキャストして変換を試みて、
        /// 例外発生した場合は、　デフォルト値 を返す。
        /// キャストに対応してない変換に関しては　デフォルト値 を返す。
        /// Dictionary の Value を別の型変数として返したいときに有効。
        /// </summary>
        /// <typeparam name="T">取得する値の型</typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="dict">辞書</param>
        /// <param name="key">辞書キー</param>
        /// <param name="def">デフォルト値</param>
        /// <returns></returns>
        public static T GetValue<T, U>(this IDictionary<U, object> dict, U key, T def = default(T))
        {
            if (dict == null) throw new ArgumentNullException("dict");
            if (key == null) throw new ArgumentNullException("key");

            // A missing key returns def. The cast below unboxes or reference-casts rather than
            // converting, so a boxed int read as long throws and also yields def.
            if (!dict.ContainsKey(key)) return def;
            T val = def;
            try
            {
                val = (T)dict[key];
            }
            catch (Exception)
            {
                val = def;
            }
            return val;
        }

        public static decimal GetDecimal<T, U>(this IDictionary<T, U> dict, T key, decimal def)
        {
            if (dict == null) throw new ArgumentNullException("dict");
            if (key == null) throw new ArgumentNullException("key");

            // Unlike GetValue, this converts with Convert.ToDecimal, so other numeric types and
            // numeric strings succeed. A missing key or failed conversion gives def.
            if (!dict.ContainsKey(key)) return def;
            decimal val = def;
            try
            {
                val = Convert.ToDecimal(dict[key]);
            }
            catch (Exception)
            {
                val = def;
            }
            return val;
        }

        /// <summary>
        /// Replaces the characters from start up to but not including end, so ("abcdef", 1, 3, "X")
        /// gives "aXdef". Indexes out of range throw from Substring.
        /// </summary>
        public static string ReplaceSubString(this string source, int start, int end, string replace)
        {
            return source.Substring(0, start) + replace + source.Substring(end);
        }
        /// <summary>
        /// Lists the members of the static type T, not the runtime type. Each member with a
        /// non-null value adds " name:value"; methods and other member kinds read as null and are
        /// left out.
        /// </summary>
        public static string GetAllPublics<T>(this T obj, BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.GetProperty)
        {
            var type = typeof(T);
            var infos = type.GetMembers(flags);
            var builder = new StringBuilder(string.Format("Class [{0}]", type.Name));
            foreach(var info in infos) {
                var value = GetValue(obj, info);
                if (value != null)
                {
                    builder.AppendFormat(" {0}:{1}", info.Name, value.ToString());
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns null for other member kinds, write-only properties, and any read that throws,
        /// including an indexer read without arguments. A null result therefore does not separate a
        /// null value from a failure.
        /// </summary>
        public static object GetValue(object obj, MemberInfo info)
        {
            switch (info.MemberType)
            {
                case MemberTypes.Field:
                    try { return ((FieldInfo)info).GetValue(obj); }
                    catch (Exception)  { }
                    break;

                case MemberTypes.Property:
                    var pInfo = info as PropertyInfo;
                    if (pInfo == null || !pInfo.CanRead) break;

                    try { return pInfo.GetValue(obj, null); }
                    catch (Exception) { }
                    break;
            }
            return null;
        }

        public static string ToSomeString(this object obj, string def = "")
        {
            return obj == null ? def : obj.ToString();
        }

        /// <summary>
        /// Byte order marks are checked first, UTF-16 before UTF-8. After that, at most maxLength
        /// bytes are scanned (all of them when maxLength is 0 or less). A zero byte returns Unicode
        /// at once, and a break in the UTF-8 pattern gives Encoding.Default. Otherwise the result
        /// is UTF-8, including for an empty array or a sequence cut off at the end of the scan.
        /// </summary>
        public static Encoding EasyEncodingDetect(byte[] src, int maxLength = 0)
        {
            // 2byteの時、BOM utf-16BE か UTF-16LE であるかで確定
            if (src.Length >= 2)
            {
                if (src.Take(2).SequenceEqual(BOM_UTF16BE))
                {
                    return Encoding.BigEndianUnicode;
                }

                if (src.Take(2).SequenceEqual(BOM_UTF16LE))
                {
                    return Encoding.Unicode;
                }
            }

            // 3byteの時、BOM UTF-8 であるかで確定
            if (src.Length >= 3)
            {
                if (src.Take(3).SequenceEqual(BOM_UTF8))
                {
                    return Encoding.UTF8;
                }
            }

            // 配列の長さ と 最大値 で　短い方を採用する。
            var len = maxLength <= 0 ? src.Length : Math.Min(maxLength, src.Length);
            var rangeIndex = 0;
            var colIndex = -1;
            bool isUtf8 = true;
            for (int i = 0; i < len; i++)
            {
                var b = src[i];
                // nullを含めばほぼUniocode
                if (b == 0)
                {
                    return Encoding.Unicode;
                }

                if (isUtf8)
                {
                    // At the start of a sequence, the column of the row-0 range that holds the
                    // byte decides the sequence kind. Column 0 is a complete single byte; other
                    // columns go on to the following rows.
                    if (rangeIndex == 0)
                    {
                        colIndex = -1;
                        for (int j = 0; j < 4; j++)
                        {
                            if (UTF8_RANGE[0, j].Min <= src[i] && src[i] <= UTF8_RANGE[0, j].Max)
                            {
                                // 1文字目はどの範囲にあるかで、2バイト、３バイト、４バイトをみる
                                colIndex = j;
                                break;
                            }
                        }
                        if (colIndex < 0)
                        {
                            isUtf8 = false;
                        }
                        else if (colIndex > 0)
                        {
                            rangeIndex = 1;
                        }
                    }
                    else
                    {
                        // Each following byte must fall in the next row's range in the same
                        // column. The sequence ends after row 3, or where the next row's Min is
                        // 0xFF, and scanning returns to a sequence start.
                        if (UTF8_RANGE[rangeIndex, colIndex].Min <= src[i] && src[i] <= UTF8_RANGE[rangeIndex, colIndex].Max)
                        {
                            rangeIndex++;
                            if (rangeIndex == 4 || UTF8_RANGE[rangeIndex, colIndex].Min == 0xFF)
                            {
                                rangeIndex = 0;
                            }
                        }
                        else
                        {
                            isUtf8 = false;
                        }
                    }
                }
            }

            if (!isUtf8)
            {
                return Encoding.Default;
            }

            return Encoding.UTF8;
        }
        // 先頭の３文字によるUTF-8の判定
        public class ByteRange
        {
            public byte Max;
            public byte Min;
        }
        /// <summary>
        /// Rows are byte positions within a sequence and columns are sequence kinds. An entry with
        /// Min 0xFF and Max 0x00 matches no byte and marks where that column stops.
        /// </summary>
        private static ByteRange[,] UTF8_RANGE = new ByteRange[4, 4]{
            { new ByteRange() {Min= 0x00, Max = 0x7F }, new ByteRange() {Min = 0xC2, Max = 0xDF }, new ByteRange() {Min = 0xE0, Max = 0xEF }, new ByteRange() {Min = 0xF0, Max = 0xF4 }},
            { new ByteRange() {Min= 0xFF, Max = 0x00 }, new ByteRange() {Min = 0x80, Max = 0xBF }, new ByteRange() {Min = 0x80, Max = 0xBF }, new ByteRange() {Min = 0x80, Max = 0xBF }},
            { new ByteRange() {Min= 0xFF, Max = 0x00 }, new ByteRange() {Min = 0xFF, Max = 0x00 }, new ByteRange() {Min = 0x80, Max = 0xBF }, new ByteRange() {Min = 0x80, Max = 0xBF }},
            { new ByteRange() {Min= 0xFF, Max = 0x00 }, new ByteRange() {Min = 0xFF, Max = 0x00 }, new ByteRange() {Min = 0xFF, Max = 0x00 }, new ByteRange() {Min = 0x80, Max = 0xBF }},
        };

        private static byte[] BOM_UTF16LE = new byte[] { 0xFF, 0xFE };
        private static byte[] BOM_UTF16BE = new byte[] { 0xFE, 0xFF };
        private static byte[] BOM_UTF8 = new byte[] { 0xEF, 0xBB, 0xBF };

        /// <summary>
        /// オブジェクトからJSON文字列を取得します
        /// </summary>
        /// <typeparam name="T">シリアライズするオブジェクトの型</typeparam>
        /// <param name="data">オブジェクト</param>
        /// <returns>JSON文字列</returns>
        public static string ObjectToJson<T>(T data)
        {
            // Writes with the data contract serializer for T and decodes the bytes as UTF-8. Any
            // failure is logged and gives null.
            string ret = null;
            MemoryStream mStrm = new MemoryStream();
            try
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                json.WriteObject(mStrm, data);
                ret = Encoding.UTF8.GetString(mStrm.ToArray());
            }
            catch(Exception ex)
            {
                Log.Error("ObjectToJson exception : " + ex.ToString());
                ret = null;
            }
            finally
            {
                mStrm.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// JSON文字列からオブジェクトを取得します
        /// </summary>
        /// <typeparam name="T">デシリアライズするオブジェクトの型</typeparam>
        /// <param name="json">JSON文字列</param>
        /// <returns>オブジェクト</returns>
        public static T JsonToObject<T>(string json)
        {
            MemoryStream jsonStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            // A failed read is logged and returns default(T), which for a class cannot be told
            // apart from JSON null.
            T obj = default(T);
            try
            {
                obj = (T)new DataContractJsonSerializer(typeof(T)).ReadObject(jsonStream);
            }
            catch(Exception ex)
            {
                Log.Error("JsonToObject exception : " + ex.ToString());
                obj = default(T);
            }
            finally
            {
                jsonStream.Dispose();
            }
            return obj;
        }

        public static void DebugLog(string format, params object[] objs)
        {
        }
    }
}
