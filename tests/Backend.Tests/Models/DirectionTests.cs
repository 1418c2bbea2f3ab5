/*
 * Tests saving and finding dosing directions, and rejecting an update made from an outdated copy.
 * The constructor empties the Direction table before each test, so every lookup sees only that
 * test's rows.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Dosing direction codes.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DirectionTests
    {
        private readonly ModelsDatabase db;

        public DirectionTests(ModelsDatabase db)
        {
            this.db = db;
            db.Clear(typeof(Direction));
        }

        [Fact]
        public void SavedCodesAreFoundByCodeAndInTheFullList()
        {
            var bd = new Direction { Code = "BD", Instruction = "Take twice a day", Description = "Twice daily" };
            var mane = new Direction { Code = "MANE", Instruction = "Take in the morning", Description = "Morning" };
            int bdId = bd.SmartSave();
            int maneId = mane.SmartSave();

            // Each save returns the new row's id, so the two ids must differ.
            Assert.NotEqual(bdId, maneId);
            Direction found = Assert.Single(Direction.FindByCode("MANE"));
            Assert.Equal(maneId, found.Id);
            Assert.Equal("Take in the morning", found.Instruction);
            // The ids are sorted before comparing, so the check does not depend on the order
            // FindAll returns.
            Assert.Equal(new[] { bdId, maneId }, Direction.FindAll().Select(d => d.Id).OrderBy(i => i));
            Assert.Empty(Direction.FindByCode("NOCTE"));
        }

        [Fact]
        public void FindByIdOfAMissingDirectionThrows()
        {
            int id = new Direction { Code = "PRN", Description = "When required" }.SmartSave();

            Assert.Equal("PRN", Direction.FindById(id).Code);
            // An id 1000 past the one just saved is taken to have no row. FindById is expected to
            // throw here, not return null.
            Assert.ThrowsAny<Exception>(() => Direction.FindById(id + 1000));
        }

        [Fact]
        public void AnUpdateFromAStaleCopyIsRejected()
        {
            int id = new Direction { Code = "TDS", Description = "Three times daily" }.SmartSave();
            // Both copies are read at the same version. After first is saved, stale still holds
            // the old version.
            Direction first = Direction.FindById(id);
            Direction stale = Direction.FindById(id);

            first.Description = "Three times a day";
            first.SmartSave();
            stale.Description = "Thrice daily";

            // The stale save must fail and leave first's description stored.
            Assert.ThrowsAny<Exception>(() => stale.SmartSave());
            Assert.Equal("Three times a day", Direction.FindById(id).Description);
        }
    }
}
