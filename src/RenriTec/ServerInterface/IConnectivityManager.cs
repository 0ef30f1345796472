/*
 * Declares a single check reporting whether the device is currently connected.
 */
namespace RenriTec.ServerInterface
{
	public interface IConnectivityManager
	{
		bool IsConnected ();
	}
}
