/*
 * NUnit tests that run CysavexUtilitiesPDF.exe under mono on a fresh temp folder holding two
 * identical Ghostscript-made PDFs and a text file. They then check the PDFA subfolder the program
 * writes and the SolnoTo.log it keeps in the system temp directory. Batch tests pass /NO and check
 * the exit code. The window test omits /NO and polls the log until "Fine elaborazione" appears.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;

namespace Tests
{
    public class CysavexUtilitiesPDFTests
    {
        string m_sDir;
        /// <summary>
        /// The executable must sit next to the test assembly, since its path is built from the test
        /// directory.
        /// </summary>
        static readonly string EXE = Path.Combine(TestContext.CurrentContext.TestDirectory, "CysavexUtilitiesPDF.exe");

        [SetUp]
        public void Prepara()
        {
            m_sDir = Path.Combine(Path.GetTempPath(), "pdfa_" + Path.GetRandomFileName());
            Directory.CreateDirectory(m_sDir);
            // Ghostscript writes a one-page PDF showing "Ciao", and b.pdf is a byte copy of it.
            // note.txt must not reach PDFA, since the tests expect only a.pdf and b.pdf there.
            Esegui("gs", "-q -sDEVICE=pdfwrite -o \"" + Path.Combine(m_sDir, "a.pdf") + "\" -c \"/Helvetica findfont 20 scalefont setfont 72 720 moveto (Ciao) show showpage\"");
            File.Copy(Path.Combine(m_sDir, "a.pdf"), Path.Combine(m_sDir, "b.pdf"));
            File.WriteAllText(Path.Combine(m_sDir, "note.txt"), "non pdf");
        }

        /// <summary>
        /// Waits up to 120000 ms and fails the assertion if the process is still running, otherwise
        /// returns its exit code.
        /// </summary>
        static int Esegui(string sExe, string sArgs)
        {
            using (Process p = Process.Start(new ProcessStartInfo(sExe, sArgs) { UseShellExecute = false }))
            {
                Assert.That(p.WaitForExit(120000), Is.True, sExe + " non termina");
                return p.ExitCode;
            }
        }

        /// <summary>
        /// The log has a fixed name in the system temp directory, so every test reads the same
        /// file.
        /// </summary>
        static string Log()
        {
            return File.ReadAllText(Path.Combine(Path.GetTempPath(), "SolnoTo.log"));
        }

        [Test]
        public void Batch_ConverteLaCartellaInPdfA()
        {
            Assert.That(Esegui("mono", "\"" + EXE + "\" \"" + m_sDir + "\" /NO"), Is.EqualTo(0));
            string sPdfA = Path.Combine(m_sDir, "PDFA");
            CollectionAssert.AreEquivalent(new[] { "a.pdf", "b.pdf" }, Directory.GetFiles(sPdfA).Select(Path.GetFileName));
            // Each log line is the full output path, three spaces, then "[File Valido]".
            StringAssert.Contains(Path.Combine(sPdfA, "b.pdf") + "   [File Valido]", Log());
            StringAssert.Contains("Exit status: 0", Log());
        }

        [Test]
        public void Batch_FileNonPdfDaCodiceDiUscitaDiErrore()
        {
            // c.pdf has a .pdf name but text content, and the whole batch is then expected to end
            // with exit code 99.
            File.WriteAllText(Path.Combine(m_sDir, "c.pdf"), "non pdf");
            Assert.That(Esegui("mono", "\"" + EXE + "\" \"" + m_sDir + "\" /NO"), Is.EqualTo(99));
            StringAssert.Contains("Exit status: 99", Log());
        }

        [Test]
        public void SingoloFile_ConverteSoloQuelFile()
        {
            // Given a single file instead of a folder, exactly one file is expected in the PDFA
            // folder beside it.
            Esegui("mono", "\"" + EXE + "\" \"" + Path.Combine(m_sDir, "b.pdf") + "\" /NO");
            Assert.That(Directory.GetFiles(Path.Combine(m_sDir, "PDFA")), Has.Length.EqualTo(1));
            StringAssert.Contains("b.pdf   [File Valido]", Log());
        }

        [Test]
        public void Finestra_ConverteLaCartellaEMostraIlLog()
        {
            string sLog = Path.Combine(Path.GetTempPath(), "SolnoTo.log");
            // The log is deleted first, so the loop below can only stop on this run's "Fine
            // elaborazione" line.
            File.Delete(sLog);
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + EXE + "\" \"" + m_sDir + "\"") { UseShellExecute = false }))
            {
                try
                {
                    Stopwatch tempo = Stopwatch.StartNew();
                    // Polls every 500 ms and fails once 120 seconds pass or the program exits
                    // before writing the marker.
                    while (!(File.Exists(sLog) && Leggi(sLog).Contains("Fine elaborazione")))
                    {
                        Assert.That(tempo.Elapsed.TotalSeconds < 120 && !p.HasExited, Is.True, "elaborazione non conclusa");
                        System.Threading.Thread.Sleep(500);
                    }
                }
                finally
                {
                    // In window mode the program may still be running after processing, so it is
                    // killed here even when the assertion failed.
                    if (!p.HasExited) p.Kill();
                }
            }
            CollectionAssert.AreEquivalent(new[] { "a.pdf", "b.pdf" }, Directory.GetFiles(Path.Combine(m_sDir, "PDFA")).Select(Path.GetFileName));
            StringAssert.Contains("[File Valido]", Log());
        }

        static string Leggi(string sFile)
        {
            // FileShare.ReadWrite and Delete let the log be read while the running program still
            // holds it open for writing.
            using (var sr = new StreamReader(new FileStream(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
