/*
 * Mirrors the GDI+ Font and Rectangle values as plain types with settable properties. Implicit
 * operators convert each one both ways, so these values can be stored and then passed back
 * wherever a Font or Rectangle is expected.
 */
using System.Windows.Forms.Design;
using System.Drawing;

namespace mtype
{
    /// <summary>
    /// Font 変換クラス([POCO]寄りの型)
    /// </summary>
    public class PocoFont
    {
        public string Name     { get; set; }
        public float  Size     { get; set; }
        public bool   Bold     { get; set; }

        public PocoFont(string name, float size, bool bold = false)
        {
            this.Name  = name;
            this.Size = size;
            this.Bold  = bold;
        }

        public PocoFont( Font f )
        {
            this.Name = f.Name;
            // Stores the size in points whatever unit the source font uses, which matches the
            // point size that the conversion operator back to Font assumes.
            this.Size = f.SizeInPoints;
            this.Bold = f.Bold;
        }

        public override string ToString()
        {
            return string.Format("PocoFont {0},{1}pt{2}", this.Name, this.Size, this.Bold ? " Bold" : "" );
        }

        public static implicit operator Font(PocoFont f)
        {
            // Only Bold carries over. Italic, underline and strikeout on the source font are
            // dropped, so converting a bold italic font and back yields plain bold.
            return new Font(f.Name, f.Size, f.Bold ? System.Drawing.FontStyle.Bold : FontStyle.Regular);
        }

        public static implicit operator PocoFont(Font f)
        {
            return new PocoFont(f);
        }
    }

    /// <summary>
    /// Rectangle 変換クラス([POCO]寄りの型)
    /// </summary>
    public struct PocoRectangle
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Chaining to this() zero-fills the struct first, which older C# compilers require before
        /// a struct constructor may assign auto-properties.
        /// </summary>
        public PocoRectangle(int x, int y, int w, int h)
            : this()
        {
            this.X = x;
            this.Y = y;
            this.Width = w;
            this.Height = h;
        }

        /// <summary>
        /// Copies only position and size, so the conversion back through the implicit operator
        /// rebuilds an equal Rectangle.
        /// </summary>
        public PocoRectangle(Rectangle r)
            : this()
        {
            this.X = r.X;
            this.Y = r.Y;
            this.Width = r.Width;
            this.Height = r.Height;
        }

        public override string ToString()
        {
            return string.Format("PocoRectangle : {0},{1} {2}x{3}", X,Y,Width,Height);
        }

        public static implicit operator Rectangle(PocoRectangle r)
        {
            return new Rectangle(r.X, r.Y, r.Width, r.Height);
        }

        public static implicit operator PocoRectangle(Rectangle r)
        {
            return new PocoRectangle(r);
        }

        public Size GetSize()
        {
            return new Size(Width, Height);
        }

        public Point GetLocation()
        {
            return new Point(X, Y);
        }
    }
}
