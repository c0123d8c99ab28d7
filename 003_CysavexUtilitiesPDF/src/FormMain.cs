/*
 * Defines the message levels and the delegate used for logging, and the window that shows the log
 * and runs the conversion. The constructor publishes ScriviLog through a static delegate that
 * Helper calls from any thread. When the window is first shown, the batch runs on a separate
 * thread, and the cancel button only raises a flag that the converter polls.
 */
using System.Windows.Forms;

namespace Cysavex.Utilities.PDF {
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

namespace Cysavex.Utilities.PDF {
    public partial class FormMain : Form {
        /// <summary>
        /// Scrive un messaggio nel log a video; modifica sostituisce il testo dell'ultima riga.
        /// </summary>
        public static ListViewLogDelegate m_lstViewLogDelegate;

        public FormMain() {
            InitializeComponent();
            // Helper invokes this field without a null check, so screen logging works only after
            // the form has been constructed.
            m_lstViewLogDelegate = ScriviLog;
        }

        void ScriviLog(string message, MessageTip messageTip, bool modifica) {
            if (InvokeRequired) {
                // Invoke is synchronous: the worker thread waits until the row is on screen.
                Invoke(new ListViewLogDelegate(ScriviLog), message, messageTip, modifica);
                return;
            }
            ListViewItem riga;
            if (modifica && lstViewLog.Items.Count > 0) {
                riga = lstViewLog.Items[lstViewLog.Items.Count - 1];
                riga.Text = message;
            }
            else
                riga = lstViewLog.Items.Add(message);
            if (messageTip == MessageTip.Critical)
                riga.ForeColor = System.Drawing.Color.Red;
            riga.EnsureVisible();
        }

        private void FormMain_Shown(object sender, System.EventArgs e) {
            // stessa elaborazione del batch, fuori dal thread della finestra che resta aperta
            new System.Threading.Thread(() => {
                Program.ElaboraInBatch();
                Invoke(new System.Action(() => btnAnnulla.Enabled = false));
            }).Start();
        }

        private void btnAnnulla_Click(object sender, System.EventArgs e) {
            Helper.cancelApp = true;
        }
    }
}
