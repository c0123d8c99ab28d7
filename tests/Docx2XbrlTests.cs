/*
 * End-to-end tests for Docx2Xbrl.exe, run under mono from its build output folder with a job.ini
 * whose [IMPOSTAZIONI] section may be followed by [VALIDAZIONE] or [VISUALIZZAZIONE]. Word inputs
 * are built with OpenXml from tables whose first cell carries a bookmark naming the table. Results
 * are read from the return file, empty on success, and from the files the program writes.
 * Validation and visualization tests first start XbrlService.exe on a free loopback port. Each
 * test gets its own temp folder, and TearDown kills the service.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DocumentFormat.OpenXml.Packaging;
using NUnit.Framework;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Tests
{
    public class Docx2XbrlTests
    {
        // 001 gira dalla sua cartella di output, accanto a data/ e allo stand-in di kernel32
        static readonly string BIN = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", "..", "001_Docx2Xbrl", "bin",
            Path.GetFileName(Path.GetDirectoryName(TestContext.CurrentContext.TestDirectory)), "net48"));
        string m_sDir;
        /// <summary>
        /// Kept in a field so TearDown can kill the service even when a test's assertion fails.
        /// </summary>
        Process m_servizio;

        [SetUp]
        public void Prepara()
        {
            m_sDir = Path.Combine(Path.GetTempPath(), "docx2xbrl_" + Path.GetRandomFileName());
            Directory.CreateDirectory(m_sDir);
        }

        [TearDown]
        public void Chiudi()
        {
            if (m_servizio != null && !m_servizio.HasExited)
                m_servizio.Kill();
        }

        /// <summary>Avvia lo stand-in del servizio XBRL su una porta libera di 127.0.0.1 e ne restituisce l'URL.</summary>
        string AvviaServizio()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped right away so the
            // service can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int iPorta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            m_servizio = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestContext.CurrentContext.TestDirectory, "XbrlService.exe") + "\" " + iPorta)
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the first output line blocks until the service has started, so no request is
            // sent before it listens.
            m_servizio.StandardOutput.ReadLine(); // "In ascolto su ..."
            // Callers append the operation name, ProcessValidateRequest or
            // TebeServiceTransformRequest, to this base URL.
            return "http://127.0.0.1:" + iPorta + "/teniWeb/";
        }

        /// <summary>Istanza XBRL minima con un fatto monetario.</summary>
        string Istanza()
        {
            // One TotaleAttivo fact of 2000 in context c2025_i (instant 2025-12-31) and unit EUR,
            // which matches the row expected in the HTML test.
            string sFile = Path.Combine(m_sDir, "istanza.xbrl");
            File.WriteAllText(sFile, "<xbrl xmlns=\"http://www.xbrl.org/2003/instance\" xmlns:itcc-ci=\"http://www.infocamere.it/itnn/fr/itcc/ci/2018-11-04\">" +
                "<context id=\"c2025_i\"><entity><identifier scheme=\"s\">1</identifier></entity><period><instant>2025-12-31</instant></period></context>" +
                "<unit id=\"EUR\"><measure>iso4217:EUR</measure></unit><itcc-ci:TotaleAttivo contextRef=\"c2025_i\" unitRef=\"EUR\" decimals=\"0\">2000</itcc-ci:TotaleAttivo></xbrl>");
            return sFile;
        }

        /// <summary>Tabella Word con il nome come segnalibro nella prima cella.</summary>
        static W.Table Tabella(string sNome, params string[][] righe)
        {
            // Each cell gets one paragraph with one run. The bookmark goes only into the first
            // cell of the first row and is skipped for an empty name, which nested tables use.
            W.Table t = new W.Table();
            for (int r = 0; r < righe.Length; r++)
            {
                W.TableRow tr = t.AppendChild(new W.TableRow());
                for (int c = 0; c < righe[r].Length; c++)
                {
                    W.Paragraph p = new W.Paragraph();
                    if (r == 0 && c == 0 && sNome != "")
                    {
                        // Start and end share the same Id string, which is what pairs them.
                        p.Append(new W.BookmarkStart { Name = sNome, Id = sNome.GetHashCode().ToString() });
                        p.Append(new W.BookmarkEnd { Id = sNome.GetHashCode().ToString() });
                    }
                    p.Append(new W.Run(new W.Text(righe[r][c])));
                    tr.Append(new W.TableCell(p));
                }
            }
            return t;
        }

        static void Docx(string sFile, params W.Table[] tabelle)
        {
            using (var doc = WordprocessingDocument.Create(sFile, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                W.Body body = new W.Body();
                foreach (W.Table t in tabelle)
                {
                    body.Append(t);
                    // The empty paragraph keeps two tables from touching, since Word would show
                    // adjacent tables as one.
                    body.Append(new W.Paragraph());
                }
                doc.AddMainDocumentPart().Document = new W.Document(body);
            }
        }

        /// <summary>
        /// Lets rows be written inline as R("a", "b") among the params string[][] arguments of
        /// Tabella.
        /// </summary>
        static string[] R(params string[] c) { return c; }

        /// <summary>Esegue Docx2Xbrl.exe i=job.ini (sezione IMPOSTAZIONI) e restituisce il file di ritorno.</summary>
        string Esegui(string sImpostazioni)
        {
            string sIni = Path.Combine(m_sDir, "job.ini");
            File.WriteAllText(sIni, "[IMPOSTAZIONI]\nprogresshwnd=1024\t1\nFileRitorno=" + m_sDir + "\\ritorno.txt\nFileLog=" + m_sDir + "/log.txt\nDelay=1\n" + sImpostazioni);
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(BIN, "Docx2Xbrl.exe") + "\" i=" + sIni) { UseShellExecute = false, WorkingDirectory = BIN }))
            {
                Assert.That(p.WaitForExit(120000), Is.True, "Docx2Xbrl non termina");
                Assert.That(p.ExitCode, Is.EqualTo(0));
            }
            string sRitorno = Path.Combine(m_sDir, "ritorno.txt");
            return File.Exists(sRitorno) ? File.ReadAllText(sRitorno) : "";
        }

        string Genera(string sDirRadice, string sDocx, string sAltro = "")
        {
            // DateBilancio lists the current then the previous period as ddMMyyyy-ddMMyyyy. sAltro
            // comes last, so it can open a further ini section such as [VALIDAZIONE].
            return Esegui("DirRadice=" + sDirRadice + "\nFileDoc=" + sDocx + "\nFileXbrl=" + Path.Combine(m_sDir, "out.xbrl") +
                "\nTipoBilancio=ESE\nTassonomiaRif=2018-11-04\nDateBilancio=01012025-31122025;01012024-31122024\n" + sAltro);
        }

        [Test]
        public void Generazione_ScriveIFattiDelleTabelle()
        {
            string sDocx = Path.Combine(m_sDir, "bilancio.docx");
            // la descrizione termina con una tabella
            W.Table tDesc = Tabella("DESC01", R("Criteri di valutazione"), R("Costo storico"));
            // The nested table is appended to the first cell of the description's last row, after
            // its "Costo storico" paragraph.
            tDesc.Elements<W.TableRow>().Last().GetFirstChild<W.TableCell>().Append(Tabella("", R("Voce", "Aliquota"), R("Impianti", "10%")));
            // Inputs cover Italian number forms: "1.500" must become 1500, "3,5" must become 3.5,
            // and "2.000 vedi nota" must split into the fact 2000 and a footnote. ANAGRAFICA keeps
            // two blank rows before its data.
            Docx(sDocx,
                Tabella("ANAGRAFICA", R("Dati anagrafici", ""), R("", ""), R("", ""), R("Denominazione", "Rossi & Figli S.r.l."), R("Sede", "Roma"), R("Capitale sociale", "10.000,00")),
                Tabella("TB01", R("Stato patrimoniale", "2025", "2024"), R("Immobilizzazioni", "1.500", "1.200"), R("Totale attivo", "2.000 vedi nota", "1.800")),
                tDesc,
                Tabella("DIPENDENTI", R("Dipendenti", "Numero"), R("", ""), R("Impiegati", "3,5")),
                Tabella("PARTECIPAZIONI", R("Partecipazioni", "", "", ""), R("", "Nome", "Quota", "Valore"), R("", "Alfa S.p.A.", "25%", "400"), R("Totale", "", "", "400")));
            Assert.That(Genera(Path.Combine(BIN, "data"), sDocx), Is.Empty);
            string sXbrl = File.ReadAllText(Path.Combine(m_sDir, "out.xbrl"));
            // Context names carry the year of each DateBilancio period: 2025 from the first, 2024
            // from the second.
            StringAssert.Contains("<context id=\"c2025_i\">", sXbrl);
            StringAssert.Contains("<context id=\"p2024_d\">", sXbrl);
            // The expected text has the ampersand escaped twice, as &amp;amp;, so the assertion
            // pins that exact encoding.
            StringAssert.Contains("<itcc-ci:DatiAnagraficiDenominazione contextRef=\"c2025_i\">Rossi &amp;amp; Figli S.r.l.</itcc-ci:DatiAnagraficiDenominazione>", sXbrl);
            // The spaces around "=" and before ">" are part of the expected text, so the fact's
            // formatting must match character for character.
            StringAssert.Contains("<itcc-ci:TotaleImmobilizzazioni contextRef = \"c2025_i\" unitRef=\"EUR\" decimals=\"0\" >1500</itcc-ci:TotaleImmobilizzazioni>", sXbrl);
            StringAssert.Contains("<itcc-ci:TotaleImmobilizzazioni contextRef = \"p2024_i\" unitRef=\"EUR\" decimals=\"0\" >1200</itcc-ci:TotaleImmobilizzazioni>", sXbrl);
            StringAssert.Contains("id=\"T0001_0003_c\">2000</itcc-ci:TotaleAttivo>", sXbrl);
            // The text after the number becomes a footnote whose label is the fact id plus
            // "_nota".
            StringAssert.Contains("xlink:label=\"T0001_0003_c_nota\" xlink:role=\"http://www.xbrl.org/2003/role/footnote\" xml:lang=\"it\">vedi nota</link:footnote>", sXbrl);
            // The description is stored as escaped HTML, with the nested table following the
            // closing paragraph tag.
            StringAssert.Contains("Costo storico&lt;/p&gt;&lt;table class=&quot;usertable&quot;&gt;", sXbrl);
            StringAssert.Contains(">3.5</itcc-ci:NumeroMedioDipendentiImpiegati>", sXbrl);
            StringAssert.Contains(" <itcc-ci:DettaglioPartecipazioni>", sXbrl);
            // The Totale row of the partecipazioni table gives the 400 of the total fact.
            StringAssert.Contains(">400</itcc-ci:PartecipazioniValoreBilancioTotale>", sXbrl);
        }

        [Test]
        public void Generazione_FileDiTassonomiaMancanteDaErrore()
        {
            string sRadice = Path.Combine(m_sDir, "radice");
            Directory.CreateDirectory(sRadice);
            // Only taxo.csv is copied into the new root, so loading the rest of the taxonomy fails
            // and no out.xbrl may be written.
            File.Copy(Path.Combine(BIN, "data", "taxo.csv"), Path.Combine(sRadice, "taxo.csv"));
            string sDocx = Path.Combine(m_sDir, "bilancio.docx");
            Docx(sDocx, Tabella("TB01", R("Stato patrimoniale", "2025", "2024")));
            StringAssert.StartsWith("Caricamento della tassonomia di bilancio: ", Genera(sRadice, sDocx));
            Assert.That(File.Exists(Path.Combine(m_sDir, "out.xbrl")), Is.False);
        }

        [Test]
        public void ConvertiDesc_CopiaLaDescrizioneNellaTabellaMappata()
        {
            string sDa = Path.Combine(m_sDir, "precedente.docx"), sA = Path.Combine(m_sDir, "corrente.docx");
            Docx(sDa, Tabella("T1", R("Titolo"), R("Vecchia")), Tabella("T2", R("Criteri"), R("Descrizione dell'anno scorso")));
            Docx(sA, Tabella("A1", R("Criteri"), R("")));
            // Each line maps a table number in precedente to one in corrente. "2;1" copies T2's
            // description into A1's empty second row. "3;4" names a table precedente lacks, which
            // gives the message checked below.
            File.WriteAllText(Path.Combine(m_sDir, "cnv.csv"), "2;1\n3;4\n");
            string sRitorno = Esegui("Operazione=converti_desc\nFileCnvDa=" + sDa + "\nFileCnvA=" + sA + "\nCnvDef=" + Path.Combine(m_sDir, "cnv.csv") + "\nTipoBilancio=ESE\n");
            StringAssert.Contains("Tabella n. 3 non presente in precedente.docx", sRitorno);
            using (var doc = WordprocessingDocument.Open(sA, false))
                StringAssert.Contains("Descrizione dell'anno scorso", doc.MainDocumentPart.Document.Body.InnerText);
        }

        [Test]
        public void Validazione_IstanzaGenerataInviataAlServizio()
        {
            string sDocx = Path.Combine(m_sDir, "bilancio.docx");
            Docx(sDocx, Tabella("TB01", R("Stato patrimoniale", "2025", "2024"), R("Immobilizzazioni", "1.500", "1.200")));
            string sRisultato = Path.Combine(m_sDir, "validazione.txt");
            // [VALIDAZIONE] follows the generation settings, so the instance just written is sent
            // to the service. Its reply, including the trailing newline, must be written verbatim
            // to the result file.
            Assert.That(Genera(Path.Combine(BIN, "data"), sDocx, "[VALIDAZIONE]\nxbrlInstanceCompletePath=" + Path.Combine(m_sDir, "out.xbrl") +
                "\nUrl=" + AvviaServizio() + "ProcessValidateRequest\nResultFile=" + sRisultato + "\n"), Is.Empty);
            Assert.That(File.ReadAllText(sRisultato), Is.EqualTo("Istanza valida: 2 fatti, 4 context, 3 unit\n"));
        }

        [Test]
        public void VisualizzazioneHtml_ScriveLaTabellaDeiFatti()
        {
            string sRisultato = Path.Combine(m_sDir, "istanza.html");
            // Only a [VISUALIZZAZIONE] section is given, so no docx is converted. The return text
            // is ignored, and the HTML is checked for the Istanza fact's row.
            Esegui("[VISUALIZZAZIONE]\nxbrlInstanceCompletePath=" + Istanza() + "\nUrl=" + AvviaServizio() + "TebeServiceTransformRequest\noutputTF=html\nResultFile=" + sRisultato + "\n");
            StringAssert.Contains("<tr><td>itcc-ci:TotaleAttivo</td><td>c2025_i</td><td>2025-12-31</td><td>EUR</td><td>2000</td></tr>", File.ReadAllText(sRisultato));
        }

        [Test]
        public void VisualizzazionePdf_ScriveIlPdfDellaTabella()
        {
            string sRisultato = Path.Combine(m_sDir, "istanza.pdf");
            Esegui("[VISUALIZZAZIONE]\nxbrlInstanceCompletePath=" + Istanza() + "\nUrl=" + AvviaServizio() + "TebeServiceTransformRequest\noutputTF=pdf\nResultFile=" + sRisultato + "\n");
            // pdftotext extracts the PDF's text, which must contain the fact's concept name.
            using (Process p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + sRisultato + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                StringAssert.Contains("itcc-ci:TotaleAttivo", p.StandardOutput.ReadToEnd());
        }
    }
}
