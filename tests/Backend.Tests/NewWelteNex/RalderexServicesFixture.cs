using System;
using System.IO;
using Stubs.RalderexServices;

namespace Backend.Tests.NewWelteNex
{
    /// <summary>
    /// Starts the stand-in of the new Ralderex services on a free 127.0.0.1 port over the records of
    /// ralderex_services.json, with $TODAY set to today's date.
    /// </summary>
    public class RalderexServicesFixture : IDisposable
    {
        public const string User = "packer";
        public const string Password = "secret";

        private readonly string dataFile;

        public RalderexServicesHost Host { get; }

        public string Url
        {
            get { return Host.BaseUrl; }
        }

        public RalderexServicesFixture()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NewWelteNex", "ralderex_services.json");
            dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, File.ReadAllText(source).Replace("$TODAY", DateTime.Today.ToString("yyyy-MM-dd")));
            Host = new RalderexServicesHost(dataFile, 0);
        }

        /// <summary>
        /// lastMaxDays that reaches back to the given day.
        /// </summary>
        public static int DaysSince(int year, int month, int day)
        {
            return (DateTime.Today - new DateTime(year, month, day)).Days;
        }

        public void Dispose()
        {
            Host.Dispose();
            File.Delete(dataFile);
        }
    }

    [Xunit.CollectionDefinition("RalderexServices")]
    public class RalderexServicesCollection : Xunit.ICollectionFixture<RalderexServicesFixture>
    {
    }
}
