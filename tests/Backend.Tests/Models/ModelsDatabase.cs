using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using NHibernate;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Starts the data layer once for the model tests: the 001 models registered with
    /// ActiveRecordStarter on PostgreSQL (connection string from BACKEND_DB) and a fresh schema.
    /// </summary>
    public class ModelsDatabase
    {
        public const string DefaultConnectionString = "Host=127.0.0.1;Port=5432;Database=backend_test;Username=backend;Password=backend";

        public ModelsDatabase()
        {
            string connectionString = Environment.GetEnvironmentVariable("BACKEND_DB");
            if (string.IsNullOrEmpty(connectionString))
                connectionString = DefaultConnectionString;
            var properties = new Dictionary<string, string>
            {
                { "dialect", "NHibernate.Dialect.PostgreSQL83Dialect" },
                { "connection.driver_class", "NHibernate.Driver.NpgsqlDriver" },
                { "connection.provider", "NHibernate.Connection.DriverConnectionProvider" },
                { "connection.connection_string", connectionString },
            };
            ActiveRecordStarter.Initialize(properties, typeof(Direction).Assembly);
            ActiveRecordStarter.CreateSchema();
        }

        public ISessionFactory SessionFactory
        {
            get { return ActiveRecordMediator.GetSessionFactoryHolder().GetSessionFactory(typeof(ActiveRecordBase)); }
        }

        /// <summary>
        /// Empties the tables of the given entities, so that a test starts from known rows.
        /// </summary>
        public void Clear(params Type[] entities)
        {
            using (ISession session = SessionFactory.OpenSession())
            {
                foreach (Type t in entities)
                    session.CreateQuery("delete from " + t.FullName).ExecuteUpdate();
            }
        }
    }

    [CollectionDefinition(Name)]
    public class ModelsCollection : ICollectionFixture<ModelsDatabase>
    {
        public const string Name = "Models database";
    }
}
