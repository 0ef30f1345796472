using System;
using SQLite;

namespace RenriTec.Model
{
	/// <summary>
	/// Handles Settings of the App
	/// </summary>
    public class Settings
    {
        /// <summary>
        /// id of the Settings table entry
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        /// <summary>
        /// Last Time of Update Check
        /// </summary>
        [Column("last_check_for_update")]
        public DateTime LastCheckForUpdate { get; set; }
		
		/// <summary>
		/// The Image URL of the new Background
		/// </summary>
		[Column("background_image")]
		public string BackgroundImage { get; set; }
    }
}
