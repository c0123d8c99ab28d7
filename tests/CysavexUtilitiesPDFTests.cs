using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;
using pdftron.PDF.PDFA;

namespace Tests
{
    public class CysavexUtilitiesPDFTests
    {
        string m_sDir;
        static readonly string EXE = Path.Combine(TestContext.CurrentContext.TestDirectory, "CysavexUtilitiesPDF.exe");

        [SetUp]
        public void Prepara()
        {
            m_sDir = Path.Combine(Path.GetTempPath(), "pdfa_" + Path.GetRandomFileName());
            Directory.CreateDirectory(m_sDir);
            Esegui("gs", "-q -sDEVICE=pdfwrite -o \"" + Path.Combine(m_sDir, "a.pdf") + "\" -c \"/Helvetica findfont 20 scalefont setfont 72 720 moveto (Ciao) show showpage\"");
            File.Copy(Path.Combine(m_sDir, "a.pdf"), Path.Combine(m_sDir, "b.pdf"));
            File.WriteAllText(Path.Combine(m_sDir, "note.txt"), "non pdf");
        }

        static void Esegui(string sExe, string sArgs)
        {
            using (Process p = Process.Start(new ProcessStartInfo(sExe, sArgs) { UseShellExecute = false }))
            {
                Assert.That(p.WaitForExit(120000), Is.True, sExe + " non termina");
            }
        }

        static string Log()
        {
            return File.ReadAllText(Path.Combine(Path.GetTempPath(), "SolnoTo.log"));
        }

        [Test]
        public void Batch_ConverteLaCartellaInPdfA()
        {
            Esegui("mono", "\"" + EXE + "\" \"" + m_sDir + "\" /NO");
            string sPdfA = Path.Combine(m_sDir, "PDFA");
            CollectionAssert.AreEquivalent(new[] { "a.pdf", "b.pdf" }, Directory.GetFiles(sPdfA).Select(Path.GetFileName));
            StringAssert.Contains(Path.Combine(sPdfA, "b.pdf") + "   [File Valido]", Log());
            StringAssert.Contains("Exit status: 0", Log());
        }

        [Test]
        public void SingoloFile_ConverteSoloQuelFile()
        {
            Esegui("mono", "\"" + EXE + "\" \"" + Path.Combine(m_sDir, "b.pdf") + "\" /NO");
            Assert.That(Directory.GetFiles(Path.Combine(m_sDir, "PDFA")), Has.Length.EqualTo(1));
            StringAssert.Contains("b.pdf   [File Valido]", Log());
        }

        [Test]
        public void Verifica_PdfNonConformeDaErrori()
        {
            var verifica = new PDFACompliance(false, Path.Combine(m_sDir, "a.pdf"), null, PDFACompliance.Conformance.e_Level1B, null, 10, false);
            Assert.That(verifica.GetErrorCount(), Is.GreaterThan(0));
            Assert.Throws<System.Exception>(() => new PDFACompliance(false, Path.Combine(m_sDir, "note.txt"), null, PDFACompliance.Conformance.e_Level1B, null, 10, false));
        }
    }
}
