using AutoMapper;
using Chronicle.Services;
using HealthyPlusCore.Models.MessageSection;
using HealthyPlusModel;
using HealthyPlusModel.MessageSection;
using Microsoft.EntityFrameworkCore;

namespace HealthyPlusChat.Services
{
    /// <summary>
    /// Stores and reads chat messages and the hub connections they are pushed to. Like UsersService,
    /// every public method logs a failure and returns null rather than throwing.
    /// </summary>
    public class MessageService : BaseService, IMessageService
    {
        private const int PageSize = 20;

        #region Constructor

        public MessageService(
            HealthyPlusContext db,
            IMapper mapper,
            IErrorLoggingService errorLogger,
            IHttpContextAccessor httpContextAccessor) : base(db, mapper, errorLogger, httpContextAccessor)
        { }

        #endregion

        #region Service_Methods

        public async Task<object?> Send(MessageViewModel model, string userId, int clinicId)
        {
            try
            {
                var message = new Message
                {
                    ClinicId = clinicId,
                    FromUserId = userId,
                    ToUserId = model.ToUserId,
                    Text = model.Text,
                    CreateDate = DateTime.UtcNow
                };
                await db.Messages.AddAsync(message);
                await db.SaveChangesAsync();
                return message;
            }
            catch (Exception ex)
            {
                await LogError(ex, userId);
                return null;
            }
        }

        public async Task<List<HubConnection>?> LoadConnections(string userId, int clinicId)
        {
            try
            {
                return await db.HubConnections
                    .Where(s => s.ClinicId == clinicId && s.UserId == userId)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                await LogError(ex, userId);
                return null;
            }
        }

        /// <summary>
        /// Page 1 holds the newest messages between the two users, in either direction.
        /// </summary>
        public async Task<object?> LoadHistory(string toUserId, int page, string fromUserId, int clinicId)
        {
            try
            {
                return await db.Messages
                    .Where(s => s.ClinicId == clinicId
                        && ((s.FromUserId == fromUserId && s.ToUserId == toUserId) || (s.FromUserId == toUserId && s.ToUserId == fromUserId)))
                    .OrderByDescending(s => s.CreateDate)
                    .ThenByDescending(s => s.Id)
                    .Skip((page - 1) * PageSize)
                    .Take(PageSize)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                await LogError(ex, fromUserId);
                return null;
            }
        }

        #endregion
    }
}
