/*
 * Holds the single value returned by a configuration key lookup.
 */
namespace BradeNo.Dtos
{
    public class ConfigDto
    {
        public string ConfigValue { get; set; }
    }
}
