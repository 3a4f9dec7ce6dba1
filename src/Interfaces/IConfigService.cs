/*
 * Looks up one configuration value by its key, asynchronously.
 */
using BradeNo.Dtos;
using System.Threading.Tasks;

namespace BradeNo.Interfaces
{
    public interface IConfigService
    {
        Task<ConfigDto> GetConfigByKeyAsync(string configKey);
    }
}
