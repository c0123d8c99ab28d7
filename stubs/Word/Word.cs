// Stand-in per Microsoft Word (automazione COM): solo i tipi e i membri chiamati da 001_Docx2Xbrl
// e 002_Docx2Pdf. Il documento e' letto e modificato con DocumentFormat.OpenXml; l'esportazione PDF
// la fa libreoffice --headless; Selection.Copy mette la cella selezionata negli appunti di Windows
// Forms in formato HTML. Cell, Cells e Documents sono le interfacce di 001 (non ridichiarate).
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdPromptToSaveChanges = -2, wdSaveChanges = -1 }
    public enum WdUnits { wdCharacter = 1, wdStory = 6 }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1 }
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsAll = -1 }
    public enum WdSaveFormat { wdFormatFilteredHTML = 10 }

    public interface _Application
    {
        Documents Documents { get; }
        bool Visible { get; set; }
        WdAlertLevel DisplayAlerts { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    [ComImport, Guid("00020970-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    public class ApplicationClass : Application
    {
        readonly DocumentsClass m_docs = new DocumentsClass();
        public Documents Documents { get { return m_docs; } }
        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        /// <summary>
        /// Does nothing here, whereas Word closes the application; documents still open are never
        /// written, since only DocumentClass.Close saves them.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    class DocumentsClass : Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Only FileName and ReadOnly are used, and the file is read into memory once, so later
            // changes on disk are not seen; passwords, Visible and the other arguments Word would
            // honour are ignored.
            return new DocumentClass((string)FileName, ReadOnly is bool && (bool)ReadOnly);
        }
        /// <summary>
        /// Always enumerates nothing, unlike Word, where Documents lists every open document.
        /// </summary>
        public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
    }

    public interface _Document
    {
        Window ActiveWindow { get; }
        Tables Tables { get; }
        Sections Sections { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
        void SaveAs2(ref object FileName, ref object FileFormat);
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1);
    }

    public interface Document : _Document { }

    /// <summary>Documento aperto: copia in memoria del .docx, scritta su disco solo da Close con salvataggio.</summary>
    class DocumentClass : Document, Window, Selection, Tables
    {
        readonly string m_sFile;
        readonly bool m_bReadOnly;
        readonly MemoryStream m_ms = new MemoryStream();
        readonly WordprocessingDocument m_doc;
        /// <summary>Intervallo selezionato con Range.Select (una cella).</summary>
        internal RangeClass m_sel;

        public DocumentClass(string sFile, bool bReadOnly = false)
        {
            byte[] b = File.ReadAllBytes(sFile);
            m_ms.Write(b, 0, b.Length);
            m_sFile = sFile;
            m_bReadOnly = bReadOnly;
            m_doc = WordprocessingDocument.Open(m_ms, true);
        }

        W.Body Body { get { return m_doc.MainDocumentPart.Document.Body; } }

        public Window ActiveWindow { get { return this; } }
        public Selection Selection { get { return this; } }
        public Tables Tables { get { return this; } }

        // come in Word, la raccolta Tables del documento contiene le sole tabelle non annidate
        W.Table[] TabelleEsterne { get { return Body.Descendants<W.Table>().Where(t => !t.Ancestors<W.Table>().Any()).ToArray(); } }
        public int Count { get { return TabelleEsterne.Length; } }
        public Table this[int Index] { get { return new TableClass(this, TabelleEsterne[Index - 1]); } }
        public IEnumerator GetEnumerator() { return TabelleEsterne.Select(t => (Table)new TableClass(this, t)).GetEnumerator(); }

        /// <summary>Copia la cella selezionata negli appunti come HTML, con intestazione e marcatori di frammento.</summary>
        public void Copy()
        {
            // Only the HTML format goes on the clipboard, holding the cell's paragraphs with
            // nothing but bold and italic, whereas Word also places plain text, RTF and other
            // formats.
            string sFrammento = "<table>\r\n<tr>\r\n<td>\r\n" + Html.Contenuto(m_sel.m_el) + "</td>\r\n</tr>\r\n</table>\r\n";
            string sHtml = "<html><body>\r\n<!--StartFragment-->" + sFrammento + "<!--EndFragment-->\r\n</body></html>";
            string sIntest = "Version:0.9\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\nStartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";
            int iIntest = string.Format(sIntest, 0, 0, 0, 0).Length;
            int iFrammento = iIntest + Encoding.UTF8.GetByteCount(sHtml.Substring(0, sHtml.IndexOf("<table")));
            sIntest = string.Format(sIntest, iIntest, iIntest + Encoding.UTF8.GetByteCount(sHtml), iFrammento, iFrammento + Encoding.UTF8.GetByteCount(sFrammento));
            System.Windows.Forms.Clipboard.SetData(System.Windows.Forms.DataFormats.Html, sIntest + sHtml);
        }
        public ContentControls ContentControls { get { return new ContentControlsClass(m_sel.m_el); } }
        public string WordOpenXML { get { return m_sel.WordOpenXML; } }

        /// <summary>Salva una copia del documento in HTML filtrato (segnalibri come &lt;a name=...&gt;).</summary>
        public void SaveAs2(ref object FileName, ref object FileFormat)
        {
            // FileFormat is ignored and the document keeps its original path, unlike Word, where
            // SaveAs2 makes the new file the document's file; a later Close with saving still
            // writes the .docx.
            File.WriteAllText((string)FileName, "<html><body>\r\n" + Html.Contenuto(Body) + "</body></html>\r\n", Encoding.UTF8);
        }

        // la selezione e' sempre in fondo al documento (EndOf wdStory)
        public void EndOf(ref object Unit, ref object Extend) { }
        /// <summary>
        /// Does nothing, unlike Word, which moves the selection right by Count units.
        /// </summary>
        public void MoveRight(ref object Unit, ref object Count, ref object Extend) { }

        /// <summary>
        /// Adds an empty paragraph with no properties, while in Word the new paragraph carries over
        /// the formatting of the one the cursor is in.
        /// </summary>
        public void TypeParagraph()
        {
            W.SectionProperties sp = Body.Elements<W.SectionProperties>().LastOrDefault();
            if (sp != null) Body.InsertBefore(new W.Paragraph(), sp);
            else Body.AppendChild(new W.Paragraph());
        }

        public void TypeText(string Text)
        {
            W.Paragraph p = Body.Elements<W.Paragraph>().LastOrDefault();
            if (p == null) { TypeParagraph(); p = Body.Elements<W.Paragraph>().Last(); }
            p.AppendChild(new W.Run(new W.Text(Text) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
        }

        // il documento ha tutte le sezioni; la selezione, in fondo al documento, solo l'ultima
        public Sections Sections { get { return new SectionsClass(Body.Descendants<W.SectionProperties>().ToArray()); } }
        Sections Selection.Sections { get { return new SectionsClass(Body.Descendants<W.SectionProperties>().Reverse().Take(1).ToArray()); } }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            m_doc.Dispose();
            // Saves only for wdSaveChanges or true; wdPromptToSaveChanges closes without saving
            // here, where Word would ask.
            if (!m_bReadOnly && SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges || SaveChanges is bool && (bool)SaveChanges)
                File.WriteAllBytes(m_sFile, m_ms.ToArray());
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1)
        {
            m_doc.Save();
            string sDir = Path.Combine(Path.GetTempPath(), "word_" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            string sDocx = Path.Combine(sDir, Path.GetFileNameWithoutExtension(OutputFileName) + ".docx");
            File.WriteAllBytes(sDocx, m_ms.ToArray());
            // Among the export options only UseISO19005_1 is honoured, choosing PDF/A-1 in the
            // LibreOffice filter; OpenAfterExport, the page range, bookmarks and structure tags
            // are ignored, unlike Word.
            string sFiltro = UseISO19005_1 ? "pdf:writer_pdf_Export:{\"SelectPdfVersion\":{\"type\":\"long\",\"value\":\"1\"}}" : "pdf";
            ProcessStartInfo psi = new ProcessStartInfo("libreoffice", "-env:UserInstallation=file://" + sDir + "/profilo --headless --convert-to '" + sFiltro + "' --outdir \"" + sDir + "\" \"" + sDocx + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi)) { p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
            File.Copy(Path.ChangeExtension(sDocx, ".pdf"), OutputFileName, true);
            Directory.Delete(sDir, true);
        }
    }

    public interface Window { Selection Selection { get; } }

    public interface Selection
    {
        void TypeParagraph();
        void TypeText(string Text);
        void EndOf(ref object Unit, ref object Extend);
        void MoveRight(ref object Unit, ref object Count, ref object Extend);
        Sections Sections { get; }
        void Copy();
        ContentControls ContentControls { get; }
        string WordOpenXML { get; }
    }

    public interface Tables : IEnumerable { int Count { get; } Table this[int Index] { get; } }
    public interface Table { Rows Rows { get; } Range Range { get; } Cell Cell(int Row, int Column); }
    public interface Rows : IEnumerable { }
    public interface Row { Cells Cells { get; } }
    public interface Bookmarks : IEnumerable { }
    public interface Bookmark { string Name { get; } }
    public interface ContentControls : IEnumerable { int Count { get; } }
    public interface Paragraphs { float SpaceAfter { get; set; } float SpaceBefore { get; set; } }

    public interface Range
    {
        string Text { get; }
        string WordOpenXML { get; }
        Paragraphs Paragraphs { get; }
        Bookmarks Bookmarks { get; }
        void Select();
        void Copy();
        void Paste();
    }

    /// <summary>Tabella di Word sopra un w:tbl; righe e celle numerate da 1.</summary>
    class TableClass : Table, Rows
    {
        readonly DocumentClass m_doc;
        readonly W.Table m_tbl;
        public TableClass(DocumentClass doc, W.Table tbl) { m_doc = doc; m_tbl = tbl; }
        public Rows Rows { get { return this; } }
        public Range Range { get { return new RangeClass(m_doc, m_tbl); } }
        public Cell Cell(int Row, int Column) { return new RowClass(m_doc, m_tbl.Elements<W.TableRow>().ElementAt(Row - 1)).Cella(Column); }
        public IEnumerator GetEnumerator() { return m_tbl.Elements<W.TableRow>().Select(r => (Row)new RowClass(m_doc, r)).GetEnumerator(); }
    }

    class RowClass : Row, Cells
    {
        readonly DocumentClass m_doc;
        readonly W.TableRow m_tr;
        public RowClass(DocumentClass doc, W.TableRow tr) { m_doc = doc; m_tr = tr; }
        public Cells Cells { get { return this; } }
        public Cell Cella(int Column) { return new CellClass(new RangeClass(m_doc, m_tr.Elements<W.TableCell>().ElementAt(Column - 1))); }
        public IEnumerator GetEnumerator() { return m_tr.Elements<W.TableCell>().Select(c => (Cell)new CellClass(new RangeClass(m_doc, c))).GetEnumerator(); }
    }

    class CellClass : Cell
    {
        readonly Range m_rg;
        public CellClass(Range rg) { m_rg = rg; }
        public Range Range { get { return m_rg; } }
    }

    /// <summary>Intervallo sopra un elemento del documento (cella o tabella).</summary>
    class RangeClass : Range, Paragraphs
    {
        /// <summary>Paragrafi copiati con Range.Copy, incollati da Range.Paste anche in un altro documento.</summary>
        static W.Paragraph[] s_appunti;
        readonly DocumentClass m_doc;
        internal readonly OpenXmlElement m_el;
        public RangeClass(DocumentClass doc, OpenXmlElement el) { m_doc = doc; m_el = el; }

        // come in Word: paragrafi separati da \r, la cella termina con \r\a
        public string Text { get { return string.Join("\r", m_el.Elements<W.Paragraph>().Select(p => p.InnerText)) + (m_el is W.TableCell ? "\r\a" : ""); } }
        /// <summary>
        /// Returns only the element's own XML, whereas Word returns a whole flat Open XML package.
        /// </summary>
        public string WordOpenXML { get { return m_el.OuterXml; } }
        public Paragraphs Paragraphs { get { return this; } }
        public Bookmarks Bookmarks { get { return new BookmarksClass(m_el); } }
        public void Select() { m_doc.m_sel = this; }
        /// <summary>
        /// Keeps the paragraphs in a static field shared by all documents instead of the system
        /// clipboard Word uses, so Selection.Copy and Range.Paste do not exchange content.
        /// </summary>
        public void Copy() { s_appunti = m_el.Elements<W.Paragraph>().Select(p => (W.Paragraph)p.CloneNode(true)).ToArray(); }
        public void Paste()
        {
            foreach (W.Paragraph p in m_el.Elements<W.Paragraph>().ToList()) p.Remove();
            foreach (W.Paragraph p in s_appunti) m_el.AppendChild((W.Paragraph)p.CloneNode(true));
        }

        // spaziatura in punti; in w:spacing e' in ventesimi di punto
        public float SpaceAfter
        {
            // Reads the first explicit spacing found and gives 0 when there is none, ignoring
            // styles; Word reports the effective value, or wdUndefined when the paragraphs differ.
            get { W.SpacingBetweenLines sp = m_el.Descendants<W.SpacingBetweenLines>().FirstOrDefault(); return sp != null && sp.After != null ? int.Parse(sp.After.Value) / 20f : 0f; }
            set { foreach (W.SpacingBetweenLines sp in Spaziature()) sp.After = ((int)(value * 20)).ToString(); }
        }
        public float SpaceBefore
        {
            get { W.SpacingBetweenLines sp = m_el.Descendants<W.SpacingBetweenLines>().FirstOrDefault(); return sp != null && sp.Before != null ? int.Parse(sp.Before.Value) / 20f : 0f; }
            set { foreach (W.SpacingBetweenLines sp in Spaziature()) sp.Before = ((int)(value * 20)).ToString(); }
        }
        W.SpacingBetweenLines[] Spaziature()
        {
            return m_el.Descendants<W.Paragraph>().Select(p =>
            {
                if (p.ParagraphProperties == null) p.PrependChild(new W.ParagraphProperties());
                W.SpacingBetweenLines sp = p.ParagraphProperties.SpacingBetweenLines;
                if (sp == null) sp = p.ParagraphProperties.SpacingBetweenLines = new W.SpacingBetweenLines();
                return sp;
            }).ToArray();
        }
    }

    class BookmarksClass : Bookmarks
    {
        readonly OpenXmlElement m_el;
        public BookmarksClass(OpenXmlElement el) { m_el = el; }
        public IEnumerator GetEnumerator() { return m_el.Descendants<W.BookmarkStart>().Select(b => (Bookmark)new BookmarkClass(b.Name)).GetEnumerator(); }
    }

    class BookmarkClass : Bookmark
    {
        public BookmarkClass(string sName) { Name = sName; }
        public string Name { get; private set; }
    }

    class ContentControlsClass : ContentControls
    {
        readonly OpenXmlElement m_el;
        public ContentControlsClass(OpenXmlElement el) { m_el = el; }
        public int Count { get { return m_el.Descendants<W.SdtElement>().Count(); } }
        public IEnumerator GetEnumerator() { return m_el.Descendants<W.SdtElement>().GetEnumerator(); }
    }

    /// <summary>HTML di paragrafi e tabelle, come lo scrive Word (attributi senza virgolette).</summary>
    static class Html
    {
        public static string Contenuto(OpenXmlElement el)
        {
            StringBuilder sb = new StringBuilder();
            foreach (OpenXmlElement e in el.Elements())
            {
                if (e is W.Paragraph)
                {
                    sb.Append("<p>");
                    foreach (OpenXmlElement d in e.Descendants())
                    {
                        if (d is W.BookmarkStart) sb.Append("<a name=" + ((W.BookmarkStart)d).Name + "></a>");
                        else if (d is W.Run)
                        {
                            W.RunProperties rp = ((W.Run)d).RunProperties;
                            bool b = rp != null && rp.Bold != null, i = rp != null && rp.Italic != null;
                            sb.Append((b ? "<b>" : "") + (i ? "<i>" : "") + WebUtility.HtmlEncode(d.InnerText) + (i ? "</i>" : "") + (b ? "</b>" : ""));
                        }
                    }
                    sb.Append("</p>\r\n");
                }
                else if (e is W.Table)
                {
                    sb.Append("<table>\r\n");
                    foreach (W.TableRow tr in e.Elements<W.TableRow>())
                        sb.Append("<tr>\r\n" + string.Concat(tr.Elements<W.TableCell>().Select(tc => "<td>\r\n" + Contenuto(tc) + "</td>\r\n")) + "</tr>\r\n");
                    sb.Append("</table>\r\n");
                }
            }
            return sb.ToString();
        }
    }

    public interface Sections { Section this[int Index] { get; } }
    public interface Section { HeadersFooters Headers { get; } }
    public interface HeadersFooters { HeaderFooter this[WdHeaderFooterIndex Index] { get; } }
    public interface HeaderFooter { PageNumbers PageNumbers { get; } }
    public interface PageNumbers { int StartingNumber { get; set; } }

    /// <summary>Sezioni del documento o della selezione: il numero iniziale di pagina sta nel w:pgNumType della sezione.</summary>
    class SectionsClass : Sections, Section, HeadersFooters, HeaderFooter, PageNumbers
    {
        readonly W.SectionProperties[] m_sezioni;
        W.SectionProperties m_sp;
        public SectionsClass(W.SectionProperties[] sezioni) { m_sezioni = sezioni; }

        public Section this[int Index]
        {
            get
            {
                m_sp = m_sezioni[Index - 1];
                return this;
            }
        }
        public HeadersFooters Headers { get { return this; } }
        public HeaderFooter this[WdHeaderFooterIndex Index] { get { return this; } }
        public PageNumbers PageNumbers { get { return this; } }

        public int StartingNumber
        {
            get { W.PageNumberType pn = m_sp.GetFirstChild<W.PageNumberType>(); return pn != null && pn.Start != null ? (int)pn.Start.Value : 1; }
            set
            {
                W.PageNumberType pn = m_sp.GetFirstChild<W.PageNumberType>();
                if (pn == null) pn = m_sp.AppendChild(new W.PageNumberType());
                pn.Start = value;
            }
        }
    }
}
