using BradeNo.Dtos;
using System.Threading.Tasks;

namespace BradeNo.Interfaces
{
    public interface IConfigService
    {
        Task<ConfigDto> GetConfifByKeyAsync(string configKey);
    }
}
