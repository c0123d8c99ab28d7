/*
 * Entry point: it checks that the first argument names an existing file or folder. It then runs
 * the PDF/A conversion either directly when /NO is given, or through the log window, which starts
 * the same ElaboraInBatch on its own thread. ElaboraInBatch prepares the PDFA output folder, runs
 * the converter, records the exit status in Helper and closes the log file when done.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Cysavex.Utilities.PDF {

    static class Program {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static int Main(string[] args) {
            try {
                if (args.Length < 1)
                    throw new Exception("Errore: Manca parametro percorso cartella contenente files PDF");
                Helper.dirInput = args[0];
                // GetAttributes throws for a missing path, so that case reaches the catch and its
                // message box before the Exists checks run.
                FileAttributes attributes = File.GetAttributes(Helper.dirInput);
                if ((attributes & FileAttributes.Directory) == FileAttributes.Directory) {
                    Helper.SiSingoloFile = false;
                    if (!Directory.Exists(Helper.dirInput))
                        throw new Exception(string.Format("Errore Cartella {0} inesistente", Helper.dirInput));
                }
                else {
                    Helper.SiSingoloFile = true;
                    if (!File.Exists(Helper.dirInput))
                        throw new Exception(string.Format("Errore File {0} inesistente", Helper.dirInput));
                }
                // Trim and ToUpper accept forms like ' /no'. With this switch the window is never
                // created, so logVideo must be false first, because screen logging needs the
                // form's delegate.
                if (args.Length == 2 && args[1].Trim().ToUpper().Equals("/NO")) {
                    Helper.logVideo = false;
                    ElaboraInBatch();
                }
                if (Helper.logVideo) {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    Application.Run(new FormMain());
                }
            }
            catch (Exception exc) {
                // This message box appears even in /NO mode.
                System.Windows.Forms.MessageBox.Show("Errore: " + exc.Message, "SolnoTo", MessageBoxButtons.OK);
            }
            // The exit status logged at the end of the run is also the process exit code.
            return Helper.ExitStato;
        }

        internal static void ElaboraInBatch() {
            Helper.LogMsg(string.Format("Inizio Elaborazione   {0}", DateTime.Now));
            Helper.LogMsg("");
            try {
                Helper.LogMsg("Conversione files PDF in PDFA1-B");
                string dirPDFA;
                // For a single file the output goes to a PDFA folder beside it; for a folder it
                // goes to a PDFA folder inside it.
                if (Helper.SiSingoloFile)
                    dirPDFA = Path.Combine(Path.GetDirectoryName(Helper.dirInput), "PDFA");
                else
                    dirPDFA = Path.Combine(Helper.dirInput, "PDFA");
                if (!Directory.Exists(dirPDFA))
                    Directory.CreateDirectory(dirPDFA);
                else
                    if (!Helper.SiSingoloFile) {
                    DirectoryInfo info = new DirectoryInfo(dirPDFA);
                    Helper.SvuotaDir(info);
                }
                ConvertToPDFA convertPDFA = new ConvertToPDFA();
                convertPDFA.ConvertDir(Helper.dirInput, dirPDFA);
                Helper.exitstato = (int)Helper.ExitCode.EsitoPositivo;
            }
            catch (Exception exc) {
                // Any error, including a cancel, is logged as Critical, and the exit status stays
                // AppErrori.
                Helper.LogMsg(exc.Message, MessageTip.Critical);
            }
            finally {
                Helper.LogMsg("");
                Helper.LogMsg(string.Format("Fine elaborazione     {0} , Exit status: {1}", DateTime.Now, Helper.ExitStato.ToString()));
                Helper.LogMsgClose();
            }
        }
    }
}
