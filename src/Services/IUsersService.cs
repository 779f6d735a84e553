/*
 * Contract for user lookups scoped by clinic and the calling user. The untyped results are
 * returned as JSON, and a null result becomes a bad request.
 */
using HealthyPlusCore.Enums;
using HealthyPlusCore.Models;
using HealthyPlusCore.Models.MessageSection;
using HealthyPlusModel;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace HealthyPlusChat.Services
{
    public interface IUsersService
    {
        Task<object> GetDoctorUsers(int clinicId, string userId);
        Task<object> GetClinicUsers(int clinicId, string userId);
        Task<object> GetUserInfo(IssuerTypeEnum type, int clinicId, string userId);
    }
}
