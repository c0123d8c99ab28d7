using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

public class WordInterop
{

private _Application oW;  //WORD
private _Document oDoc;   //Documento

//costruttore e distruttore
public WordInterop()
{
 oW=null;
} //constructor
~WordInterop()
{
  Dispose();
}

//Avvio, se non gia' attivo
public bool Start(bool bVisible)  
{
 // Returns false when Word is already running. OpenFile calls Start only while oW is null, so here
 // false always means nothing was started.
 if( oW!=null) return false;   //gia' attivato

 try
 {
  // Word is created through its coclass. If it cannot start, the catch clears oW, so a later call
  // can try again.
  oW = new Application();
  oW.Visible = bVisible;
 }
 catch(Exception e1)
 {
  oW=null;
  System.Console.WriteLine("Errore avvio Word: "+e1.Message);
  return false;
 }

 return true;
} //Start

public void KeepActive(bool bVisible)
{
} //KeepActive

//apertura di file esistente documento
public bool OpenFile(string sFile,bool bVisible)
{
 // Starts Word on first use. Open errors for a bad or locked path are caught and reported as
 // false.
 if( oW==null) if( !Start(bVisible) ) return false;  //non riesco ad attivare
 try
 {
 oDoc = oW.Documents.Open(sFile);
 }
 catch(Exception e)
 {
  System.Console.WriteLine("Errore apertura "+sFile+": "+e.Message);
  return false;
 }

 
 return true;
} //OpenFile


//chiusura e salvataggio del file
public bool Save(bool bQuit)
{
 if( oDoc!=null)
 {
  // The interop Close takes its optional arguments by ref, so they are boxed; Missing.Value keeps
  // Word's default for format and routing.
  object oWdSaveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdSaveChanges;
  object oMissing = System.Reflection.Missing.Value;
  oDoc.Close(ref oWdSaveChanges,ref oMissing,ref oMissing); 
  oDoc=null;
 }
 if( bQuit) this.Quit();
 return true;
} //Save

//chiusura senza salvare nulla
public bool Quit()
{
 if( oW!=null)
 {
  object oMissing;
  
  // The document is closed without saving, so text appended for the export never reaches the input
  // file.
  if( oDoc!=null)
  {
   object oWdDoNotSave = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
   oMissing = System.Reflection.Missing.Value;
   oDoc.Close(ref oWdDoNotSave,ref oMissing,ref oMissing);
   oDoc = null;
  } //if oDoc 
  oMissing = Type.Missing;
  try
  {
   // oW is cleared only when Quit succeeds. On failure it stays set and Start will refuse to run
   // again.
   oW.Quit( ref oMissing, ref oMissing, ref oMissing);
   oW=null;   
  }
  catch(Exception e)
  {
   System.Console.WriteLine("Errore chiusura: "+e.Message);
   return false;
  }
} //if oW
 return true;
} //Quit


public void Dispose()
{
  GC.Collect();
} //Dispose       

//Inserzione in codo al documento
public bool InsertText(string sText,int iNewLines,bool bEnd, bool bNewLine)
{
 try
 {
  if( bEnd) EndOfDoc();  //mette nel fondo
  while( iNewLines-->0) oDoc.ActiveWindow.Selection.TypeParagraph();  //new lines
  if( sText!="") oDoc.ActiveWindow.Selection.TypeText(sText);
  if(bNewLine) oDoc.ActiveWindow.Selection.TypeParagraph();  //va a capo
 }
 catch(Exception e)
 {
  System.Console.WriteLine("Errore inserzione testo: "+e.Message);
  return false;
 }
 return true;
} //InsertText

//movimento in fondo alla pagina
public bool EndOfDoc()
{
 try
 {
  object oUnitStory = Microsoft.Office.Interop.Word.WdUnits.wdStory;
  object oMissing = System.Reflection.Missing.Value;
  // wdStory moves the selection to the end of the whole main text, not just the current page.
  oDoc.ActiveWindow.Selection.EndOf(ref oUnitStory, ref oMissing);
 }
 catch(Exception e)
 {
  System.Console.WriteLine("errore in EOF: "+e.Message);
  return false;
 }
 return true;
} //EndOfDoc

public void MoveRight(Selection s,int iCnt=1)
{
 try
 {
  object oCount = iCnt;
  object oExtend = false;
  object oUnit;
  oUnit = Microsoft.Office.Interop.Word.WdUnits.wdCharacter;
  s.MoveRight(ref oUnit, ref oCount, ref oExtend);
 }
 catch
 { }
} //MoveRight


//conta tabelle - debug
public int NumeroTabelle()
{
 int iCnt=0;
 try
 {
  iCnt =  oDoc.Tables.Count;
 }
 catch
 { }

 return iCnt;
} //NumeroTabelle

//wrapper
public bool AggiungiInCoda(int iLinee,string sTesto)
{
 // Values below 1 become 0. For example, 2 gives two blank paragraphs, then the text, then one
 // closing paragraph mark.
 if( iLinee<1) iLinee=0;   //manco o un solo paragrafo
 return InsertText(sTesto,iLinee,true,true);
} //AggiungiInCoda


//cambio numero pagina
public bool CambiaNumeriPagina(int iStartingPage)
{
// 1 is Word's own start and lower values make no sense, so they leave numbering unchanged and
// count as success.
if( iStartingPage<2) return true;   //default di word o incosistente
    
try
{
 oDoc.Sections[1].Headers[WdHeaderFooterIndex.wdHeaderFooterFirstPage].PageNumbers.StartingNumber = iStartingPage;
}
catch
{
 return false;
}

 return true;
} //CambiaNumeriPagina


//esportazione in PDF
public bool SalvaComePdf(string sFilePdf,bool bPdfA)
{
 try
 {
  // Arguments by position: do not open after export, optimise for print, whole document (so From
  // and To of 1 are ignored), no document properties, keep IRM, heading bookmarks, structure tags,
  // bitmap missing fonts, and PDF/A when bPdfA is set.
  oDoc.ExportAsFixedFormat(sFilePdf,WdExportFormat.wdExportFormatPDF,false,WdExportOptimizeFor.wdExportOptimizeForPrint,WdExportRange.wdExportAllDocument,1,1,WdExportItem.wdExportDocumentContent,false,true,WdExportCreateBookmarks.wdExportCreateHeadingBookmarks,true,true,bPdfA);
 }
 catch
 {
  return false;
 }
 return true;
} //SalvaComePdf

} //class WordInterop
