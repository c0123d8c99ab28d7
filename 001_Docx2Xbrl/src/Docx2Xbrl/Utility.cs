/*
 * Reads the run settings from an INI file and keeps them, with fixed values, in static fields that
 * the rest of the program reads. ReadFileInput takes the INI path from after the first "i=" on the
 * process command line. It reads the VALIDAZIONE, VISUALIZZAZIONE and IMPOSTAZIONI sections
 * through ReadIniFileKey, checks paths, report type and dates, and returns false after a warning
 * box when a check fails. Code that reads these fields must run after it, since until then they
 * hold their initial values. The window handle and message number it reads let send_msg_to_caller
 * pass text to a calling window through SendMessage.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using MSWord = Microsoft.Office.Interop.Word;

namespace Docx2Xbrl
{
    /// <summary>
    /// Mostly static state: only ReadFileInput, IsNumeric and the INI readers need an instance, and
    /// they fill the same static fields that every caller sees.
    /// </summary>
    class Utility
    {
        #region VARIABLE
        public const string gCAPTION = "Docx2XBRL";
        public const string gPREFIX = "itcc-ci_";
        public const string gINITTAXO = "itcc-ci:";

        public const string gVALUTA = "EUR";
        public const string gDECIMALI = "0";

        //dichiarazione dizionari
        public static Dictionary<string, string> pdicTaxo = new Dictionary<string, string>();
        public static Dictionary<string, string> pdicTaxoBil = new Dictionary<string, string>();
        public static Dictionary<string, string> pdicTaxoDesc = new Dictionary<string, string>();
        public static Dictionary<string, string> pdicTaxoTab = new Dictionary<string, string>();

        /// <summary>
        /// Replaced by the IMPOSTAZIONI TassonomiaRif value; when that key is empty ReadFileInput
        /// sets this same default again.
        /// </summary>
        public static string gTAXO_RIF = "2014-11-17";
        public static string gsIni = "";
        public static string gsDirRadice = "";
        public static string gsFileDoc = "";
        public static bool gbNullBilValues = false;
        public static bool gbNullTabValues = false;
        public static bool gbConvertDesc = false;
        public static string gsFileCnvDa = "";
        public static string gsFileCnvA = "";
        public static string gsCnvCsv = "";
        public static string gsFileXBRL = "";
        public static string gsTipoBil = "";
        public static string gsDateBil = "";
        public static string gsFileRitorno = "";
        public static bool gbViewProgress = false;
        public static bool gbFormat = false;
        public static bool gbFormattaTabelleUtente = true;
        public static bool gbFormatCompleto = false;
        public static string gsTitle = "";
        /// <summary>
        /// Kept as text; ReadFileInput replaces an empty or non-numeric Delay with "5".
        /// </summary>
        public static string gsDelay = "5"; //default 5 secondi
        public static string gsFileLog = "";
        public static string gsEsciEChiudi = "";


        /// <summary>
        /// Matches the Win32 COPYDATASTRUCT layout; lpData is marshaled as an ANSI null-terminated
        /// string, which is why send_msg_to_caller counts bytes in the default encoding.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            [MarshalAs(UnmanagedType.U4)]
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public static string gsContextPrecInstant = "";
        public static string gsContextPrecDuration = "";
        public static string gsContextCurInstant = ""; 
        public static string gsContextCurDuration = ""; 

        public static string gsFileBase = "";
        public static string gsFile1 = "";
        public static string gsFile2 = "";

        /// <summary>
        /// Filled from the VALIDAZIONE section of the INI file.
        /// </summary>
        public static string gsVal_XbrlInstance = "";
        public static string gsVal_Token = "";
        public static string gsVal_Result = "";
        public static string gsVal_TebeResponse = "";
        public static string gsVal_ShowWarnings = "";
        public static string gsVal_Url = "";

        /// <summary>
        /// Filled from the VISUALIZZAZIONE section of the INI file.
        /// </summary>
        public static string gsVis_XbrlInstance = "";
        public static string gsVis_Token = "";
        public static string gsVis_outputTF = "";
        public static string gsVis_Result = "";
        public static string gsVis_Url = "";

        public static string gsVersione = "9.0.1 del 7/10/2025";
        public static bool gbRiportaVersione = true;

        /// <summary>
        /// Both stay 0 unless IMPOSTAZIONI progresshwnd holds two tab-separated numbers; 0 in
        /// either one means no caller window (see has_caller_wnd).
        /// </summary>
        public static int m_i_caller_wnd = 0;
        public static int m_i_wm_msg = 0;

        #endregion

        #region API
        //api per la lettura dei valori dai file INI
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

        /// <summary>
        /// ANSI call that fills the byte buffer with the section names of the file, each ending in
        /// a null character.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint GetPrivateProfileSectionNamesA(byte[] lpszReturnBuffer, int nSize, string lpFileName);

        //api per la scrittura dei valori negli INI
        [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        //api per messaggio
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
        #endregion

        #region METODI
        /// <summary>
        /// Returns 0 for an empty string and for any value int.Parse rejects, such as "12a", a
        /// number beyond the int range or null, since every exception is swallowed.
        /// </summary>
        public static int atoi(string s)
        {
            int iRit = 0;

            if (s != "")
            {
                try
                {
                    iRit = int.Parse(s);
                }
                catch
                {
                }
            }

            return iRit;
        }

        /// <summary>
        /// Trims the value, then parses it with the current culture, so the decimal separator
        /// depends on the machine settings; any parse failure yields 0.
        /// </summary>
        public static double atof(string s)
        {
            double dRit = 0;

            s = s.Trim();

            if (s != "")
            {
                try
                {
                    dRit = double.Parse(s.Trim());
                }
                catch
                {
                }
            }

            return dRit;
        }

        /// <summary>
        /// Returns true when every check passes, or early once FileBase is set; any failed check or
        /// exception shows a message box and returns false. Settings already read stay in the
        /// static fields.
        /// </summary>
        public bool ReadFileInput()
        {
            try
            {
                string myString = Environment.CommandLine.Trim();

                string sini = "";
                int iLen = 0;
                string sFileRitorno = "";
                int i = 0;
                bool ritorno = false;

                // Everything after the first "i=" is taken as the INI path, so "prog.exe
                // i=C:\cfg\run.ini" gives "C:\cfg\run.ini"; any later arguments become part of
                // that path.
                iLen = myString.IndexOf("i=");

                if (iLen > 0)
                {
                    sini = myString.Substring(iLen + 2).Trim();
                }

                if (sini != "")
                {
                    if (!File.Exists(sini))
                    {
                        MessageBox.Show("Attenzione!\rIl file '" + sini + "' non esiste!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }
                }

                #region VALIDAZIONE
                // Shared pattern: the buffer holds the value, a null character, then the original
                // spaces. Trim() removes the spaces but not the null, and the Substring drops it:
                // "abc" becomes "abc\0" and then "abc", while a missing key leaves just "\0" and
                // ends as "".
                gsVal_XbrlInstance = ReadIniFileKey(sini, "VALIDAZIONE", "xbrlInstanceCompletePath").Trim();

                if (gsVal_XbrlInstance.Length >= 1)
                    gsVal_XbrlInstance = gsVal_XbrlInstance.Substring(0, (gsVal_XbrlInstance.Length - 1));

                gsVal_Token = ReadIniFileKey(sini, "VALIDAZIONE", "token").Trim();

                if (gsVal_Token.Length >= 1)
                    gsVal_Token = gsVal_Token.Substring(0, (gsVal_Token.Length - 1));

                gsVal_TebeResponse = ReadIniFileKey(sini, "VALIDAZIONE", "teberesponse").Trim();

                if (gsVal_TebeResponse.Length >= 1)
                    gsVal_TebeResponse = gsVal_TebeResponse.Substring(0, (gsVal_TebeResponse.Length - 1));

                // The default applies when the key is missing or empty.
                if (gsVal_TebeResponse == "")
                    gsVal_TebeResponse = "xml";

                gsVal_ShowWarnings = ReadIniFileKey(sini, "VALIDAZIONE", "showWarnings").Trim();

                if (gsVal_ShowWarnings.Length >= 1)
                    gsVal_ShowWarnings = gsVal_ShowWarnings.Substring(0, (gsVal_ShowWarnings.Length - 1));

                // The default is the text "false" when the key is missing or empty.
                if (gsVal_ShowWarnings == "")
                    gsVal_ShowWarnings = "false";

                gsVal_Result = ReadIniFileKey(sini, "VALIDAZIONE", "ResultFile").Trim();

                if (gsVal_Result.Length >= 1)
                    gsVal_Result = gsVal_Result.Substring(0, (gsVal_Result.Length - 1));

                // Indirizzo del servizio di validazione; se manca vale quello scritto in CheckXbrl
                gsVal_Url = ReadIniFileKey(sini, "VALIDAZIONE", "Url").Trim();

                if (gsVal_Url.Length >= 1)
                    gsVal_Url = gsVal_Url.Substring(0, (gsVal_Url.Length - 1));
                #endregion

                #region VISUALIZZAZIONE
                gsVis_XbrlInstance = ReadIniFileKey(sini, "VISUALIZZAZIONE", "xbrlInstanceCompletePath").Trim();

                if (gsVis_XbrlInstance.Length >= 1)
                    gsVis_XbrlInstance = gsVis_XbrlInstance.Substring(0, (gsVis_XbrlInstance.Length - 1));

                gsVis_Token = ReadIniFileKey(sini, "VISUALIZZAZIONE", "token").Trim();

                if (gsVis_Token.Length >= 1)
                    gsVis_Token = gsVis_Token.Substring(0, (gsVis_Token.Length - 1));

                gsVis_Result = ReadIniFileKey(sini, "VISUALIZZAZIONE", "ResultFile").Trim();

                if (gsVis_Result.Length >= 1)
                    gsVis_Result = gsVis_Result.Substring(0, (gsVis_Result.Length - 1));

                gsVis_outputTF = ReadIniFileKey(sini, "VISUALIZZAZIONE", "outputTF").Trim();

                if (gsVis_outputTF.Length >= 1)
                    gsVis_outputTF = gsVis_outputTF.Substring(0, (gsVis_outputTF.Length - 1));

                // The default output type is "html" when the key is missing or empty.
                if (gsVis_outputTF == "")
                    gsVis_outputTF = "html";

                // Indirizzo del servizio di visualizzazione; se manca vale quello scritto in Xbrl2Html e Xbrl2Pdf
                gsVis_Url = ReadIniFileKey(sini, "VISUALIZZAZIONE", "Url").Trim();

                if (gsVis_Url.Length >= 1)
                    gsVis_Url = gsVis_Url.Substring(0, (gsVis_Url.Length - 1));
                #endregion

                #region BILANCIO
                // Trim with both space and null characters strips the terminator as well, so these
                // reads need no Substring. The operation name is matched case-insensitively.
                if (ReadIniFileKey(sini, "IMPOSTAZIONI", "Operazione").Trim(" \0".ToCharArray()).ToLower() == "converti_desc")
                {
                    gsFileCnvDa = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileCnvDa").Trim(" \0".ToCharArray());
                    gsFileCnvA = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileCnvA").Trim(" \0".ToCharArray());
                    gsCnvCsv = ReadIniFileKey(sini, "IMPOSTAZIONI", "CnvDef").Trim(" \0".ToCharArray());
                    // Setting this later skips the date checks and keeps this title instead of
                    // TitoloFinestra.
                    gbConvertDesc = true;
                    string sTitle = ReadIniFileKey(sini, "IMPOSTAZIONI", "TitoloConversioni").Trim(" \0".ToCharArray());
                    if (sTitle == "") sTitle = "Recupero descrizioni da anno precedente";
                    gsTitle = sTitle;
                }

                // Expected as message number, tab, window handle. A missing key leaves a lone
                // "\0", which splits into one part, so the IDs stay 0, as they do for any count of
                // parts other than two.
                string m_s_hwnd = ReadIniFileKey(sini, "IMPOSTAZIONI", "progresshwnd").Trim();
                if (m_s_hwnd != "")
                {
                    string[] values = m_s_hwnd.Split('\t');
                    if (values.Length == 2)
                    {
                        m_i_wm_msg = atoi(values[0]);
                        m_i_caller_wnd = atoi(values[1]);
                    }
                }

                gsFileBase = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileBase").Trim();

                if (gsFileBase.Length >= 1)
                    gsFileBase = gsFileBase.Substring(0, (gsFileBase.Length - 1));

                gsFile1 = ReadIniFileKey(sini, "IMPOSTAZIONI", "File1").Trim();

                if (gsFile1.Length >= 1)
                    gsFile1 = gsFile1.Substring(0, (gsFile1.Length - 1));

                gsFile2 = ReadIniFileKey(sini, "IMPOSTAZIONI", "File2").Trim();

                if (gsFile2.Length >= 1)
                    gsFile2 = gsFile2.Substring(0, (gsFile2.Length - 1));

                //se il nome file base è diverso da blanks faccio il return
                if (gsFileBase != "")
                    return true;

                gsDirRadice = ReadIniFileKey(sini, "IMPOSTAZIONI", "DirRadice").Trim();

                if (gsDirRadice.Length >= 1)
                    gsDirRadice = gsDirRadice.Substring(0, (gsDirRadice.Length - 1));

                // A folder or file path is checked only when given; an empty value passes.
                if (gsDirRadice != "")
                {
                    if (!Directory.Exists(gsDirRadice))
                    {
                        MessageBox.Show("Attenzione!\rLa directory radice '" + gsDirRadice + "' non esiste!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }
                }

                sFileRitorno = ReadIniFileKey(sini, "IMPOSTAZIONI", "TassonomiaRif").Trim(" \0".ToCharArray());
                if (sFileRitorno != "")
                {
                    gTAXO_RIF = sFileRitorno;
                }
                else
                {
                    gTAXO_RIF = "2014-11-17";
                }

                gsFileDoc = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileDoc").Trim();
                if (gsFileDoc.Length >= 1)
                    gsFileDoc = gsFileDoc.Substring(0, (gsFileDoc.Length - 1));

                if (gsFileDoc != "")
                {
                    if (!File.Exists(gsFileDoc))
                    {
                        MessageBox.Show("Attenzione!\rIl file radice '" + gsFileDoc + "' non esiste!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }
                }

                gsFileXBRL = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileXbrl").Trim();
                if (gsFileXBRL.Length >= 1)
                    gsFileXBRL = gsFileXBRL.Substring(0, (gsFileXBRL.Length - 1));

                gsTipoBil = ReadIniFileKey(sini, "IMPOSTAZIONI", "TipoBilancio").Trim();
                if (gsTipoBil.Length >= 1)
                    gsTipoBil = gsTipoBil.Substring(0, (gsTipoBil.Length - 1));

                if (gsTipoBil != "")
                {
                    // The comparison is case-sensitive, so "ese" is rejected.
                    if (gsTipoBil != "ESE" && gsTipoBil != "ABB" && gsTipoBil != "CONS" && gsTipoBil != "MICR")
                    {
                        MessageBox.Show("Attenzione!\rIl tipo di bilancio specificato '" + gsTipoBil + "' non è consentito!\rI valori consentiti sono 'ESE', 'ABB', 'CONS' e 'MICR'\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }

                    // The description copy does not need report dates.
                    if (!gbConvertDesc)
                    {
                        gsDateBil = ReadIniFileKey(sini, "IMPOSTAZIONI", "DateBilancio").Trim();
                        if (gsDateBil.Length >= 1)
                            gsDateBil = gsDateBil.Substring(0, (gsDateBil.Length - 1));
                        if (gsDateBil == "")
                        {
                            MessageBox.Show("Attenzione!\rLe date degli esercizi non sono state specificate!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return ritorno;
                        }
                        // Layout "ddmmaaaa-ddmmaaaa;ddmmaaaa-ddmmaaaa" puts '-' at index 8, ';' at
                        // 17 and '-' at 26. "01012024-31122024" has length 17 and so passes with
                        // one period only. A string under 9 characters, or one of 19 to 26, makes
                        // Substring throw, which the outer catch turns into a message and false.
                        if (gsDateBil.Substring(8, 1) != "-")
                        {
                            MessageBox.Show("Attenzione!\rLe date degli esercizi non sono state specificate nel formato corretto!\rIl formato corretto è: 'ddmmaaaa-ddmmaaaa;ddmmaaaa-ddmmaaaa'\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return ritorno;
                        }
                        if (gsDateBil.Length > 18)
                        {
                            if (gsDateBil.Substring(17, 1) != ";")
                            {
                                MessageBox.Show("Attenzione!\rLe date degli esercizi non sono state specificate nel formato corretto!\rIl formato corretto è: 'ddmmaaaa-ddmmaaaa;ddmmaaaa-ddmmaaaa'\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return ritorno;
                            }
                            if (gsDateBil.Substring(26, 1) != "-")
                            {
                                MessageBox.Show("Attenzione!\rLe date degli esercizi non sono state specificate nel formato corretto!\rIl formato corretto è: 'ddmmaaaa-ddmmaaaa;ddmmaaaa-ddmmaaaa'\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return ritorno;
                            }
                        }
                    }

                    // A return file is required whenever a report type is given.
                    gsFileRitorno = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileRitorno").Trim();
                    if (gsFileRitorno.Length >= 1)
                        gsFileRitorno = gsFileRitorno.Substring(0, (gsFileRitorno.Length - 1));
                    if (gsFileRitorno == "")
                    {
                        MessageBox.Show("Attenzione!\rNon è stato specificato il file di ritorno!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }

                    gsFileLog = ReadIniFileKey(sini, "IMPOSTAZIONI", "FileLog").Trim();

                    if (gsFileLog.Length >= 1)
                        gsFileLog = gsFileLog.Substring(0, (gsFileLog.Length - 1));

                    gsEsciEChiudi = ReadIniFileKey(sini, "IMPOSTAZIONI", "EsciEChiudi").Trim();
                    if (gsEsciEChiudi.Length >= 1)
                        gsEsciEChiudi = gsEsciEChiudi.Substring(0, (gsEsciEChiudi.Length - 1));

                    // The folder is the part before the last backslash (or slash), for example
                    // "C:\out\r.txt" gives "C:\out"; a bare file name stays in the current folder.
                    // It must already exist.
                    i = gsFileRitorno.LastIndexOfAny(@"\/".ToCharArray());
                    sFileRitorno = (i >= 0) ? gsFileRitorno.Substring(0, i) : Directory.GetCurrentDirectory();

                    if (!Directory.Exists(sFileRitorno))
                    {
                        MessageBox.Show("Attenzione!\rLa directory dove dovrebbe essere generato il file di ritorno '" + sFileRitorno + "' non esiste!\r\rIl programma sarà terminato!!", gCAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return ritorno;
                    }

                    // IsNumeric drops dots first, so "1.5" tests as "15" and is kept as "1.5";
                    // "abc" becomes "5".
                    gsDelay = ReadIniFileKey(sini, "IMPOSTAZIONI", "Delay").Trim();

                    if (gsDelay.Length >= 1)
                        gsDelay = gsDelay.Substring(0, (gsDelay.Length - 1));

                    if (gsDelay == "")
                        gsDelay = "5";
                    else
                        if (!IsNumeric(gsDelay))
                            gsDelay = "5";

                }

                // From here the flags are read even when no report type was given.
                string sProgress = "";
                sProgress = ReadIniFileKey(sini, "IMPOSTAZIONI", "ViewProgress").Trim().ToUpper();
                if (sProgress.Length >= 1)
                    sProgress = sProgress.Substring(0, (sProgress.Length - 1));

                // Only "NO", in any case, turns progress off; a missing key leaves it on.
                if (sProgress == "NO")
                    gbViewProgress = false;
                else
                    gbViewProgress = true;

                string sFormat = "";
                sFormat = ReadIniFileKey(sini, "IMPOSTAZIONI", "FormatDesc").Trim().ToUpper();
                if (sFormat.Length >= 1)
                    sFormat = sFormat.Substring(0, (sFormat.Length - 1));

                // Any value other than "NO" turns formatting on, missing included; "COMPLETO" also
                // sets gbFormatCompleto.
                if (sFormat == "NO")
                    gbFormat = false;
                else
                {
                    gbFormat = true;
                    if (sFormat == "COMPLETO")
                        gbFormatCompleto = true;
                }

                string sNullBil = "";
                sNullBil = ReadIniFileKey(sini, "IMPOSTAZIONI", "ValoriNulliBilancio").Trim().ToUpper();
                if (sNullBil.Length >= 1)
                    sNullBil = sNullBil.Substring(0, (sNullBil.Length - 1));
                // Only "SI" changes the flag; any other value leaves it as it was.
                if (sNullBil == "SI")
                    gbNullBilValues = true;

                string sNullTab = "";
                sNullTab = ReadIniFileKey(sini, "IMPOSTAZIONI", "ValoriNulliTabelle").Trim().ToUpper();
                if (sNullTab.Length >= 1)
                    sNullTab = sNullTab.Substring(0, (sNullTab.Length - 1));
                if (sNullTab == "SI")
                    gbNullTabValues = true;

                string sFormattaTabelleUtente = "";
                sFormattaTabelleUtente = ReadIniFileKey(sini, "IMPOSTAZIONI", "FormattaTabelleUtente").Trim().ToUpper();
                if (sFormattaTabelleUtente.Length >= 1)
                    sFormattaTabelleUtente = sFormattaTabelleUtente.Substring(0, (sFormattaTabelleUtente.Length - 1));
                if (sFormattaTabelleUtente == "NO")
                    gbFormattaTabelleUtente = false;

                // The description copy keeps the title read from TitoloConversioni.
                if (!gbConvertDesc)
                {
                    gsTitle = ReadIniFileKey(sini, "IMPOSTAZIONI", "TitoloFinestra").Trim();
                    if (gsTitle.Length >= 1)
                        gsTitle = gsTitle.Substring(0, (gsTitle.Length - 1));
                    if (gsTitle.Trim() == "") gsTitle = "Generazione File XBRL";
                }

                // Compared without ToUpper, so only the exact text "NO" turns this off.
                gbRiportaVersione = true;
                string sRiportaVersione = ReadIniFileKey(sini, "IMPOSTAZIONI", "RiportaVersione").Trim();
                if (sRiportaVersione.Length >= 1)
                    sRiportaVersione = sRiportaVersione.Substring(0, (sRiportaVersione.Length - 1));
                if (sRiportaVersione == "NO")
                    gbRiportaVersione = false;
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Docx2XBRL ReadFileInput", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }

        /// <summary>
        /// Removes every dot before parsing with the current culture, so "1.000" tests as "1000"
        /// and is numeric. A null argument throws inside the try and ends in a message box and
        /// false.
        /// </summary>
        public bool IsNumeric(string stringToTest)
        {
            try
            {
                stringToTest = stringToTest.Replace(".", "");
                double output;
                return double.TryParse(stringToTest.Trim(), out output);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Docx2XBRL IsNumeric", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns the whole 65536-character buffer without trimming; callers must strip the
        /// trailing null and spaces as ReadFileInput does. A missing key gives an empty value,
        /// because the default passed is null.
        /// </summary>
        public string ReadIniFileKey(string iniFile, string sSection, string sKey)
        {
            try
            {
                string temp = new string(' ', 65536);
                Utility.GetPrivateProfileString(sSection, sKey, null, temp, 65536, iniFile);

                return temp;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Docx2XBRL ReadIniFileKey", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }

        /// <summary>
        /// Returns only a status, 1 when the native call completes and 0 after an exception; the
        /// text read is not returned.
        /// </summary>
        public int ReadIniFile(string iniFile, string sSection, string sKey)
        {
            try
            {
                string temp = new string(' ', 65536);

                //Reads a string from the ini file.
                Utility.GetPrivateProfileString(sSection, sKey, null, temp, 65536, iniFile);

                return 1;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Docx2XBRL ReadIniFile", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
        }

        public static bool has_caller_wnd
        {
            get
            {
                return (m_i_caller_wnd != 0 && m_i_wm_msg != 0);
            }
        }

        /// <summary>
        /// Returns 0 without sending when no caller window is set. Otherwise the message goes into
        /// lpData with iId in dwData, and cbData counts the bytes of the text plus one for the null
        /// terminator: "abc" gives 3 bytes and a cbData of 4.
        /// </summary>
        public static int send_msg_to_caller(int iWparam, int iId, string msg)
        {
            if (!has_caller_wnd)
                return 0;


            int iByteCount = System.Text.Encoding.Default.GetBytes(msg).Length;

            COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)iId;
            cds.lpData = msg;
            cds.cbData = iByteCount + 1;

            return Utility.SendMessage(m_i_caller_wnd, m_i_wm_msg, iWparam, ref cds);
        }
        #endregion
    }
}
