using System.Windows.Forms;

namespace mtype
{
    /// <summary>
    /// One screen of the main window. Form1 shows one at a time, after its Load, and calls FadeIn.
    /// </summary>
    public abstract class CentralUserControl : UserControl
    {
        public abstract void FadeIn();
    }
}
