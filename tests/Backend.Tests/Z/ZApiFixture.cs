using System;
using System.IO;
using ZApi;
using ZService.Manager;

namespace Backend.Tests.Z
{
    /// <summary>
    /// Starts the Z API stand-in on a free loopback port over Z/zdata.json and logs in once.
    /// </summary>
    public class ZApiFixture : IDisposable
    {
        public const string UserName = "packer";
        public const string StoreKey = "STORE-7731";
        public const string VendorKey = "VND42";

        public ZApiServer Server { get; }
        public string Url => Server.Url;
        public string Token { get; }

        public ZApiFixture()
        {
            Server = new ZApiServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Z", "zdata.json"));
            Server.Start();
            Token = ZAPIManager.GetToken(Url, UserName, VendorKey, StoreKey);
        }

        /// <summary>A look-back window in days that reaches the given date.</summary>
        public static int DaysSince(DateTime date)
        {
            return (int)(DateTime.Now - date).TotalDays + 1;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
