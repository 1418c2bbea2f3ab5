namespace HealthDataModel
{
    /// <summary>
    /// A code with a count, e.g. a facility code and its number of patients.
    /// </summary>
    public class hdSelectItem
    {
        public hdSelectItem(string code, int count)
        {
            Code = code;
            Count = count;
        }

        public string Code { get; private set; }
        public int Count { get; private set; }
    }
}
