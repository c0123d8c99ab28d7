using System;
using System.Linq;
using System.IO;

namespace Docx2Pdf
{
  class Docx2Pdf
  {
    //variabili da file ini
    private string m_sIniFile;
    /// <summary>
    /// A null file name sends that output to the console.
    /// </summary>
    private string m_sErrFile;
    private string m_sLogFile;
    private string m_sEndText;
    private string m_sInDocx;
    private string m_sOutPdf;
    private bool m_bPdfA;
    private int m_iLines2Add;
    private int m_iStartingPage;


    ////////////COSTRUTTORE
    public Docx2Pdf()
  {
    
  } //costruttore


  ////////////FUNZIONI DI OUTPUT
    //errore
    public void OutError(string sText)
    {
      try
      {
      // Text is appended as given, with no line break added.
      if( m_sErrFile!=null) File.AppendAllText(m_sErrFile,sText);
      else Console.WriteLine(sText);
      }
      catch
      {
        // If the file cannot be written, the message still reaches the console.
        Console.WriteLine(sText);
      }
      
    } //OutError

    //output generico
    public void OutLog(string sText)
    {
      try
      {
      if( m_sLogFile!=null) File.AppendAllText(m_sLogFile,sText);
      else Console.WriteLine(sText);
      }
      catch
      {
        Console.WriteLine(sText);
      }
      
    } //OutLog

    //processa gli argomenti e richiama in caso l'elaborazione da file ini
  public bool ProcessaArgs(string[] args)
  {
    // Only two-character options such as "-i" are read, in any case, each followed by its value.
    // Other arguments are skipped, and a repeated option keeps the last value.
    for(int i=0; i<args.Count() ; i++)
    {
      string sArg = args[i].ToLower();
      if( sArg.StartsWith("-") && (sArg.Length==2))
       {
         //argomenti validi
         if( i+1==args.Count())
         {
            OutError("Parametri non validi: manca argomento dopo opzione "+sArg);
            return false;
         }
         i++;  //va' all'argomento
         if( sArg[1]=='i') m_sIniFile = args[i];
         else if( sArg[1]=='l') m_sLogFile = args[i];         //log
         else if( sArg[1]=='e') m_sErrFile = args[i];         //errori
         else
         {
           OutError("Opzione "+sArg+" non valida");
           return false;
         }
       } //if opzione valida
    }//for i

    //motore iniziale dall'argomento ini
    if( m_sIniFile==null)
    {
      OutError("file di parametri non specificato");
      return false;
    }
    return ProcessaIni();
  } //ProcessArgs


  //processa il file ini di parametri 
  public bool ProcessaIni()
  {
    StreamReader stReader;
    string sLine;
    int iLinea=0;
    string sPar,sVal;
    int iIndEq;
    bool bRit;

    stReader = Base.Open4Read(m_sIniFile);
    if( stReader==null)
    {
      OutError("File di parametri "+m_sIniFile+" non accessibile");
      return false;
    }

    //leggo file
    while( (sLine=stReader.ReadLine()) != null)
    {
      iLinea++; //numero linea
      // Once endtext is seen, every later line is appended raw, with no line breaks and no
      // parsing. For example, "endtext=Firma" followed by "Roma" gives "FirmaRoma".
      if( m_sEndText!=null) m_sEndText += sLine;  //non elaboro il testo di fine
      else
      {
        sLine = sLine.Trim();
      if( sLine.StartsWith("#")) continue;              //commento
      iIndEq = sLine.IndexOf("=");
      // Below 1 means there is no '=' or the key before it is empty.
      if( iIndEq<1)                               //non interprtabile
        {
           OutLog("linea n. "+iLinea.ToString()+" nel file di parametri ignorata");
           continue;
        }
      sPar = sLine.Substring(0,iIndEq); //parametro
      // Split at the first '=', so values may themselves contain '='.
      sVal = sLine.Substring(iIndEq+1);
      sPar = sPar.Trim().ToLower();
      // docx and pdf are trimmed, but endtext keeps its spaces. Any positive pdfa enables PDF/A.
      if( sPar == "docx") m_sInDocx = sVal.Trim();
      else if( sPar == "pdf") m_sOutPdf = sVal.Trim();
      else if( sPar == "pdfa") m_bPdfA = Base.atoi(sVal)>0;
      else if( sPar == "endinglines") m_iLines2Add = Base.atoi(sVal);
      else if( sPar == "startpage") m_iStartingPage = Base.atoi(sVal);
      else if( sPar == "endtext") m_sEndText = sVal;
      else OutLog("linea n. "+iLinea.ToString()+" nel file di parametri formato non valido");
      } //lettura linea senza m_sEndText
    } //while
    stReader.Close();  //ho letto tutto
    stReader.Dispose();

    //riepilogo
    bRit=true;
    // Both checks run, so every missing key is reported before returning.
    if( m_sInDocx==null)  { OutError("specifica file docx di ingresso assente"); bRit=false; } //richiesta obbligatoria
    if( m_sOutPdf==null)  { OutError("specifica file pdf di uscita assente");    bRit=false; } //richiesta obbligatoria

    return bRit;
  } //ProcessaIni

  //funzione di esecuzione programma
  public bool Esegui()
  {
    WordInterop oW = new WordInterop(); //inizializzazione

    //apertura
    if( !oW.OpenFile(m_sInDocx,false))
    {
      // Quit closes Word without saving the input document.
      oW.Quit();
      OutError("Impossibile avviare Word su file di ingresso");
      return false;
    }
    
    //aggiunta testo alla fine
     if( !oW.AggiungiInCoda(m_iLines2Add,m_sEndText))
    {
      OutError("Errore in aggiunta testo");
      oW.Quit();
      return false;
    }

    //impostazioni numerazione pagina iniziale
    if( !oW.CambiaNumeriPagina(m_iStartingPage))
      {
        OutError("Errore nel cambiare numerazione pagine");
        oW.Quit();
        return false;
      }   
    
    //salvataggio in pdf e uscita
    if( !oW.SalvaComePdf(m_sOutPdf,m_bPdfA))
      {
        OutError("Errore nella genrazione pdf");
        oW.Quit();
        return false;
      }   

    // The document is closed unsaved, so only the PDF holds the appended text.
    oW.Quit();

    return true;
  } //Esegui


  } //class
} //namespace
