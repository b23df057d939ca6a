/*
 * Wraps an XmlDocument in ITree nodes, so callers read child elements by name and attributes by
 * key. TreeReader's indexer walks a dot-separated path of element names from the document node.
 */
using System.Collections.Generic;
using System.Xml;

public interface ITree
{
    string Name { get; }
    string Content { get; }
    string this[string Attr] { get; }
    Dictionary<string, string> Attribute { get; }
    ITree[] Items { get; }
    ITree GetItem(string Name);
    ITree[] GetItems(string Name);
}

/// <summary>
/// xml讀取器，以 "Map.CellMap" 的路徑取得節點
/// </summary>
public class TreeReader
{
    public ITree Root;

    public TreeReader(string Text)
    {
        XmlDocument Doc = new XmlDocument();
        // Malformed XML makes LoadXml throw in the constructor.
        Doc.LoadXml(Text);
        // The root wraps the document itself, so a path's first name is the top element.
        // "Map.CellMap" finds Map and then its first CellMap child.
        Root = new TreeNode(Doc);
    }

    public ITree this[string Path]
    {
        get
        {
            ITree Node = Root;
            foreach (string Name in Path.Split('.'))
            {
                // Each step takes the first child with that name, and any step that finds none
                // returns null.
                Node = Node.GetItem(Name);
                if (Node == null)
                    return null;
            }
            return Node;
        }
    }
}

public class TreeNode : ITree
{
    XmlNode Node;

    public TreeNode(XmlNode Node)
    {
        this.Node = Node;
        Attribute = new Dictionary<string, string>();
        // The document node has no attribute collection, so its dictionary stays empty.
        if (Node.Attributes != null)
        {
            foreach (XmlAttribute A in Node.Attributes)
                Attribute[A.Name] = A.Value;
        }
    }

    public string Name => Node.Name;

    public string Content => Node.InnerText;

    /// <summary>
    /// A missing attribute gives null instead of throwing.
    /// </summary>
    public string this[string Attr] => Attribute.ContainsKey(Attr) ? Attribute[Attr] : null;

    public Dictionary<string, string> Attribute { get; }

    public ITree[] Items => GetItems(null);

    public ITree GetItem(string Name)
    {
        ITree[] Ary = GetItems(Name);
        return Ary.Length > 0 ? Ary[0] : null;
    }

    public ITree[] GetItems(string Name)
    {
        List<ITree> List = new List<ITree>();
        foreach (XmlNode N in Node.ChildNodes)
        {
            // Only element children count, so text and comment nodes are skipped. A null Name
            // matches every element. New wrappers are built on every call.
            if (N is XmlElement && (Name == null || N.Name == Name))
                List.Add(new TreeNode(N));
        }
        return List.ToArray();
    }
}
