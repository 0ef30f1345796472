/*
 * Supplies the input device type and extra device details as strings.
 */
using Android.Content;

namespace RenriTec
{
	public interface IDeviceInformation
	{
		string InputDeviceType { get; }
		string AdditionalDeviceInformation { get; }
	}
}
