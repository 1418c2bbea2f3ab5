using System.Text;

namespace NorviDor.Tools
{
    /// <summary>
    /// American Soundex code of a name (letter + three digits), used to find names that sound alike.
    /// </summary>
    public class Soundex
    {
        private const string Codes = "01230120022455012623010202"; // A..Z

        public string For(string word)
        {
            if (string.IsNullOrEmpty(word))
                return "";
            StringBuilder sb = new StringBuilder();
            char last = '\0';
            foreach (char ch in word.ToUpperInvariant())
            {
                if (ch < 'A' || ch > 'Z')
                    continue;
                char code = Codes[ch - 'A'];
                if (sb.Length == 0)
                {
                    sb.Append(ch);
                    last = code;
                    continue;
                }
                // H and W do not separate equal codes; vowels do.
                if (ch == 'H' || ch == 'W')
                    continue;
                if (code != '0' && code != last)
                    sb.Append(code);
                last = code;
                if (sb.Length == 4)
                    break;
            }
            if (sb.Length == 0)
                return "";
            return sb.ToString().PadRight(4, '0');
        }
    }
}
