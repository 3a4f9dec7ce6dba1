/*
 * The signed-in user's profile, one row per AppUserId; AppGroupId selects which shelters are
 * loaded.
 */
using SQLite;

namespace BradeNo.Models
{
    public class Profile
    {
        [PrimaryKey]
        public int AppUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int AppGroupId { get; set; }
    }
}
