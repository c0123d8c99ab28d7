using System;
using System.Windows.Forms;

namespace Docx2Xbrl
{
    static class Program
    {
        /// <summary>
        /// Avvio: Docx2Xbrl.exe i=&lt;file.ini&gt;. Legge la riga di comando e l'INI con
        /// Utility.ReadFileInput, poi apre FormMain, che esegue il lavoro e termina il processo.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Con impostazioni non valide ReadFileInput ha gia' mostrato il messaggio.
            if (!new Utility().ReadFileInput())
                return;

            Application.Run(new FormMain());
        }
    }
}
