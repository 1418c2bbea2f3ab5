// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the mapping attributes and their enums, with only the arguments the models use. ActiveRecordStarter
// turns them into NHibernate hbm mappings.
namespace Castle.ActiveRecord
{
    using System;

    /// <summary>How a primary key gets its value.</summary>
    public enum PrimaryKeyType
    {
        /// <summary>The application sets the key before the first save.</summary>
        Assigned,
        /// <summary>The database fills the key (an identity column).</summary>
        Native,
        /// <summary>NHibernate's hi/lo table generator.</summary>
        HiLo
    }

    /// <summary>What a BelongsTo does when the referenced row is missing.</summary>
    public enum NotFoundBehaviour
    {
        Default,
        Ignore
    }

    /// <summary>Cascade of a HasMany collection.</summary>
    public enum ManyRelationCascadeEnum
    {
        None,
        SaveUpdate,
        AllDeleteOrphan
    }

    /// <summary>Maps a class to a table (the table defaults to the class name).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ActiveRecordAttribute : Attribute
    {
        public ActiveRecordAttribute()
        {
        }

        public ActiveRecordAttribute(string table)
        {
            Table = table;
        }

        public string Table { get; set; }
    }

    /// <summary>Maps the primary key property (the column defaults to the property name).</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(PrimaryKeyType generator)
        {
            Generator = generator;
        }

        public PrimaryKeyAttribute(PrimaryKeyType generator, string column) : this(generator)
        {
            Column = column;
        }

        public PrimaryKeyType Generator { get; private set; }

        public string Column { get; set; }

        /// <summary>NHibernate type name, e.g. "Int32".</summary>
        public string ColumnType { get; set; }
    }

    /// <summary>Maps a simple property to a column (the column defaults to the property name).</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute()
        {
            Insert = true;
            Update = true;
        }

        public PropertyAttribute(string column) : this()
        {
            Column = column;
        }

        public string Column { get; set; }

        public int Length { get; set; }

        /// <summary>NHibernate type name, e.g. "StringClob", "BinaryBlob", "Int32".</summary>
        public string ColumnType { get; set; }

        public bool Insert { get; set; }

        public bool Update { get; set; }
    }

    /// <summary>Maps the optimistic-locking version property (Int64).</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; set; }
    }

    /// <summary>Maps a many-to-one reference (the column defaults to the property name).</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class BelongsToAttribute : Attribute
    {
        public BelongsToAttribute()
        {
        }

        public BelongsToAttribute(string column)
        {
            Column = column;
        }

        public string Column { get; set; }

        public NotFoundBehaviour NotFoundBehaviour { get; set; }
    }

    /// <summary>
    /// Maps a one-to-many bag. Without ColumnKey the key is the column of the child's BelongsTo that
    /// points back at this class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class HasManyAttribute : Attribute
    {
        public HasManyAttribute(Type mapType)
        {
            MapType = mapType;
        }

        public Type MapType { get; private set; }

        public string Table { get; set; }

        public string ColumnKey { get; set; }

        public ManyRelationCascadeEnum Cascade { get; set; }

        public bool Lazy { get; set; }

        public bool Inverse { get; set; }
    }

    /// <summary>Maps a many-to-many bag through a link table.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class HasAndBelongsToManyAttribute : Attribute
    {
        public HasAndBelongsToManyAttribute(Type mapType)
        {
            MapType = mapType;
        }

        public Type MapType { get; private set; }

        public string Table { get; set; }

        public string ColumnKey { get; set; }

        public string ColumnRef { get; set; }
    }
}
