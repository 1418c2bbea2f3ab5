/*
 * Exercises the shared helpers one fact at a time: ZipHelper round trips, XPath loading from a
 * temporary XML file, the create, change, read and delete cycle of ReadCreateFileHelper, the
 * status-letter mapping with whitespace removal, and the column types SQL_DBUtils writes into a
 * CREATE TABLE statement. The file facts work on randomly named paths under the temp folder, so
 * concurrent runs do not share files.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Common;
using Common.Helper;
using Xunit;

namespace Backend.Tests.Common
{
    public class HelperTests
    {
        [Fact]
        public void ZipHelperRoundTripsTextAndBytes()
        {
            string text = "PANADOL 500MG TAB;PANADOL 500MG TAB;NORVASC 5MG TAB";
            string packed = ZipHelper.Compress(text);
            // Only a difference from the input is required, not that the packed form is shorter.
            Assert.NotEqual(text, packed);
            Assert.Equal(text, ZipHelper.Decompress(packed));

            byte[] bytes = Encoding.UTF8.GetBytes(text);
            // Bytes packed with Compress come back as bytes, while CompressBinary output
            // decompresses to the original text as a string.
            Assert.Equal(bytes, ZipHelper.Decompress(ZipHelper.Compress(bytes)));
            Assert.Equal(text, ZipHelper.Decompress(ZipHelper.CompressBinary(bytes)));
            // Uncompressed bytes are not valid input, so Decompress has to fail instead of
            // returning data; any exception type passes.
            Assert.ThrowsAny<System.Exception>(() => ZipHelper.Decompress(bytes));
        }

        [Fact]
        public void XmlReadsNodeListsAndInnerTexts()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, "<drugs><drug code='A'><apn>111</apn><apn>222</apn></drug><drug code='B'><apn>333</apn></drug></drugs>");
            try
            {
                var nodes = XML.LoadXMLNodeList(path, "/drugs/drug");
                Assert.Equal(2, nodes.Count);
                Assert.Equal(new List<string> { "111", "222" }, XML.LoadXmlNodeInnerText(nodes[0], "apn"));
                // A node without the named child gives an empty list, not null.
                Assert.Empty(XML.LoadXmlNodeInnerText(nodes[1], "barcode"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadCreateFileHelperCreatesChangesReadsAndDeletes()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ReadCreateFileHelper.CreateFileData(file);
            Assert.Equal("", ReadCreateFileHelper.ReadFileStore(file));
            ReadCreateFileHelper.ChangeTextFile(file, "import\r\nexport");
            // A second CreateFileData on an existing file keeps the text written by
            // ChangeTextFile.
            ReadCreateFileHelper.CreateFileData(file);
            Assert.Equal("import\r\nexport", ReadCreateFileHelper.ReadFileStore(file));
            ReadCreateFileHelper.DeleteFile(file);
            // Deleting a missing file must not throw, but reading one raises FileNotFoundException
            // rather than giving an empty string.
            ReadCreateFileHelper.DeleteFile(file);
            Assert.Throws<FileNotFoundException>(() => ReadCreateFileHelper.ReadFileStore(file));
        }

        [Fact]
        public void StatusLettersAndWhitespace()
        {
            Assert.Equal("A", ConvertStatusTracking.GetStatus("Active"));
            Assert.Equal("X", ConvertStatusTracking.GetStatus("Cancelled"));
            Assert.Equal("O", ConvertStatusTracking.GetStatus("ScriptOwing"));
            Assert.Equal("O", ConvertStatusTracking.GetStatus("Owing"));
            Assert.Equal("D", ConvertStatusTracking.GetStatus("ScriptDeferred"));
            Assert.Equal("H", ConvertStatusTracking.GetStatus("OnHold"));
            // The lookup is case-sensitive: the lowercase name maps to the empty string.
            Assert.Equal("", ConvertStatusTracking.GetStatus("active"));
            // Spaces, tabs, CR and LF are all removed, inside the text as well as at its ends.
            Assert.Equal("5001,5002", " 5001,\t5002 \r\n".RemoveWhitespace());
        }

        [Fact]
        public void CreateTableGivesASizeOnlyToSizedTypes()
        {
            var table = new DataTable();
            foreach (string column in new[] { "NAME", "TYPE", "LENGTH", "NOTNULL", "DEFAULT" })
                table.Columns.Add(column);
            table.Rows.Add("ORDERED", "DATE", "4", "0", "");
            table.Rows.Add("CODE", "CHAR", "10", "1", "");
            table.Rows.Add("SERIAL", "INT64", "8", "1", "");
            string sql = SQL_DBUtils.GenCreateTableQuery(new List<DataCell>(), "ORDERS", table, null);
            // The DATE column gets no size although its LENGTH is 4, CHAR takes its length as
            // char(10), and INT64 becomes bigint with no size; double spaces are collapsed before
            // the prefix check.
            Assert.StartsWith("CREATE TABLE ORDERS (ORDERED date ,", sql.Replace("  ", " "));
            Assert.Contains("CODE char(10) NOT NULL", sql);
            Assert.Contains("SERIAL bigint NOT NULL", sql);
        }
    }
}
