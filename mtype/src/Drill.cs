using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using KeyInterpreter;

namespace mtype
{
    /// <summary>
    /// One typing drill file (.dat). The first line is the title; each later line is an item, the
    /// shown text and its kana reading split by a tab, or a text typed as shown. Empty lines and
    /// lines that start with // are skipped.
    /// </summary>
    public class Drill
    {
        public class Item
        {
            public string Text { get; private set; }
            public string Ruby { get; private set; }
            public Item(string text, string ruby)
            {
                Text = text;
                Ruby = ruby;
            }
        }

        private const string COMMENT_HEADER = "//";

        private string _path;
        private List<Item> _items = new List<Item>();
        private List<int> _order;
        private int _count;

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // As InputTargets.Path: a null, empty or missing path is ignored.
                if (string.IsNullOrEmpty(value))
                    return;
                if (!File.Exists(value))
                    return;
                _path = value;
                var lines = ReadLines();
                // An empty first line gives the file name without its extension as the title.
                Title = lines == null ? null
                    : string.IsNullOrEmpty(lines.FirstOrDefault()) ? System.IO.Path.GetFileNameWithoutExtension(value)
                    : lines[0];
            }
        }
        public string Title { get; private set; }

        /// <summary>
        /// The Text of the item that the next GetNewItem returns.
        /// </summary>
        public string NextText
        {
            get
            {
                return _items[_order[Utility.ModPlus(_count, _order.Count)]].Text;
            }
        }

        public Drill(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Loads the items and starts a new order; throws when the file holds no usable item.
        /// </summary>
        public void Reset()
        {
            _items.Clear();
            var lines = ReadLines() ?? new string[0];
            // Starts at 1 to skip the title line.
            foreach (var line in lines.Skip(1))
            {
                if (string.IsNullOrEmpty(line))
                    continue;
                if (line.StartsWith(COMMENT_HEADER))
                    continue;
                var parts = line.Split('\t');
                var item = new Item(parts[0], parts.Length > 1 ? parts[1] : parts[0]);
                if (string.IsNullOrEmpty(item.Ruby) || !Sentence.IsValidRuby(item.Ruby))
                {
                    Log.Warn("Drill.Reset invalid reading : " + line);
                    continue;
                }
                _items.Add(item);
            }
            if (_items.Count < 1)
            {
                throw new ApplicationException("No Item");
            }
            _order = Utility.MakeShuffledList(_items.Count);
            _count = 0;
        }

        /// <summary>
        /// After the last item the same order starts again.
        /// </summary>
        public Item GetNewItem()
        {
            var item = _items[_order[Utility.ModPlus(_count, _order.Count)]];
            _count++;
            return item;
        }

        private string[] ReadLines()
        {
            if (string.IsNullOrEmpty(Path))
                return null;
            try
            {
                return File.ReadAllLines(Path, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Log.Error("Drill.ReadLines exception : " + e.ToString());
                return null;
            }
        }
    }
}
