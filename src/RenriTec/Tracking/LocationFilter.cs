/*
 * Marks a record filtered when its Accuracy is above 80, so 80 passes and 81 is filtered.
 */
using RenriTec.Model;

namespace RenriTec.Tracking
{
	public class LocationFilter
	{
		public void ApplyFilter(ActivityRecord newRecord)
		{
			if (newRecord.Accuracy > 80) {
				newRecord.Filtered = true;
			} else {
                newRecord.Filtered = false;
			}
		}
	}
}
