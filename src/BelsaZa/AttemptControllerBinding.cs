/*
 * Binder returned from the tracking service's OnBind so local clients can reach its
 * AttemptController.
 */
using RenriTec.Controllers;

namespace BelsaZa
{
	public class AttemptControllerBinding : Android.OS.Binder
	{
		public AttemptController Controller { get; private set; }

		public AttemptControllerBinding(AttemptController attemptController)
		{
			Controller = attemptController;
		}
			
	}
}
