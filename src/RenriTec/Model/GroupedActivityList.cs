using System.Collections.Generic;

namespace RenriTec.Model
{
    /// <summary>
    /// Convenience class for grouping a list of activity records to a specific attempt id
    /// </summary>
    public class GroupedActivityList : List<ActivityRecord>
    {
        /// <summary>
        /// The setter is private and never called here, so it stays 0 unless set elsewhere in the
        /// class.
        /// </summary>
        public int AttemptId { get; private set; }
    }
}
