/*
 * Parses text of key=value lines into a dictionary and writes it back in the same form, one pair
 * per line.
 */
using System.Collections.Generic;

/// <summary>
/// Key=Value 的文字資訊
/// </summary>
public class Inf
{
    public Dictionary<string, string> SourceDic = new Dictionary<string, string>();

    public Inf(string Text, bool IsBr)
    {
        foreach (string Line in Text.Split('\n'))
        {
            string L = Line.Replace("\r", "");
            // The line is split at the first "=", so "a=b=c" gives key "a" and value "b=c". A
            // later duplicate key overwrites the earlier one, and lines with no "=" are skipped.
            int Inx = L.IndexOf("=");
            if (Inx == -1)
                continue;
            string Value = L.Substring(Inx + 1);
            SourceDic[L.Substring(0, Inx)] = IsBr ? Value.Replace("[br]", "\n") : Value;
        }
    }

    public string this[string Key]
    {
        // A missing key throws KeyNotFoundException, so check HasKey first when a key may be
        // absent.
        get => SourceDic[Key];
        set => SourceDic[Key] = value;
    }

    public bool HasKey(string Key)
    {
        return SourceDic.ContainsKey(Key);
    }

    public override string ToString()
    {
        string Text = string.Empty;
        foreach (var S in SourceDic)
            Text += S.Key + "=" + S.Value + "\n";
        return Text;
    }
}
