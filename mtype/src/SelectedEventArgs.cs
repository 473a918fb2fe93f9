/*
 * Carries a chosen item's index and text, with -1 and empty text marking an escape.
 */
namespace mtype {
    using System;

    public class SelectedEventArgs : EventArgs {
        public const int ESCAPED = -1;

        public int Selected { get; set; }
        public String Text { get; set; }
        public SelectedEventArgs(int s, String t="") {
            this.Selected = s;
            this.Text = t;
        }
        /// <summary>
        /// Builds a new instance on each read.
        /// </summary>
        public static SelectedEventArgs Escaped {
            get {
                return new SelectedEventArgs(SelectedEventArgs.ESCAPED, "");
            }
        }
    }
}
