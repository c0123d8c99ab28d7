using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

namespace Docx2Pdf
{
  //contenitore di funzioni base
  class Base    
  {
    //DLL di sistema per leggere parametri
    [DllImport("KERNEL32.DLL", EntryPoint="GetPrivateProfileStringW", SetLastError=true, CharSet = CharSet.Unicode, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
    private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);

    //Per informazioni sui nomi delle sezioni in file ini
    [DllImport("kernel32.dll",CharSet=CharSet.Ansi)]
    public static extern uint GetPrivateProfileSectionNamesA(byte[] lpszReturnBuffer,int nSize, string lpFileName); //altra versione

    //per scrittura in file ini
    [DllImport("KERNEL32.DLL", EntryPoint="WritePrivateProfileStringW", SetLastError=true, CharSet = CharSet.Unicode, ExactSpelling=true, CallingConvention=CallingConvention.StdCall)]
    public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString,string lpFilename);


    ///////////////SPECIFICO PER CONVERSIONE

    public static int atoi(string s)
    {
      // Returns 0 for empty, non-numeric or out-of-range text. For example, " 12 " gives 12, "12a"
      // gives 0, and "3000000000" gives 0.
      int i = 0;
      s = s.Trim();
      if( s!="")
      {
        try
        {
          i = Int32.Parse(s);
        }
        catch
        {

        }
      }
      return i;
    } //atoi

    /////////////////ISTRUZIONI GENERICHE
    #region GenLibrary
  //GetPrivateProfileString
  //fare trimEnd per rimuovere i blanks aggiunti da GetPrivateProfileString
  static public string GetPrivateProfileString(string sApp, string sKey, string sDef, string sIni)
  {
    // The 2048-space buffer is filled by the API. Longer values are cut to fit, and the unused
    // tail is trimmed below.
    string sStr = new String(' ',2048);
    GetPrivateProfileString(sApp,sKey,sDef,sStr,2048,sIni);
    // This also drops trailing blanks that belong to the value itself. For example, "abc  " comes
    // back as "abc".
    return sStr.TrimEnd(" \t\0".ToCharArray());
} //GetPrivateProfileString

//GetPrivateProfileInt
static public int GetPrivateProfileInt(string sApp, string sKey, Int32 iDef, string sIni)
{
  string sStr = new String(' ',2048);
  // The default is passed as text, so a missing key returns iDef. A present but non-numeric value
  // returns 0, not iDef.
  GetPrivateProfileString(sApp,sKey,iDef.ToString(),sStr,2048,sIni);
  sStr = sStr.Trim(" \t\0".ToCharArray());
  if( sStr!="") iDef = atoi(sStr);
 return iDef;
} //GetPrivateProfileInt



//file exists
static public bool FileExists(string sFile)
{
  bool res=false;
  try
  {
    // File.Exists returns false for directories and invalid paths instead of throwing.
    res = File.Exists(sFile); //fidata a questa funzione di .NET
  }
  catch
  {
  }
 return res;
} //FileExists
 
//se gli passo un nome di file e' una directory?
static public bool FileIsDirectory(string sFile)
{
  bool res=false;
  try
  {
    // GetAttributes throws for a missing path, which yields false here.
    res = (File.GetAttributes(sFile) & FileAttributes.Directory)==FileAttributes.Directory;
  }
  catch
  {
  }
  return res;
} //FileIsDirectory

//copia file - wrappo la funzione di .NET che non mi convince del tutto
//inserisco il try-catch
static public bool CopyFile(string sFileIn,string sFileOut, bool bOverwite=true)
{
  try
  {
    File.Copy(sFileIn,sFileOut,bOverwite);
  }
  catch
  {
    return false;
  }
 return true;
} //CopyFile

//apre in lettura
static public StreamReader Open4Read(string sFile)
{
  try
  {
    // Encoding.Default is the system ANSI code page, but a byte order mark in the file still
    // selects its encoding. Callers must check for null.
    return new StreamReader (sFile,Encoding.Default);
  }
  catch
  {

  }
 return null;
} //Open4Read

    #endregion GenLibrary
  } //class Base
} //namespace 
