namespace Docx2Pdf
{
  class Program
  {
    static void Main(string[] args)
    {
      //oggetto applicazione
      Docx2Pdf docx2pdf = new Docx2Pdf();

      //prima di tutto recupera le opzioni da linea di comando
      if( docx2pdf.ProcessaArgs(args))
      {
        // Runs only when both the arguments and the parameter file were read without error.
        docx2pdf.Esegui();
      }
    } //Main
  } //class
} //namepace
