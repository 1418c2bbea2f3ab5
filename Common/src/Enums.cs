/*
 * Declares the enumerations shared across the program, each member with an explicit integer value,
 * so a cast to or from int depends on those numbers rather than on member order. EntitlementType
 * and PPAFundingStatus attach DescriptionAttribute text from System.ComponentModel, which can hold
 * spaces and punctuation that member names cannot.
 */
using System.ComponentModel;

namespace Common
{
    public enum AuthorizedDrug
    {
        No = 0,
        Yes_Manual = 1,
        Yes_Canister = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so default(BackgroundTasks), which is 0, names no member.
    /// </summary>
    public enum BackgroundTasks
    {
        AutoImportFromDispensing = 1,
        ExportDataToEmma = 2,
    }

    public enum DatabaseType
    {
        Firebird = 0,
        SQL = 1,
    }

    /// <summary>
    /// None is -1, so an unset field of this type, which defaults to 0, reads as Solrenia rather
    /// than None.
    /// </summary>
    public enum DispensingSystem
    {
        None = -1,
        Solrenia = 0,
        SolreniaPak = 1,
        Ralderex = 2,
        Lots_MSAccess = 3,
        Lots_SQL = 4,
        Z = 5,
        Simple = 6,
        MyScript = 7,
        AquariusWebService = 8,
        NewRalderex = 9,
        SolreniaNXT = 10,
        CorumClear = 11,
        DispenseWorks = 12,
        SolreniaDispensePlus = 13,
        VIPCare = 14,
        QUICKPHARM = 15,
        NOROD_FULLMANUAL = 16,
    }

    /// <summary>
    /// Starts at 1, so 0 matches no member; the Description strings are the display text, e.g.
    /// VeteransAffairs shows as "Veterans Affairs".
    /// </summary>
    public enum EntitlementType
    {
        [Description("Medicare Card")]
        MedicareCard = 1,
        [Description("Concession")]
        Concession = 2,
        [Description("Veterans Affairs")]
        VeteransAffairs = 3,
        [Description("SafetyNet")]
        SafetyNet = 4,
        [Description("Closing The Gap")]
        ClosingTheGap = 5,
    }

    /// <summary>
    /// Numbers here are unrelated to SQLDataType: SMALLINT is 2 in both, but DECIMAL is 9 here and
    /// 5 there, so map between the two by name.
    /// </summary>
    public enum FBDataType
    {
        INTEGER = 0,
        INT64 = 1,
        SMALLINT = 2,
        FLOAT = 3,
        SHORT = 4,
        LONG = 5,
        TEXT = 6,
        DOUBLE = 7,
        DOUBLE_PRECISION = 8,
        DECIMAL = 9,
        NUMERIC = 10,
        DATE = 11,
        TIME = 12,
        TIMESTAMP = 13,
        CHAR = 14,
        VARCHAR = 15,
        VARYING = 16,
        BLOB = 17,
    }

    public enum FoilPackStatus
    {
        FullPacked = 0,
        PartiallyPacked = 1,
        NotPacked = 2,
        EmptyFoil = 3,
    }

    public enum OptionState
    {
        ACT = 0,
        NSW = 1,
        NT = 2,
        QLD = 3,
        SA = 4,
        TAS = 5,
        VIC = 6,
        WA = 7,
    }

    /// <summary>
    /// None is -1 with an empty Description, while the default value 0 is Not_Eligible.
    /// </summary>
    public enum PPAFundingStatus
    {
        [Description("")]
        None = -1,
        [Description("Not Eligible")]
        Not_Eligible = 0,
        [Description("PPA Various")]
        SixCPA_Various = 1,
        [Description("Literacy/Language issues")]
        Literacy_Language_issues = 2,
        [Description("Physical disability")]
        Physical_disability = 3,
        [Description("Cognitive difficuties")]
        Cognitive_difficulties = 4,
        [Description("Aboriginal / Torres Strait Islander")]
        Aboriginal_Torres_Strait_Islander = 5,
    }

    public enum SQLDataType
    {
        BIT = 0,
        INT = 1,
        SMALLINT = 2,
        TINYINT = 3,
        NUMERIC = 4,
        DECIMAL = 5,
        FLOAT = 6,
        DATETIME = 7,
        DATE = 8,
        TIME = 9,
        TIMESTAMP = 10,
        CHAR = 11,
        VARCHAR = 12,
        IMAGE = 13,
        VARBINARY = 14,
        TEXT = 15,
        BIGINT = 16,
    }

    public enum TaskStatus
    {
        Running = 0,
        Success = 1,
        Failure = 2,
    }
}
