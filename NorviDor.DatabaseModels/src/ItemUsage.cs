/*
 * Records one usage quantity with its creation time, tied to an ItemMaster through a many-to-one
 * link whose foreign key lives on this row.
 */
using Castle.ActiveRecord;
using System;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord]
    public class ItemUsage : ActiveRecordBase<ItemUsage>
    {
        private int _id;
        /// <summary>
        /// Stored as Int16, so a usage above 32767 can't be held.
        /// </summary>
        private Int16 _qtyUsed;
        private DateTime _dateCreate;
        private ItemMaster _itemMaster;

        public ItemUsage()
        {

        }
        /// <summary>
        /// Native key: the database generates Id on insert.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Native, ColumnType = "Int32")]
        public virtual int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Property(ColumnType = "Int16")]
        public virtual Int16 QtyUsed
        {
            get { return _qtyUsed; }
            set { _qtyUsed = value; }
        }

        [Property(ColumnType = "DateTime")]
        public virtual DateTime DateCreate
        {
            get { return _dateCreate; }
            set { _dateCreate = value; }
        }

        [BelongsTo]
        public virtual ItemMaster ItemMaster
        {
            get { return _itemMaster; }
            set { _itemMaster = value; }
        }
    }
}
