/*
 * Checks the lookups of the sachet order queue over three orders from two facilities, each saved
 * through the Order helper.
 */
using System;
using System.Linq;
using System.Net;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The sachet order queue.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class SachetOrderTests
    {
        public SachetOrderTests(ModelsDatabase db)
        {
            db.Clear(typeof(SachetOrder));
        }

        /// <summary>
        /// Builds and saves a one-week order sent two days before its pack start, at the given
        /// hour. For example, packStart 4 Mar 2024 with sentHour 9 gives PackEndDate 10 Mar and
        /// DateSent 2 Mar 09:00.
        /// </summary>
        private static SachetOrder Order(Facility fac, string ward, string barcode, int batch, string state, DateTime packStart, int sentHour)
        {
            var o = new SachetOrder
            {
                Facility = fac, Ward = ward, Barcode = barcode, BatchID = batch, UploadState = state,
                PackStartDate = packStart, PackEndDate = packStart.AddDays(6), DateSent = packStart.AddDays(-2).AddHours(sentHour),
                MachineName = Dns.GetHostEntry(Dns.GetHostName()).AddressList[0].ToString()
            };
            o.SmartSave();
            return o;
        }

        [Fact]
        public void OrdersAreQueuedAndFoundByFacilityWardBatchAndBarcode()
        {
            var rose = new Facility { Name = "Rose Court", Code = "RC" };
            var oak = new Facility { Name = "Oak Lodge", Code = "OL" };
            rose.SmartSave();
            oak.SmartSave();
            var monday = new DateTime(2024, 3, 4);
            SachetOrder a = Order(rose, "EAST", "9300000000011", 7, SachetOrder.NEW_ORDER, monday, 9);
            SachetOrder b = Order(rose, "WEST", "9300000000028", 7, SachetOrder.UPLOADED, monday, 10);
            SachetOrder c = Order(oak, "EAST", "9300000000035", 8, SachetOrder.FAILED, monday.AddDays(7), 9);

            Assert.Equal(a.ID, Assert.Single(SachetOrder.FindOrders(rose, "EAST", monday, monday.AddDays(14))).ID);
            Assert.Equal(new[] { a.ID, b.ID }, SachetOrder.FindOrders(rose, monday, monday.AddDays(14)).Select(o => o.ID).OrderBy(i => i));
            // Only a (NEW_ORDER) and c (FAILED) are waiting; b is UPLOADED. They are expected in
            // id order.
            Assert.Equal(new[] { a.ID, c.ID }, SachetOrder.FindAllWaitingOrders().Select(o => o.ID));
            Assert.Equal(c.ID, SachetOrder.FindLastOrder().ID);
            Assert.Equal(b.ID, SachetOrder.FindLastOrder(rose).ID);
            Assert.Equal(2, SachetOrder.FindOrdersByBatchID(7).Length);
            Assert.Equal(b.ID, SachetOrder.FindOrderByBarcode("9300000000028").ID);
            // The twelve-digit value is c's barcode without its last digit, and c is expected to
            // match it.
            Assert.Equal(c.ID, SachetOrder.CheckBarcodeIfUsed("930000000003").ID);
            // a and b were sent on 2 Mar at 09:00 and 10:00, inside 2–4 Mar; c was sent on 9 Mar
            // and falls outside.
            Assert.Equal(2, SachetOrder.FindAlpacaOrder(rose, monday.AddDays(-2), monday).Count);
            Assert.True(SachetOrder.IsExistingBatchID(8));
            Assert.Equal("Waiting", a.UploadStateDescription);

            Assert.Null(SachetOrder.FindOrderByBarcode("0000000000000"));
            Assert.False(SachetOrder.IsExistingID(c.ID + 100));
        }
    }
}
