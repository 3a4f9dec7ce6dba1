/*
 * A shelter cached on the device, with its group and a position in degrees for distance checks.
 */
using SQLite;

namespace BradeNo.Models
{
    public class Shelter
    {
        [PrimaryKey]
        public int ShelterId { get; set; }
        public int AppGroupId { get; set; }
        public string ShelterName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
