/*
 * Contract that MessageController uses to read conversation pages, send messages and list a user's
 * hub connections within a clinic. MessageController treats a null result from any of these as a
 * bad request.
 */
using HealthyPlusCore.Enums;
using HealthyPlusCore.Models;
using HealthyPlusCore.Models.MessageSection;
using HealthyPlusModel;
using HealthyPlusModel.MessageSection;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HealthyPlusChat.Services
{
    public interface IMessageService
    {
        Task<object> LoadHistory(string toUserId, int page, string fromUserId, int clinicId);
        Task<List<HubConnection>> LoadConnections(string userId, int clinicId);
        Task<object> Send(MessageViewModel model, string userId, int clinicId);
    }
}
