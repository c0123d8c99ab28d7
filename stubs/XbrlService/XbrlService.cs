// Stand-in del servizio remoto di validazione e visualizzazione delle istanze XBRL chiamato da
// CheckXbrl, Xbrl2Html e Xbrl2Pdf di 001_Docx2Xbrl (non raggiungibile da qui). Avvio:
//   mono XbrlService.exe <porta>      (ascolta su http://127.0.0.1:<porta>/, qualunque percorso)
// Legge il form multipart inviato (serviceRequired, token, teberesponse, showWarnings, outputTF e
// il file xbrlInstanceCompletePath) e lavora davvero sull'istanza: 'validate' risponde con un
// resoconto in testo degli errori, 'view' con la tabella HTML dei fatti, o con quella tabella in
// PDF (libreoffice --headless --convert-to pdf) quando outputTF e' pdf. Il token non e' verificato.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace XbrlService
{
    public static class Program
    {
        const string XBRLI = "http://www.xbrl.org/2003/instance";
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("In ascolto su http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int iStato = 200;
                string sTipo = "text/plain; charset=utf-8";
                byte[] risposta;
                try
                {
                    Dictionary<string, byte[]> campi = LeggiForm(ctx.Request);
                    string sServizio = Testo(campi, "serviceRequired");
                    if (!campi.ContainsKey("xbrlInstanceCompletePath"))
                        throw new ArgumentException("Manca il file xbrlInstanceCompletePath");
                    byte[] istanza = campi["xbrlInstanceCompletePath"];
                    if (sServizio == "validate")
                        risposta = Encoding.UTF8.GetBytes(Valida(istanza));
                    else if (sServizio == "view" && Testo(campi, "outputTF") == "pdf")
                    {
                        risposta = Pdf(TabellaHtml(istanza));
                        sTipo = "application/pdf";
                    }
                    else if (sServizio == "view")
                    {
                        risposta = Encoding.UTF8.GetBytes(TabellaHtml(istanza));
                        sTipo = "text/html; charset=utf-8";
                    }
                    else
                        throw new ArgumentException("serviceRequired sconosciuto: '" + sServizio + "'");
                }
                catch (Exception ex)
                {
                    iStato = 400;
                    risposta = Encoding.UTF8.GetBytes(ex.Message);
                }
                ctx.Response.StatusCode = iStato;
                ctx.Response.ContentType = sTipo;
                ctx.Response.ContentLength64 = risposta.Length;
                ctx.Response.OutputStream.Write(risposta, 0, risposta.Length);
                ctx.Response.Close();
            }
        }

        static string Testo(Dictionary<string, byte[]> campi, string sNome)
        {
            return campi.ContainsKey(sNome) ? Encoding.UTF8.GetString(campi[sNome]).Trim() : "";
        }

        /// <summary>Parti del corpo multipart/form-data, per nome, con il contenuto in byte.</summary>
        static Dictionary<string, byte[]> LeggiForm(HttpListenerRequest req)
        {
            string sTipo = req.ContentType ?? "";
            int iBoundary = sTipo.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (req.HttpMethod != "POST" || !sTipo.StartsWith("multipart/form-data") || iBoundary < 0)
                throw new ArgumentException("Attesa una POST multipart/form-data");
            string sDelim = "--" + sTipo.Substring(iBoundary + 9).Split(';')[0].Trim('"', ' ');
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            // Latin1 fa corrispondere un carattere a ogni byte, cosi' il file resta intatto
            string sCorpo = Latin1.GetString(ms.ToArray());
            Dictionary<string, byte[]> campi = new Dictionary<string, byte[]>();
            foreach (string sParte in sCorpo.Split(new[] { sDelim }, StringSplitOptions.None))
            {
                int iTesta = sParte.IndexOf("\r\n\r\n");
                // salta il preambolo e la chiusura "--"
                if (!sParte.StartsWith("\r\n") || iTesta < 0)
                    continue;
                string sTesta = sParte.Substring(0, iTesta);
                int iNome = sTesta.IndexOf("name=\"");
                if (iNome < 0)
                    continue;
                string sNome = sTesta.Substring(iNome + 6, sTesta.IndexOf('"', iNome + 6) - iNome - 6);
                string sValore = sParte.Substring(iTesta + 4);
                if (sValore.EndsWith("\r\n"))
                    sValore = sValore.Substring(0, sValore.Length - 2);
                campi[sNome] = Latin1.GetBytes(sValore);
            }
            return campi;
        }

        static XmlDocument Carica(byte[] istanza)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.Load(new MemoryStream(istanza));
            return doc;
        }

        /// <summary>Elementi di xbrli con attributo id (context o unit), per id.</summary>
        static Dictionary<string, XmlElement> PerId(XmlDocument doc, string sNome)
        {
            Dictionary<string, XmlElement> elenco = new Dictionary<string, XmlElement>();
            foreach (XmlElement el in doc.GetElementsByTagName(sNome, XBRLI))
                elenco[el.GetAttribute("id")] = el;
            return elenco;
        }

        /// <summary>I fatti sono gli elementi con contextRef (anche dentro le tuple).</summary>
        static List<XmlElement> Fatti(XmlDocument doc)
        {
            List<XmlElement> fatti = new List<XmlElement>();
            foreach (XmlElement el in doc.DocumentElement.GetElementsByTagName("*"))
                if (el.HasAttribute("contextRef"))
                    fatti.Add(el);
            return fatti;
        }

        static string Valida(byte[] istanza)
        {
            XmlDocument doc;
            try
            {
                doc = Carica(istanza);
            }
            catch (XmlException ex)
            {
                return "Istanza non valida\nXML non ben formato: " + ex.Message + "\n";
            }
            Dictionary<string, XmlElement> contesti = PerId(doc, "context"), unita = PerId(doc, "unit");
            List<XmlElement> fatti = Fatti(doc);
            StringBuilder errori = new StringBuilder();
            if (fatti.Count == 0)
                errori.Append("Nessun fatto nell'istanza\n");
            foreach (XmlElement fatto in fatti)
            {
                string sContesto = fatto.GetAttribute("contextRef").Trim(), sUnita = fatto.GetAttribute("unitRef").Trim();
                if (!contesti.ContainsKey(sContesto))
                    errori.Append(fatto.Name + ": contextRef '" + sContesto + "' senza context\n");
                if (!fatto.HasAttribute("unitRef"))
                    continue;
                if (!unita.ContainsKey(sUnita))
                    errori.Append(fatto.Name + ": unitRef '" + sUnita + "' senza unit\n");
                if (!decimal.TryParse(fatto.InnerText.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal dValore))
                    errori.Append(fatto.Name + ": valore numerico non valido '" + fatto.InnerText + "'\n");
            }
            if (errori.Length > 0)
                return "Istanza non valida\n" + errori;
            return "Istanza valida: " + fatti.Count + " fatti, " + contesti.Count + " context, " + unita.Count + " unit\n";
        }

        static string Periodo(XmlElement contesto)
        {
            if (contesto == null)
                return "";
            foreach (XmlElement el in contesto.GetElementsByTagName("instant", XBRLI))
                return el.InnerText.Trim();
            string sInizio = "", sFine = "";
            foreach (XmlElement el in contesto.GetElementsByTagName("startDate", XBRLI))
                sInizio = el.InnerText.Trim();
            foreach (XmlElement el in contesto.GetElementsByTagName("endDate", XBRLI))
                sFine = el.InnerText.Trim();
            return sInizio + " - " + sFine;
        }

        static string TabellaHtml(byte[] istanza)
        {
            XmlDocument doc = Carica(istanza);
            Dictionary<string, XmlElement> contesti = PerId(doc, "context");
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>Istanza XBRL</title></head><body>\n");
            html.Append("<table border=\"1\">\n<tr><th>Voce</th><th>Contesto</th><th>Periodo</th><th>Unit&agrave;</th><th>Valore</th></tr>\n");
            foreach (XmlElement fatto in Fatti(doc))
            {
                string sContesto = fatto.GetAttribute("contextRef").Trim();
                contesti.TryGetValue(sContesto, out XmlElement contesto);
                html.Append("<tr><td>" + WebUtility.HtmlEncode(fatto.Name) + "</td><td>" + WebUtility.HtmlEncode(sContesto) + "</td><td>" + Periodo(contesto) +
                    "</td><td>" + WebUtility.HtmlEncode(fatto.GetAttribute("unitRef").Trim()) + "</td><td>" + WebUtility.HtmlEncode(fatto.InnerText) + "</td></tr>\n");
            }
            return html.Append("</table>\n</body></html>\n").ToString();
        }

        static byte[] Pdf(string sHtml)
        {
            string sDir = Path.Combine(Path.GetTempPath(), "xbrlservice_" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            try
            {
                File.WriteAllText(Path.Combine(sDir, "istanza.html"), sHtml);
                ProcessStartInfo psi = new ProcessStartInfo("libreoffice", "-env:UserInstallation=file://" + sDir + "/profilo --headless --convert-to pdf --outdir \"" + sDir + "\" \"" + Path.Combine(sDir, "istanza.html") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEnd();
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                string sPdf = Path.Combine(sDir, "istanza.pdf");
                if (!File.Exists(sPdf))
                    throw new IOException("Conversione in PDF non riuscita");
                return File.ReadAllBytes(sPdf);
            }
            finally
            {
                Directory.Delete(sDir, true);
            }
        }
    }
}
