/*
 * Static helpers that find an element by name in a node's subtree or an attribute by name on a
 * node, returning null or "" when nothing matches.
 */
using System.Xml;

internal class MyXml
{
    /// <summary>
    /// Searches depth-first: each child is compared, then its whole subtree, before the next
    /// sibling. xTop itself is never compared.
    /// </summary>
    public static XmlNode FindChildNode(XmlNode xTop, string sNodeName)
    {
        XmlNode xFind;
        if (xTop.HasChildNodes)
        {
            for (int i = 0; i < xTop.ChildNodes.Count; i++)
            {
                XmlNode xtChild = xTop.ChildNodes.Item(i);
                if (xtChild.Name == sNodeName)
                {
                    return xtChild;
                }
                else
                {
                    xFind = FindChildNode(xtChild, sNodeName);
                    if (xFind != null)
                        return xFind;
                }
            }
        }
        return null;
    }


    public static XmlAttribute FindChildAttribute(XmlNode n, string sName)
    {
        for (int i = 0; i < n.Attributes.Count; i++)
        {
            string s = n.Attributes[i].Name;
            if (s == sName)
                return n.Attributes[i];
        }
        return null;
    }

    /// <summary>
    /// An empty string is returned both when the attribute is absent and when its value is empty.
    /// </summary>
    public static string FindChildAttributeValue(XmlNode n, string sName)
    {
        string sRetv = "";
        XmlAttribute xa = FindChildAttribute(n, sName);
        if (xa != null)
        {
            sRetv = xa.Value;
        }

        return sRetv;
    }
}
