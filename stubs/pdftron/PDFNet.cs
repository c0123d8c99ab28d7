// Stand-in per l'SDK PDF (pdftron): solo i membri chiamati da 003_CysavexUtilitiesPDF.
// La conversione PDF/A-1b e' fatta da Ghostscript (gs), la verifica da controlli propri sul file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace pdftron
{
    public static class PDFNet
    {
        public enum CMSType { e_lcms }
        /// <summary>
        /// Initialize, SetColorManagement and Terminate do nothing in this stub, whereas PDFNet
        /// starts and shuts down its native library and selects the color management engine.
        /// </summary>
        public static void Initialize() { }
        public static void SetColorManagement(CMSType tipo) { }
        public static void Terminate() { }
    }
}

namespace pdftron.PDF.PDFA
{
    public class PDFACompliance : IDisposable
    {
        public enum Conformance { e_Level1B }
        public enum ErrorCode { _Versione = 1, _Cifratura, _OutputIntent, _MetadatiXMP, _JavaScript }

        readonly string m_sFile;
        readonly List<ErrorCode> m_errori = new List<ErrorCode>();
        readonly Dictionary<ErrorCode, List<int>> m_oggetti = new Dictionary<ErrorCode, List<int>>();

        /// <summary>
        /// This stub ignores password, conf, exceptions, maxRefObjs and firstStop, so every check
        /// below runs whatever error codes are passed as exceptions and never stops at the first
        /// error, unlike PDFNet, whose checks are also a full PDF/A validation rather than a few
        /// text searches.
        /// </summary>
        public PDFACompliance(bool convert, string file, string password, Conformance conf, ErrorCode[] exceptions, int maxRefObjs, bool firstStop)
        {
            string sTesto = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            if (!sTesto.StartsWith("%PDF-"))
                throw new Exception("Il file " + file + " non e' un PDF");
            m_sFile = file;
            if (convert) return;
            double dVer = double.Parse(sTesto.Substring(5, 3), System.Globalization.CultureInfo.InvariantCulture);
            Verifica(dVer > 1.4, ErrorCode._Versione, sTesto, null);
            Verifica(sTesto.Contains("/Encrypt"), ErrorCode._Cifratura, sTesto, "/Encrypt");
            Verifica(!sTesto.Contains("/OutputIntents"), ErrorCode._OutputIntent, sTesto, null);
            Verifica(!Regex.IsMatch(sTesto, "pdfaid:part(=[\"']|>)1") || !Regex.IsMatch(sTesto, "pdfaid:conformance(=[\"']|>)B"), ErrorCode._MetadatiXMP, sTesto, null);
            Verifica(sTesto.Contains("/JavaScript") || sTesto.Contains("/JS"), ErrorCode._JavaScript, sTesto, "/JavaScript");
        }

        // registra la regola violata e i numeri degli oggetti che contengono la chiave
        void Verifica(bool bViolata, ErrorCode err, string sTesto, string sChiave)
        {
            if (!bViolata) return;
            m_errori.Add(err);
            List<int> lOgg = new List<int>();
            if (sChiave != null)
                foreach (Match m in Regex.Matches(sTesto, @"(\d+)\s+\d+\s+obj((?!endobj).)*?" + Regex.Escape(sChiave), RegexOptions.Singleline))
                    lOgg.Add(int.Parse(m.Groups[1].Value));
            m_oggetti[err] = lOgg;
        }

        // preambolo PostScript che aggiunge l'OutputIntent sRGB richiesto da PDF/A
        const string OUTPUT_INTENT = "[/_objdef {icc_PDFA} /type /stream /OBJ pdfmark\n[{icc_PDFA} <</N 3>> /PUT pdfmark\n" +
            "[{icc_PDFA} (/usr/share/color/icc/ghostscript/srgb.icc) (r) file /PUT pdfmark\n[/_objdef {OutputIntent_PDFA} /type /dict /OBJ pdfmark\n" +
            "[{OutputIntent_PDFA} <</Type /OutputIntent /S /GTS_PDFA1 /DestOutputProfile {icc_PDFA} /OutputConditionIdentifier (sRGB)>> /PUT pdfmark\n" +
            "[{Catalog} <</OutputIntents [ {OutputIntent_PDFA} ]>> /PUT pdfmark\n";

        /// <summary>
        /// The linearize argument is ignored in this stub, so the output is never linearized,
        /// unlike PDFNet's SaveAs.
        /// </summary>
        public void SaveAs(string fileName, bool linearize)
        {
            string sDef = Path.GetTempFileName();
            File.WriteAllText(sDef, OUTPUT_INTENT);
            ProcessStartInfo psi = new ProcessStartInfo("gs", "-dNOSAFER -dPDFA=1 -dPDFACompatibilityPolicy=1 -dBATCH -dNOPAUSE -dQUIET -sColorConversionStrategy=RGB -sProcessColorModel=DeviceRGB -sDEVICE=pdfwrite -sOutputFile=\"" + fileName + "\" \"" + sDef + "\" \"" + m_sFile + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                string sErr = p.StandardError.ReadToEnd();
                p.WaitForExit();
                File.Delete(sDef);
                if (p.ExitCode != 0) throw new Exception("Conversione PDF/A fallita: " + sErr);
            }
        }

        public int GetErrorCount() { return m_errori.Count; }
        public ErrorCode GetError(int idx) { return m_errori[idx]; }
        public int GetRefObjCount(ErrorCode err) { return m_oggetti.ContainsKey(err) ? m_oggetti[err].Count : 0; }
        public int GetRefObj(ErrorCode err, int idx) { return m_oggetti[err][idx]; }

        public static string GetPDFAErrorMessage(ErrorCode err)
        {
            switch (err)
            {
                case ErrorCode._Versione: return "Versione PDF superiore a 1.4";
                case ErrorCode._Cifratura: return "Il file e' cifrato";
                case ErrorCode._OutputIntent: return "Manca l'OutputIntent";
                case ErrorCode._MetadatiXMP: return "I metadati XMP non dichiarano PDF/A-1b";
                default: return "Il file contiene JavaScript";
            }
        }

        public void Dispose() { }
    }
}
