using System.Collections.Generic;

namespace NorviDor.Tools
{
    /// <summary>
    /// Printer margins of a print layout, in millimetres.
    /// </summary>
    public class MarginObj
    {
        public MarginObj(decimal top, decimal left)
        {
            Top = top;
            Left = left;
        }

        public decimal Top { get; private set; }
        public decimal Left { get; private set; }
    }

    /// <summary>
    /// Print-layout settings shared with the printing code: the margins set per layout file.
    /// </summary>
    public static class NGraphics
    {
        private static readonly Dictionary<string, MarginObj> margins = new Dictionary<string, MarginObj>();

        public static void SetMargin(string layoutXml, MarginObj margin)
        {
            lock (margins)
                margins[layoutXml] = margin;
        }
    }
}
