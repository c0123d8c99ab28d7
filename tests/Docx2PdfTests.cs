/*
 * Tests that run Docx2Pdf.exe under mono with a job.ini naming the input docx, the output PDF and
 * conversion options. -i, -l and -e give the ini, log and error file paths. The error file's text
 * is the result, and it is empty when no error was written. One test builds a two-section docx and
 * checks the PDF with pdftotext. The other checks a missing input.
 */
using System.Diagnostics;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using NUnit.Framework;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Tests
{
    public class Docx2PdfTests
    {
        static readonly string EXE = Path.Combine(TestContext.CurrentContext.TestDirectory, "Docx2Pdf.exe");

        /// <summary>
        /// Returns the error file's contents, or "" when none was written. The exit code is not
        /// checked, so an empty string is what counts as success.
        /// </summary>
        static string EseguiJob(string sDir, string sDocx)
        {
            string sIni = Path.Combine(sDir, "job.ini");
            // From these keys the test checks that endtext appears in the PDF and that startpage=3
            // makes the first page's footer read "Pagina 3".
            File.WriteAllText(sIni, "docx=" + sDocx + "\npdf=" + Path.Combine(sDir, "out.pdf") + "\npdfa=1\nendinglines=2\nstartpage=3\nendtext=Testo di chiusura\n");
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + EXE + "\" -i \"" + sIni + "\" -l \"" + Path.Combine(sDir, "log.txt") + "\" -e \"" + Path.Combine(sDir, "err.txt") + "\"") { UseShellExecute = false }))
                Assert.That(p.WaitForExit(300000), Is.True);
            string sErr = Path.Combine(sDir, "err.txt");
            return File.Exists(sErr) ? File.ReadAllText(sErr) : "";
        }

        static string NuovaCartella()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "docx2pdf_" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        [Test]
        public void Job_ScrivePdfAConTestoFinale()
        {
            string sDir = NuovaCartella();
            string sDocx = Path.Combine(sDir, "in.docx");
            // due sezioni con il numero di pagina a pie' di pagina: startpage vale per la prima
            using (var doc = WordprocessingDocument.Create(sDocx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                FooterPart piede = main.AddNewPart<FooterPart>();
                // The PAGE field's cached result is "1", so seeing "Pagina 3" shows the number is
                // recomputed from startpage. Preserve keeps the trailing space after "Pagina".
                piede.Footer = new W.Footer(new W.Paragraph(new W.Run(new W.Text("Pagina ") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }),
                    new W.SimpleField(new W.Run(new W.Text("1"))) { Instruction = " PAGE " }));
                // Each call builds a new SectionProperties, because an OpenXml element already in
                // a tree cannot be appended to a second parent.
                System.Func<W.SectionProperties> Sezione = () => new W.SectionProperties(new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(piede) });
                // The sectPr inside the second paragraph's properties ends the first section, and
                // the sectPr left as the last body child defines the second.
                main.Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Nota integrativa"))),
                    new W.Paragraph(new W.ParagraphProperties(Sezione())), new W.Paragraph(new W.Run(new W.Text("Allegati"))), Sezione()));
            }
            Assert.That(EseguiJob(sDir, sDocx), Is.Empty);
            string sPdf = Path.Combine(sDir, "out.pdf");
            Assert.That(File.Exists(sPdf), Is.True);
            using (Process p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + sPdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                StringAssert.Contains("Testo di chiusura", p.StandardOutput.ReadToEnd());
            // -l 1 limits pdftotext to the first page.
            using (Process p = Process.Start(new ProcessStartInfo("pdftotext", "-l 1 \"" + sPdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                StringAssert.Contains("Pagina 3", p.StandardOutput.ReadToEnd());
            // Searches the raw PDF text for the pdfaid marker of the PDF/A metadata.
            StringAssert.Contains("pdfaid:part", File.ReadAllText(sPdf));
        }

        [Test]
        public void Job_DocxMancanteDaErrore()
        {
            string sDir = NuovaCartella();
            // For a missing docx this error text is expected, and no PDF may be left behind.
            StringAssert.Contains("Impossibile avviare Word su file di ingresso", EseguiJob(sDir, Path.Combine(sDir, "manca.docx")));
            Assert.That(File.Exists(Path.Combine(sDir, "out.pdf")), Is.False);
        }
    }
}
