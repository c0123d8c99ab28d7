/*
 * Turns an XML table fragment into rows of typed cells and renders them back as HTML.
 * CaricaDaXml(string) parses the text and passes its root table element to CaricaDaXml(XmlNode).
 * That overload builds one Riga per child node and one Cella per grandchild, classifying each cell
 * with GetTipoCella. It then pads short rows with empty text cells. GetHtml reads the resulting
 * pRighe, sending row 0 to thead and the rest to tbody.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


internal class Cella : ICloneable
{
    public TipoCella iTipo;
    public string sContent;
    public int iPaddingLeft;
    public bool bPrev;

    public Cella()
    {
        iTipo = TipoCella.testo;
        sContent = "";
        iPaddingLeft = 0;
        bPrev = false;
    }

    /// <summary>
    /// Removes dots, commas and spaces, then one leading sign and one trailing percent, and calls
    /// the rest a number only if it is non-empty and all ASCII digits. For example, "-1.234,5%"
    /// becomes "12345", which is numero. "%" or "-" alone end up empty, so they stay testo, as does
    /// "+-5".
    /// </summary>
    public TipoCella GetTipoCella(string sText)
    {
        TipoCella t = TipoCella.testo;
        sText = sText.Replace(".", "");
        sText = sText.Replace(",", "");
        sText = sText.Replace(" ", "");
        sText = sText.Trim();
        if (sText.StartsWith("+") || sText.StartsWith("-"))
            sText = sText.Remove(0, 1); // togliamo il primo carattere
        if (sText.EndsWith("%"))
            sText = sText.Remove(sText.Length - 1, 1); // tolgo carattere % finale

        if (sText != "")
        {
            t = TipoCella.numero;
            for (int i = 0; i < sText.Length; i++)
            {
                char c = sText[i];
                if (c < '0' || c > '9')
                {
                    t = TipoCella.testo;
                    break;
                }
            }
        }
        return t;
    }

    public object Clone()
    {
        return this.MemberwiseClone();
    }

}

internal class Riga
{
    public List<Cella> pCelle;
    public int iNum;

    public Riga()
    {
        iNum = 0;
        pCelle = new List<Cella>();
    }

}
internal class Tabella
{
    public List<Riga> pRighe;
    int iRows;
    int iCols;

    public Tabella()
    {
        pRighe = new List<Riga>();
    }
    /// <summary>
    /// Returns null instead of throwing when either index is out of range.
    /// </summary>
    public Cella cella(int iRiga, int iCol)
    {
        Cella c = null;

        if (iRiga >= 0 && iRiga < pRighe.Count)
        {
            Riga r = pRighe[iRiga];
            if (iCol >= 0 && iCol < r.pCelle.Count)
            {
                c = r.pCelle[iCol];
            }
        }
        return c;
    }


    public bool CaricaDaXml(string sXml)
    {
        XmlDocument xd = new XmlDocument();
        // With no resolver, external DTDs or entities named in the input are not fetched.
        xd.XmlResolver = null;
        try
        {
            // &nbsp; is not a predefined XML entity, so it is swapped for the numeric
            // non-breaking-space reference; without this LoadXml would reject the text. Any parse
            // error makes the method return false.
            xd.LoadXml(sXml.Replace("&nbsp;","&#160;"));
        }
        catch (Exception)
        {
            return false;
        }

        // Looks only for a root element named table; any other root is reported as false.
        XmlNode xtTab = xd.SelectSingleNode("table");
        if (xtTab == null)
            return false;
        return CaricaDaXml(xtTab);
    }

    public string GetHtml()
    {
        string s;

        s = "<table class=\"usertable\">\r\n<thead>";
        for (int iR = 0; iR < pRighe.Count; iR++)
        {
            // tbody opens just before the second row, so a one-row table has only a thead.
            if (iR == 1)
                s += "\r\n<tbody>";

            Riga r = pRighe[iR];
            s += "\r\n<tr>";

            for (int iC = 0; iC < r.pCelle.Count; iC++)
            {
                Cella c = r.pCelle[iC];

                s += "\r\n";
                if (iR == 0)
                {
                    string sTesto = c.sContent;
                    // & is escaped first so the ampersands added for < and > are not escaped
                    // again.
                    sTesto = sTesto.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                    s += "<td>" + sTesto + "</td>";
                }
                else
                {
                    // The first column of a body row is always "abstract". Other columns are
                    // "value" when the cell was classified numero, and "string" otherwise.
                    string sClass = "string";
                    if (iC == 0)
                        sClass = "abstract";
                    else if (c.iTipo == TipoCella.numero)
                        sClass = "value";
                    string sTesto = c.sContent;
                    sTesto = sTesto.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                    s += "<td class=\"" + sClass + "\">" + sTesto + "</td>";
                }
            }
            s += "\r\n</tr>";
            if (iR == 0)
                s += "\r\n</thead>";
        }
        // Closes tbody only when it was opened at row 1.
        if (pRighe.Count > 1)
            s += "\r\n</tbody>";
        s += "\r\n</table>";

        return s;
    }

    public bool CaricaDaXml(XmlNode tab)
    {
        //Righe intestazione
        XmlNode tHead = tab.SelectSingleNode("./tbody");
        iRows = iCols = 0;
        // Every direct child of tab is taken as a row whatever its name, and every child of that
        // row as a cell. iCols tracks the widest row.
        for (int iRriga = 0; iRriga < tab.ChildNodes.Count; iRriga++) //y
        {
            iRows++;
            XmlNode xtRiga = tab.ChildNodes.Item(iRriga);
            Riga r = new Riga();
            if (iCols < xtRiga.ChildNodes.Count)
                iCols = xtRiga.ChildNodes.Count;

            for (int iCol = 0; iCol < xtRiga.ChildNodes.Count; iCol++) //x
            {
                XmlNode c = xtRiga.ChildNodes.Item(iCol);
                Cella cella = new Cella();
                // Only space, tab, CR and LF are trimmed, so non-breaking spaces from &#160;
                // remain in the content.
                cella.sContent = c.InnerText.Trim(" \t\r\n".ToCharArray());
                cella.iTipo = cella.GetTipoCella(cella.sContent);
                r.pCelle.Add(cella);
            }

            pRighe.Add(r);
        }

        // For example, rows of 3, 5 and 4 cells give iCols 5, so the first and third rows get 2
        // and 1 empty testo cells.
        for (int iRow = 0; iRow < iRows; iRow++)
        {
            while (pRighe[iRow].pCelle.Count < iCols)
            {
                Cella c = new Cella();
                pRighe[iRow].pCelle.Add(c);
            }
        }
        return true;
    }


}
