/*
 * A shelter log row stored under a Guid key, with the user, position and UTC audit stamps. Rows
 * whose Synced is false are sent to the server and set true once it accepts them.
 */
using SQLite;
using System;

namespace BradeNo.Models
{
    public class ShelterLog
    {
        [PrimaryKey]
        public Guid MobileShelterLogId { get; set; }
        public int AppUserId { get; set; }
        public int ShelterId { get; set; }
        public double LogLat { get; set; }
        public double LogLong { get; set; }
        public int ShelterLogStatusId { get; set; }
        public string CreatedBy { get; set; }
        public DateTimeOffset CreatedDateUtc { get; set; }
        public string UpdatedBy { get; set; }
        public DateTimeOffset UpdatedDateUtc { get; set; }
        public bool Synced { get; set; }
    }
}
