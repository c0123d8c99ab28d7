/*
 * Holds two integer indices and two Word tables; the constructor sets the tables to null.
 */
using Word = Microsoft.Office.Interop.Word;

public class CnvDesc
{
    public int m_iFrom;
    public int m_iTo;

    public Word.Table tFrom;
    public Word.Table tTo;

    public CnvDesc(int iFrom=0,int iTo=0)
    {
        m_iFrom = iFrom;
        m_iTo = iTo;
        tFrom = tTo = null;
    }

}
