using System.Windows.Forms;

namespace Cysavex.Utilities.PDF {
    /// <summary>
    /// Lower values are more severe; Critical is used for invalid files and failures.
    /// </summary>
    public enum MessageTip {
        Critical = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4,
        Debug = 5
    }
    public delegate void ListViewLogDelegate(string message, MessageTip messageTip, bool modifica);
}
