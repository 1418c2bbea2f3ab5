using System.Linq;

namespace Common
{
    public static class Extensions
    {
        /// <summary>
        /// The largest of the values, or 0 when there are none.
        /// </summary>
        public static int MaxValue(int[] values)
        {
            return values == null || values.Length == 0 ? 0 : values.Max();
        }
    }
}
