/*
 * SignalR hub that keeps a HubConnections table in the EF context, which links each connected
 * client to its user, clinic, device and issuer. On connect it reads the claims and the deviceId
 * and connectionId query values. If a row for that pair exists and its connection still answers a
 * Ping, the new connection is not recorded. Otherwise a row keyed on the new Context.ConnectionId
 * is added. On disconnect, the row for the closing connection id is removed. HubConnection rows
 * are also what IMessageService.LoadConnections returns.
 */
using HealthyPlusCore.Enums;
using HealthyPlusModel;
using HealthyPlusModel.MessageSection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace HealthyPlusChat.Hubs
{
    [Authorize]
    public class ChatHub : Hub
    {
        private HealthyPlusContext _context;
        private IHubContext<ChatHub> _hubContext;
        public ChatHub(HealthyPlusContext db, IHubContext<ChatHub> hubContext)
        {
            _context = db;
            _hubContext = hubContext;
        }

        public override async Task OnConnectedAsync()
        {
            var context = Context.GetHttpContext();

            // These readers throw when a claim is missing, so such a connection fails before any
            // query or insert.
            var userId = GetUserId(context);
            var clinicId = GetClinicId(context);

            string deviceId = context.Request.Query["deviceId"];
            // This value is compared with stored rows, which were saved with the
            // Context.ConnectionId of an earlier connection.
            string connectionId = context.Request.Query["connectionId"];

            var connection = await _context.HubConnections.FirstOrDefaultAsync(s => s.ConnectionId == connectionId && s.DeviceId == deviceId);

            if (connection is not null)
            {
                var isActive = await IsConnectionActive(connection);

                if (isActive)
                {
                    // Returning here skips the insert and base.OnConnectedAsync. The new
                    // connection stays open but has no row of its own.
                    return;
                }
            }

            // The row stores the current connection id, so a reconnecting client must send this id
            // to match it next time.
            var dbConnection = new HubConnection()
            {
                ClinicId = clinicId,
                UserId = userId,
                ConnectionId = Context.ConnectionId,
                DeviceId = deviceId,
                Issuer = GetIssuerType(GetIssuer(context))
            };

            await _context.HubConnections.AddAsync(dbConnection);
            await _context.SaveChangesAsync();

            await base.OnConnectedAsync();
        }

        /// <summary>
        /// A ping that throws, because the connection is gone or gives no answer, counts as a dead
        /// connection. Its row is deleted before false is returned, so it cannot be matched again.
        /// The ping goes through the hub context, as a hub's own Clients can't wait for an answer
        /// inside OnConnectedAsync.
        /// </summary>
        private async Task<bool> IsConnectionActive(HubConnection connection)
        {
            try
            {
                // InvokeAsync waits for the client's result. This connection's ConnectionAborted
                // token cancels the wait if the new connection closes first.
                await _hubContext.Clients.Client(connection.ConnectionId).InvokeAsync<object>("Ping", Context.ConnectionAborted);
                return true;
            }
            catch (Exception)
            {
                _context.HubConnections.Remove(connection);
                await _context.SaveChangesAsync();

                return false;
            }
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            string connectionId = Context.ConnectionId;

            // The match is on connection id only. A connection that returned early at the active
            // check has no row, so nothing is removed for it.
            var connection = await _context.HubConnections.FirstOrDefaultAsync(c => c.ConnectionId == connectionId);

            if (connection is not null)
            {
                _context.HubConnections.Remove(connection);
                await _context.SaveChangesAsync();
            }

            await base.OnDisconnectedAsync(exception);
        }

        private static int GetClinicId(HttpContext context)
        {
            // Same rule as ApiBaseController: a claim that is missing or not an integer throws.
            if (int.TryParse(context.User.FindFirst("ClinicId")?.Value, out int clinicId))
            {
                return clinicId;
            }

            throw new Exception("Error In Read ClinicId From Token");
        }

        private static string GetUserId(HttpContext context)
        {
            string userId = context.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

            if (!string.IsNullOrEmpty(userId))
            {
                return userId;
            }

            throw new Exception("Error In Read ClinicUserId From Token");
        }

        private static string GetIssuer(HttpContext context)
        {
            string issuer = context.User.FindFirst("iss")?.Value;

            if (!string.IsNullOrEmpty(issuer))
            {
                return issuer;
            }

            throw new Exception("Error In Read Issuer From Token");
        }

        /// <summary>
        /// Same mapping as ApiBaseController.GetIssuerType, using an exact, case-sensitive match.
        /// Unknown issuers throw, which fails the connection.
        /// </summary>
        private static IssuerTypeEnum GetIssuerType(string type)
        {
            if (type == "HealthyPlusMangerServer")
                return IssuerTypeEnum.Manager;
            if (type == "HealthyPlusClinicServer")
                return IssuerTypeEnum.Clinic;
            if (type == "HealthyPlusDoctorServer")
                return IssuerTypeEnum.Doctor;
            if (type == "HealthyPlusChatServer")
                return IssuerTypeEnum.Chat;

            throw new Exception("Error In Get Issuer Type");
        }
    }
}
