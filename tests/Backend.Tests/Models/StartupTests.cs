/*
 * Checks that every class in the models assembly marked with ActiveRecordAttribute appears by full
 * name among the session factory's class metadata keys.
 */
using System.Linq;
using Castle.ActiveRecord;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    [Collection(ModelsCollection.Name)]
    public class StartupTests
    {
        private readonly ModelsDatabase db;

        public StartupTests(ModelsDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void EveryEntityOfTheModelsIsMapped()
        {
            var entities = typeof(Direction).Assembly.GetTypes()
                .Where(t => t.IsDefined(typeof(ActiveRecordAttribute), false)).ToList();
            var mapped = db.SessionFactory.GetAllClassMetadata().Keys;

            // This keeps an empty type list from passing the Except check with nothing compared.
            Assert.Contains(typeof(MIMSDrug), entities);
            Assert.Empty(entities.Select(t => t.FullName).Except(mapped));
        }
    }
}
