/*
 * Data shapes for JSON returned by the Z API, filled by the camel-case deserializer in
 * ZOnDemandScriptService and passed on as plain objects. ZPatient and ZScript are the types that
 * service requests. ZPatient nests NursingHomeInfo and a list of Allergy, ZScript nests
 * ScriptSupply entries, and ZStock groups ZApn entries by stock id. Properties have no initial
 * values, so fields missing from the JSON keep their type's default: null for strings, lists and
 * nullable dates, 0 or false for numbers and flags, and DateTime.MinValue for plain dates.
 */
using System;
using System.Collections.Generic;

namespace ZService.Model
{
    /// <summary>
    /// Every field, PrescriberNo and PostCode included, is a string, so values are carried exactly
    /// as the JSON text gives them.
    /// </summary>
    public class ZDoctor
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Title { get; set; }
        public string PrescriberNo { get; set; }
        public string PrescriberType { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string PostCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string FaxNumber { get; set; }
        public string MobileNumber { get; set; }
    }

    public class Allergy
    {
        public string AllergyId { get; set; }
        public string AllergyName { get; set; }
    }

    public class NursingHomeInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Patient record as returned by Client/DispenseInfo and Client/Query. Plain DateTime fields
    /// such as MedicareExpiry cannot take a JSON null; one would fail deserialization and surface
    /// as the invalid JSON error. DateOfBirth and IhiValidatedDate accept null.
    /// </summary>
    public class ZPatient
    {
        public string MedicareNo { get; set; }
        public DateTime MedicareExpiry { get; set; }
        public string MedicareFirstName { get; set; }
        public string MedicareSurname { get; set; }        
        public string ConcessionNo { get; set; }
        public DateTime ConcessionExpiry { get; set; }
        public string SafetyNetEntitlementNo { get; set; }
        public string RepatNo { get; set; }
        public string RepatType { get; set; }
        public DateTime RepatExpiry { get; set; }
        public string NdssNumber { get; set; }
        public int OutsideScriptCount { get; set; }
        public double OutsideScriptValue { get; set; }
        public bool IsCTGRegistered { get; set; }
        public NursingHomeInfo NursingHomeInfo { get; set; }
        public string NursingHomeID { get; set; }
        public string WardCode { get; set; }
        public string RoomNo { get; set; }
        public string BedNo { get; set; }
        public bool RepeatsHeld { get; set; }
        public int OwingScriptCount { get; set; }
        public List<Allergy> Allergies { get; set; }
       
        public string IhiNumber { get; set; }
        public string IhiStatus { get; set; }
        public string IhiRecordStatus { get; set; }
        public DateTime? IhiValidatedDate { get; set; }
        public string DefaultDoctorId { get; set; }
        public string LastDoctorId { get; set; }
        
        /// <summary>
        /// Id is the GUID string the service collects, deduplicates case-insensitively and sends as
        /// ClientIDs; a patient with a blank Id is dropped from results.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// ClientNo is the numeric identity; the service sends numbers of this kind as ClientNos,
        /// taken from patient codes or from ZScript.PatientNo.
        /// </summary>
        public int ClientNo { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Title { get; set; }
        public string LicenseNo { get; set; }
        public string Sex { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PostalAddress { get; set; }
        public string PostalSuburb { get; set; }
        public string PostalState { get; set; }
        public string PostalPostCode { get; set; }
        public string HomeAddress { get; set; }
        public string HomeSuburb { get; set; }
        public string HomeState { get; set; }
        public string HomePostCode { get; set; }
        public string PhoneNumber { get; set; }
        public string MobileNumber { get; set; }
        public string FaxNumber { get; set; }
        public string Email { get; set; }
        public DateTime LastModified { get; set; }
        public bool Active { get; set; }
        public bool Deceased { get; set; }        
    }

    /// <summary>
    /// A stock item holding its ZApn entries; nothing here enforces that only one entry has
    /// IsDefault set.
    /// </summary>
    public class ZStock
    {
        public string Id { get; set; }
        public List<ZApn> Apns { get; set; }
    }

    public class ZApn
    {
        public string StockId { get; set; }
        public string Apn { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// Script record from Script/Query. ScriptNo is a string here, while the query sends script
    /// numbers as long values.
    /// </summary>
    public class ZScript
    {
        public string Id { get; set; }
        public string ScriptNo { get; set; }
        /// <summary>
        /// PatientNo links the script to a patient's ClientNo. FetchPatientsForScripts ignores
        /// values of 0 or below, which include a missing field.
        /// </summary>
        public int PatientNo { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientSurname { get; set; }
        public DateTime PrescriptionDate { get; set; }
        public DateTime DispensedDate { get; set; }
        public bool IsOwing { get; set; }
        public bool IsDeferred { get; set; }
        public string DrugDispensedID { get; set; }
        public string DrugDispensedName { get; set; }
        public string Directions { get; set; }        
        public int Repeats { get; set; }
        public int RepeatNo { get; set; }
        public int TimesDispensed { get; set; }
        public int Quantity { get; set; }
        public string OriginalScriptNo { get; set; }
        public bool Active { get; set; }
        public string ScheduleCode { get; set; }
        /// <summary>
        /// PackSize is nullable, so a JSON null or a missing value stays null rather than becoming
        /// 0.
        /// </summary>
        public int? PackSize { get; set; }
        public List<ScriptSupply> ScriptSupplies { get; set; }
        public bool IsRepeatFilled { get; set; }
        public bool IsReg24 { get; set; }
        public string DefaultApn { get; set; }
        public int TotalQuantity { get; set; }
    }

    public class ScriptSupply
    {
        public string SupplyStockId { get; set; }
    }
}
