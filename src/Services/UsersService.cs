/*
 * Looks up chat-facing user profiles for one clinic, either a single user by issuer type or every
 * other active doctor or clinic user. Each public method runs its query inside a try block, logs
 * any exception against the calling user id and returns null, so callers cannot tell an unknown
 * type, a missing user and a database failure apart. Results are anonymous objects tagged with a
 * Role string.
 */
using AutoMapper;
using Chronicle.Services;
using HealthyPlusCore.Enums;
using HealthyPlusModel;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace HealthyPlusChat.Services
{
    public class UsersService : BaseService, IUsersService
    {

        #region Constructor

        public UsersService(
            HealthyPlusContext db,
            IMapper mapper,
            IErrorLoggingService errorLogger,
            IHttpContextAccessor httpContextAccessor) : base(db, mapper, errorLogger, httpContextAccessor)
        { }

        #endregion

        #region Service_Methods

        /// <summary>
        /// Only the ClinicUser and DoctorUser cases reach the database; any other enum value
        /// returns null without querying. A missing user makes the helper throw, so that case also
        /// ends in the catch block.
        /// </summary>
        public async Task<object?> GetUserInfo(IssuerTypeEnum type, int clinicId, string userId)
        {
            try
            {
                switch (type)
                {
                    case IssuerTypeEnum.ClinicUser:
                        return await GetClinicUserInfo(clinicId, userId);
                    case IssuerTypeEnum.DoctorUser:
                        return await GetDoctorUserInfo(clinicId, userId);
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                // The user id passed to the logger is the one being looked up here, not a caller
                // id, because this method takes no separate caller.
                await LogError(ex, userId);
                return null;
            }
        }

        /// <summary>
        /// Lists the clinic's doctor users other than the caller, leaving out soft-deleted rows.
        /// Name, gender and notes come from the linked Doctor record, while the photo comes from
        /// the user row.
        /// </summary>
        public async Task<object?> GetDoctorUsers(int clinicId, string userId)
        {
            try
            {
                var users = await db.DoctorUsers
                    .Include(s => s.Doctor)
                    .Where(s => s.ClinicId == clinicId && s.Id != userId && s.IsDeleted == false)
                    .Select(s => new { s.Doctor.Name, s.Id, s.Doctor.GenderId, s.Doctor.Notes, s.Photo, Role = "DoctorUser" })
                    .ToListAsync();
                // If nothing matches, this is an empty list rather than null; null comes only from
                // the catch block.
                return users;
            }
            catch (Exception ex)
            {
                await LogError(ex, userId);
                return null;
            }
        }

        /// <summary>
        /// Clinic users expose a Note field where doctor entries expose Notes, so clients reading
        /// the merged shapes must handle both names. Each entry carries the name and code of every
        /// branch the user is linked to.
        /// </summary>
        public async Task<object?> GetClinicUsers(int clinicId, string userId)
        {
            try
            {
                var users = await db.ClinicUsers
                    .Include(s => s.ClinicUserClinicBranch)
                    .ThenInclude(s => s.ClinicBranch)
                    .Where(s => s.ClinicId == clinicId && s.Id != userId && s.IsDeleted == false)
                    .Select(s => new
                    {
                        s.Name,
                        s.Id,
                        s.GenderId,
                        s.Note,
                        s.Photo,
                        Role = "ClinicUser",
                        Branches = s.ClinicUserClinicBranch.Select(m => new { m.ClinicBranch.Name, m.ClinicBranch.Code })
                    })
                    .ToListAsync();
                return users;
            }
            catch (Exception ex)
            {
                await LogError(ex, userId);
                return null;
            }
        }

        #endregion

        #region Service_Helpers

        /// <summary>
        /// The filter matches on clinic id, user id and deletion flag, so a user id from another
        /// clinic counts as not found. The ?? applies to the awaited result and turns null into an
        /// exception for GetUserInfo to catch.
        /// </summary>
        private async Task<object?> GetClinicUserInfo(int clinicId, string userId)
        {
            return await db.ClinicUsers
                .Include(s => s.ClinicUserClinicBranch)
                .ThenInclude(s => s.ClinicBranch)
                .Where(s => s.ClinicId == clinicId && s.Id == userId && s.IsDeleted == false)
                .Select(s => new
                {
                    s.Name,
                    s.Id,
                    s.GenderId,
                    s.Note,
                    s.Photo,
                    Role = "ClinicUser",
                    Branches = s.ClinicUserClinicBranch.Select(m => new { m.ClinicBranch.Name, m.ClinicBranch.Code })
                }).FirstOrDefaultAsync()
            ?? throw new Exception("Clinic User Not Found");
        }

        /// <summary>
        /// This returns the same field shape as the GetDoctorUsers entries and throws when no
        /// active doctor user matches.
        /// </summary>
        private async Task<object?> GetDoctorUserInfo(int clinicId, string userId)
        {
            return await db.DoctorUsers
                .Include(s => s.Doctor)
                .Where(s => s.ClinicId == clinicId && s.Id == userId && s.IsDeleted == false)
                .Select(s => new { s.Doctor.Name, s.Id, s.Doctor.GenderId, s.Doctor.Notes, s.Photo, Role = "DoctorUser" })
                .FirstOrDefaultAsync() ?? throw new Exception("Doctor User Not Found");
        }
        #endregion
    }
}
