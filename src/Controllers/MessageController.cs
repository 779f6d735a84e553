/*
 * Chat messaging endpoints that take the sender and clinic from the token through
 * ApiBaseController. LoadHistory returns one page of the conversation between the caller and
 * another user. Send passes the message to IMessageService and then pushes it, together with the
 * sender's info, to each hub connection returned for the recipient. The push goes through
 * IHubContext<ChatHub>, which lets a controller reach clients from outside the hub.
 */
using HealthyPlusChat.Hubs;
using HealthyPlusChat.Services;
using HealthyPlusCore.Models.MessageSection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

namespace HealthyPlusChat.Controllers
{
    public class MessageController : ApiBaseController
    {
        #region [- Private Properties -]

        private readonly IMessageService _messageService;
        private readonly IHubContext<ChatHub> _hubContext;
        private readonly IUsersService _userService;

        #endregion

        #region [- Ctor -]
        public MessageController(IHubContext<ChatHub> hubContext, IMessageService messageService, IUsersService usersService)
        {
            _hubContext = hubContext;
            _messageService = messageService;
            _userService = usersService;
        }
        #endregion

        [HttpGet]
        public async Task<IActionResult> LoadHistory(string userId, int page)
        {
            // The query's userId is the other party (toUserId in the service), and the token's
            // UserId is the fromUserId.
            var history = await _messageService.LoadHistory(userId, page, UserId, ClinicId);

            if (history == null)
                return BadRequest();

            return Ok(history);
        }

        [HttpPost]
        public async Task<IActionResult> Send(MessageViewModel model)
        {
            // All three lookups run before any null check, so Send has already been called by the
            // time BadRequest is returned.
            var message = await _messageService.Send(model, UserId, ClinicId);
            var connections = await _messageService.LoadConnections(model.ToUserId, ClinicId);

            var user = await _userService.GetUserInfo(Issuer, ClinicId, UserId);

            if (connections == null || message == null || user == null)
                return BadRequest();

            // An empty list passes the null check, so a recipient with no connections still gets
            // 200 with the message and nothing is pushed.
            foreach (var connection in connections)
            {
                // "HealthyPlusChat" is the client-side method name. The payload has Message and
                // User properties.
                await _hubContext.Clients.Client(connection.ConnectionId).SendAsync("HealthyPlusChat", new { Message = message, User = user });
            }

            return Ok(message);
        }
    }
}
