// Stand-in per Microsoft Word (automazione COM): solo i tipi e i membri chiamati da 002_Docx2Pdf.
// Il documento e' letto e modificato con DocumentFormat.OpenXml; l'esportazione PDF la fa
// libreoffice --headless. Cell, Cells e Documents sono le interfacce di 001 (non ridichiarate).
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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

    public interface _Application
    {
        Documents Documents { get; }
        bool Visible { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    [ComImport, Guid("00020970-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    public class ApplicationClass : Application
    {
        readonly DocumentsClass m_docs = new DocumentsClass();
        public Documents Documents { get { return m_docs; } }
        public bool Visible { get; set; }
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    class DocumentsClass : Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            return new DocumentClass((string)FileName);
        }
        public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
    }

    public interface _Document
    {
        Window ActiveWindow { get; }
        Tables Tables { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1);
    }

    public interface Document : _Document { }

    /// <summary>Documento aperto: copia in memoria del .docx, scritta su disco solo da Close con salvataggio.</summary>
    class DocumentClass : Document, Window, Selection, Tables
    {
        readonly string m_sFile;
        readonly MemoryStream m_ms = new MemoryStream();
        readonly WordprocessingDocument m_doc;

        public DocumentClass(string sFile)
        {
            byte[] b = File.ReadAllBytes(sFile);
            m_ms.Write(b, 0, b.Length);
            m_sFile = sFile;
            m_doc = WordprocessingDocument.Open(m_ms, true);
        }

        W.Body Body { get { return m_doc.MainDocumentPart.Document.Body; } }

        public Window ActiveWindow { get { return this; } }
        public Selection Selection { get { return this; } }
        public Tables Tables { get { return this; } }
        public int Count { get { return Body.Descendants<W.Table>().Count(); } }

        // la selezione e' sempre in fondo al documento (EndOf wdStory)
        public void EndOf(ref object Unit, ref object Extend) { }
        public void MoveRight(ref object Unit, ref object Count, ref object Extend) { }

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

        public Sections Sections { get { return new SectionsClass(Body); } }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            m_doc.Dispose();
            if (SaveChanges is WdSaveOptions && (WdSaveOptions)SaveChanges == WdSaveOptions.wdSaveChanges || SaveChanges is bool && (bool)SaveChanges)
                File.WriteAllBytes(m_sFile, m_ms.ToArray());
        }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1)
        {
            m_doc.Save();
            string sDir = Path.Combine(Path.GetTempPath(), "word_" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            string sDocx = Path.Combine(sDir, Path.GetFileNameWithoutExtension(OutputFileName) + ".docx");
            File.WriteAllBytes(sDocx, m_ms.ToArray());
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
    }

    public interface Tables { int Count { get; } }

    public interface Range { }

    public interface Sections { Section this[int Index] { get; } }
    public interface Section { HeadersFooters Headers { get; } }
    public interface HeadersFooters { HeaderFooter this[WdHeaderFooterIndex Index] { get; } }
    public interface HeaderFooter { PageNumbers PageNumbers { get; } }
    public interface PageNumbers { int StartingNumber { get; set; } }

    /// <summary>Sezioni del documento: il numero iniziale di pagina sta nel w:pgNumType della sezione.</summary>
    class SectionsClass : Sections, Section, HeadersFooters, HeaderFooter, PageNumbers
    {
        readonly W.Body m_body;
        W.SectionProperties m_sp;
        public SectionsClass(W.Body body) { m_body = body; }

        public Section this[int Index]
        {
            get
            {
                m_sp = m_body.Descendants<W.SectionProperties>().ElementAt(Index - 1);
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
