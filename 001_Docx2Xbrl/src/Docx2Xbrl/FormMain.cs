/*
 * Runs one batch job from a small progress window, then ends the process. On its first activation
 * it either copies descriptive table cells from a previous-year Word document into the current
 * one, or it builds an XBRL instance from Word tables and then, if asked, posts an XBRL file to
 * the register's web service for validation or for HTML or PDF rendering. To build the instance it
 * loads the taxonomy CSV files into shared Utility dictionaries, writes the header and the
 * contexts, and passes Word cells through the table handlers into WriteVoceXbrl. WriteVoceXbrl
 * formats each value by its taxonomy type and drops duplicates. The context ids that InsertContext
 * stores in Utility must exist before any fact is written, and every mode writes its errors to a
 * return file and a log opened for that run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Application = System.Windows.Forms.Application;


namespace Docx2Xbrl
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Records one descriptive table whose formatted text could not be read from the clipboard,
        /// so that processa_html_tds can look it up later in a saved HTML copy of the document.
        /// </summary>
        private class HtmlTDS
        {
            /// <summary>
            /// Word table name; estrai_html_da_tmp searches the HTML for a bookmark with exactly
            /// this name.
            /// </summary>
            public string s_word_ref;
            public string s_taxo_ref;
            /// <summary>
            /// Word table row, passed on to WriteVoceXbrl so its warning messages can name the
            /// source cell.
            /// </summary>
            public int i_riga;
            public HtmlTDS( string s_word = "", string s_taxo = "", int i = 0)
            {
                s_word_ref = s_word;
                s_taxo_ref = s_taxo;
                i_riga = i;
            }
        }
        /// <summary>
        /// ElabTabDesc fills this list when clipboard reads fail. Once it holds an entry, the
        /// clipboard is no longer tried, so every later formatted cell is queued here too, in
        /// document order.
        /// </summary>
        List<HtmlTDS> l_html_tds;

        /// <summary>
        /// CaricaListaCnv rebuilds this list for each description copy, and ConvertiDescrizioni
        /// clears it at the end. RiportaDesc reads each entry's tFrom and tTo tables, which must be
        /// attached before it runs.
        /// </summary>
        List<CnvDesc> m_pListaCnv = null; 
        //Questa variabile contiene l'elenco delle conversioni da fare in fase di conversione delle descrizioni

        public class x_riga_tabella
        {
            /// <summary>
            /// Buffers one prospectus cell (taxonomy item, raw text, period 'C' or 'P', column)
            /// when gbNullTabValues is set. The table handlers can then decide, after seeing the
            /// whole row, whether zeros should be forced out.
            /// </summary>
            public x_riga_tabella(string s_voce = "", string s_val = "", string s_per = "", int i = 0)
            {
                s_voce_taxo = s_voce;
                s_valore = s_val;
                s_periodo = s_per;
                i_col = i;
            }

            public string s_voce_taxo;
            public string s_valore = "";
            /// <summary>
            /// 'P' when the mapped item ended in ':prev', otherwise 'C'; WriteVoceXbrl uses it to
            /// choose between the previous and the current context ids.
            /// </summary>
            public string s_periodo;
            public int i_col;
        }

        /// <summary>
        /// Reads the mapping file line by line. Each line is split on ';' and needs at least two
        /// fields; the first two are converted by Utility.atoi into source and destination table
        /// numbers. Pairs where either number is not above zero are skipped. Returns false if the
        /// file cannot be opened or if no valid pair is found, and ConvertiDescrizioni then never
        /// starts Word.
        /// </summary>
        bool CaricaListaCnv(string sFileDef, StreamWriter swFileErr)
        {
            m_pListaCnv = new List<CnvDesc>();

            StreamReader swDef = null;
            try
            {
                // An open failure is reported on the return stream; the mapping list stays empty
                // and the method returns false.
                swDef = new StreamReader(sFileDef); //apre il flusso in lettura
            }
            catch (Exception ex)
            {
                swFileErr.WriteLine("Errore in accesso file definizioni " + sFileDef + ": " + ex.Message);
                return false;
            }


            string sRiga;
            while ((sRiga = swDef.ReadLine()) != null) //legge una riga da file
            {
                // The whole line is trimmed before splitting and each field is trimmed again
                // below, so spaces around separators do not matter.
                string[] sVetValori = sRiga.Trim().Split(';'); //carica un vettore con i singoli elementi trovati
                if (sVetValori.Count() >= 2)
                {
                    int iFrom = Utility.atoi(sVetValori[0].Trim()); //estae il primo valore
                    int iTo = Utility.atoi(sVetValori[1].Trim()); //estrae il secondo valore
                    // Only pairs with both numbers positive are kept. Example: '3;5' adds the pair
                    // 3 to 5, while '0;5' or a line with a single field adds nothing.
                    if (iFrom > 0 && iTo > 0)
                    {
                        m_pListaCnv.Add(new CnvDesc(iFrom, iTo));
                    }
                }
            }
            swDef.Close();

            // An empty list counts as failure even when the file was read without errors.
            return (m_pListaCnv.Count > 0) ? true : false;

        }


        /// <summary>
        /// Linear search for the first entry with the given source table number, or null if there
        /// is none. When the mapping file repeats a number, the earlier line wins.
        /// </summary>
        CnvDesc CercaFrom(int iFrom)
        {

            for (int i = 0; i < m_pListaCnv.Count; i++)
            {
                if (m_pListaCnv[i].m_iFrom == iFrom)
                    return m_pListaCnv[i];
            }
            return null;

        }

        /// <summary>
        /// Same search as CercaFrom, keyed on the destination table number; returns the first match
        /// or null.
        /// </summary>
        CnvDesc CercaTo(int iTo)
        {
            for (int i = 0; i < m_pListaCnv.Count; i++)
            {
                if (m_pListaCnv[i].m_iTo == iTo)
                    return m_pListaCnv[i];
            }
            return null;
        }

        /// <summary>
        /// Numera le tabelle del documento (da 1, nell'ordine di Word) e aggancia ciascuna alla voce
        /// della definizione che ne porta il numero: tFrom per il documento sorgente (bFrom), tTo per
        /// quello di destinazione. Restituisce in iNumTab il numero di tabelle e scrive su swErr ogni
        /// numero della definizione che il documento non ha. False solo se Word da' errore.
        /// </summary>
        bool CaricaElencoTabelle(bool bFrom, string sNomeDoc, Document oDoc, StreamWriter swErr, out int iNumTab)
        {
            iNumTab = 0;
            try
            {
                iNumTab = oDoc.Tables.Count;
                for (int i = 1; i <= iNumTab; i++)
                {
                    CnvDesc oCnv = bFrom ? CercaFrom(i) : CercaTo(i);
                    if (oCnv != null)
                    {
                        if (bFrom)
                            oCnv.tFrom = oDoc.Tables[i];
                        else
                            oCnv.tTo = oDoc.Tables[i];
                    }
                }

                //tabelle della definizione non presenti nel documento
                foreach (CnvDesc oCnv in m_pListaCnv)
                {
                    int iTab = bFrom ? oCnv.m_iFrom : oCnv.m_iTo;
                    if (iTab > iNumTab)
                        swErr.WriteLine("Tabella n. " + iTab.ToString() + " non presente in " + sNomeDoc);
                }
                return true;
            }
            catch (Exception ex)
            {
                swErr.WriteLine("Errore lettura tabelle di " + sNomeDoc + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a new Word automation instance from a fixed COM class id, casts it to the Word
        /// Application interface and switches off Word's alert dialogs so automation calls do not
        /// stop on prompts. The Refresh and DoEvents calls keep the progress window painted around
        /// the slow start. On failure the error goes to swFileErr and null is returned, so callers
        /// must test the result.
        /// </summary>
        Microsoft.Office.Interop.Word.Application ApriWord(StreamWriter swFileErr)
        {

            Microsoft.Office.Interop.Word.Application oW = null;
            try
            {

                pBar.Refresh();
                Application.DoEvents();
                oW = new Microsoft.Office.Interop.Word.Application();

                // With alerts off, Open, Close and Paste never wait for a user answer in the
                // hidden Word instance.
                oW.DisplayAlerts = WdAlertLevel.wdAlertsNone;

                pBar.Refresh();
                Application.DoEvents();
            }

            catch (Exception ex)
            {

                swFileErr.WriteLine("Errore avvio Word: " + ex.Message);
                // QuitWord ignores null, so this cleanup is harmless when CreateInstance itself
                // threw.
                QuitWord(oW);
                oW = null;
            }

            return oW;

        }

        /// <summary>
        /// Quits Word without saving changes; the first Quit argument is false. Any COM error is
        /// swallowed so cleanup paths never throw, and a null instance is skipped.
        /// </summary>
        void QuitWord(Microsoft.Office.Interop.Word.Application pWord)
        {
            if (pWord != null)
            {
                try
                {
                    Object oMis = System.Reflection.Missing.Value;
                    // Quit is called through the _Application interface because the Application
                    // class also exposes a Quit event with the same name.
                    object oFalse = false;
                    ((_Application)pWord).Quit(ref oFalse, ref oMis, ref oMis);
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Opens a document through the positional Documents.Open COM signature. Only FileName,
        /// ReadOnly and ConfirmConversions are set (ConfirmConversions false, so no conversion
        /// dialog appears); every other optional argument receives Missing. On error it logs the
        /// path and message and returns null.
        /// </summary>
        Microsoft.Office.Interop.Word.Document ApriDocx(string sDocx, Boolean bReadOnly, Microsoft.Office.Interop.Word.Application pWord, StreamWriter swFileErr)
        {
            Object oMissing = System.Reflection.Missing.Value;
            Object strDocx = sDocx;
            Object ReadOnly = bReadOnly;
            Microsoft.Office.Interop.Word.Document pDoc;
            try
            {
                pBar.Refresh();
                Application.DoEvents();


                Object ConfirmConversions = false;
                // Argument positions are fixed by the COM signature: position 3 is ReadOnly and
                // position 12 is ConfirmConversions.
                pDoc = pWord.Documents.Open(ref strDocx, ref oMissing, ref ReadOnly, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref ConfirmConversions, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                pBar.Refresh();
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                swFileErr.WriteLine("Errore accesso a " + sDocx + ": " + ex.Message);

                return null;
            }
            return pDoc;
        }

        /// <summary>
        /// Closes the document and saves only when bSave is true. On success it returns null so the
        /// caller can overwrite its reference; if Close throws, the original reference comes back.
        /// ConvertiDescrizioni relies on this: after a saving close it calls ChiudiDocx on the same
        /// variable again, which is then null and does nothing.
        /// </summary>
        Microsoft.Office.Interop.Word.Document ChiudiDocx(Microsoft.Office.Interop.Word.Document oDoc, Boolean bSave, StreamWriter swErr)
        {
            if (oDoc != null)
            {
                try
                {
                    Object oMis = System.Reflection.Missing.Value;
                    _Document oWD = oDoc;
                    Object oSave = bSave;
                    oWD.Close(ref oSave, ref oMis, ref oMis);
                    // Setting the local to null is what the caller receives as the sign that the
                    // document is closed.
                    oDoc = null;
                }
                catch
                {
                }
            }
            return oDoc;
        }

        /// <summary>
        /// For each mapping pair with both tables present, copies cell (2,1) of the source table
        /// through the clipboard and pastes it over cell (2,1) of the destination, so formatting
        /// travels with the text. It then sets paragraph spacing before and after to zero in the
        /// pasted cell. The progress bar steps once per pair that has a source table. Any exception
        /// stops the loop and returns false, and the destination is then closed without saving.
        /// </summary>
        bool RiportaDesc(Microsoft.Office.Interop.Word.Application pWord, Microsoft.Office.Interop.Word.Document fromDoc, Microsoft.Office.Interop.Word.Document toDoc, StreamWriter swErr)
        {
          bool bRes= false;
          try
          {
            for (int k = 0; k < m_pListaCnv.Count; k++)
            {
              Table oFromTab = m_pListaCnv[k].tFrom;
              Table oTo = m_pListaCnv[k].tTo;
              // The progress step also counts pairs whose destination table is missing, so the bar
              // reflects source tables visited, not copies made.
              if (oFromTab != null)
              {
                ++pBar.Value;
                pBar.Refresh();
                Application.DoEvents();
              }
              if (oFromTab!=null && oTo!=null)
              {
                //scrive prima la cella in corrente
                Cell oFrom = oFromTab.Cell(2, 1);
                oFrom.Range.Select();
                oFrom.Range.Copy();
                Cell oDest = oTo.Cell(2, 1);
                oDest.Range.Select();
                // Paste replaces the whole destination cell content, so any text already in this
                // year's cell is lost.
                oDest.Range.Paste();

                // Zeroing the spacing removes paragraph gaps the pasted text may have brought from
                // the source document.
                oDest.Range.Paragraphs.SpaceAfter=0.0f;
                oDest.Range.Paragraphs.SpaceBefore=0.0f;
              }
            }
              bRes= true;
            }
            catch (Exception ex)
            {
              swErr.WriteLine("Errore copia descrizioni: " + ex.Message);
            }
          return bRes;

        }


    /// <summary>
    /// Description-copy mode. It opens the log (append) and the return file (overwrite), loads the
    /// mapping, starts one Word instance, and opens last year's document read-only and this year's
    /// for writing. After indexing the tables of both, it copies the cells and saves the
    /// destination only if RiportaDesc succeeded. If either stream cannot be opened the method
    /// returns at once with no output at all.
    /// </summary>
    void ConvertiDescrizioni()
    {
      lblOp.Text = "Analisi documento anno precedente...";
      pBar.Style = ProgressBarStyle.Marquee;
      Application.DoEvents();
      string sFileLog;
      // An empty configured log path means the log is kept next to the executable as
      // Docx2XBRL.log.
      if (Utility.gsFileLog == "")
        sFileLog = Application.StartupPath + @"\Docx2XBRL.log";
      else
        sFileLog = Utility.gsFileLog;

      StreamWriter swLog = null;
      StreamWriter swErr = null;

      try
      {
        // The log keeps the history of all runs, while the return file is recreated and holds only
        // this run's errors.
        swLog = new StreamWriter(sFileLog, true); //apre il flusso in scrittura
        swErr = new StreamWriter(Utility.gsFileRitorno, false); //apre il flusso in scrittura
      }
      catch
      {
        // Whichever stream did open is closed before returning, so no file handle stays open.
        if (swLog != null)
          swLog.Close();
        if (swErr != null)
          swErr.Close();
        return;
      }

      this.Cursor = Cursors.WaitCursor;

      swLog.WriteLine("");
      swLog.WriteLine("********************");

      swLog.WriteLine("Versione: " + Utility.gsVersione);
      swLog.WriteLine("Inizio conversione descrizioni " + DateTime.Now.ToString());
      swLog.WriteLine("Definizione: " + Utility.gsCnvCsv);
      swLog.WriteLine("Sorgente: " + Utility.gsFileCnvDa);
      swLog.WriteLine("Destinazione: " + Utility.gsFileCnvA);

        // Without a valid mapping, Word is never started and only the log header is written.
        if (CaricaListaCnv(Utility.gsCnvCsv, swErr))
      {
        Microsoft.Office.Interop.Word.Application pWord = ApriWord(swErr);
        if (pWord != null)
        {
          string sNomeFromDoc = Path.GetFileName(Utility.gsFileCnvDa);
          string sNomeToDoc = Path.GetFileName(Utility.gsFileCnvA);
          Microsoft.Office.Interop.Word.Document fromDoc = ApriDocx(Utility.gsFileCnvDa, true, pWord, swErr);
          Microsoft.Office.Interop.Word.Document toDoc = ApriDocx(Utility.gsFileCnvA, false, pWord, swErr);
          if (fromDoc != null && toDoc != null)
          {
            int iFromNumTab=0;
            int iToNumTab=0;
            // Both documents must be indexed; if the first indexing fails, the second is not
            // attempted because && short-circuits.
            if (CaricaElencoTabelle(true, sNomeFromDoc, fromDoc, swErr, out iFromNumTab) &&
              CaricaElencoTabelle(false, sNomeToDoc, toDoc, swErr, out iToNumTab))
            {
              // The source table count sets the progress maximum because RiportaDesc steps once
              // per pair with a source table.
              pBar.Maximum = iFromNumTab;
              pBar.Value = 0;
              pBar.Style = ProgressBarStyle.Continuous;
              pBar.Refresh();
              lblOp.Text = "Reperimento testi descrittivi...";
              if (RiportaDesc(pWord, fromDoc, toDoc, swErr))
              {
                toDoc = ChiudiDocx(toDoc, true, swErr);
              }

            }
          }

          // The source was opened read-only and is always closed without saving; the destination
          // is closed unsaved here only when it is still open, that is when the copy or the
          // indexing failed.
          ChiudiDocx(fromDoc, false, swErr);
          ChiudiDocx(toDoc, false, swErr);
          QuitWord(pWord);

        }
        // The mapping is cleared even when Word could not start.
        m_pListaCnv.Clear();
      }
      this.Cursor = Cursors.Default;

      swLog.Close();
      swLog.Dispose();
      swErr.Close();
      swErr.Dispose();

    }


        /// <summary>
        /// Used only for the IsNumeric checks in WriteVoceXbrl and WriteAnagra.
        /// </summary>
        Utility pUtil = new Utility();

        /// <summary>
        /// When a calling window is present, the form starts minimized; FormMain_Shown then hides
        /// it and starts the work.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            if (Utility.has_caller_wnd == true)
            {
                this.WindowState = FormWindowState.Minimized;
            }
            l_html_tds = new List<HtmlTDS>();
        }

        /// <summary>
        /// Holds 'item;period' keys of facts already written. WriteVoceXbrl skips any non-tuple
        /// fact whose key is present, so each such item appears at most once per period. LoadDati
        /// clears it at the start of every generation run.
        /// </summary>
        Dictionary<string, string> pdicVociWritten = new Dictionary<string, string>();
        /// <summary>
        /// Holds 'item;C' and 'item;P' for every item handled by ElabTabBilancio. WriteVoceXbrl
        /// refuses to write these keys again, so once a balance sheet table has handled an item, no
        /// other table can write that item. This holds even if the balance sheet left the item
        /// empty.
        /// </summary>
        Dictionary<string, string> pdicVociBilancio = new Dictionary<string, string>();
        /// <summary>
        /// Makes sure the hide-and-run path in FormMain_Shown happens only on the first Shown
        /// event.
        /// </summary>
        bool b_shown = false;

        /// <summary>
        /// With a calling window, the form hides itself and calls FormMain_Activated directly so
        /// the job starts even though the window is not visible. The counter in FormMain_Activated
        /// lets the job run only once, whichever path reaches it first.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            if (b_shown == false)
            {
                b_shown = true;
                if (Utility.has_caller_wnd == true)
                {
                    Visible = false;
                    FormMain_Activated(null, null);
                }
            }
        }

        /// <summary>
        /// Looks up an item in pdicTaxo under the 'itcc-ci_' prefix that taxo.csv keys carry, and
        /// returns that row split on ';'. Returns null if the item is absent. The table handlers
        /// read field 2 of the result as the XBRL data type.
        /// </summary>
        string[] _carica_taxo(string sVoceTaxo)
        {

            string sVal = "";

            string sVoceTaxoPre = "itcc-ci_" + sVoceTaxo;
            // TryGetValue overwrites sVal with null on a miss, so the initial empty string never
            // survives an unknown item.
            Utility.pdicTaxo.TryGetValue(sVoceTaxoPre, out sVal);
            if (sVal == null)
            {
                return null;
            }

            return sVal.Trim().Split(';');

        }


        /// <summary>
        /// Builds the window title, with the version appended only when gbRiportaVersione is set.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            if (Utility.gbRiportaVersione)
                this.Text = Utility.gsTitle + " - Versione " + Utility.gsVersione;
            else
                this.Text = Utility.gsTitle;

            // Without the progress view the window is made fully transparent and minimized; the
            // job itself still runs.
            if (Utility.gbViewProgress == false)
            {
                Opacity = 0;
                WindowState = FormWindowState.Minimized;
            }
        }

        private void GestisciOperazioni()
        {
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds every lookup table for a generation run from CSV files under gsDirRadice.
        /// taxo.csv goes into pdicTaxo keyed by item; the balance sheet (and, where present,
        /// cash-flow) file goes into pdicTaxoBil keyed 'table;row'; taxo-descrizioni.csv goes into
        /// pdicTaxoDesc keyed by table; and every CSV in taxo-prospetti goes into pdicTaxoTab keyed
        /// 'FILENAME;row'. sMessage follows the current step, so an exception (missing file, or a
        /// duplicate key rejected by Dictionary.Add) is reported with the step where loading
        /// stopped. Returns false in that case.
        /// </summary>
        private Boolean LoadDati(StreamWriter swLog, StreamWriter swErr, out string sMessage)
        {
            string sKey;

            sMessage = "";

            try
            {

                // All dictionaries are emptied first, so a second run in the same process cannot
                // collide with keys from the first.
                Utility.pdicTaxo.Clear();
                Utility.pdicTaxoBil.Clear(); //non viene letto da db ma da file bilancio e rendiconto
                Utility.pdicTaxoDesc.Clear();
                Utility.pdicTaxoTab.Clear();
                pdicVociWritten.Clear();
                pdicVociBilancio.Clear();
                string sLine = "";
                string[] sVet;
                int iRow = 0;

                sMessage = lblOp.Text = "Caricamento della tassonomia...";
                // In taxo.csv the first line is a header and blank lines are skipped; any repeated
                // first field makes Add throw and aborts the whole load.
                using (StreamReader swFile = new System.IO.StreamReader(Utility.gsDirRadice + @"\taxo.csv")) //apre il flusso in lettura
                {
                    while ((sLine = swFile.ReadLine()) != null) //legge una riga da file
                    {
                        iRow += 1;
                        sLine = sLine.Trim();
                        if (iRow > 1 && sLine != "")
                        {
                            sVet = sLine.Split(';'); //carica un vettore con i singoli elementi trovati

                            Utility.pdicTaxo.Add(sVet[0].Trim(), sLine);
                        }
                    } //Fine While

                    swFile.Close();
                    swFile.Dispose();
                }

                string sFileTaxoBilancio = "";
                string sFileTaxoRendiconto = "";

                iRow = 0;

                sMessage = lblOp.Text = "Caricamento della tassonomia di bilancio...";

                //calcolo dei file di bilancio e rendiconto da caricare
                if (Utility.gsTipoBil == "ESE")
                {
                    sFileTaxoBilancio = Utility.gsDirRadice + @"\taxo-bilancio-ese.csv";
                    sFileTaxoRendiconto = Utility.gsDirRadice + @"\taxo-rendiconto-ese.csv";
                }
                else if (Utility.gsTipoBil == "ABB")
                {
                    sFileTaxoBilancio = Utility.gsDirRadice + @"\taxo-bilancio-abb.csv";
                    sFileTaxoRendiconto = Utility.gsDirRadice + @"\taxo-rendiconto-ese.csv";
                }
                else if (Utility.gsTipoBil == "CONS")
                {
                    sFileTaxoBilancio = Utility.gsDirRadice + @"\taxo-bilancio-con.csv";
                    sFileTaxoRendiconto = Utility.gsDirRadice + @"\taxo-rendiconto-con.csv";
                }
                else if (Utility.gsTipoBil == "MICR")
                    sFileTaxoBilancio = Utility.gsDirRadice + @"\taxo-bilancio-mic.csv";

                //il rendiconto viene caricato solo per le tassonomie che lo prevedono
                if (Utility.gTAXO_RIF != "2016-11-14" && Utility.gTAXO_RIF != "2017-07-06" && Utility.gTAXO_RIF != "2018-11-04")
                    sFileTaxoRendiconto = "";


                //caricamento taxo-bilancio.csv
                if (sFileTaxoBilancio != "") //taxo-bilancio.csv
                {
                    // iRow is reset above, so here it skips the balance file's header line. The
                    // cash-flow loop uses its own rowCount for that, because iRow keeps counting
                    // across both files.
                    using (StreamReader swFile2 = new System.IO.StreamReader(sFileTaxoBilancio))
                    {
                        while ((sLine = swFile2.ReadLine()) != null) //legge una riga da file
                        {
                            iRow = iRow + 1;
                            sLine = sLine.Trim();
                            sVet = sLine.Split(';');

                            if (iRow > 1 && sLine != "")
                            {
                                // Rows with an empty second field have no row number and are skipped.
                                // Fields 'AB' and '7' give the key 'AB;7', which is the same form
                                // RetVoceTaxo builds from a table name and a Word row.
                                if (sVet[1].Trim() != "")
                                {
                                    sKey = sVet[0].Trim() + ";" + sVet[1].Trim();
                                    Utility.pdicTaxoBil.Add(sKey, sLine);
                                }
                            }
                        }

                        swFile2.Close();
                        swFile2.Dispose();
                    }

                    //se presente viene caricato il taxo-rendiconto.csv                
                    if (sFileTaxoRendiconto != "")
                    {
                        sMessage = lblOp.Text = "Caricamento della tassonomia di rendiconto...";

                        // Cash-flow rows go into the same dictionary as balance rows, so a table
                        // name and row number present in both files makes Add throw.
                        using (StreamReader swFile3 = new System.IO.StreamReader(sFileTaxoRendiconto))
                        {
                            int rowCount = 0;
                            while ((sLine = swFile3.ReadLine()) != null) //legge una riga da file
                            {
                                iRow = iRow + 1;
                                rowCount = rowCount + 1;
                                sLine = sLine.Trim();
                                sVet = sLine.Split(';');
                                if (rowCount > 1 && sLine != "")
                                {
                                    if (sVet[1].Trim() != "")
                                    {
                                        sKey = sVet[0].Trim() + ";" + sVet[1].Trim();
                                        Utility.pdicTaxoBil.Add(sKey, sLine);
                                    }
                                }
                            }
                            swFile3.Close();
                            swFile3.Dispose();
                        }
                    }
                }

                sMessage = lblOp.Text = "Caricamento delle descrizioni...";
                //taxo-descrizioni.csv
                using (StreamReader swFile4 = new System.IO.StreamReader(Utility.gsDirRadice + @"\taxo-descrizioni.csv"))
                {
                    while ((sLine = swFile4.ReadLine()) != null) //legge una riga da file
                    {
                        sLine = sLine.Trim();
                        if (sLine != "")
                        {
                            sVet = sLine.Split(';');

                            Utility.pdicTaxoDesc.Add(sVet[0].Trim(), sLine);
                        }
                    }
                    swFile4.Close();
                    swFile4.Dispose();
                }


                sMessage = lblOp.Text = "Caricamento dei prospetti...";
                //taxo-prospetti
                string[] sListaFilepatch = System.IO.Directory.GetFiles(Utility.gsDirRadice + @"\taxo-prospetti\", "*.csv", SearchOption.TopDirectoryOnly);
                string nomeFileProspetto = "";
                int iUltimaBarra = 0;
                foreach (string strFile in sListaFilepatch)
                {
                    using (StreamReader swFile5 = new System.IO.StreamReader(strFile))
                    {
                        iUltimaBarra = strFile.LastIndexOfAny(@"\/".ToCharArray());
                        // The name is cut after the last backslash (or slash, as Mono joins the name),
                        // so the directory part never enters the key.
                        nomeFileProspetto = strFile.Substring(iUltimaBarra + 1);
                        nomeFileProspetto = nomeFileProspetto.ToUpper();
                        nomeFileProspetto = nomeFileProspetto.Replace(".CSV", "");
                        sMessage = lblOp.Text = "Caricamento del prospetto " + nomeFileProspetto + " ...";
                        int rigaProspetto = 0;
                        while ((sLine = swFile5.ReadLine()) != null) //legge una riga da file
                        {
                            rigaProspetto = rigaProspetto + 1;
                            sMessage = "Caricamento del prospetto " + nomeFileProspetto + " riga: " + rigaProspetto.ToString();
                            sVet = sLine.Split(';');

                            // Lines whose first field is empty or '0' are skipped; this also drops
                            // blank lines, because splitting an empty string yields one empty field.
                            if (sVet[0].Trim() != "" && sVet[0].Trim() != "0")
                            {
                                sKey = nomeFileProspetto + ";" + sVet[0].Trim();
                                Utility.pdicTaxoTab.Add(sKey, sLine);
                            }
                        }
                        swFile5.Close();
                        swFile5.Dispose();
                    }
                    // Cleared after each file so that an error in the next file's open is not
                    // reported with a stale row number.
                    sMessage = "";
                }

                return true;

            }
            catch (System.Exception ex)
            {
                // Trailing dots, spaces and punctuation are stripped from the progress text before
                // ': ' and the exception message are appended. 'Caricamento delle descrizioni...'
                // becomes 'Caricamento delle descrizioni: ' followed by the error.
                if (sMessage != "")
                {
                    sMessage = sMessage.TrimEnd(" .:,;".ToCharArray());
                    sMessage = sMessage + ": ";
                }
                sMessage = sMessage + ex.Message;
                swErr.WriteLine(sMessage);
                swLog.WriteLine(sMessage);
                return false;
            }
        }

        /// <summary>
        /// Writes one XBRL context. Its id is 'p' (when bPrev) or 'c', then the year, '_' and
        /// sTipo, e.g. cYYYY_d. The context has a fixed entity identifier, an instant when sTipo is
        /// 'i' or a start/end pair when it is 'd', and a fixed scenario. Any other sTipo writes an
        /// empty period element. Returns false after logging a write error.
        /// </summary>
        private Boolean InsertPeriod(StreamWriter swXbrl, StreamWriter swLog, StreamWriter swErr, string sAnno, string sTipo, string sStartDate, string sEndDate, Boolean bPrev)
        {
            try
            {
                if (bPrev)
                {
                    // These ids must match the ones InsertContext stores in Utility, because facts
                    // refer to contexts only by id.
                    swXbrl.WriteLine("  <context id=\"p" + sAnno + "_" + sTipo + "\">");
                }
                else
                {
                    swXbrl.WriteLine("  <context id=\"c" + sAnno + "_" + sTipo + "\">");
                }
                swXbrl.WriteLine("    <entity>");
                swXbrl.WriteLine("      <identifier scheme=\"http://www.infocamere.it\">00000000001</identifier>");
                swXbrl.WriteLine("    </entity>");
                swXbrl.WriteLine("    <period>");
                if (sTipo == "i")
                {
                    swXbrl.WriteLine("      <instant>" + sEndDate + "</instant>");
                }
                if (sTipo == "d")
                {
                    swXbrl.WriteLine("      <startDate>" + sStartDate + "</startDate>");
                    swXbrl.WriteLine("      <endDate>" + sEndDate + "</endDate>");
                }
                swXbrl.WriteLine("    </period>");
                swXbrl.WriteLine("    <scenario>");
                // Every context carries the same scenario value, whichever period it describes.
                swXbrl.WriteLine("      <itcc-ci:scen>itcc-ci:depositato</itcc-ci:scen>");
                swXbrl.WriteLine("    </scenario>");
                swXbrl.WriteLine("  </context>");
                return true;
            }
            catch (System.Exception ex)
            {

                swErr.WriteLine(ex.Message);
                swLog.WriteLine(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// gsDateBil holds eight-digit ddmmyyyy dates at offsets 0, 9, 18 and 27, and each is
        /// reordered to yyyy-mm-dd by fixed substrings. The date at offset 9 becomes the current
        /// instant and the current duration's end, and it supplies the year in the ids; offset 0 is
        /// the duration's start. Offsets 27 and 18 play the same roles for the previous period,
        /// which is written only when b_check holds. The ids are stored in Utility for
        /// WriteVoceXbrl and WriteAnagra, so this must run before any fact is written.
        /// </summary>
        private Boolean InsertContext(StreamWriter swXbrl, StreamWriter swLog, StreamWriter swErr)
        {
            try
            {

                string sPrecStartDate = "";
                string sPrecEndDate = "";

                string sCurStartDate = "";
                string sCurEndDate = "";

                string sAnnoPrec = "";
                string sAnnoCor = "";

                Boolean b_check = false;
                // A separator found beyond index 1 turns on the previous-period block, which reads
                // characters up to index 34. When it is off, the previous ids in Utility keep
                // their earlier values, and WriteVoceXbrl treats empty ids as a missing period.
                if (Utility.gsDateBil.IndexOf(";") > 1)
                {
                    b_check = true;
                }

                if (b_check == true)
                {
                    //esercizio precedente
                    sPrecStartDate = Utility.gsDateBil.Substring(31, 4);
                    sPrecStartDate = sPrecStartDate + '-' + Utility.gsDateBil.Substring(29, 2);
                    sPrecStartDate = sPrecStartDate + '-' + Utility.gsDateBil.Substring(27, 2);

                    sPrecEndDate = Utility.gsDateBil.Substring(22, 4);
                    sPrecEndDate = sPrecEndDate + '-' + Utility.gsDateBil.Substring(20, 2);
                    sPrecEndDate = sPrecEndDate + '-' + Utility.gsDateBil.Substring(18, 2);

                    // The year in the previous ids comes from the date at offset 27, the one also
                    // used as the previous instant.
                    sAnnoPrec = sPrecStartDate.Substring(0, 4);
                    string sPrecInstant = "p" + sAnnoPrec + "_i";
                    string sPrecDuration = "p" + sAnnoPrec + "_d";

                    // Stored globally so that WriteVoceXbrl, ElabTabBilancio and WriteAnagra can
                    // pick contexts without passing them around.
                    Utility.gsContextPrecInstant = sPrecInstant;
                    Utility.gsContextPrecDuration = sPrecDuration;


                    // Argument order matters: InsertPeriod takes start then end, so the instant
                    // receives the offset-27 date, and the duration runs from the offset-18 date
                    // to the offset-27 date.
                    InsertPeriod(swXbrl, swLog, swErr, sAnnoPrec, "i", "", sPrecStartDate, true);
                    InsertPeriod(swXbrl, swLog, swErr, sAnnoPrec, "d", sPrecEndDate, sPrecStartDate, true);
                }

                //esercizio corrente
                sCurStartDate = Utility.gsDateBil.Substring(13, 4);
                sCurStartDate = sCurStartDate + '-' + Utility.gsDateBil.Substring(11, 2);
                sCurStartDate = sCurStartDate + '-' + Utility.gsDateBil.Substring(9, 2);

                // Characters 0-1 are the day, 2-3 the month and 4-7 the year, so the first date in
                // gsDateBil is rebuilt as yyyy-mm-dd.
                sCurEndDate = Utility.gsDateBil.Substring(4, 4);
                sCurEndDate = sCurEndDate + '-' + Utility.gsDateBil.Substring(2, 2);
                sCurEndDate = sCurEndDate + '-' + Utility.gsDateBil.Substring(0, 2);

                sAnnoCor = sCurStartDate.Substring(0, 4);
                string sCurInstant = "c" + sAnnoCor + "_i";
                string sCurDuration = "c" + sAnnoCor + "_d";

                Utility.gsContextCurInstant = sCurInstant;
                Utility.gsContextCurDuration = sCurDuration;

                // The current instant uses the offset-9 date; the duration goes from the offset-0
                // date to the offset-9 date.
                InsertPeriod(swXbrl, swLog, swErr, sAnnoCor, "i", "", sCurStartDate, false);
                InsertPeriod(swXbrl, swLog, swErr, sAnnoCor, "d", sCurEndDate, sCurStartDate, false);

                //unit
                swXbrl.WriteLine("  <unit id=\"EUR\">");
                swXbrl.WriteLine("    <measure>iso4217:EUR</measure>");
                swXbrl.WriteLine("  </unit>");

                // Three units are always declared; WriteVoceXbrl refers to EUR, shares and pure by
                // exactly these ids.
                swXbrl.WriteLine("  <unit id=\"shares\">");
                swXbrl.WriteLine("    <measure>xbrli:shares</measure>");
                swXbrl.WriteLine("  </unit>");


                swXbrl.WriteLine("  <unit id=\"pure\">");
                swXbrl.WriteLine("    <measure>xbrli:pure</measure>");
                swXbrl.WriteLine("  </unit>");


                return true;


            }
            catch (System.Exception ex)
            {

                swErr.WriteLine(ex.Message);
                swLog.WriteLine(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Writes the XML declaration, the root xbrl element with the standard namespaces plus one
        /// for the filing type, and the schemaRef, then the contexts through InsertContext. The
        /// root element is left open; Gestione closes it after all facts are written.
        /// </summary>
        private Boolean InitXbrl(StreamWriter swXbrl, StreamWriter swLog, StreamWriter swErr)
        {

            try
            {
                lblOp.Text = "Scrittura file xbrl...";

                Utility.send_msg_to_caller(0, 400, "Scrittura file xbrl");

                swXbrl.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                // gsTipoBil maps to a lower-case suffix used in the namespace prefix and in the
                // schema file name. ESE gives the prefix itcc-ci-ese and a schema file named
                // itcc-ci-ese- followed by the taxonomy id and '.xsd'. An unknown type leaves the
                // suffix empty.
                string sTipoBilancio = "";
                if (Utility.gsTipoBil == "ABB")
                    sTipoBilancio = "abb";

                if (Utility.gsTipoBil == "ESE")
                    sTipoBilancio = "ese";

                if (Utility.gsTipoBil == "CONS")
                    sTipoBilancio = "cons";

                if (Utility.gsTipoBil == "MICR")
                    sTipoBilancio = "micr";

                // The taxonomy id gTAXO_RIF is part of both namespace URIs, so it must match the
                // taxonomy the CSV files were built from.
                swXbrl.WriteLine("<xbrl xmlns=\"http://www.xbrl.org/2003/instance\" xmlns:link=\"http://www.xbrl.org/2003/linkbase\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" xmlns:iso4217=\"http://www.xbrl.org/2003/iso4217\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" xmlns:itcc-ci=\"http://www.infocamere.it/itnn/fr/itcc/ci/" + Utility.gTAXO_RIF + "\" xmlns:itcc-ci-" + sTipoBilancio + "=\"http://www.infocamere.it/itnn/fr/itcc/ci/" + sTipoBilancio + "/" + Utility.gTAXO_RIF + "\">");
                swXbrl.WriteLine("  <link:schemaRef xlink:type=\"simple\" xlink:arcrole=\"http://www.w3.org/1999/xlink/properties/linkbase\" xlink:href=\"itcc-ci-" + sTipoBilancio + "-" + Utility.gTAXO_RIF + ".xsd\"/>");

                // A context failure makes the method return false, but the header already written
                // stays in the file.
                if (InsertContext(swXbrl, swLog, swErr) == false)
                    return false;

                return true;
            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message);
                swLog.WriteLine(ex.Message);
                return false;
            }

        }


        // Method to upload a file to a server
        private static readonly Encoding encoding = Encoding.UTF8;
        /// <summary>
        /// Builds a fresh boundary from a new GUID in 'N' format (32 hex digits after ten dashes),
        /// serializes the parameters with it and posts them. The same boundary string must appear
        /// both in the Content-Type header and between the parts, which is why both are built here
        /// from one value.
        /// </summary>
        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters)
        {
            string formDataBoundary = string.Format("----------{0:N}", Guid.NewGuid());
            string contentType = "multipart/form-data; boundary=" + formDataBoundary;

            byte[] formData = GetMultipartFormData(postParameters, formDataBoundary);
            return PostForm(postUrl, userAgent, contentType, formData);
        }

        // Internal class to represent a file
        // to upload via the POST Form
        public class FileParameter
        {
            /// <summary>
            /// Wraps file bytes with an optional file name and content type. GetMultipartFormData
            /// falls back to the parameter key and to application/octet-stream when these are null.
            /// </summary>
            public byte[] File { get; set; }
            public string FileName { get; set; }
            public string ContentType { get; set; }
            public FileParameter(byte[] file) : this(file, null) { }
            public FileParameter(byte[] file, string filename) : this(file, filename, null) { }
            public FileParameter(byte[] file, string filename, string contenttype)
            {
                File = file;
                FileName = filename;
                ContentType = contenttype;
            }
        }

        /// <summary>
        /// Produces a multipart/form-data body. Each parameter becomes a '--boundary' line with a
        /// Content-Disposition header, followed either by the raw file bytes (FileParameter) or by
        /// the value's text. Parts are separated by CRLF and closed by a '--boundary--' line. Parts
        /// appear in the order the dictionary enumerates them.
        /// </summary>
        private static byte[] GetMultipartFormData(Dictionary<string, object> postParameters, string boundary)
        {
            Stream formDataStream = new System.IO.MemoryStream();
            bool needsCLRF = false;

            foreach (var param in postParameters)
            {
                // Add a CRLF to allow multiple parameters to be added.
                // Skip it on the first parameter, add it to subsequent parameters.
                if (needsCLRF)
                    formDataStream.Write(encoding.GetBytes("\r\n"), 0, encoding.GetByteCount("\r\n"));

                // Setting the flag after the first part means the CRLF goes before every later
                // boundary and never before the first.
                needsCLRF = true;

                // Any value that is not a FileParameter is sent through string formatting, so
                // non-string values are sent as their ToString text.
                if (param.Value is FileParameter)
                {
                    FileParameter fileToUpload = (FileParameter)param.Value;

                    // Add just the first part of this param, since we will write the file data directly to the Stream
                    string header = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";\r\nContent-Type: {3}\r\n\r\n",
                        boundary,
                        param.Key,
                        fileToUpload.FileName ?? param.Key,
                        fileToUpload.ContentType ?? "application/octet-stream");

                    // Header byte count and bytes come from the same encoding, so the length
                    // passed to Write always matches the array.
                    formDataStream.Write(encoding.GetBytes(header), 0, encoding.GetByteCount(header));

                    // Write the file data directly to the Stream, rather than serializing it to a string.
                    formDataStream.Write(fileToUpload.File, 0, fileToUpload.File.Length);
                }
                else
                {
                    // A text part has no CRLF after its value; the next part's leading CRLF or the
                    // footer supplies it.
                    string postData = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}",
                        boundary,
                        param.Key,
                        param.Value);
                    formDataStream.Write(encoding.GetBytes(postData), 0, encoding.GetByteCount(postData));
                }
            }

            // Add the end of the request.  Start with a newline
            string footer = "\r\n--" + boundary + "--\r\n";
            // The footer starts with CRLF to end the last part, and the '--' after the boundary
            // marks the end of the body.
            formDataStream.Write(encoding.GetBytes(footer), 0, encoding.GetByteCount(footer));

            // Dump the Stream into a byte[]
            formDataStream.Position = 0;
            // After rewinding, a single Read fills the array, because a MemoryStream returns all
            // the bytes requested.
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }

        /// <summary>
        /// Sends the body as a POST with the given content type, an exact Content-Length, a fresh
        /// cookie container and the caller's user agent, then returns the response. A non-HTTP URL
        /// gives a request object that is not HttpWebRequest, and that case is raised as an
        /// exception here.
        /// </summary>
        private static HttpWebResponse PostForm(string postUrl, string userAgent, string contentType, byte[] formData)
        {
            HttpWebRequest request = WebRequest.Create(postUrl) as HttpWebRequest;

            if (request == null)
            {
                throw new NullReferenceException("request is not a http request");
            }

            // Set up the request properties.
            request.Method = "POST";
            request.ContentType = contentType;
            request.UserAgent = userAgent;
            request.CookieContainer = new CookieContainer();
            // ContentLength must be set before GetRequestStream, and it must equal the bytes
            // written.
            request.ContentLength = formData.Length;

            // Send the form data to the request.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(formData, 0, formData.Length);
                requestStream.Close();
            }

            // GetResponse throws a WebException for HTTP error statuses; the calling service
            // methods catch it and end the process.
            return request.GetResponse() as HttpWebResponse;
        }



        /// <summary>
        /// Validation mode. It shrinks the window to one status line, reads the whole file
        /// gsVal_XbrlInstance into memory, and posts it with the validation flags and the token to
        /// the register's validation endpoint. The response text is written unchanged to
        /// gsVal_Result. Any failure shows a message box with the URL and ends the process with
        /// exit code 1, so later steps in FormMain_Activated never run.
        /// </summary>
        private void CheckXbrl()
        {

            string sUrl = "https://webtelemaco.infocamere.it/teniWeb/ProcessValidateRequest";
            if (Utility.gsVal_Url != "")
                sUrl = Utility.gsVal_Url;
            try
            {
                // modifica dimensioni form per scrivere esito elaborazione
                // Impostazione altezza Form
                this.Height = 65;
                // Rimozione progressBar
                this.pBar.Visible = false;
                // Scrittura titolo form
                this.Text = "Validazione file XBRL";
                this.Refresh();
                // Impostazione label di output operazioni
                this.lblOp.Text = "Validazione file XBRL...";
                this.lblOp.Refresh();
                this.pBar.Refresh();
                this.pBar.Value = 100;
                this.pBar.Refresh();

                // Elaborazione chiama il metodo che fa la post, passa i parametri e gestisce la risposta
                FileStream fs = new FileStream(Utility.gsVal_XbrlInstance, FileMode.Open, FileAccess.Read);
                Byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();

                // Creazione della classe contenente i parametri da inviare via post
                Dictionary<string, object> postParameters = new Dictionary<string, object>();
                // serviceRequired selects the operation on the remote side; the rendering methods
                // send 'view' to a different endpoint.
                postParameters.Add("serviceRequired", "validate");
                // The flag values are trimmed and lower-cased, while the token is only trimmed.
                postParameters.Add("teberesponse", Utility.gsVal_TebeResponse.Trim().ToLower());
                postParameters.Add("showWarnings", Utility.gsVal_ShowWarnings.Trim().ToLower());
                postParameters.Add("token", Utility.gsVal_Token.Trim());
                // The full local path is sent as the part's file name, with the content type fixed
                // to multipart/form-data.
                postParameters.Add("xbrlInstanceCompletePath", new FormMain.FileParameter(bytes, Utility.gsVal_XbrlInstance, "multipart/form-data"));

                // Invio dei parametri tramite post
                // Force Framework to use TLS 1.2
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string userAgent = "";
                // With Expect: 100-continue off, the body goes out together with the headers
                // instead of waiting for an interim reply. The setting is process-wide, as is the
                // TLS choice above.
                ServicePointManager.Expect100Continue = false;
                // The response is read as UTF-8 text, which suits the textual validation report.
                using (StreamReader sr = new StreamReader(MultipartFormDataPost(sUrl, userAgent, postParameters).GetResponseStream(), Encoding.UTF8))
                {
                    // Creazione variabile contenente il testo di ritorno
                    string responseText = sr.ReadToEnd();
                    // The result file is overwritten on each run.
                    StreamWriter sw_resultFile = new StreamWriter(Utility.gsVal_Result);
                    sw_resultFile.Write(responseText);
                    sw_resultFile.Close();
                    sw_resultFile.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show("Url: " + sUrl + " - " + ex.Message, "VALIDA XBRL", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Exit code 1 tells the caller that the request failed, while a successful run
                // ends with code 0 in FormMain_Activated.
                Environment.Exit(1);
            }

        }

        /// <summary>
        /// HTML rendering mode. The upload follows CheckXbrl, but with serviceRequired 'view', the
        /// view token and outputTF, and it goes to the transform endpoint. The response is read as
        /// UTF-8 text and saved to gsVis_Result. Errors end the process with code 1 after a message
        /// box.
        /// </summary>
        private void Xbrl2Html()
        {
            try
            {
                // modifica dimensioni form per scrivere esito elaborazione
                // Impostazione altezza Form
                this.Height = 65;
                // Rimozione progressBar
                this.pBar.Visible = false;
                // Scrittura titolo form
                this.Text = "Visualizzazione HTML documento XBRL";
                this.Refresh();
                // Impostazione label di output operazioni
                this.lblOp.Text = "Generazione file HTML...";
                this.lblOp.Refresh();
                this.pBar.Refresh();

                // Elaborazione chiama il metodo che fa la post, passa i parametri e gestisce la risposta
                FileStream fs = new FileStream(Utility.gsVis_XbrlInstance, FileMode.Open, FileAccess.Read);
                Byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();

                // Creazione della classe contenente i parametri da inviare via post
                Dictionary<string, object> postParameters = new Dictionary<string, object>();
                postParameters.Add("serviceRequired", "view");
                // Unlike CheckXbrl, the token and output type are sent as they are, without
                // trimming.
                postParameters.Add("token", Utility.gsVis_Token);
                postParameters.Add("outputTF", Utility.gsVis_outputTF);
                // The file content comes from gsVis_XbrlInstance, not from the validation path, so
                // the two services can work on different files in the same run.
                postParameters.Add("xbrlInstanceCompletePath", new FormMain.FileParameter(bytes, Utility.gsVis_XbrlInstance, "multipart/form-data"));

                // URL Prova di pre-produzione
                string sUrl = "https://tebenitra.infocamere.it/teniWeb/TebeServiceTransformRequest";
                if (Utility.gsVis_Url != "")
                    sUrl = Utility.gsVis_Url;

                // Invio dei parametri tramite post
                // Force Framework to use TLS 1.2
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string userAgent = "";
                ServicePointManager.Expect100Continue = false;
                using (StreamReader sr = new StreamReader(MultipartFormDataPost(sUrl, userAgent, postParameters).GetResponseStream(), Encoding.UTF8))
                {
                    // Creazione variabile contenente il testo di ritorno
                    string responseText = sr.ReadToEnd();
                    // StreamWriter writes UTF-8 by default, whatever encoding the HTML declares
                    // inside.
                    StreamWriter sw_resultFile = new StreamWriter(Utility.gsVis_Result);
                    sw_resultFile.Write(responseText);
                    sw_resultFile.Close();
                    sw_resultFile.Dispose();
                }
            }

            catch (System.Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, "Genera file HTML", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // As in CheckXbrl, a failure ends the process before any later step runs.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// PDF rendering mode. The request is the same as in Xbrl2Html, but the response is binary.
        /// It is copied in 4096-byte chunks into a MemoryStream and written as bytes, so no text
        /// decoding touches the PDF.
        /// </summary>
        private void Xbrl2Pdf()
        {
            try
            {
                // modifica dimensioni form per scrivere esito elaborazione
                // Impostazione altezza Form
                this.Height = 65;
                // Rimozione progressBar
                this.pBar.Visible = false;
                // Scrittura titolo form
                this.Text = "Visualizzazione PDF documento XBRL";
                this.Refresh();
                // Impostazione label di output operazioni
                this.lblOp.Text = "Generazione file PDF...";
                this.lblOp.Refresh();
                this.pBar.Refresh();

                // Elaborazione chiama il metodo che fa la post, passa i parametri e gestisce la risposta
                FileStream fs = new FileStream(Utility.gsVis_XbrlInstance, FileMode.Open, FileAccess.Read);
                Byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();

                // Creazione della classe contenente i parametri da inviare via post
                Dictionary<string, object> postParameters = new Dictionary<string, object>();
                postParameters.Add("serviceRequired", "view");
                postParameters.Add("token", Utility.gsVis_Token);
                postParameters.Add("outputTF", Utility.gsVis_outputTF);
                postParameters.Add("xbrlInstanceCompletePath", new FormMain.FileParameter(bytes, Utility.gsVis_XbrlInstance, "multipart/form-data"));

                // URL Prova di pre-produzione
                string sUrl = "https://tebenitra.infocamere.it/teniWeb/TebeServiceTransformRequest";
                if (Utility.gsVis_Url != "")
                    sUrl = Utility.gsVis_Url;

                // Invio dei parametri tramite post
                // Force Framework to use TLS 1.2
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string userAgent = "";
                ServicePointManager.Expect100Continue = false;

                // The response object is kept so its stream can be read as raw bytes instead of
                // through a StreamReader.
                var response = MultipartFormDataPost(sUrl, userAgent, postParameters);

                //per PDF mediante oggetto stream e memorystream si ottiene un array di bytes da scrivere su file con il metodo
                //incluso in file management System.IO.File.WriteAllBytes(sVisResult, resultado);
                int size = 4096;
                // The buffer size only sets how much is copied per Read; any size gives the same
                // result.
                Byte[] buffer = new Byte[size];

                Byte[] resultado;
                using (Stream stream = response.GetResponseStream())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        int count = 0;
                        // Read returns 0 only at end of stream; the zero-length Write on the last
                        // pass adds nothing.
                        do
                        {
                            count = stream.Read(buffer, 0, buffer.Length);
                            ms.Write(buffer, 0, count);
                        } while (count != 0);

                        resultado = ms.ToArray();
                    }
                }
                // WriteAllBytes creates or overwrites gsVis_Result with the exact response bytes.
                System.IO.File.WriteAllBytes(Utility.gsVis_Result, resultado);


            }
            catch (System.Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, "Genera file PDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Legge il bilancio gsFileDoc tramite Word e scrive i fatti delle sue tabelle. Il nome di una
        /// tabella e' il primo segnalibro che contiene (nella prima riga, perche' estrai_html_da_tmp
        /// prende la riga che segue il segnalibro). Il nome sceglie il gestore: ANAGRAFICA va a
        /// WriteAnagra; un nome con righe in pdicTaxoBil a ElabTabBilancio; uno di taxo-descrizioni.csv
        /// a ElabTabDesc; un prospetto di taxo-prospetti (riga 1 del CSV: '1;tipo;tupla', tipo
        /// PROSPETTO, TUPLA o TUPLA_ORDINATA) a ElabTabProspetto o ai gestori delle tuple. Le altre
        /// tabelle sono saltate. Poi le parti descrittive accodate in l_html_tds sono lette da una
        /// copia HTML del documento e le note dei prospetti di bilancio sono scritte in un
        /// footnoteLink. Restituisce false se Word non parte o se una tabella non e' stata scritta.
        /// </summary>
        Boolean ReadDoc(StreamWriter ofsXBRL, StreamWriter swLog, StreamWriter swErr)
        {
            lblOp.Text = "Lettura documento...";
            Utility.send_msg_to_caller(0, 400, "Lettura documento");

            Microsoft.Office.Interop.Word.Application pWord = ApriWord(swErr);
            if (pWord == null)
                return false;
            Document oDoc = ApriDocx(Utility.gsFileDoc, true, pWord, swErr);
            if (oDoc == null)
            {
                QuitWord(pWord);
                return false;
            }

            Boolean bRes = true;
            List<string> sFootNotes = new List<string>();
            l_html_tds.Clear();
            try
            {
                Microsoft.Office.Interop.Word.Selection oSelection = oDoc.ActiveWindow.Selection;
                int iNumTab = oDoc.Tables.Count;
                pBar.Value = 0;
                for (int i = 1; i <= iNumTab; i++)
                {
                    Microsoft.Office.Interop.Word.Table oTable = oDoc.Tables[i];
                    // percentuale: il massimo resta 100, come lo attende CheckXbrl
                    pBar.Value = i * 100 / iNumTab;
                    pBar.Refresh();
                    Application.DoEvents();

                    string sTableName = "";
                    foreach (Bookmark oBm in oTable.Range.Bookmarks)
                    {
                        sTableName = oBm.Name;
                        break;
                    }
                    if (sTableName == "")
                        continue;

                    lblOp.Text = "Elaborazione tabella " + sTableName + "...";
                    Utility.send_msg_to_caller(i * 100 / iNumTab, 400, "Elaborazione tabella " + sTableName);

                    Boolean bOk = true;
                    string sProspetto;
                    if (sTableName.ToUpper() == "ANAGRAFICA")
                        bOk = WriteAnagra(ofsXBRL, swLog, swErr, oTable);
                    else if (Utility.pdicTaxoBil.Keys.Any(k => k.StartsWith(sTableName + ";")))
                        bOk = ElabTabBilancio(ofsXBRL, swLog, swErr, oTable, sTableName, ref sFootNotes);
                    else if (Utility.pdicTaxoDesc.ContainsKey(sTableName))
                        bOk = ElabTabDesc(ofsXBRL, swLog, swErr, oTable, sTableName, oSelection);
                    else if (Utility.pdicTaxoTab.TryGetValue(sTableName.ToUpper() + ";1", out sProspetto))
                    {
                        string[] sVet = sProspetto.Split(';');
                        string sTipo = sVet.Length > 1 ? sVet[1].Trim().ToUpper() : "";
                        string sNomeTupla = sVet.Length > 2 ? sVet[2].Trim() : "";
                        if (sTipo == "TUPLA")
                            bOk = ElabTabProspettoTupla(ofsXBRL, swLog, swErr, oTable, sTableName.ToUpper(), sNomeTupla);
                        else if (sTipo == "TUPLA_ORDINATA")
                            bOk = ElabTabProspettoTuplaOrdinata(ofsXBRL, swLog, swErr, oTable, sTableName.ToUpper(), sNomeTupla);
                        else
                            bOk = ElabTabProspetto(ofsXBRL, swLog, swErr, oTable, sTableName.ToUpper());
                    }
                    else
                        swLog.WriteLine("tabella non gestita: " + sTableName);

                    if (bOk == false)
                        bRes = false;
                }

                //parti descrittive non lette dagli appunti: copia html del documento
                if (l_html_tds.Count > 0)
                {
                    string s_html_file = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Utility.gsFileDoc) + ".htm");
                    object oFile = s_html_file;
                    object oFormat = WdSaveFormat.wdFormatFilteredHTML;
                    oDoc.SaveAs2(ref oFile, ref oFormat);
                    processa_html_tds(s_html_file, Path.ChangeExtension(s_html_file, ".txt"), ofsXBRL, swLog, swErr);
                }

                //note a pie' di pagina dei prospetti di bilancio: 'id<TAB>testo'
                if (sFootNotes.Count > 0)
                {
                    ofsXBRL.WriteLine("  <link:footnoteLink xlink:type=\"extended\" xlink:role=\"http://www.xbrl.org/2003/role/link\">");
                    foreach (string sFn in sFootNotes)
                    {
                        string[] sVet = sFn.Split('\t');
                        ofsXBRL.WriteLine("    <link:loc xlink:type=\"locator\" xlink:href=\"#" + sVet[0] + "\" xlink:label=\"" + sVet[0] + "_fatto\"/>");
                        ofsXBRL.WriteLine("    <link:footnote xlink:type=\"resource\" xlink:label=\"" + sVet[0] + "_nota\" xlink:role=\"http://www.xbrl.org/2003/role/footnote\" xml:lang=\"it\">" + sVet[1] + "</link:footnote>");
                        ofsXBRL.WriteLine("    <link:footnoteArc xlink:type=\"arc\" xlink:arcrole=\"http://www.xbrl.org/2003/arcrole/fact-footnote\" xlink:from=\"" + sVet[0] + "_fatto\" xlink:to=\"" + sVet[0] + "_nota\"/>");
                    }
                    ofsXBRL.WriteLine("  </link:footnoteLink>");
                }
            }
            catch (System.Exception ex)
            {
                swErr.WriteLine("Errore lettura " + Utility.gsFileDoc + ": " + ex.Message);
                swLog.WriteLine("Errore lettura " + Utility.gsFileDoc + ": " + ex.Message);
                bRes = false;
            }
            finally
            {
                ChiudiDocx(oDoc, false, swErr);
                QuitWord(pWord);
            }
            return bRes;
        }

        /// <summary>
        /// Generation mode. It opens the log and the return file, loads the taxonomy tables,
        /// creates the XBRL file as UTF-8, writes the header and contexts, and lets ReadDoc add the
        /// facts. The root element is closed whatever ReadDoc returns, and ReadDoc's result only
        /// chooses the final status text. The finally block restores the cursor and closes both
        /// streams on every path.
        /// </summary>
        private void Gestione()
        {
            string sFileLog;
            // Same default log location as the description-copy mode.
            if (Utility.gsFileLog == "")
                sFileLog = Application.StartupPath + @"\Docx2XBRL.log";
            else
                sFileLog = Utility.gsFileLog;

            // These streams are opened outside the try, so a failure to open either of them
            // propagates out of Gestione.
            StreamWriter swLog = new StreamWriter(sFileLog, true); //apre il flusso in scrittura
            StreamWriter swErr = new StreamWriter(Utility.gsFileRitorno, false); //apre il flusso in scrittura


            string sMessage = "";
            try
            {
                this.Cursor = Cursors.WaitCursor;

                swLog.WriteLine("");
                swLog.WriteLine("********************");

                swLog.WriteLine("Versione: " + Utility.gsVersione);
                swLog.WriteLine("Inizio generazione XBRL " + DateTime.Now.ToString());

                //funzione che carica i dati in memoria per poi utilizzarli nella fase di parsing del word del bilancio. 
                if (LoadDati(swLog, swErr, out sMessage))
                {

                    //apertura e scrittura del file xbrl
                    StreamWriter ofsXBRL = new StreamWriter(Utility.gsFileXBRL, false, System.Text.Encoding.UTF8);

                    // InitXbrl's result is not checked, so ReadDoc still runs after a header or
                    // context error.
                    InitXbrl(ofsXBRL, swLog, swErr);

                    // The writer and both message streams are shared with every table handler that
                    // ReadDoc reaches, and the order of facts in the file follows that processing.
                    Boolean bResult = ReadDoc(ofsXBRL, swLog, swErr);
                    // Written after ReadDoc returns, so the root element is closed even when facts
                    // failed.
                    ofsXBRL.WriteLine("</xbrl>");
                    ofsXBRL.Close();
                    ofsXBRL.Dispose();

                    // Only the status text and the log lines differ between success and failure;
                    // the XBRL file stays in place in both cases.
                    if (bResult)
                    {
                        lblOp.Text = "File XBRL generato correttamente!!";
                        swLog.WriteLine("Fine generazione XBRL " + DateTime.Now.ToString());
                        swLog.WriteLine("Generazione XBRL CORRETTA");
                        swLog.WriteLine("*************************");

                    }
                    else
                    {
                        lblOp.Text = "File XBRL con errori";
                        swLog.WriteLine("Fine generazione XBRL " + DateTime.Now.ToString());
                        swLog.WriteLine("Generazione XBRL CON ERRORI");
                        swLog.WriteLine("*************************");


                    }

                }

                return;

            }


            catch (System.Exception ex)
            {

                // As in LoadDati, the failing step from sMessage prefixes the exception text. If
                // loading already failed inside LoadDati, the error was written there and no
                // exception reaches this point.
                if (sMessage != "")
                {
                    sMessage = sMessage.TrimEnd(" .:,;".ToCharArray());
                    sMessage = sMessage + ": ";
                }
                sMessage = sMessage + ex.Message;
                swErr.WriteLine(sMessage);
                swLog.WriteLine(sMessage);
                return;
            }
            finally
            {
                // Runs after both returns above, so the streams are closed on success, on failure
                // and after exceptions.
                this.Cursor = Cursors.Default;
                swLog.Close();
                swLog.Dispose();
                swErr.Close();
                swErr.Dispose();
            }

        }

        /// <summary>
        /// Finds the descriptive text of one table in an HTML export of the document. It locates
        /// the bookmark s_td, either as an '&lt;a name=' anchor or as an 'mso-bookmark:' style,
        /// takes the first '&lt;tr' after it, and walks forward counting nested '&lt;tr' and
        /// '&lt;/tr&gt;' until the row closes. From that row it keeps the inner HTML of the first
        /// cell up to the last '&lt;/td&gt;', with CRLF turned into spaces, trimmed, and ending in
        /// '\n'. Returns an empty string when the bookmark or the row is missing, or when the row
        /// does not start with a td.
        /// </summary>
        string estrai_html_da_tmp(string s_td, string s_taxo, ref string s_content)
        {

            string s_ret = "";
            // The bookmark name is matched as a plain prefix, so a name that begins another
            // bookmark's name can match that other bookmark first.
            int i_found = s_content.IndexOf("<a name=" + s_td);
            if (i_found < 0)
            {
                i_found = s_content.IndexOf("mso-bookmark:" + s_td);
                if (i_found < 0)
                {
                    return "";
                }
            }
            // Only the first row after the bookmark is taken, which assumes the text sits in the
            // table row that holds the bookmark or directly follows it.
            int i_start = s_content.IndexOf("<tr", i_found);
            int i_len = 0;
            // IndexOf returns -1 when no '<tr' follows, and -1 is less than i_found, so this
            // catches the not-found case.
            if (i_start < i_found) //non ha trovato tr
            {
                return "";
            }
            int i_open_tr = 1;
            i_found = i_start;
            // Moves past the opening tag's '>' so the row content starts right after it.
            for (; s_content[i_found] != '>'; ++i_found) ;
            i_start = i_found + 1;
            ++i_found;
            // i_len counts characters up to and including the '<' of the matching '</tr>'.
            // Example: for '<tr><td>x</td></tr>', content starts at index 4, the closing '<' is at
            // 14, i_len is 11, and Substring(4, 10) gives '<td>x</td>'.
            while (i_open_tr != 0)
            {
                ++i_len;
                if (s_content[i_found] == '<')
                {
                    if (s_content.Substring(i_found, 3) == "<tr")
                    {
                        ++i_open_tr;
                    }
                    else if (s_content.Substring(i_found, 5) == "</tr>")
                    {
                        --i_open_tr;
                    }
                }
                ++i_found;
            }
            if (i_open_tr != 0)
            {
                return "";
            }
            string s_row = s_content.Substring(i_start, i_len - 1);
            //ora ricava il testo interno del td se presente
            i_found = 0;
            // Skips text before the first tag; if that tag is not a td the method returns an empty
            // string.
            for (; s_row[i_found] != '<'; ++i_found) ;
            if (s_row.Substring(i_found, 3) == "<td")
            {
                i_found += 3;
                for (; s_row[i_found] != '>'; ++i_found) ;
                s_row = s_row.Substring(i_found + 1);
                // Cutting at the last '</td>' keeps everything after the first cell's opening tag,
                // including any later cells in the same row.
                i_found = s_row.LastIndexOf("</td>");
                if (i_found != -1)
                {
                    s_row = s_row.Substring(0, i_found);
                    s_row = s_row.Replace("\r\n", " ");
                    s_ret = s_row.Trim() + '\n';
                }
            }
            return s_ret;
        }

        /// <summary>
        /// Second-chance path for the descriptive tables queued in l_html_tds. It reads the HTML
        /// file in the system ANSI code page (Encoding.Default) and extracts each table's text with
        /// estrai_html_da_tmp, appending a trace of every extraction to s_txt_file. Found text is
        /// cleaned, table-rebuilt if configured, and written as a current-period fact. A missing or
        /// empty HTML file only logs a note, and nothing is written for the queued tables.
        /// </summary>
        void processa_html_tds(string s_html_file, string s_txt_file, StreamWriter swXbrl, StreamWriter swLog, StreamWriter swErr)
        {

            string s_html;
            try
            {
                // A read failure is folded into the empty-content case handled just below.
                s_html = File.ReadAllText(s_html_file, System.Text.Encoding.Default);
            }
            catch
            {
                s_html = "";
            }
            if (s_html == "")
            {
                swLog.WriteLine("impossibile reperite testi html da file tmp: " + s_html_file + " - il contentuo di alcune parti descrittive non viene riportato");
                return;
            }
            // The trace file is appended to, so traces from several runs pile up in it.
            File.AppendAllText(s_txt_file, "dettaglio tds\n");
            for (int ix = 0; ix < l_html_tds.Count; ++ix)
            {
                string s_word = l_html_tds[ix].s_word_ref;
                string s_taxo = l_html_tds[ix].s_taxo_ref;
                string s_html_tds_content = estrai_html_da_tmp(s_word, s_taxo, ref s_html);
                File.AppendAllText(s_txt_file, s_word + " - " + s_taxo + "\n" + s_html_tds_content);
                if (s_html_tds_content != "")
                {
                    swLog.WriteLine("inserzione parte descrittiva da file html tmp per tabella: " + s_word + " (taxo: " + s_taxo + ")");
                    // The markers are added so RetHtmlCleaned treats the text like clipboard HTML.
                    // The leading newline matters: RetHtmlCleaned only works on text whose
                    // '<!--StartFragment-->' sits beyond index 0 and returns an empty string
                    // otherwise.
                    s_html_tds_content = RetHtmlCleaned("\n<!--StartFragment-->\r\n"+s_html_tds_content+"\r\n<!--EndFragment-->\r\n", false);
                    // Outer-table stripping is off here (false) because the extracted text is
                    // already the cell's inner HTML.
                    if (Utility.gbFormattaTabelleUtente)
                    {
                      s_html_tds_content = TraduciTabellaHtml(s_html_tds_content);
                    }
                    // Written in row order for the current period only; bParteDescrittiva makes
                    // WriteVoceXbrl log the case where the value comes out empty.
                    WriteVoceXbrl(false, swXbrl, swLog, swErr, s_taxo, s_html_tds_content, "C", false, false, s_word, l_html_tds[ix].i_riga, 1, null, true);
                }
                else
                {
                    // Missing text is only logged; the run's overall result does not change.
                    swLog.WriteLine("parte descrittiva da file html tmp per tabella: " + s_word + " (taxo: " + s_taxo + ") non trovata");
                }
            }
        }



        /// <summary>
        /// Kills every running process whose name contains 'WORD' in any letter case, not only an
        /// instance started by this tool.
        /// </summary>
        void KillWord()
        {
            foreach (Process pwork in Process.GetProcesses())
            {
                if (pwork.ProcessName.ToUpper().IndexOf("WORD") >= 0)
                    pwork.Kill();
            }
        }



        /// <summary>
        /// Returns field 4 of the pdicTaxoBil row keyed 'table;row', which is the taxonomy item for
        /// a balance sheet row. For table 'AB' and Word row 7 the key is 'AB;7'. The result is
        /// empty when the key is missing or the row has fewer than five fields, and ElabTabBilancio
        /// skips such rows.
        /// </summary>
        string RetVoceTaxo(string sTableName, int iRow)
        {

            string sVal = "";

            string sKey = "";
            string sVetVal = "";

            try
            {

                // The Word row number is used as it is, so file row numbers must count the header
                // row of the Word table.
                sKey = sTableName + ";" + iRow.ToString();
                Utility.pdicTaxoBil.TryGetValue(sKey, out sVetVal);
                if (sVetVal != null)
                {
                    string[] sVetVal2 = sVetVal.Split(';');
                    // Rows with fewer than five fields give an empty item.
                    if (sVetVal2.Count() > 4)
                    {
                        sVal = sVetVal2[4].Trim();
                    }
                    return sVal;
                }
                else
                    return "";

            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns field 1 of the taxo-descrizioni.csv line for the table. The table must be listed
        /// in that file: otherwise the lookup leaves sVetVal null and Split throws, which the
        /// caller's catch turns into a failed table.
        /// </summary>
        string RetVoceTaxoDesc(string sTableName)
        {
            string sKey = "";
            string sVetVal = "";

            sKey = sTableName;
            Utility.pdicTaxoDesc.TryGetValue(sKey, out sVetVal);
            return sVetVal.Split(';')[1].Trim();
        }

        /// <summary>
        /// Maps a Word cell to a taxonomy item. Word row iRow is looked up as file row iRow-1, so
        /// Word row 3 (the first data row) matches file row 2. iCol picks that field of the line
        /// directly, so Word column 2 reads field 2. A column beyond the line gives an empty
        /// string.
        /// </summary>
        string RetVoceTaxoProsp(string sTableName, int iRow, int iCol)
        {
            string sVal = "";

            string sKey = "";
            string sVetVal = "";

            // The minus one lines up Word rows, which include two header rows, with the prospectus
            // file's numbering.
            iRow = iRow - 1;

            sKey = sTableName + ";" + iRow.ToString().Trim();

            Utility.pdicTaxoTab.TryGetValue(sKey, out sVetVal);

            string[] sVetVal2 = sVetVal.Split(';');
            // A missing row leaves sVetVal null and Split throws before this check is reached;
            // ElabTabProspetto's catch then ends the table with false.
            if (iCol >= sVetVal2.Length)
            {
                sVal = "";
            }
            else
            {
                sVal = sVetVal2[iCol].Trim();
            }
            return sVal;

        }

        /// <summary>
        /// For tuple tables every data row shares one template line. Ordinary rows use file row 2
        /// ('N') and total rows file row 3 ('T'), and the field at iCol is the item. Any other type
        /// asks for row 0, which LoadDati never stores. That case, a missing row or a short line
        /// all come back as an empty string through the catch.
        /// </summary>
        string RetVoceTaxoProspTupla(string sTableName, string sType, int iCol)
        {
            string sKey = "";
            string sVetVal = "";
            int iRow = 0;


            try
            {
                // Only 'N' and 'T' select a row; the tuple handlers pass nothing else.
                if (sType == "N")
                {
                    iRow = 2;
                }
                if (sType == "T")
                {
                    iRow = 3;
                }

                sKey = sTableName + ";" + iRow.ToString().Trim();

                Utility.pdicTaxoTab.TryGetValue(sKey, out sVetVal);
                // The item may end in ':prev'; callers strip that suffix and switch to the
                // previous period.
                return sVetVal.Split(';')[iCol].Trim();

            }
            catch
            {
                return "";
            }

        }

        string ClearEscape(string sVal, Boolean bDesc)
        {
            if (bDesc == true)
            {
                sVal = sVal.Replace("\r", "<br/>");
                sVal = sVal.Replace("\n", "<br/>");
            }

            // The trims between the replacements remove spaces that become leading or trailing
            // once control characters are gone.
            return sVal.Trim().Replace("\r", "").Replace("\u0007", "").Trim().Replace("\n", "").Replace("\t", "").Trim().Replace("\b", "").Replace("\f", "").Trim().Replace("\v", "").Replace("\0", "").Trim();
        }

        string RetDataForXbrl(string sData)
        {
            //Effettua la trasformazione della data dal formato dd/mm/yyyy in un formato accettato da xbrl ovvero yyyy-mm-dd
            //se la data non è valida restituisce il valore vuoto che fa saltare l'inserimento del tag nell'xbrl

            string sVal = "";
            // Surrounding spaces are ignored, but the trimmed text must be exactly ten characters.
            sData = sData.Trim();
            if (sData.Length != 10)
            {
                return sVal;
            }
            if (sData.Substring(2, 1) != "/" || sData.Substring(5, 1) != "/")
            {
                return sVal;
            }
            // Reorders by fixed offsets: characters 6-9 give the year, 3-4 the month and 0-1 the
            // day.
            sVal = sData.Substring(6, 4) + "-" + sData.Substring(3, 2) + "-" + sData.Substring(0, 2);


            return sVal;
        }


        /// <summary>
        /// Turns one value into one fact line. It looks up the item in pdicTaxo (field 2 is the
        /// data type, field 5 the period type) and picks the current or previous context id. It
        /// adds unit and decimals for numeric types, normalises numbers, dates and percentages, and
        /// escapes the text with RetFormattedString. The element is written unless the value ended
        /// empty or the item and period were already written or belong to a balance sheet table.
        /// Returns false only for an unknown item or an exception; skipped and rejected values
        /// return true so callers go on.
        /// </summary>
        Boolean WriteVoceXbrl(Boolean bForce0, StreamWriter swXbrl, StreamWriter swLog, StreamWriter swErr, string sVoceTaxo, string sValue, string sPeriod, Boolean bIsTupla, Boolean bIsHtml,
                              string sTableName, int iTableRow, int iTableCol, string sFootNoteIdent = null, Boolean bParteDescrittiva = false)

        {
            //Effettua la scrittura sul file xbrl di una singola voce, presa da word
            //bIsHtml se la stringa fornita in input ha tags html va formattata in modo leggermente differente

            //sFootNoteIdent: è relativo all'identificativo da dare alla nota a pie di pagina; non è null se si tratta di taxo che risorge su un prospetto di bilancio
            //una volta scritto il tag con la stringa identificativa la funzione chiamante si preoccuperà di scrivere il dato identificato
            //all'elenco delle note a piè di pagina.

            try
            {
                string sMessage = "";
                string sVetVal = "";
                string[] sVetVal2;
                string sTag = "";

                string sAlert = "";
                string sTitolo = "";
                string sDettaglio = "";
                string sEsito = "";

                // Control characters are removed only from plain text; every call in this form
                // passes false here, so every value goes through ClearEscape.
                if (bIsHtml == false)
                {
                    sValue = ClearEscape(sValue, false);
                }

                string sVoceTaxoPre = "itcc-ci_" + sVoceTaxo;
                // An unknown item is the only case that stops the calling table, because it
                // returns false.
                Utility.pdicTaxo.TryGetValue(sVoceTaxoPre, out sVetVal);
                if (sVetVal == null)
                {
                    sMessage = "Voce di tassonomia " + sVoceTaxoPre + " non presente in prospetto n. " + sTableName;
                    swErr.WriteLine(sMessage);
                    swLog.WriteLine(sMessage);
                    return false;
                }

                sVetVal2 = sVetVal.Trim().Split(';');

                //contextRef si usa per dire se il valore rappresentato si riferisce all’anno in corso (c) o a quello precedente (p) 
                //puo’ assumere 2 valori:
                //· InstantYYYY, ad esempio c2013_i
                //· DurationYYYY, ad esempio p2013_d
                sTag = "  <itcc-ci:" + sVoceTaxo + " ";

                // 'C' and 'P' are the only periods handled; any other value leaves the tag without
                // a contextRef.
                if (sPeriod == "C")
                {
                    if (Utility.gsContextCurInstant == "" || Utility.gsContextCurDuration == "")
                    {
                        if (sValue.Trim() != "" && sValue.Trim() != "0")
                        {
                            //manca periodo c
                            sAlert = "Attenzione! Stai cercando di inserire il valore '" + sValue + "' nella voce '" + sVoceTaxo + "' riferita all'esercizio corrente.";
                            sTitolo = "Ma nel file di input non hai specificato il periodo dell'esercizio corrente.";
                            sDettaglio = "Tabella: '" + sTableName + "' - Riga='" + iTableRow.ToString() + "' - Colonna='" + iTableCol.ToString() + "'";
                            sEsito = "La voce non sarà scritta nel file xbrl!";

                            //viene scritto un alert in Output
                            swErr.WriteLine("****************");
                            swErr.WriteLine(sAlert);
                            swErr.WriteLine(sTitolo);
                            swErr.WriteLine(sDettaglio);
                            swErr.WriteLine(sEsito);
                            swErr.WriteLine("");

                            //e viene scritto lo stesso alert in log
                            swLog.WriteLine("****************");
                            swLog.WriteLine(sAlert);
                            swLog.WriteLine(sTitolo);
                            swLog.WriteLine(sDettaglio);
                            swLog.WriteLine(sEsito);
                            swLog.WriteLine("");
                        }

                        // With no current context the value is dropped even when it is empty or
                        // zero, and true is returned so the caller continues.
                        sValue = "";
                        return true;
                    }
                    // Field 5 chooses the context: 'instant' uses the instant id and 'duration'
                    // the duration id; any other text adds no contextRef.
                    if (sVetVal2[5].Trim().ToLower() == "instant")
                    {
                        sTag = sTag + "contextRef = \"" + Utility.gsContextCurInstant + "\" ";
                    }
                    if (sVetVal2[5].Trim().ToLower() == "duration")
                    {
                        sTag = sTag + "contextRef = \"" + Utility.gsContextCurDuration + "\" ";
                    }
                }

                if (sPeriod == "P")
                {
                    if (Utility.gsContextPrecInstant == "" || Utility.gsContextPrecDuration == "")
                    {
                        // For the previous period a trailing '%' is stripped first, and '0,00'
                        // also counts as empty, so zero percentages trigger no warning.
                        if (sValue.EndsWith("%"))
                          sValue = sValue.Substring(0, sValue.Length - 1).Trim();

                        if (sValue.Trim() != "" && sValue.Trim() != "0" && sValue != "0,00")

                        {
                            //manca periodo P
                            sAlert = "Attenzione! Stai cercando di inserire il valore '" + sValue + "' nella voce '" + sVoceTaxo + "' riferita all'esercizio precedente.";
                            sTitolo = "Ma nel file di input non hai specificato il periodo dell'esercizio precedente.";
                            sDettaglio = "Tabella: '" + sTableName + "' - Riga='" + iTableRow.ToString() + "' - Colonna='" + iTableCol.ToString() + "'";
                            sEsito = "La voce non viene scritta nel file xbrl!";
                            //viene scritto un alert in Output                          
                            swErr.WriteLine("****************");
                            swErr.WriteLine(sAlert);
                            swErr.WriteLine(sTitolo);
                            swErr.WriteLine(sDettaglio);
                            swErr.WriteLine(sEsito);
                            swErr.WriteLine("");
                            //e viene scritto lo stesso alert in log
                            swLog.WriteLine("****************");
                            swLog.WriteLine(sAlert);
                            swLog.WriteLine(sTitolo);
                            swLog.WriteLine(sDettaglio);
                            swLog.WriteLine(sEsito);
                            swLog.WriteLine("");
                        }

                        sValue = "";
                        return true;
                    }
                    if (sVetVal2[5].Trim().ToLower() == "instant")
                    {
                        sTag = sTag + "contextRef = \"" + Utility.gsContextPrecInstant + "\" ";
                    }
                    if (sVetVal2[5].Trim().ToLower() == "duration")
                    {
                        sTag = sTag + "contextRef = \"" + Utility.gsContextPrecDuration + "\" ";
                    }
                }

                //gli attributi che si mettono dopo dipendono dal tipo della voce. Se è un numero allora si mettono i valori di unit id e decimals.
                if ((sVetVal2[2].Trim().ToLower() == "xbrli:monetaryitemtype") || (sVetVal2[2].Trim().ToLower() == "xbrli:sharesitemtype") || (sVetVal2[2].Trim().ToLower()=="xbrli:decimalitemtype"))
                {
                    
                    // Decimal items keep their fraction; monetary and shares items lose it below.
                    bool bIsDecimal = (sVetVal2[2].Trim().ToLower() == "xbrli:decimalitemtype");

                    // Shares use the shares unit; monetary and decimal items both get EUR, and all
                    // three get decimals="0".
                    if (sVetVal2[2].Trim().ToLower() == "xbrli:sharesitemtype")
                    {
                        sTag = sTag + "unitRef=\"shares\" decimals=\"0\" ";
                    }
                    else
                    {
                      sTag = sTag + "unitRef=\"EUR\" decimals=\"0\" ";
                    }

                    // Values use Italian formatting, where '.' separates thousands and is removed.
                    // For decimal items the comma becomes a dot: '1.234,56' gives '1234.56'.
                    sValue = sValue.Replace(".", "");
                    if (bIsDecimal == true)
                    {
                      sValue = sValue.Replace(",", ".");
                    }
                    else
                    {
                      // Monetary and shares values drop ',00' and then cut at any remaining comma:
                      // '1.234,00' gives '1234' and '1.234,56' also gives '1234'.
                      sValue = sValue.Replace(",00", "");
                      if (bIsDecimal == false)
                      {
                        int i_mark = sValue.IndexOf(',');
                        if (i_mark > 0)
                          sValue = sValue.Substring(0, i_mark);
                      }
                    }

                    // An empty value skips the numeric checks, and the fact is not written below.
                    if (sValue.Trim() != "")
                    {
                        //controllo che effettivamente sia in formato numerico
                        if (pUtil.IsNumeric(sValue))
                        {
                          // A zero is written as '0' only when bForce0 is set or the fact carries
                          // a footnote id, so a footnote is never left pointing at a missing fact.
                          // Otherwise the zero becomes empty and no element is written.
                          if (Convert.ToDouble(sValue) == 0)
                          {
                            if (bForce0 || sFootNoteIdent != null)
                              sValue = "0";
                            else
                              sValue = "";
                          }
                        }
                        else
                        {
                            // A non-numeric value is reported with its table, row and column and
                            // then cleared, so no element is written but the table goes on.
                            sAlert = "La voce di tassonomia: '" + sVoceTaxo + "' richiede un valore numerico.";
                            sTitolo = "Stai cercando di inserire il valore: '" + sValue + "'.";
                            sDettaglio = "Tabella: '" + sTableName + "' - Riga='" + iTableRow.ToString() + "' - Colonna='" + iTableCol.ToString() + "'";
                            sEsito = "La voce non viene scritta nel file xbrl!";

                            //viene scritto un alert in Output
                            swErr.WriteLine("****************");
                            swErr.WriteLine(sAlert);
                            swErr.WriteLine(sTitolo);
                            swErr.WriteLine(sDettaglio);
                            swErr.WriteLine(sEsito);
                            swErr.WriteLine("");

                            //e viene scritto lo stesso alert in log
                            swLog.WriteLine("****************");
                            swLog.WriteLine(sAlert);
                            swLog.WriteLine(sTitolo);
                            swLog.WriteLine(sDettaglio);
                            swLog.WriteLine(sEsito);
                            swLog.WriteLine("");
                            sValue = "";
                        }
                    }

                }

                else if (sVetVal2[2].Trim().ToLower() == "num:percentitemtype")
                {
                    //remove '%' symbol        and spaces                     
                    sValue = sValue.Replace("%", "").Trim();
                    //separatore delle migliaia
                    sValue = sValue.Replace(".", "");
                    // Percent items lose '%' and thousands dots; the rest is parsed with the
                    // current culture and divided by 100.
                    double dVal = 0;
                    try
                    {
                        // With a culture that uses ',' for decimals, '12,5%' gives 12.5 and then
                        // 0.125. An unparseable value falls to zero.
                        dVal = double.Parse(sValue);
                        dVal = dVal / 100;
                    }
                    catch
                    {
                        dVal = 0;
                    }
                    // Zero and unparseable percentages both become empty, so no element is
                    // written.
                    if (dVal != 0)
                    {
                        // Up to four decimals are kept, and a culture comma is turned into a dot,
                        // so 0.125 is written as '0.125'.
                        sValue = dVal.ToString("0.####").Replace(",", ".");
                        // Percentages are stated as fractions with the pure unit and two decimals.
                        sTag = sTag + "unitRef=\"pure\" decimals=\"2\" ";
                    }
                    else
                    {
                        sValue = "";
                    }
                }
                //fine gestione valori numerici
                if (sVetVal2[2].Trim().ToLower() == "xbrli:dateitemtype")
                {
                    // Dates must be dd/mm/yyyy; anything else becomes empty and no element is
                    // written.
                    sValue = RetDataForXbrl(sValue);
                }

                // Escaping comes after all numeric handling, so unit and decimal rules see the raw
                // digits.
                sValue = RetFormattedString(sValue);
                
                //per i testi non html viene inserito un a capo dopo un tag quando la riga supera i 256 caratteri
                if (bIsHtml == false)
                {
                    int startPos = 0, tagEndPos = 0;
                    int lineLength;
                    // This works on escaped text, where tag ends read '&gt;'. After each one, when
                    // more than 256 characters have passed since the last inserted break, a
                    // newline goes right after it. Example: a '&gt;' ending at offset 300 gets
                    // '\n' at 300, and counting restarts at 301.
                    while ((tagEndPos = sValue.IndexOf("&gt;", tagEndPos)) > 0)
                    {
                        tagEndPos += 4;
                        lineLength = tagEndPos - startPos;
                        if (lineLength > 256)
                        {
                            sValue = sValue.Insert(tagEndPos, "\n");
                            startPos = tagEndPos + 1;
                        }
                    }
                }

                // An empty id adds no attribute, but the value still counts as having a footnote
                // for the zero rule above.
                if (sFootNoteIdent != null)
                {
                    if (sFootNoteIdent != "")
                    {
                        sTag = sTag + " id=\"" + sFootNoteIdent + "\"";
                    }
                }

                // The tag text is built even when the value is empty; the check below decides
                // whether it is written.
                sTag = sTag + ">" + sValue;
                sTag = sTag + "</itcc-ci:" + sVoceTaxo + ">";

                //solito controllo vado a vedere che la voce xml nn si stata già scritta
                if (sValue != "" && sVoceTaxo != "")
                {
                    // The item is written only if no earlier fact, and no balance sheet row, has
                    // claimed the same item and period.
                    if (pdicVociWritten.ContainsKey(sVoceTaxo + ";" + sPeriod.Trim()) == false &&
                      pdicVociBilancio.ContainsKey(sVoceTaxo + ";" + sPeriod.Trim()) == false)
                    {
                        swXbrl.WriteLine(sTag);
                        // Tuple members are not recorded, so the same item can appear in many
                        // tuples; they are still blocked by keys that other facts recorded.
                        if (bIsTupla == false)
                          pdicVociWritten.Add(sVoceTaxo + ";" + sPeriod.Trim(), sVoceTaxo);
                    }
                }
                else
                {
                  // Only descriptive parts log an empty result; empty numeric cells pass silently.
                  if (bParteDescrittiva == true)
                    swLog.WriteLine("voce descrittiva non generata - taxo: " + sVoceTaxo + " valore: <" + sValue + "> rif: " + sTableName);
                }


                // True also covers facts skipped as duplicates or empty.
                return true;
            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message);
                swLog.WriteLine(ex.Message);
                return false;
            }

        }


        /// <summary>
        /// Prepares text for an XML element body. It removes up to four spaces before '&gt;', drops
        /// bare '&lt;br&gt;' tags and makes the remaining '&lt;br...&gt;' tags self-closing. Then
        /// it HTML-encodes everything, puts double-encoded non-breaking spaces back to
        /// '&amp;nbsp;', and removes the '&amp;#194;&amp;#160;' sequence. Example: '&lt;br
        /// clear=all&gt;' becomes '&lt;br clear=all/&gt;' and is then encoded as '&amp;lt;br
        /// clear=all/&amp;gt;'.
        /// </summary>
        string RetFormattedString(string sTest) {
            string sToRet = "";
            //i caratteri vanno codificati html prima di essere inseriti nel documento xml
            sTest = sTest.Replace("    >", ">");
            // The longest run is replaced first so that each pattern removes exactly its own
            // spaces; a single pass leaves no space before '>' for runs of up to four.
            sTest = sTest.Replace("   >", ">");
            sTest = sTest.Replace("  >", ">");
            sTest = sTest.Replace(" >", ">");

            //prima elimina <br>
            sTest = sTest.Replace("<br>", "");

            // Bare '<br>' tags were already removed, so this loop only meets tags with attributes
            // or an existing '/'.
            int i_br = 0;
            while (true) //trasforma i restanti tag br in tag xml ben formati (self closed)
            {
              i_br = sTest.IndexOf("<br", i_br);
              if (i_br < 0)
                break;
              // Scans to the tag's '>' while remembering the last character before it; an unclosed
              // tag stops the loop.
              int i_fine_tag = i_br + 3;
              char c_prima_fine = ' ';
              for (; i_fine_tag < sTest.Length && sTest[i_fine_tag] != '>'; ++i_fine_tag)
              {
                c_prima_fine = sTest[i_fine_tag];
              }
              if (i_fine_tag >= sTest.Length)
                break;
              // A '/' is inserted only when the character before '>' is not already '/', so
              // '<br/>' stays as it is.
              if (c_prima_fine != '/')
              {
                sTest = sTest.Insert(i_fine_tag, "/");
                ++i_fine_tag;
              }
              i_br = i_fine_tag;
            }

            // HtmlEncode escapes '<', '>', '&' and quotes, so markup from descriptive cells is
            // stored as escaped text inside the element.
            sToRet = System.Net.WebUtility.HtmlEncode(sTest);
            sToRet = RetHtmlCleanedTorranix(sToRet);
            sToRet = sToRet.Replace("&#194;&#160;", "");
            return sToRet;
        }



        /// <summary>
        /// Splits a balance sheet cell into its value and a footnote. Control characters become
        /// spaces and runs of spaces collapse to one. The text before the first space is the value,
        /// and the rest is the footnote, with &amp;, &lt; and &gt; escaped twice. Example: '1.234
        /// vedi nota' gives the value '1.234' and the footnote 'vedi nota'; a cell without spaces
        /// has no footnote.
        /// </summary>
        string EstraiValoreCellaBilancio(string sVal, out string sFootNote)

        {

            sFootNote = "";
            // Replacing control characters with spaces, not removing them, keeps a value and a
            // note on separate lines apart.
            string sToRet = sVal.Replace("\r", " ").Replace("\n", " ").Replace("\u0007", " ").Replace("\t", " ").Replace("\b", " ").Replace("\f", " ").Replace("\v", " ").Replace("\0", " ").Trim();
            // Repeats until no double space is left: three spaces become two, then one.
            for (; sToRet.IndexOf("  ") >= 0; sToRet = sToRet.Replace("  ", " ")) ;
            int ix = sToRet.IndexOf(' ');
            if (ix >= 0)
            {
                // The footnote is escaped twice, so '&' becomes '&amp;amp;'; it reaches the
                // footnote list without passing through RetFormattedString.
                sFootNote = sToRet.Substring(ix + 1).Replace("&", "&amp;amp;").Replace("<", "&amp;lt;").Replace(">", "&amp;gt;").Trim();
                if (ix > 0)
                    sToRet = sToRet.Substring(0, ix);
                else
                    sToRet = "";
            }
            // ClearEscape on the value alone leaves the number text for WriteVoceXbrl's numeric
            // rules.
            return ClearEscape(sToRet, false);
        }



        /// <summary>
        /// Writes a balance sheet table. Row 1 is a header; each later row maps to an item through
        /// RetVoceTaxo, and rows without one are skipped. Column 2 holds the current year and
        /// column 3 the previous one. Each footnote found in a cell is added to sFootNotes as
        /// 'id&lt;TAB&gt;text', and the same id goes to WriteVoceXbrl so the fact carries it. Every
        /// handled item is then recorded in pdicVociBilancio for both periods.
        /// </summary>
        Boolean ElabTabBilancio(StreamWriter swXbrl,
                                StreamWriter swLog,
                                StreamWriter swErr, //swErr e swLog possono puntare la stessa cosa, dipende dalla chiamata della funzione gestisci
                                //se la scrittura dell'errore deve finire in log e in console va dato lo stesso indirizzo alle due variabili
                                Microsoft.Office.Interop.Word.Table oTable,
                                string sTableName, ref List<string> sFootNotes
                               )
        {
            int iRow = 0;
            string sCol1 = "";
            string sCol2 = "";

            string sVoceTaxo = "";

            try
            {
              // The table number is taken from the name starting at its third character, as
              // converted by Utility.atoi; it feeds both the 9-12 rule and the footnote ids.
              int iKeyTab = Utility.atoi(sTableName.Substring(2));
              // For the three taxonomy versions listed, tables numbered 9 to 12 are written only
              // if at least one mapped row has a value in either column. A '0' counts as empty
              // unless gbNullBilValues is set.
              if (Utility.gTAXO_RIF == "2016-11-14" || Utility.gTAXO_RIF == "2017-07-06" || Utility.gTAXO_RIF == "2018-11-04")
              {
                //tabelle 9-12 riportate solo se compilate
                if (iKeyTab >= 9 && iKeyTab <= 12)
                {
                  //guarda se vi sono elementi compilati
                  bool b_at_least = false;
                  // This scan stops at the first filled row and writes nothing; the writing loop
                  // below starts again from row 1.
                  foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                  {
                    iRow = iRow + 1;
                    if (iRow < 2)
                      continue;
                    sVoceTaxo = RetVoceTaxo(sTableName, iRow);
                    if (sVoceTaxo == "")
                      continue;
                    sCol1 = oTable.Cell(iRow, 2).Range.Text.Trim();
                    sCol2 = oTable.Cell(iRow, 3).Range.Text.Trim();

                    sCol1 = ClearEscape(sCol1, false);
                    sCol2 = ClearEscape(sCol2, false);
                    if (Utility.gbNullBilValues == false)
                    {
                      if (sCol1 == "0")
                        sCol1 = "";
                      if (sCol2 == "0")
                        sCol2 = "";
                    }
                    if (sCol1 != "" || sCol2 != "")
                    {
                      b_at_least = true;
                      break;
                    }

                  }
                  if (b_at_least == false)
                  {
                    // True here means the table was skipped on purpose, not that it failed.
                    return true; //non riporta tabelle anno corrente non compilate
                  }
                }
              }

              iRow = 0;
              foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
              {

                iRow = iRow + 1;
                if (iRow < 2)
                  continue;

                //codice taxo dal vetVal
                sVoceTaxo = RetVoceTaxo(sTableName, iRow);
                // Rows without a mapped item are headings or blank rows and produce nothing.
                if (sVoceTaxo == "")
                  continue;

                //Colonna = 2 anno corrente, se == 3 anno precedente
                sCol1 = oTable.Cell(iRow, 2).Range.Text.Trim();
                sCol2 = oTable.Cell(iRow, 3).Range.Text.Trim();

                string sFn1;
                // The cell text is trimmed before splitting, so leading spaces never hide the
                // value.
                sCol1 = EstraiValoreCellaBilancio(sCol1, out sFn1);
                string sId1 = null;
                string sIdp = null;
                string sFnp;
                sCol2 = EstraiValoreCellaBilancio(sCol2, out sFnp);
                if (sFn1 != "")
                {
                  // Table and row are padded to four digits: table 12, row 7 gives the id
                  // T0012_0007_c.
                  sId1 = "T" + iKeyTab.ToString("0000") + "_" + iRow.ToString("0000") + "_c";
                  sFn1 = sId1 + "\t" + sFn1;
                  sFootNotes.Add(sFn1);
                }
                if (sFnp != "")
                {
                  sIdp = "T" + iKeyTab.ToString("0000") + "_" + iRow.ToString("0000") + "_p";
                  sFnp = sIdp + "\t" + sFnp;
                  sFootNotes.Add(sFnp);
                }

                // Empty cells become '0' so that both periods reach WriteVoceXbrl, which writes a
                // zero only when bForce0 is set or a footnote id exists.
                if (sCol1 =="")
                {
                  sCol1 = "0";
                }

                if (sCol2 == "")
                {
                  sCol2 = "0";
                }

                //il prospetto deve essere riportato nello xbrl anche se una delle sue colonne non è compilata.

                Boolean bOk = true;

                if (sCol1 != "")
                {
                  bOk = WriteVoceXbrl(Utility.gbNullBilValues, swXbrl, swLog, swErr, sVoceTaxo, sCol1, "C", false, false, sTableName, iRow, 2, sId1, false);
                }

                if (bOk == false)
                  return false;
                // The previous-year footnote id is used only when both previous contexts exist.
                // Otherwise the value goes with no id and bForce0 false, so a zero is dropped and
                // a non-zero value triggers WriteVoceXbrl's missing-period warning.
                if (sCol2 != "" || sFnp!="")
                {
                  //l'anno precedente viene scritto con nota solo se il contesto precedente è presente
                  if (Utility.gsContextPrecInstant != "" && Utility.gsContextPrecDuration != "")
                    bOk = WriteVoceXbrl(Utility.gbNullBilValues, swXbrl, swLog, swErr, sVoceTaxo, sCol2, "P", false, false, sTableName, iRow, 3, sIdp, false);
                  else
                    bOk = WriteVoceXbrl(false, swXbrl, swLog, swErr, sVoceTaxo, sCol2, "P", false, false, sTableName, iRow, 3, null, false);
                }


                if (bOk == false)
                  return false;


                // Recorded only after both writes, so this row's own facts are not blocked;
                // ContainsKey keeps Add from throwing when two rows map to the same item. The
                // second such row then writes nothing.
                if (pdicVociBilancio.ContainsKey(sVoceTaxo + ";C") == false)
                  pdicVociBilancio.Add(sVoceTaxo + ";C", sVoceTaxo + ";C");

                if (pdicVociBilancio.ContainsKey(sVoceTaxo + ";P") == false)
                  pdicVociBilancio.Add(sVoceTaxo + ";P", sVoceTaxo + ";P");

              }

              // False is returned only for an unknown item or an exception; the caller then stops
              // on this table.
              return true;

            }
            catch (System.Exception ex)
            {
              // The table name and the last item tried are appended, so the log shows where
              // processing stopped.
              swErr.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
              swLog.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
              return false;
            }
        }




        /// <summary>
        /// Pauses while keeping the UI message loop running. A WinForms timer disables itself on
        /// its first Tick, and the loop pumps messages with DoEvents until then. Zero or a negative
        /// value returns at once. Adding the Tick handler after Start still works, because a tick
        /// can only fire during DoEvents.
        /// </summary>
        public  void wait(int milliseconds)
        {
            var timer1 = new System.Windows.Forms.Timer();
            if (milliseconds == 0 || milliseconds < 0) return;

            timer1.Interval = milliseconds;
            timer1.Enabled = true;
            timer1.Start();

            timer1.Tick += (s, e) =>
            {
                timer1.Enabled = false;
                timer1.Stop();
            };

            while (timer1.Enabled)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Copies a Word cell to the clipboard and returns the clipboard's HTML format text. It
        /// clears the clipboard, selects the cell range and copies the selection, then polls every
        /// 100 ms until HTML data appears or i_max milliseconds pass. Returns null when no HTML
        /// arrives in time. Example: i_max 3000 allows at most 30 waits.
        /// </summary>
        private string cell2clipboard(ref Cell oCell, ref Microsoft.Office.Interop.Word.Selection oSelection, int i_max)
        {
            // Clearing first keeps the poll below from finding the previous cell's HTML.
            Clipboard.Clear();
            Microsoft.Office.Interop.Word.Range oRg = oCell.Range;
            // The copy goes through the selection, so the range is selected first.
            oRg.Select();
            oSelection.Copy();
            Application.DoEvents();
            int ix_delay = 0;
            Microsoft.Office.Interop.Word.ContentControls oCc = oSelection.ContentControls;
            string s_rg_xml = oRg.WordOpenXML;
            string s_sel_xml = oSelection.WordOpenXML;
            // Each pass adds the nominal 100 ms to ix_delay, whatever time actually passed.
            for (;
                (!Clipboard.ContainsData(DataFormats.Html)) && ix_delay < i_max;
                ix_delay += 100)
            {
                wait(100);
            }
            // The HTML format holds a header before the '<!--StartFragment-->' marker, which
            // RetHtmlCleaned relies on.
            return (string) Clipboard.GetData(DataFormats.Html);
        }

        /// <summary>
        /// Writes descriptive tables. For every row after the header, the text in column 1 is the
        /// value, and the item comes from taxo-descrizioni.csv by table name. With gbFormat, the
        /// cell's formatted text is taken as HTML from the clipboard, cleaned by RetHtmlCleaned
        /// (which removes the outer table the copy wraps around the cell) and optionally rebuilt;
        /// without it the text is escaped and line breaks become '&lt;br/&gt;'. When no clipboard
        /// HTML is available the row is queued in l_html_tds and written later by
        /// processa_html_tds.
        /// </summary>
        Boolean ElabTabDesc(StreamWriter swXbrl,
                            StreamWriter swLog,
                            StreamWriter swErr, //swErr e swLog possono puntare la stessa cosa, dipende dalla chiamata della funzione gestisci
                            //se la scrittura dell'errore deve finire in log e in console va dato lo stesso indirizzo alle due variabili
                            Microsoft.Office.Interop.Word.Table oTable,
                            string sTableName, Microsoft.Office.Interop.Word.Selection oSelection)
        {
            //versione che supporta la formattazione della parte descrittiva: il testo formattato viene reperito
            //in html tramite la clipboard

            int iRow = 0;
            string sVal = "";
            string sOrigVal;

            string sVoceTaxo = "";
            Boolean bOk;

            Microsoft.Office.Interop.Word.Cell oCTd;

            bOk = true;
            try
            {
                foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                {

                    iRow = iRow + 1;
                    if (iRow < 2)
                        continue;

                    // The item depends only on the table, so every data row of the table writes to
                    // the same item, and after the first write WriteVoceXbrl drops the others as
                    // duplicates.
                    sVoceTaxo = RetVoceTaxoDesc(sTableName);
                    //solo voci presenti nel taxo-descrizioni.csv
                    if (sVoceTaxo == "")
                        continue;

                    // Only the first column is read; other columns of a descriptive table are
                    // ignored.
                    Microsoft.Office.Interop.Word.Cell oCL2 = oTable.Cell(iRow, 1);
                    sVal = oCL2.Range.Text.Trim();

                    sOrigVal = sVal;

                    // Done on the plain text only to decide whether the cell is empty; the
                    // formatted path fetches its own text.
                    sVal = ClearEscape(sVal, true);

                    if (sVal != "" && sVoceTaxo.Trim() != "")
                    {
                        // gbFormat chooses between formatted HTML through the clipboard and plain
                        // escaped text.
                        if (Utility.gbFormat)
                        {
                          oCTd = oCL2;
                          int waitRetry = 0;
                          sOrigVal = null;
                          // The clipboard is tried only while no table has been queued; after the
                          // first failure, all remaining formatted cells take the file-based path
                          // and keep their order.
                          if (l_html_tds.Count == 0)
                          {
                            // gsDelay is in seconds and is turned into milliseconds for the
                            // polling limit: '3' gives 3000 ms.
                            sOrigVal = cell2clipboard(ref oCTd, ref oSelection, Convert.ToInt32(Utility.gsDelay) * 1000);
                            if (sOrigVal == null || sOrigVal == "")
                            {
                              swLog.WriteLine("dati clipboard non accessibili per tabella: " + sTableName + " (vocetaxo: " + sVoceTaxo + ") - passaggio a modo salvataggio e reperimento da file html");
                            }
                          }
                          // A queued row writes nothing now; the continue skips the write and the
                          // bOk check.
                          if (sOrigVal == null || sOrigVal == "")
                          {
                            l_html_tds.Add(new HtmlTDS(sTableName, sVoceTaxo, iRow));
                            continue;
                          }
                          if (sOrigVal != null)
                          {
                            // Text with 'â', '™', 'Ã' or '©' after index 0 is treated as UTF-8
                            // bytes that were read in the ANSI code page. It is turned back into
                            // bytes with Encoding.Default and decoded as UTF-8.
                            if (sOrigVal.IndexOf("â") > 0 || sOrigVal.IndexOf("™") > 0 || sOrigVal.IndexOf("Ã") > 0 || sOrigVal.IndexOf("©") > 0)
                            {
                              Byte[] bytes = System.Text.Encoding.Default.GetBytes(sOrigVal);
                              sOrigVal = System.Text.Encoding.UTF8.GetString(bytes);
                            }
                          }
                          else
                          {
                            if (sVal.IndexOf("â") > 0 || sVal.IndexOf("™") > 0 || sVal.IndexOf("Ã") > 0 || sVal.IndexOf("©") > 0)
                            {
                              Byte[] bytes = System.Text.Encoding.Default.GetBytes(sVal);
                              sVal = System.Text.Encoding.UTF8.GetString(bytes);
                              sOrigVal = sVal;
                            }
                          }
                          if (sOrigVal == null || sOrigVal == "")
                          {
                            swLog.WriteLine("clip empty per voce taxo: " + sVoceTaxo + " rif: (" + sTableName + ") n. tentativi: " + waitRetry.ToString());
                          }
                          // Cleared after use so the clipboard does not keep document content once
                          // the cell is done.
                          Clipboard.Clear();
                          // true asks RetHtmlCleaned to remove the table, row and cell wrapper
                          // that copying a single cell produces.
                          sVal = RetHtmlCleaned(sOrigVal, true);
                          // Rebuilding tables is a separate option, applied after cleaning so it
                          // sees tidied markup.
                          if (Utility.gbFormattaTabelleUtente)
                          {
                            //per gestire correttamente tabelle incluse nel taxo-descrizioni.csv
                            sVal = TraduciTabellaHtml(sVal);
                          }
                        }
                        else
                        {
                          // The plain path escapes &, < and > and turns line breaks into '<br/>';
                          // RetFormattedString escapes the result once more inside WriteVoceXbrl.
                          sVal = ClearEscape(sOrigVal.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), true);
                        }
                        // Descriptive facts always use the current period and are flagged so that
                        // an empty result is logged.
                        bOk = WriteVoceXbrl(false, swXbrl, swLog, swErr, sVoceTaxo, sVal, "C", false, false, sTableName, iRow, 1, null, true);

                    }
                    else
                    {
                        // Logged once per empty row, so a table with several empty rows logs
                        // several times.
                        swLog.WriteLine("skip tabella descrittiva vuota: " + sTableName);
                    }
                    // bOk changes only when WriteVoceXbrl runs, so a skipped row keeps the
                    // previous row's result.
                    if (bOk == false)
                        return false;
                }

                return true;

            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo + " ");
                swLog.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo + " ");
                return false;
            }
        }

        //funzione che limita le stringhe in riga per problemi di formattazioni particolari presenti in word che vengono
        //riportate nella formattazione xml delle note
        private string RetStringToDelete(string sVal, int iInit)
        {
            // Returns the token that starts at iInit, up to whichever comes first: the next space
            // or the next '>'. When the space comes first, the token gets one space added so
            // Replace also removes the separator; when '>' comes first, the token alone is
            // returned so the tag end stays. Example: in '<p class=MsoNormal>text here', starting
            // at 'class' gives 'class=MsoNormal'. The result is empty when neither is found beyond
            // iInit.
            string sToDelete = "";
            int i = 0;
            int j = 0;
            //trova il primo spazio dopo l'occorenza
            i = sVal.IndexOf(' ', iInit);
            //trova il primo simbolo di chiusura tag >
            j = sVal.IndexOf('>', iInit);
            //verifica quale sia il più vicino
            if (i >= 0 && (i < j || j < 0))
            {
                // The space must come after iInit, so a token is never empty in this case.
                if (i > iInit)
                {
                    //trova la stringa da cancellare
                    sToDelete = sVal.Substring(iInit, i - iInit).Trim() + ' ';
                }
            }
            else if (j > iInit)
            {
                // The '>' itself is not included, so replacing the token leaves the tag closed.
                sToDelete = sVal.Substring(iInit, j - iInit).Trim();
            }
            return sToDelete;
        }


        /// <summary>
        /// Reduces clipboard-style HTML to the copied fragment and strips Office markup from it. It
        /// removes o:p tags, MsoNormal paragraph openings, 'nowrap ', comments, '&lt;!...&gt;'
        /// directives and st1 smart tags. Inline styles go unless gbFormatCompleto is set, and Mso
        /// class attributes and v:shapes are removed. It can also unwrap the outer table around a
        /// copied cell, then quotes unquoted attribute values. Input whose
        /// '&lt;!--StartFragment--&gt;' marker is missing or at index 0 gives an empty string.
        /// </summary>
        string RetHtmlCleaned(string sVal, bool b_skip_external_table)
        {
          string sToRet = "";
          string sToDelete = "";
          int iTagStart = 0;
          int iTagEnd = 0;

          // Null and empty input return at once.
          if (sVal == null || sVal == "")
              return "";

          // The marker must sit beyond index 0, as it does after the clipboard header or the
          // leading newline added by processa_html_tds.
          int iStart = sVal.IndexOf("<!--StartFragment-->");
          if (iStart > 0)
          {
            //testo formattato con pezzi di html: viene preso il solo frammento copiato
            sToRet = sVal.Substring(iStart);

            // Dotted borders become none before the fragment is cut, so the change also covers the
            // fragment's styles.
            sToRet = sToRet.Replace(":dotted", ":none");

            iStart = sToRet.IndexOf("<!--StartFragment-->");
            // 20 is the length of '<!--StartFragment-->', so the cut starts right after the
            // marker.
            sToRet = sToRet.Substring(iStart + 20);
            int iEnd = sToRet.IndexOf("<!--EndFragment-->");
            // Without an end marker the text runs to the end of the input.
            if (iEnd > 1)
                sToRet = sToRet.Substring(0, iEnd);
            // Both letter cases are removed, because Office writes these tags in either.
            sToRet = sToRet.Replace("<O:P>", "");
            sToRet = sToRet.Replace("</O:P>", "");
            sToRet = sToRet.Replace("<o:p>", "");
            sToRet = sToRet.Replace("</o:p>", "");
            sToRet = sToRet.Replace("<p class='MsoNormal'>", "");
            // Matched in any letter case, including the trailing space, so the attribute goes
            // together with its separator.
            sToRet = System.Text.RegularExpressions.Regex.Replace(sToRet, "nowrap ", "", RegexOptions.IgnoreCase);

            //elimina i commenti
            int iMark = 1;
            // iMark is never changed, so each of these loops ends only through its break.
            int iInitMark = 0;
            int iCloseMarkEnd = 0;
            for (; iMark == 1; )
            {
              // Each pass removes the first '<!--' through its '-->'.
              iInitMark = sToRet.IndexOf("<!--");
              if (iInitMark < 0)
                break;
              iCloseMarkEnd = sToRet.IndexOf("-->", iInitMark);
              sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 3);
            }

            //elimina le direttive <! ... >
            for (; iMark == 1; )
            {
              // Runs after comment removal, because '<!' also matches '<!--' and would otherwise
              // cut only to the first '>' inside a comment.
              iInitMark = sToRet.IndexOf("<!");
              if (iInitMark < 0)
                break;
              iCloseMarkEnd = sToRet.IndexOf(">", iInitMark);
              sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 1);
            }

            //elimina gli smart tag di word
            for (; iMark == 1; )
            {
              // Only the opening tags of these smart tags are removed; the text inside stays, and
              // the closing tags are removed below.
              iInitMark = sToRet.IndexOf("<st1:metricconverter");
              if (iInitMark < 0)
                break;
              iCloseMarkEnd = sToRet.IndexOf(">", iInitMark);
              sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 1);
            }
            sToRet = sToRet.Replace("</st1:metricconverter>", "");

            for (; iMark == 1; )
            {
              iInitMark = sToRet.IndexOf("<st1:PersonName");
              if (iInitMark < 0)
                break;
              iCloseMarkEnd = sToRet.IndexOf(">", iInitMark);
              sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 1);
            }
            sToRet = sToRet.Replace("</st1:PersonName>", "");

            for (; iMark == 1; )
            {
              iInitMark = sToRet.IndexOf("<st1:date");
              if (iInitMark < 0)
                break;
              iCloseMarkEnd = sToRet.IndexOf(">", iInitMark);
              sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 1);
            }
            sToRet = sToRet.Replace("</st1:date>", "");

            //senza formattazione completa vengono eliminati gli stili in linea
            if (Utility.gbFormatCompleto == false)
            {
              for (; iMark == 1; )
              {
                // Removes each single-quoted style attribute through its closing quote;
                // double-quoted styles are not matched.
                iInitMark = sToRet.IndexOf("style='");
                if (iInitMark < 0)
                  break;
                iCloseMarkEnd = sToRet.IndexOf("'", iInitMark + 7);
                sToRet = sToRet.Substring(0, iInitMark) + sToRet.Substring(iCloseMarkEnd + 1);
              }
            }

            for (; iMark == 1; )
            {
              // Only unquoted class values starting with 'Mso' are matched; RetStringToDelete
              // returns the whole attribute.
              iInitMark = sToRet.IndexOf("class=Mso");
              if (iInitMark < 0)
                break;
              sToDelete = RetStringToDelete(sToRet, iInitMark);
              sToRet = sToRet.Replace(sToDelete, "");
            }

            for (; iMark == 1; )
            {
              iInitMark = sToRet.IndexOf("v:shapes=");
              if (iInitMark < 0)
                break;
              sToDelete = RetStringToDelete(sToRet, iInitMark);
              // Replaced by '/' rather than removed: when the attribute is the last one in its
              // tag, the result is '/>', which closes an empty tag.
              sToRet = sToRet.Replace(sToDelete, "/");
            }

            //elimina la tabella esterna che racchiude la cella copiata
            if (b_skip_external_table == true)
            {
              // All five positions are checked so that the unwrapping runs only on text that has a
              // complete table, row and cell.
              int iTable = sToRet.IndexOf("<table");
              int iTr = sToRet.IndexOf("<tr");
              int iTableClose = sToRet.IndexOf("</table>");
              int iTrClose = sToRet.IndexOf("</tr>");
              int iTdClose = sToRet.IndexOf("</td>");

              if (iTable >= 0 && iTr >= 0 && iTdClose >= 0 && iTrClose >= 0 && iTableClose >= 0)
              {
                iTagStart = sToRet.IndexOf("<table");
                iTagEnd = sToRet.IndexOf(">", iTagStart);
                // A CRLF right after each removed tag goes with it, so no blank line is left where
                // the tag was.
                if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                  iTagEnd += 2;
                sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);

                iTagStart = sToRet.IndexOf("<tr");
                iTagEnd = sToRet.IndexOf(">", iTagStart);
                if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                  iTagEnd += 2;
                sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);

                iTagStart = sToRet.IndexOf("<td");
                iTagEnd = sToRet.IndexOf(">", iTagStart);
                if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                  iTagEnd += 2;
                sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);

                // The closing tags are searched from the end, so inner tables keep their own
                // closing tags.
                iTagStart = sToRet.LastIndexOf("</td");
                iTagEnd = sToRet.IndexOf(">", iTagStart);
                if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                  iTagEnd += 2;
                sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);

                iTagStart = sToRet.LastIndexOf("</tr");
                iTagEnd = sToRet.IndexOf(">", iTagStart);
                if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                  iTagEnd += 2;
                sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);

                iTagStart = sToRet.LastIndexOf("</table");
                // This check is redundant given the test above, but it guards the last cut.
                if (iTagStart >= 0)
                {
                  iTagEnd = sToRet.IndexOf(">", iTagStart);
                  if (sToRet.Substring(iTagEnd + 1, 2) == "\r\n")
                    iTagEnd += 2;
                  sToRet = sToRet.Substring(0, iTagStart) + sToRet.Substring(iTagEnd + 1);
                }
              }
            }
            // With full formatting, a style value Word broke across a line is joined back.
            if (Utility.gbFormatCompleto)
              sToRet = sToRet.Replace("\r\n  normal", "normal");

            //mette tra virgolette i valori degli attributi che ne sono privi
            iMark = 1;
            // Walks through every '='. When it lies inside a tag (the last '<' before it is after
            // the last '>') and the next character is not a quote, the value up to the next space
            // or '>' is wrapped in double quotes. Example: '<td width=50>' becomes '<td
            // width="50">'.
            iInitMark = 0;
            iCloseMarkEnd = 0;
            int iQuoteStart = 0;
            int iQuoteEnd = 0;
            for (; iMark == 1; )
            {
              iQuoteStart = sToRet.IndexOf("=", iInitMark);
              if (iQuoteStart < 0)
                break;

              // Comparing the last '<' and the last '>' before the '=' tells whether it lies
              // inside a tag or in text.
              int iIndTagStart = sToRet.LastIndexOf('<', iQuoteStart);
              iQuoteEnd = sToRet.LastIndexOf('>', iQuoteStart);
              if (iIndTagStart > iQuoteEnd && sToRet.Substring(iInitMark, 1) != "\"")
              {
                iQuoteEnd = sToRet.IndexOf('>', iQuoteStart);
                int iFindQuote = sToRet.IndexOf(' ', iQuoteStart);

                // The value ends at whichever of space and '>' comes first; a missing one (-1) is
                // ignored.
                if (iQuoteEnd > iFindQuote)
                {
                  if (iFindQuote < 0)
                  {
                    iCloseMarkEnd = iQuoteEnd;
                  }
                  else
                  {
                    iCloseMarkEnd = iFindQuote;
                  }
                }
                else
                {
                  if (iQuoteEnd < 0)
                  {
                    iCloseMarkEnd = iFindQuote;
                  }
                  else
                  {
                    iCloseMarkEnd = iQuoteEnd;
                  }
                }

                if (sToRet.Substring(iQuoteStart + 1, 1) != "\"" && (sToRet.Substring(iQuoteStart + 1, 1) != "'"))
                {

                  // After insertion, the search resumes past the added quotes.
                  sToRet = sToRet.Substring(0, iQuoteStart + 1) + "\"" + sToRet.Substring(iQuoteStart + 1, iCloseMarkEnd - iQuoteStart - 1) + "\"" + sToRet.Substring(iCloseMarkEnd);
                  iInitMark = iCloseMarkEnd + 2;

                }
                else
                {
                  // Already quoted values, and '=' signs found in text, only move the search
                  // forward by two characters.
                  iInitMark = iInitMark + 2;
                }
              }
              else
              {
                iInitMark = iInitMark + 2;

              }
            }

            // Without full formatting, one leading and one trailing blank line are removed and the
            // text is trimmed.
            if (Utility.gbFormatCompleto==false)
            {
                if (sToRet.Substring(0, 4) == "\r\n\r\n")
                    sToRet = sToRet.Substring(4);
                if (sToRet.Substring(sToRet.Length - 4) == "\r\n\r\n")
                    sToRet = sToRet.Substring(0, sToRet.Length - 4);

                sToRet = sToRet.Trim();
            }
          }

          // Applied outside the fragment branch, but the result there is empty, so it only changes
          // cleaned fragments.
          sToRet = sToRet.Replace(" CxSpMiddle ", " ");

          return sToRet;
        }



        /// <summary>
        /// RetFormattedString calls this right after HtmlEncode, which turns an existing
        /// '&amp;nbsp;' into '&amp;amp;nbsp;'.
        /// </summary>
        string RetHtmlCleanedTorranix(string sVal) {
            if (sVal.IndexOf("nbsp;") >= 0)
            {
                //gli spazi non separabili codificati due volte vengono riportati a &nbsp;
                sVal = sVal.Replace("&amp;nbsp;", "&nbsp;");
            }
            return sVal;

        }


        /// <summary>
        /// Tries to rebuild one HTML table with Tabella: it loads the text with CaricaDaXml and
        /// writes it back with GetHtml. If loading fails, it strips all attributes from every
        /// '&lt;tr' tag and tries once more. If that also fails, the attribute-stripped text is
        /// returned.
        /// </summary>
        string ProcessaTabellaHTML(string sTab)
        {

            //funzione privata utilizzata da TraduciTabellaHtml e che effettua la processazione delle tabelle html incluse nelle descrizioni

            Tabella oTab = new Tabella();

            // A successful load replaces the table text with Tabella's own output.
            if (oTab.CaricaDaXml(sTab))
            {
              sTab = oTab.GetHtml();
            }
            else
            {
              //elimina gli attributi dei tag tr e riprova
              int iTrStart = 0;
              // Every '<tr' occurrence is treated as a row tag.
              while ((iTrStart = sTab.IndexOf("<tr", iTrStart)) >= 0)
              {
                iTrStart += 3;
                // Characters are removed one by one until '>', so '<tr style=x>' becomes '<tr>'.
                for (; iTrStart < sTab.Length && sTab[iTrStart] != '>'; sTab = sTab.Remove(iTrStart, 1)) ;
              }

              // The second try uses a fresh Tabella so nothing from the failed load carries over.
              Tabella tt = new Tabella();
              if (tt.CaricaDaXml(sTab))
              {
                sTab = tt.GetHtml();
              }
            }

            return sTab;

        }



        /// <summary>
        /// Scans for each '&lt;table', takes the span up to the first '&lt;/table&gt;' after its
        /// opening tag, and replaces it with ProcessaTabellaHTML's output. Spans that contain
        /// another '&lt;table' (nested tables) are skipped whole. The search restarts after the
        /// inserted text, so a rebuilt table is never processed twice.
        /// </summary>
        string TraduciTabellaHtml(string sVal)

        {
            //riformatta le tabelle html presenti nel testo; le tabelle annidate vengono lasciate invariate

            int iFindTableStart = 0;
            while (true)
            {
                // The search starts past earlier replacements, so new output is never scanned
                // again.
                int iTableStart = sVal.IndexOf("<table", iFindTableStart);
                if (iTableStart == -1)
                    break;
                int r = iTableStart + 6;
                // The closing tag is searched after the opening tag's '>', so '</table>' text
                // inside an attribute is not matched.
                for (; r < sVal.Length && sVal[r] != '>'; ++r) ;
                // An unclosed table stops the scan and leaves the rest of the text as it is.
                int iTableEnd = sVal.IndexOf("</table>", r);
                if (iTableEnd == -1)
                    break;
                iTableEnd += 8;
                string sNewTable = sVal.Substring(iTableStart, iTableEnd - iTableStart);

                //salta le tabelle in cascata
                if (sNewTable.IndexOf("<table", 8) != -1)
                {
                    // A skipped nested span is left as it is, and scanning goes on after it.
                    iFindTableStart = iTableEnd;
                    continue;
                }


                // The replacement may differ in length, so later positions are computed from the
                // new text.
                sNewTable = ProcessaTabellaHTML(sNewTable);


                sVal = sVal.Remove(iTableStart, iTableEnd - iTableStart);
                sVal = sVal.Insert(iTableStart, sNewTable);
                iFindTableStart = iTableStart + sNewTable.Length;

            }

            return sVal;
        }



        /// <summary>
        /// Writes a prospectus table. The first two rows are headers. In each data row, every
        /// non-empty cell from column 2 on is mapped through RetVoceTaxoProsp; an item ending in
        /// ':prev' is written for the previous period without that suffix, and others for the
        /// current one. Without gbNullTabValues each cell is written at once. With it, a row's
        /// cells are buffered and written afterwards, with bForce0 only if at least one cell is
        /// non-zero (numeric types) or non-empty (other types).
        /// </summary>
        Boolean ElabTabProspetto(StreamWriter swXbrl,
                                 StreamWriter swLog,
                                 StreamWriter swErr,
                                 Microsoft.Office.Interop.Word.Table oTable,
                                 string sTableName)
        {
            //le voci di tassonomia sono memorizzate nell'applicationWide Dictionary Utility.pdicTaxoTab dove la chiave è "NomeTabella;NumRiga".

            int iRow = 0;
            int iCol = 0;
            string sCol = ""; //Valore della colonna

            string sVoceTaxo = "";
            string sPeriodo = "";

            try
            {
                Boolean bOk = true;

                foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                {
                    iRow = iRow + 1;
                    // Rows 1 and 2 are headers; RetVoceTaxoProsp's minus one maps row 3 to file
                    // row 2.
                    if (iRow < 3)
                        continue;

                    //ogni riga è parsata
                    iCol = 0;

                    //con gbNullTabValues i valori della riga vengono raccolti e scritti a fine riga
                    List<x_riga_tabella> l_ok = null;
                    Boolean b_at_least_one = false;
                    // A new buffer per row means the zero decision is made row by row.
                    if (Utility.gbNullTabValues) 
                      l_ok = new List<x_riga_tabella>();

                    foreach (Microsoft.Office.Interop.Word.Cell oCL in oRw.Cells)
                    {
                        iCol = iCol + 1;

                        // Column 1 holds the row label and is never written.
                        if (iCol >= 2)
                        {
                            sCol = oCL.Range.Text.Trim();
                            // &, < and > are escaped before ClearEscape, and WriteVoceXbrl escapes
                            // the value again through RetFormattedString.
                            sCol = ClearEscape(sCol.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), false);

                            if (sCol != "")
                            {
                                sVoceTaxo = RetVoceTaxoProsp(sTableName, iRow, iCol);

                                if (sCol.Trim() != "" && sVoceTaxo.Trim() != "")
                                {
                                    // ':prev' is five characters: 'Xyz:prev' becomes item 'Xyz' in
                                    // period 'P'.
                                    if (sVoceTaxo.EndsWith(":prev"))
                                    {
                                        sVoceTaxo = sVoceTaxo.Substring(0, sVoceTaxo.Length - 5);
                                        sPeriodo = "P";
                                    }
                                    else
                                    {
                                        sPeriodo = "C";
                                    }

                                    if (l_ok == null)
                                    {
                                        bOk = WriteVoceXbrl(false, swXbrl, swLog, swErr, sVoceTaxo, sCol, sPeriodo, false, false, sTableName, iRow, iCol, null);
                                    }
                                    else
                                    {
                                        x_riga_tabella ox = new x_riga_tabella(sVoceTaxo, sCol, sPeriodo, iCol);
                                        // An item unknown to pdicTaxo is still buffered;
                                        // WriteVoceXbrl reports it later and the row stops there.
                                        string[] sTaxo_voce = _carica_taxo(sVoceTaxo);
                                        if (sTaxo_voce != null)
                                        {
                                            if ((sTaxo_voce[2].Trim().ToLower() == "xbrli:monetaryitemtype") ||
                                              (sTaxo_voce[2].Trim().ToLower() == "xbrli:sharesitemtype")
                                              || (sTaxo_voce[2].Trim().ToLower() == "xbrli:decimalitemtype")
                                              )
                                            {
                                                // Dots and commas are removed before testing for
                                                // zero: '0,00' becomes '000', which is zero and does
                                                // not count as a value.
                                                if (Utility.atof(sCol.Replace(".", "").Replace(",", "")) != 0.0)
                                                    b_at_least_one = true;
                                            }
                                            else
                                            {
                                                // For non-numeric types any text counts, so a filled
                                                // text cell forces zeros out for the whole row.
                                                if (sCol != "")
                                                    b_at_least_one = true;
                                            }

                                        }
                                        l_ok.Add(ox);
                                    }
                                }
                            }

                            if (bOk == false)
                                return false;
                        }

                    }
                    if (l_ok != null)
                    {
                        for (int ix = 0; ix < l_ok.Count && bOk; ++ix)
                        {
                            // bForce0 is true only if the row had a real value, so an all-zero row
                            // produces no facts, while zeros next to real values are kept.
                            bOk = WriteVoceXbrl(b_at_least_one, swXbrl, swLog, swErr, l_ok[ix].s_voce_taxo, l_ok[ix].s_valore, l_ok[ix].s_periodo,
                              false, false, sTableName, iRow, l_ok[ix].i_col, null);
                        }
                        l_ok.Clear();
                        l_ok = null;
                        if (!bOk)
                            return false;
                    }

                }

                return true;

            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                swLog.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                return false;
            }

        }


        /// <summary>
        /// Follows ElabTabProspetto's buffering rules, but each data row becomes one tuple element.
        /// Items come from the template row: file row 2, or row 3 when column 1 reads TOTALE in any
        /// case. A non-total row's tuple opens before its first mapped non-empty cell and closes
        /// after the row. Total rows are written as plain facts outside any tuple.
        /// </summary>
        Boolean ElabTabProspettoTupla(StreamWriter swXbrl,
                                      StreamWriter swLog,
                                      StreamWriter swErr,
                                      Microsoft.Office.Interop.Word.Table oTable,
                                      string sTableName, string sNomeTupla)
        {
            //ogni riga della tabella diventa una tupla; le voci sono lette dalla riga 2 (righe normali) o 3 (riga totale) del prospetto

            int iRow = 0;
            int iCol = 0;
            string sCol = ""; //Valore della colonna

            string sVoceTaxo = "";
            Boolean bTotalRow = false;
            Boolean bTuplaAperta = false;
            string sPeriodo = "";

            try
            {
                Boolean bOk = true;
                foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                {

                    iRow = iRow + 1;
                    if (iRow < 3)
                        continue;

                    //ogni riga è parsata
                    iCol = 0;

                    // Both flags are reset per row, so each row decides on its own whether it is a
                    // total row and whether a tuple is open.
                    bTotalRow = false;
                    bTuplaAperta = false;

                    List<x_riga_tabella> l_ok = null;
                    Boolean b_at_least_one = false;
                    if (Utility.gbNullTabValues)
                        l_ok = new List<x_riga_tabella>();

                    foreach (Microsoft.Office.Interop.Word.Cell oCL in oRw.Cells)
                    {

                        iCol = iCol + 1;
                        if (iCol == 1)
                        {
                            sCol = oCL.Range.Text.Trim();
                            sCol = ClearEscape(sCol, false);
                            sCol = sCol.ToUpper();
                            // The label is compared upper-cased after ClearEscape, so 'Totale'
                            // matches too.
                            if (sCol == "TOTALE")
                            {
                                bTotalRow = true;
                            }
                        }

                        if (iCol >= 2)
                        {
                            sCol = oCL.Range.Text.Trim();
                            sCol = ClearEscape(sCol.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), false);

                            if (sCol != "")
                            {
                                if (bTotalRow == false)
                                {
                                    // Every non-total row uses the same template line, so columns
                                    // map to items the same way in each tuple.
                                    sVoceTaxo = RetVoceTaxoProspTupla(sTableName, "N", iCol);
                                }
                                else
                                {
                                    sVoceTaxo = RetVoceTaxoProspTupla(sTableName, "T", iCol);
                                }

                                if (sCol.Trim() != "" && sVoceTaxo.Trim() != "")
                                {
                                    if (sVoceTaxo.EndsWith(":prev"))
                                    {
                                        sVoceTaxo = sVoceTaxo.Substring(0, sVoceTaxo.Length - 5);
                                        sPeriodo = "P";
                                    }
                                    else
                                    {
                                        sPeriodo = "C";
                                    }

                                    // The tuple opens as soon as one mapped non-empty cell is
                                    // found, before it is known whether WriteVoceXbrl writes
                                    // anything.
                                    if (bTuplaAperta == false && bTotalRow == false)
                                    {
                                        swXbrl.WriteLine(" <itcc-ci:" + sNomeTupla + ">");
                                        bTuplaAperta = true;
                                    }

                                    if (l_ok == null)
                                    {
                                        // The open-tuple flag doubles as bIsTupla: members are not
                                        // recorded as written, so the next tuple can repeat them,
                                        // while total-row facts are recorded.
                                        bOk = WriteVoceXbrl(false, swXbrl, swLog, swErr, sVoceTaxo, sCol, sPeriodo, bTuplaAperta, false, sTableName, iRow, iCol);
                                    }
                                    else
                                    {
                                        x_riga_tabella ox = new x_riga_tabella(sVoceTaxo, sCol, sPeriodo, iCol);
                                        string[] sTaxo_voce = _carica_taxo(sVoceTaxo);
                                        if (sTaxo_voce != null)
                                        {
                                            if ((sTaxo_voce[2].Trim().ToLower() == "xbrli:monetaryitemtype") ||
                                              (sTaxo_voce[2].Trim().ToLower() == "xbrli:sharesitemtype")
                                              || (sTaxo_voce[2].Trim().ToLower() == "xbrli:decimalitemtype")
                                              )
                                            {
                                                if (Utility.atof(sCol.Replace(".", "").Replace(",", "")) != 0.0)
                                                    b_at_least_one = true;
                                            }
                                            else
                                            {
                                                if (sCol != "")
                                                    b_at_least_one = true;
                                            }
                                        }
                                        l_ok.Add(ox);
                                    }
                                }
                            }

                            if (bOk == false)
                                return false;
                        }

                    }

                    if (l_ok != null)
                    {
                        for (int ix = 0; ix < l_ok.Count && bOk; ++ix)
                        {
                            bOk = WriteVoceXbrl(b_at_least_one, swXbrl, swLog, swErr, l_ok[ix].s_voce_taxo, l_ok[ix].s_valore, l_ok[ix].s_periodo,
                              bTuplaAperta, false, sTableName, iRow, l_ok[ix].i_col, null);
                        }
                        l_ok.Clear();
                        l_ok = null;
                        if (!bOk)
                            return false;
                    }

                    //CHIUDI TUPLA
                    if (bTuplaAperta == true)
                    {
                        // A tuple opened in this row is always closed here, including after
                        // buffered writes.
                        swXbrl.WriteLine(" </itcc-ci:" + sNomeTupla + ">");
                    }
                }

                return true;

            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                swLog.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                return false;
            }

        }


        /// <summary>
        /// Variant for tuples whose element order differs from the Word column order. Columns 2 to
        /// 8 of each data row are collected first and then visited in the fixed order 2, 5, 6, 3,
        /// 7, 4, 8, each with its own column number for the item lookup, so the XBRL elements
        /// follow that order. All other rules match ElabTabProspettoTupla.
        /// </summary>
        Boolean ElabTabProspettoTuplaOrdinata(StreamWriter swXbrl,
                                      StreamWriter swLog,
                                      StreamWriter swErr,
                                      Microsoft.Office.Interop.Word.Table oTable,
                                      string sTableName, string sNomeTupla)
        {
            //tuple ordinate: l'ordine dei campi nella tabella non è quello in cui vanno riportati nello schema xml

            int iRow = 0;
            int iCol = 0;
            string sCol = ""; //Valore della colonna

            string sVoceTaxo = "";
            Boolean bTotalRow = false;
            Boolean bTuplaAperta = false;
            string sPeriodo = "";

            try
            {
                Boolean bOk = true;
                // The seven cell references are declared outside the row loop and cleared for each
                // row, so a row without a column skips it instead of reusing the previous row's cell.
                Microsoft.Office.Interop.Word.Cell oCL11 = null;
                Microsoft.Office.Interop.Word.Cell oCL12 = null;
                Microsoft.Office.Interop.Word.Cell oCL13 = null;
                Microsoft.Office.Interop.Word.Cell oCL14 = null;
                Microsoft.Office.Interop.Word.Cell oCL15 = null;
                Microsoft.Office.Interop.Word.Cell oCL16 = null;
                Microsoft.Office.Interop.Word.Cell oCL17 = null;
                foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                {

                    iRow = iRow + 1;
                    if (iRow < 3)
                        continue;

                    //ogni riga è parsata
                    iCol = 0;
                    oCL11 = oCL12 = oCL13 = oCL14 = oCL15 = oCL16 = oCL17 = null;

                    bTotalRow = false;
                    bTuplaAperta = false;

                    List<x_riga_tabella> l_ok = null;
                    Boolean b_at_least_one = false;
                    if (Utility.gbNullTabValues)
                        l_ok = new List<x_riga_tabella>();

                    foreach (Microsoft.Office.Interop.Word.Cell oCL1 in oRw.Cells)
                    {

                        iCol = iCol + 1;
                        if (iCol == 1)
                        {
                            sCol = oCL1.Range.Text.Trim();
                            sCol = ClearEscape(sCol, false);
                            sCol = sCol.ToUpper();
                            if (sCol == "TOTALE")
                            {
                                bTotalRow = true;
                            }
                        }

                        if (iCol >= 2)
                        {
                            // Columns beyond 8 are ignored.
                            switch (iCol)
                            {
                                case 2:
                                    oCL11 = oCL1;
                                    break;
                                case 3:
                                    oCL12 = oCL1;
                                    break;
                                case 4:
                                    oCL13 = oCL1;
                                    break;
                                case 5:
                                    oCL14 = oCL1;
                                    break;
                                case 6:
                                    oCL15 = oCL1;
                                    break;
                                case 7:
                                    oCL16 = oCL1;
                                    break;
                                case 8:
                                    oCL17 = oCL1;
                                    break;
                                default:
                                    break;

                            }
                        }
                    }
                    // The visiting order lists Word columns 2, 5, 6, 3, 7, 4, 8; step 2, for
                    // instance, reads column 5 and looks up field 5 of the template line.
                    for (int ixy = 1; ixy <= 7; ++ixy)
                    {
                        Microsoft.Office.Interop.Word.Cell oCL1I = null;
                        switch (ixy)
                        {
                            case 1:
                                oCL1I = oCL11;
                                iCol = 2;
                                break;
                            case 2:
                                oCL1I = oCL14;
                                iCol = 5;
                                break;
                            case 3:
                                oCL1I = oCL15;
                                iCol = 6;
                                break;
                            case 4:
                                oCL1I = oCL12;
                                iCol = 3;
                                break;
                            case 5:
                                oCL1I = oCL16;
                                iCol = 7;
                                break;
                            case 6:
                                oCL1I = oCL13;
                                iCol = 4;
                                break;
                            case 7:
                                oCL1I = oCL17;
                                iCol = 8;
                                break;
                          }
                        if (oCL1I == null)
                            continue;
                        // Escaping and ClearEscape run here instead of during collection, because
                        // only references were stored.
                        sCol = oCL1I.Range.Text.Trim();
                        sCol = ClearEscape(sCol.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), false);
                        if (sCol != "" )
                        {
                            if (bTotalRow)
                            {
                                sVoceTaxo = RetVoceTaxoProspTupla(sTableName, "T", iCol);
                            }
                            else
                            {
                                sVoceTaxo = RetVoceTaxoProspTupla(sTableName, "N", iCol);
                            }

                            if (sCol.Trim() != "" && sVoceTaxo.Trim() != "")
                            {
                                if (sVoceTaxo.EndsWith(":prev"))
                                {
                                    sVoceTaxo = sVoceTaxo.Substring(0, sVoceTaxo.Length - 5);
                                    sPeriodo = "P";
                                }
                                else
                                {
                                    sPeriodo = "C";
                                }

                                // The tuple opens on the first mapped value in visiting order, not
                                // in column order.
                                if (bTuplaAperta == false && bTotalRow == false)
                                {
                                    swXbrl.WriteLine(" <itcc-ci:" + sNomeTupla + ">");
                                    bTuplaAperta = true;
                                }

                                if (l_ok == null)
                                {
                                    bOk = WriteVoceXbrl(false, swXbrl, swLog, swErr, sVoceTaxo, sCol, sPeriodo, bTuplaAperta, false, sTableName, iRow, iCol);
                                }
                                else
                                {
                                    x_riga_tabella ox = new x_riga_tabella(sVoceTaxo, sCol, sPeriodo, iCol);
                                    string[] sTaxo_voce = _carica_taxo(sVoceTaxo);
                                    if (sTaxo_voce != null)
                                    {
                                        if ((sTaxo_voce[2].Trim().ToLower() == "xbrli:monetaryitemtype") ||
                                          (sTaxo_voce[2].Trim().ToLower() == "xbrli:sharesitemtype")
                                          || (sTaxo_voce[2].Trim().ToLower() == "xbrli:decimalitemtype")
                                          )
                                        {
                                            if (Utility.atof(sCol.Replace(".", "").Replace(",", "")) != 0.0)
                                                b_at_least_one = true;
                                        }
                                        else
                                        {
                                            if (sCol != "")
                                                b_at_least_one = true;
                                        }
                                    }
                                    l_ok.Add(ox);
                                }
                            }
                        }

                        if (bOk == false)
                            return false;

                    }

                    if (l_ok != null)
                    {
                        for (int ix = 0; ix < l_ok.Count && bOk; ++ix)
                        {
                            bOk = WriteVoceXbrl(b_at_least_one, swXbrl, swLog, swErr, l_ok[ix].s_voce_taxo, l_ok[ix].s_valore, l_ok[ix].s_periodo,
                              bTuplaAperta, false, sTableName, iRow, l_ok[ix].i_col, null);
                        }
                        l_ok.Clear();
                        l_ok = null;
                        if (!bOk)
                            return false;
                    }

                    //CHIUDI TUPLA
                    if (bTuplaAperta == true)
                    {
                        // Closed after the buffered writes, so every member sits inside the tuple.
                        swXbrl.WriteLine(" </itcc-ci:" + sNomeTupla + ">");
                    }
                }

                return true;

            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                swLog.WriteLine(ex.Message + " " + sTableName + " " + sVoceTaxo);
                return false;
            }

        }


        /// <summary>
        /// Drops everything from the first comma on when the comma is not the first character:
        /// '10000,50' gives '10000'. A leading comma is left in place.
        /// </summary>
        private string CleanNumConVirgola(string sValue)
        {
            int iPos = sValue.IndexOf(',');
            if (iPos > 0)
            {
                //niente decimali in anagrafica
                sValue = sValue.Substring(0, iPos);
            }
            return sValue;
        }

        /// <summary>
        /// Writes the company registry facts from column 2 of fixed rows 4 to 21 of the registry
        /// table, all in the current instant context; empty cells are skipped. Text fields are
        /// escaped and passed through RetFormattedString. The share capital must pass IsNumeric.
        /// Yes/no rows accept only SI or NO in any letter case and write true or false. These facts
        /// skip WriteVoceXbrl, so they are not checked against pdicTaxo or the duplicate
        /// dictionaries.
        /// </summary>
        Boolean WriteAnagra(StreamWriter swXbrl,
                            StreamWriter swLog,
                            StreamWriter swErr,
                            Microsoft.Office.Interop.Word.Table oTable)
        {
            try
            {

                string sTag;

                int iRow = 0;
                foreach (Microsoft.Office.Interop.Word.Row oRw in oTable.Rows)
                {
                    iRow = iRow + 1;
                    // Rows are identified only by position; rows 1-3 and rows beyond 21 are
                    // ignored.
                    switch (iRow)
                    {
                        case 4:
                            string sVal4 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            // Text fields are escaped here and again by RetFormattedString, as in
                            // the other text paths.
                            sVal4 = sVal4.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();
                            if (sVal4 != "")
                            {
                                sVal4 = RetFormattedString(sVal4);

                                // No period check is made, so an empty current context id gives an
                                // empty contextRef.
                                sTag = "  <itcc-ci:DatiAnagraficiDenominazione contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal4 + "</itcc-ci:DatiAnagraficiDenominazione>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;


                        case 5:
                            string sVal5 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal5 = sVal5.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();

                            if (sVal5 != "")
                            {
                                sVal5 = RetFormattedString(sVal5);

                                sTag = "  <itcc-ci:DatiAnagraficiSede contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal5 + "</itcc-ci:DatiAnagraficiSede>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;

                        case 6:
                            //campo 4 
                            string sVal6 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            // Only CR and BEL are removed before the numeric test.
                            sVal6 = sVal6.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal6 != "")
                            {
                                // The test runs on the raw text, so separators must be acceptable
                                // to IsNumeric; a failure is only reported and the row is skipped.
                                if (pUtil.IsNumeric(sVal6))
                                {
                                    sVal6 = RetFormattedString(sVal6);
                                    // For digits, dots and commas RetFormattedString changes
                                    // nothing. Then '10.000,00' gives '10000', and
                                    // CleanNumConVirgola cuts any other decimals.
                                    sVal6 = sVal6.Replace(".", "").Replace(",00", "");
                                    sVal6 = CleanNumConVirgola(sVal6);
                                    sTag = "  <itcc-ci:DatiAnagraficiCapitaleSociale contextRef=\"" + Utility.gsContextCurInstant + "\" unitRef=\"EUR\" decimals=\"0\">" + sVal6 + "</itcc-ci:DatiAnagraficiCapitaleSociale>";
                                    swXbrl.WriteLine(sTag);
                                }
                                else
                                {
                                    string sAlert6 = "";
                                    string sTitolo6 = "";
                                    string sDettaglio6 = "";
                                    sAlert6 = "La voce di tassonomia: 'itcc-ci:DatiAnagraficiCapitaleSociale' richiede un valore numerico.";
                                    sTitolo6 = "Stai cercando di inserire il valore: '" + sVal6 + "'.";
                                    sDettaglio6 = "La voce non sarà scritta nel file xbrl!";

                                    //viene scritto un alert in Output
                                    swErr.WriteLine("****************");
                                    swErr.WriteLine(sAlert6);
                                    swErr.WriteLine(sTitolo6);
                                    swErr.WriteLine(sDettaglio6);
                                    swErr.WriteLine("");

                                    //e viene scritto lo stesso alert in log
                                    swLog.WriteLine("****************");
                                    swLog.WriteLine(sAlert6);
                                    swLog.WriteLine(sTitolo6);
                                    swLog.WriteLine(sDettaglio6);
                                    swLog.WriteLine("");
                                }
                            }
                            break;
                        case 7:
                            //campo 5
                            string sVal7 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            // Upper-casing first lets 'si', 'Si' and 'SI' all match.
                            sVal7 = sVal7.ToUpper();
                            sVal7 = sVal7.Replace("\r", "").Replace("\u0007", "").Trim();
                            // Any answer other than SI or NO writes nothing for this row.
                            if (sVal7 == "SI" || sVal7 == "NO")
                            {
                                if (sVal7 == "SI")
                                {
                                    sVal7 = "true";
                                }
                                if (sVal7 == "NO")
                                {
                                    sVal7 = "false";
                                }
                                sTag = "  <itcc-ci:DatiAnagraficiCapitaleSocialeInteramenteVersato contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal7 + "</itcc-ci:DatiAnagraficiCapitaleSocialeInteramenteVersato>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 8:
                            //campo 6 C.C.I.A.A. 
                            string sVal8 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            // Codes and numbers are written without escaping.
                            sVal8 = sVal8.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal8 != "")
                            {
                                sTag = "  <itcc-ci:DatiAnagraficiCodiceCciaa contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal8 + "</itcc-ci:DatiAnagraficiCodiceCciaa>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 9:
                            //campo 7 partita IVA.
                            string sVal9 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal9 = sVal9.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal9 != "")
                            {
                                sTag = "  <itcc-ci:DatiAnagraficiPartitaIva contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal9 + "</itcc-ci:DatiAnagraficiPartitaIva>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 10:
                            //campo 8 Codice fiscale
                            string sVal10 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal10 = sVal10.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal10 != "")
                            {
                                sTag = "  <itcc-ci:DatiAnagraficiCodiceFiscale contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal10 + "</itcc-ci:DatiAnagraficiCodiceFiscale>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 11:
                            //campo 9 NUmero REA
                            string sVal11 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal11 = sVal11.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal11 != "")
                            {
                                sTag = "  <itcc-ci:DatiAnagraficiNumeroRea contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal11 + "</itcc-ci:DatiAnagraficiNumeroRea>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 12:
                            //campo 10 Forma Societaria
                            string sVal12 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal12 = sVal12.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();

                            if (sVal12 != "")
                            {
                                sVal12 = RetFormattedString(sVal12);
                                sTag = "  <itcc-ci:DatiAnagraficiFormaGiuridica contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal12 + "</itcc-ci:DatiAnagraficiFormaGiuridica>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 13:
                            //campo 11 
                            string sVal13 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal13 = sVal13.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();
                            if (sVal13 != "")
                            {
                                sVal13 = RetFormattedString(sVal13);
                                sTag = "  <itcc-ci:DatiAnagraficiSettoreAttivitaPrevalenteAteco contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal13 + "</itcc-ci:DatiAnagraficiSettoreAttivitaPrevalenteAteco>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 14:

                            //campo 12 - Si-No Società in liquidazione 
                            string sVal14 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal14 = sVal14.ToUpper();
                            sVal14 = sVal14.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal14 == "SI" || sVal14 == "NO")
                            {
                                if (sVal14 == "SI")
                                {
                                    sVal14 = "true";
                                }
                                if (sVal14 == "NO")
                                {
                                    sVal14 = "false";
                                }
                                sTag = "  <itcc-ci:DatiAnagraficiSocietaLiquidazione contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal14 + "</itcc-ci:DatiAnagraficiSocietaLiquidazione>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 15:
                            //campo 13 - Si-No società con socio unico
                            string sVal15 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal15 = sVal15.ToUpper();
                            sVal15 = sVal15.Replace("\r", "").Replace("\u0007", "").Trim();

                            if (sVal15 == "SI" || sVal15 == "NO")
                            {
                                if (sVal15 == "SI")
                                {
                                    sVal15 = "true";
                                }
                                if (sVal15 == "NO")
                                {
                                    sVal15 = "false";
                                }
                                //dalla tassonomia 2016-11-14 ConSocioUnico è sostituita da SocioUnico
                                if (Utility.gTAXO_RIF.CompareTo("2016-11-14") < 0)
                                {
                                    // Versions that sort before the listed one use the older item
                                    // name; the version strings have the same layout and compare
                                    // in date order.
                                    sTag = "  <itcc-ci:DatiAnagraficiSocietaConSocioUnico contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal15 + "</itcc-ci:DatiAnagraficiSocietaConSocioUnico>";
                                }
                                else
                                {
                                    sTag = "  <itcc-ci:DatiAnagraficiSocietaSocioUnico contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal15 + "</itcc-ci:DatiAnagraficiSocietaSocioUnico>";
                                }

                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 16:
                            //campo 14 - Si-No  società sottoposta all'attività di direzione e coordinamento di altri enti
                            string sVal16 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal16 = sVal16.ToUpper();
                            sVal16 = sVal16.Replace("\r", "").Replace("\u0007", "").Trim();

                            if (sVal16 == "SI" || sVal16 == "NO")
                            {
                                if (sVal16 == "SI")
                                {
                                    sVal16 = "true";
                                }
                                if (sVal16 == "NO")
                                {
                                    sVal16 = "false";
                                }
                                sTag = "  <itcc-ci:DatiAnagraficiSocietaSottopostaAltruiAttivitaDirezioneCoordinamento contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal16 + "</itcc-ci:DatiAnagraficiSocietaSottopostaAltruiAttivitaDirezioneCoordinamento>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 17:
                            //campo 15 - denominazione società o ente che esercita l'attività di direzione e coordinamento
                            string sVal17 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal17 = sVal17.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();
                            if (sVal17 != "")
                            {
                                sVal17 = RetFormattedString(sVal17);
                                sTag = "  <itcc-ci:DatiAnagraficiDenominazioneSocietaEnteEsercitaAttivitaDirezioneCoordinamento contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal17 + "</itcc-ci:DatiAnagraficiDenominazioneSocietaEnteEsercitaAttivitaDirezioneCoordinamento>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 18:
                            //campo 16 - si-no appartenenza ad un gruppo
                            string sVal18 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal18 = sVal18.ToUpper();
                            sVal18 = sVal18.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal18 == "SI" || sVal18 == "NO")
                            {
                                if (sVal18 == "SI")
                                {
                                    sVal18 = "true";
                                }
                                if (sVal18 == "NO")
                                {
                                    sVal18 = "false";
                                }
                                sTag = "  <itcc-ci:DatiAnagraficiAppartenenzaGruppo contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal18 + "</itcc-ci:DatiAnagraficiAppartenenzaGruppo>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 19:
                            //campo 17 - denominazione della società capogruppo
                            string sVal19 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal19 = sVal19.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();
                            if (sVal19 != "")
                            {
                                sVal19 = RetFormattedString(sVal19);
                                sTag = "  <itcc-ci:DatiAnagraficiDenominazioneSocietaCapogruppo contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal19 + "</itcc-ci:DatiAnagraficiDenominazioneSocietaCapogruppo>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 20:
                            //campo 18 - paese della società capogruppo
                            string sVal20 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal20 = sVal20.Replace("\r", "").Replace("\u0007", "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Trim();
                            if (sVal20 != "")
                            {
                                sVal20 = RetFormattedString(sVal20);
                                sTag = "  <itcc-ci:DatiAnagraficiPaeseCapogruppo contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal20 + "</itcc-ci:DatiAnagraficiPaeseCapogruppo>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                        case 21:
                            //campo 19 - numero iscrizione all'albo cooperative
                            string sVal21 = oTable.Cell(iRow, 2).Range.Text.Trim();
                            sVal21 = sVal21.Replace("\r", "").Replace("\u0007", "").Trim();
                            if (sVal21 != "")
                            {
                                sTag = "  <itcc-ci:DatiAnagraficiNumeroIscrizioneAlboCooperative contextRef=\"" + Utility.gsContextCurInstant + "\">" + sVal21 + "</itcc-ci:DatiAnagraficiNumeroIscrizioneAlboCooperative>";
                                swXbrl.WriteLine(sTag);
                            }
                            break;
                    } //End Select

                }
                // Only an exception makes this return false; empty or rejected fields are skipped.
                return true;
            }
            catch (System.Exception ex)
            {
                swErr.WriteLine(ex.Message);
                swLog.WriteLine(ex.Message);
                return false;
            }

        }


        /// <summary>
        /// Counts Activated events; the job runs only on the first one.
        /// </summary>
        int piNumActivated = 0;

        /// <summary>
        /// Runs the whole job once and then ends the process with exit code 0. Description copy
        /// runs when gbConvertDesc is set. Otherwise XBRL generation runs when gsFileXBRL is longer
        /// than four characters ('a.xbrl' qualifies, '' does not), then validation and HTML or PDF
        /// rendering each run when their input path is set. The service methods exit with code 1 on
        /// error, which skips the steps after them.
        /// </summary>
        private void FormMain_Activated(object sender, EventArgs e)
        {
            piNumActivated++;
            if (piNumActivated == 1)
            {
                // Description copy excludes every other mode in the same run.
                if (Utility.gbConvertDesc)
                {
                  ConvertiDescrizioni();
                }
                else
                {
                  // Generation comes first, so a file written now can be validated or rendered
                  // later in the same call.
                  if (Utility.gsFileXBRL.Length > 4)
                    Gestione();

                  if (Utility.gsVal_XbrlInstance != "")
                  {
                    CheckXbrl();
                  }

                  if (Utility.gsVis_XbrlInstance != "")
                  {
                    // outputTF must be exactly 'html' or 'pdf' in lower case; any other value
                    // sends no request.
                    if (Utility.gsVis_outputTF == "html")
                    {
                      Xbrl2Html();
                    }

                    if (Utility.gsVis_outputTF == "pdf")
                    {
                      Xbrl2Pdf();
                    }
                  }
                }

                // The process ends here instead of closing the form, so the run's outcome reaches
                // the caller through the exit code and the files written.
                Environment.Exit(0);
            }

        }


        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            MessageBox.Show("ciao");
        }
    }
}
