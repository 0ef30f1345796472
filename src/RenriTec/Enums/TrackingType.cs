/*
 * Names the tracking modes; Manual, not None, is the zero default value.
 */
namespace RenriTec.Enums
{
    public enum TrackingType
    {
        Manual,
        Automatic,
        None
    }
}
