namespace Common
{
    /// <summary>
    /// One column as information_schema.columns describes it. Fields are told apart by table and
    /// column name (GetKey), whatever their type or default.
    /// </summary>
    public class DbField
    {
        public string _TABLE_NAME;
        public string COLUMN_NAME;
        public string DATA_TYPE;
        public string CHARACTER_MAXIMUM_LENGTH;
        public string IS_NULLABLE;
        public string COLUMN_DEFAULT;

        public string GetKey()
        {
            return (_TABLE_NAME + "." + COLUMN_NAME).ToUpperInvariant();
        }
    }
}
