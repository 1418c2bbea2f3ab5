/*
 * Maps an item with product code, name, print count and last print date, and links it to its
 * ItemUsage rows. Every property is virtual over a backing field, which lets NHibernate build lazy
 * proxies.
 */
using Castle.ActiveRecord;
using System;
using System.Collections.Generic;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord]
    public class ItemMaster : ActiveRecordBase<ItemMaster>
    {
        private int _id;
        private string _prodCode;
        private string _prodName;
        private int _qtyPrinted;
        private DateTime _dateLastPrint;
        /// <summary>
        /// Not initialised, so it is null on a new instance until set or loaded.
        /// </summary>
        private IList<ItemUsage> _itemUsages;
        /// <summary>
        /// Assigned key: the caller sets Id before creating the row; nothing generates it.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, ColumnType = "Int32")]
        public virtual int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The column holds at most 32 characters.
        /// </summary>
        [Property(ColumnType = "String", Length = 32)]
        public virtual string ProdCode
        {
            get { return _prodCode; }
            set { _prodCode = value; }
        }

        [Property(ColumnType = "String", Length = 200)]
        public virtual string ProdName
        {
            get { return _prodName; }
            set { _prodName = value; }
        }

        [Property(ColumnType = "Int32")]
        public virtual int QtyPrinted
        {
            get { return _qtyPrinted; }
            set { _qtyPrinted = value; }
        }

        [Property(ColumnType = "DateTime")]
        public virtual DateTime DateLastPrint
        {
            get { return _dateLastPrint; }
            set { _dateLastPrint = value; }
        }


        [HasMany(typeof(ItemUsage))]
        public virtual IList<ItemUsage> ItemUsages
        {
            get { return _itemUsages; }
            set { _itemUsages = value; }
        }
    }
}
