/*
 * Stores patient documents in PATIENT_DOCUMENT, keeping the binary body out of the mapped
 * properties. ActiveRecord persists ID, patient, title and upload time, while GetContent,
 * SetContent and CalDocContentLength reach DOC_CONTENT through raw SQL on the current NHibernate
 * session. SetContent updates an existing row by DOC_ID, so a new document must go through
 * SmartSave first to get its ID and row. Content rereads the column from the database on each
 * access.
 */
using System;
using System.Linq;

using Castle.ActiveRecord;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;

using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "PATIENT_DOCUMENT")]
    public class PatientDocument : ActiveRecordBase
    {

        /// <summary>
        /// The key to this table
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "DOC_ID")]
        public int ID { get; set; }

        /// <summary>
        /// Patient ID:  not null
        /// </summary>
        [Property("PATIENT_ID")]
        public int PatientID { get; set; }

        /// <summary>
        /// Doc Title
        /// </summary>
        [Property("DOC_TITLE")]
        public string Title { get; set; }

        public byte[] Content
        {
            get { return GetContent(); }
        }

        /// <summary>
        /// Document Upload Time
        /// </summary>
        [Property("TS_UPLOAD")]
        public DateTime UploadTime { get; set; }

        /// <summary>
        /// Create / Update - Smart enough to determine when to update or create.
        /// Note:  Returned generated ID is asigned to member variable ID as well
        /// </summary>
        public int SmartSave()
        {
            // ID 0 marks an unsaved document. A KeyKeeper key is taken before the insert, because
            // the key is assigned rather than generated.
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_PATIENT_DOCUMENT);                
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            return ID;
        }

        public static PatientDocument[] FindByPatient(int patientID)
        {
            return (PatientDocument[])FindAll(typeof(PatientDocument), Restrictions.Eq("PatientID", patientID));
        }

        public static PatientDocument FindById(int docID)
        {
            return (PatientDocument)FindFirst(typeof(PatientDocument), Restrictions.Eq("ID", docID));
        }
 
        public byte[] GetContent()
        {
            ISession session = Utils.GetCurrentSession();
            string sql = "Select pd.DOC_CONTENT as Content from PATIENT_DOCUMENT pd where pd.DOC_ID = :ID";
            // UniqueResult gives null when no row has this ID or the column holds no content.
            return session.CreateSQLQuery(sql).SetInt32("ID", ID).UniqueResult<byte[]>();
        }

        public void SetContent(byte[] value)
        {
            ISession session = Utils.GetCurrentSession();
            string sql = "Update PATIENT_DOCUMENT Set DOC_CONTENT = :content Where DOC_ID = :ID";
            
            // The binary type is sized from value.Length, so value must not be null. When no row
            // has this ID, the update changes nothing.
            session.CreateSQLQuery(sql)
            .SetInt32("ID", ID)
            .SetParameter("content", value, TypeFactory.GetBinaryType(value.Length))
            .ExecuteUpdate();
        }
        
        /// <summary>
        /// Calculate doc content length
        /// </summary>
        /// <returns></returns>
        public long CalDocContentLength()
        {
            long rslt;
            ISession session = Utils.GetCurrentSession();
            string sql = "select LEN(DOC_CONTENT) as Length from PATIENT_DOCUMENT where DOC_ID = :ID";
            rslt  = session.CreateSQLQuery(sql).SetInt32("ID", ID).UniqueResult<long>();            
            return rslt;
        }
    
    }
}
