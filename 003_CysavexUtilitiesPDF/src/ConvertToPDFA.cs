/*
 * Converts PDF files to PDF/A-1b with the PDFTron library and logs whether each saved result
 * validates. ConvertDir wraps all the work between PDFNet.Initialize and PDFNet.Terminate. It
 * passes either one path or each file of a folder to ConvertFile, which filters by extension and
 * builds the target path. PDFTRON_Converter converts and saves, then reopens the output for
 * validation, and PrintResults logs the errors. The compliance field holds the live object so the
 * finally block can release it if a step throws.
 */
using System;
using System.IO;
using pdftron;
using pdftron.PDF;
using pdftron.PDF.PDFA;

namespace Cysavex.Utilities.PDF {
    class ConvertToPDFA {
        /// <summary>
        /// Indentation prefixes of 3, 6, 9 and 12 spaces that nest the file, verdict, error and
        /// object lines in the log.
        /// </summary>
        static readonly string pad1 = new string(' ', 3);
        static readonly string pad2 = new string(' ', 6);
        static readonly string pad3 = new string(' ', 9);
        static readonly string pad4 = new string(' ', 12);

        PDFACompliance compliance = null;
        public void ConvertDir(string dirPDF, string dirPDFA)
        {
            PDFNet.Initialize();
            PDFNet.SetColorManagement(PDFNet.CMSType.e_lcms);
            try
            {
                // In single-file mode dirPDF is the file path itself, as passed in from the
                // command line.
                if (Helper.SiSingoloFile)
                {
                    ConvertFile(dirPDF, dirPDFA);
                }
                else
                {
                    // Only the folder's top level is read, so the PDFA output subfolder inside it
                    // is not fed back in.
                    string[] files = Directory.GetFiles(dirPDF, "*.*");
                    foreach (string filePDF in files)
                    {
                        ConvertFile(filePDF, dirPDFA);
                        // The cancel flag is checked only between files, so the file in progress
                        // always finishes before the exception ends the loop.
                        if (Helper.cancelApp)
                            throw new Exception("Applicazione interrotta");
                    }
                }

            }
            catch (Exception errore)
            {
                throw errore;
            }
            finally
            {
                if (compliance != null)
                    compliance.Dispose();

                PDFNet.Terminate();
            }
        }
        private void ConvertFile(string filePDF, string dirPDFA)
        {
            string strExt = Path.GetExtension(filePDF);
            // ToLower makes the test case-insensitive, so a.PDF is converted and a.txt is skipped
            // without any log line.
            if (strExt.ToLower() == ".pdf")
            {
                string filePDFA = Path.Combine(dirPDFA, Path.GetFileName(filePDF));
                PDFTRON_Converter(filePDF, filePDFA);
            }
        }
        void PDFTRON_Converter(string filePDF, string filePDFA)
        {

            Helper.LogMsg(pad1 + filePDFA);

            // The first object converts the source and is disposed before the second only
            // validates the saved output.
            compliance = new PDFACompliance(true, filePDF, null, PDFACompliance.Conformance.e_Level1B, null, 10, false);
            compliance.SaveAs(filePDFA, true);
            compliance.Dispose();

            //Test convert PDFA
            compliance = new PDFACompliance(false, filePDFA, null, PDFACompliance.Conformance.e_Level1B, null, 10, false);
            PrintResults(compliance, filePDFA);

            compliance.Dispose();
        }

        /// <summary>
        /// Print PDF/A validation errors
        /// </summary>
        /// <param name="pdf_a"></param>
        /// <param name="filename"></param>
        void PrintResults(PDFACompliance pdf_a, string filename)
        {
            int count = pdf_a.GetErrorCount();
            if (count == 0)
            {
                Helper.LogMsg(string.Format(pad2 + "{0}   [File Valido]", filename));
                return;
            }

            // Logged as Critical, so this verdict line is shown in red in the window.
            Helper.LogMsg(string.Format(pad2 + "{0}   [File invalido]", filename),MessageTip.Critical);
            // Loop over all errors and/or warnings that were found
            for (int i = 0; i < count; ++i)
            {
                PDFACompliance.ErrorCode err = pdf_a.GetError(i);
                Helper.LogMsg(string.Format(pad3 + "-e_PDFA{0}: {1}.", err, PDFACompliance.GetPDFAErrorMessage(err)));

                int num_refs = pdf_a.GetRefObjCount(err);
                if (num_refs > 0)
                {
                    Helper.LogMsg(pad3 + "-Objects:");
                    // j is advanced inside the comma test, so every object but the last gets a
                    // trailing comma: with three objects the lines end with ',', ',' and nothing.
                    for (int j = 0; j < num_refs; )
                    {
                        string sObj = string.Format(pad4 + "{0}", pdf_a.GetRefObj(err, j));
                        if (++j != num_refs)
                            sObj += ",";
                        Helper.LogMsg(sObj);
                    }
                }
            }
        }

    }

}
