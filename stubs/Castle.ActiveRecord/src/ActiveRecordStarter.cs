// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the start-up the caller runs once. It maps the [ActiveRecord] classes to NHibernate (hbm XML from
// the attributes, see HbmGenerator), adds the assemblies' own hbm.xml resources, builds the session
// factory and can create the schema.
namespace Castle.ActiveRecord
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Castle.ActiveRecord.Framework;
    using NHibernate.Cfg;
    using NHibernate.Tool.hbm2ddl;

    public static class ActiveRecordStarter
    {
        private static Configuration configuration;
        private static ISessionFactoryHolder holder;

        internal static ISessionFactoryHolder Holder
        {
            get
            {
                if (holder == null)
                    throw new ActiveRecordException("ActiveRecordStarter.Initialize has not been called");
                return holder;
            }
        }

        /// <summary>
        /// Maps every class of the assembly that carries [ActiveRecord] and builds the session factory.
        /// </summary>
        public static void Initialize(IDictionary<string, string> nhibernateProperties, Assembly assembly)
        {
            Initialize(nhibernateProperties, assembly.GetTypes());
        }

        /// <summary>
        /// Maps the given classes (those without [ActiveRecord] are skipped) and builds the session
        /// factory from the NHibernate properties (dialect, connection.driver_class,
        /// connection.connection_string, ...), with the *.hbm.xml resources of their assemblies (the
        /// database objects beside the tables). A second call replaces the session factory.
        /// </summary>
        public static void Initialize(IDictionary<string, string> nhibernateProperties, params Type[] types)
        {
            Type[] mapped = types.Where(t => t.IsClass && t.IsDefined(typeof(ActiveRecordAttribute), false)).ToArray();

            Configuration cfg = new Configuration();
            cfg.SetProperties(new Dictionary<string, string>(nhibernateProperties));
            foreach (Type type in mapped)
                cfg.AddXmlString(HbmGenerator.Generate(type, mapped));
            foreach (Assembly assembly in mapped.Select(t => t.Assembly).Distinct())
                cfg.AddAssembly(assembly);

            ISessionFactoryHolder newHolder = new SessionFactoryHolder(cfg.BuildSessionFactory());
            configuration = cfg;
            holder = newHolder;
        }

        /// <summary>Drops and creates the tables of the mapped classes in the configured database.</summary>
        public static void CreateSchema()
        {
            if (configuration == null)
                throw new ActiveRecordException("ActiveRecordStarter.Initialize has not been called");
            new SchemaExport(configuration).Create(false, true);
        }
    }
}
