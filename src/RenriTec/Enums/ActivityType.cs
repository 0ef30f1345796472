/*
 * Names the kinds of physical activity, with None as the zero default value.
 */
namespace RenriTec.Enums
{
    public enum ActivityType
    {
        None,
        Running,
        Swimming,
        Cycling,
        Other
    }

}
