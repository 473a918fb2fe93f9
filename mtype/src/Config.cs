using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace mtype
{
    /// <summary>
    /// Settings and records, kept as JSON in the application data folder. The serializer runs no
    /// constructor, so the defaults are set before each read and a value the file lacks keeps its
    /// default.
    /// </summary>
    [DataContract]
    public class Config
    {
        private const string FILE_NAME = "config.json";

        public static string FilePath
        {
            get { return Path.Combine(Utility.AppDataFolder, FILE_NAME); }
        }

        private static Config _d;
        public static Config D
        {
            get
            {
                if (_d == null)
                    _d = Load();
                return _d;
            }
        }

        public Color BackColor { get; set; }
        public Color TextColor { get; set; }
        public Color SelectColor { get; set; }

        [DataMember(Name = "BackColor")]
        private int BackArgb { get { return BackColor.ToArgb(); } set { BackColor = Color.FromArgb(value); } }
        [DataMember(Name = "TextColor")]
        private int TextArgb { get { return TextColor.ToArgb(); } set { TextColor = Color.FromArgb(value); } }
        [DataMember(Name = "SelectColor")]
        private int SelectArgb { get { return SelectColor.ToArgb(); } set { SelectColor = Color.FromArgb(value); } }

        [DataMember]
        public string UIFont { get; set; }
        [DataMember]
        public string TypeFont { get; set; }
        /// <summary>
        /// A .key file saved by mtype-KeyConfig; empty means the built-in table.
        /// </summary>
        [DataMember]
        public string KeyFile { get; set; }
        /// <summary>
        /// Width 0 means no saved bounds.
        /// </summary>
        [DataMember]
        public PocoRectangle Bounds { get; set; }

        [DataMember]
        private int _hiScoreChar;
        [DataMember]
        private int _hiScoreMiss;
        [DataMember]
        private int _inputHiScoreChar;

        public Config()
        {
            SetDefaults(new StreamingContext());
        }

        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            BackColor = Color.Black;
            TextColor = Color.White;
            SelectColor = Color.FromArgb(0, 64, 128);
            UIFont = "メイリオ";
            TypeFont = "MS Gothic";
            KeyFile = "";
        }

        public int GetCurrentHiScoreChar()
        {
            return _hiScoreChar;
        }

        /// <summary>
        /// A count above the record replaces it, with its misses, and is saved at once.
        /// </summary>
        public bool AddScore(int charCount, int missCount)
        {
            if (charCount <= _hiScoreChar)
                return false;
            _hiScoreChar = charCount;
            _hiScoreMiss = missCount;
            Save();
            return true;
        }

        public int GetCurrentInputHiScoreChar()
        {
            return _inputHiScoreChar;
        }

        public bool AddInputScore(int total)
        {
            if (total <= _inputHiScoreChar)
                return false;
            _inputHiScoreChar = total;
            Save();
            return true;
        }

        /// <summary>
        /// A missing or broken file gives the defaults.
        /// </summary>
        public static Config Load()
        {
            Config config = null;
            try
            {
                if (File.Exists(FilePath))
                    config = Utility.JsonToObject<Config>(File.ReadAllText(FilePath, Encoding.UTF8));
            }
            catch (Exception e)
            {
                Log.Error("Config.Load exception : " + e.ToString());
            }
            return config ?? new Config();
        }

        public void Save()
        {
            var json = Utility.ObjectToJson(this);
            if (json == null)
                return;
            try
            {
                File.WriteAllText(FilePath, json, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Log.Error("Config.Save exception : " + e.ToString());
            }
        }
    }
}
