using System.Text;
using Common;
using Xunit;

namespace Backend.Tests.Common
{
    public class ZipHelperTests
    {
        [Fact]
        public void TextAndBytesRoundTrip()
        {
            string text = "PANADOL 500MG TAB;PANADOL 500MG TAB;PANADOL 500MG TAB";
            string packed = ZipHelper.Compress(text);
            Assert.NotEqual(text, packed);
            Assert.Equal(text, ZipHelper.Decompress(packed));
        }
    }
}
