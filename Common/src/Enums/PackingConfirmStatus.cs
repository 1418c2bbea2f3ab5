/*
 * Three packing confirmation states, with None as the default value 0.
 */
namespace Common.Enums
{
    public enum PackingConfirmStatus
    {
        None = 0,
        Checked = 1,
        Confirmed = 2,
    }
}
