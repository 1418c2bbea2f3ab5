namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// What a PatientChangeLog row records; stored as Int16.
    /// </summary>
    public enum PatientChangeAction : short
    {
    }
}
