/*
 * Base class for the chat API controllers that reads the caller's clinic, user and issuer from the
 * authenticated token's claims. Each property reads its claim again on every access. A missing or
 * malformed claim throws a plain Exception, so a derived action fails instead of going on with a
 * default value. Derived controllers need an authenticated user and share the route template
 * below.
 */
using HealthyPlusChat.Middlewares;
using HealthyPlusCore.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Security.Claims;

namespace HealthyPlusChat.Controllers
{
    /// <summary>
    /// Derived controllers inherit this template, so MessageController.Send is reached at
    /// Chat/Message/Send.
    /// </summary>
    [Route("Chat/[controller]/[action]")]
    [ApiController]
    [Authorize]
    [Authorization]
    public class ApiBaseController : ControllerBase
    {
        public ApiBaseController()
        {
        }

        public int ClinicId
        {
            get
            {
                return GetClinicId();
            }
        }

        private int GetClinicId()
        {
            // A missing claim gives null through ?., and int.TryParse returns false for null. Both
            // the missing case and a non-numeric value such as "abc" reach the throw, while "12"
            // returns 12.
            if (int.TryParse(User.FindFirst("ClinicId")?.Value, out int clinicId))
            {
                return clinicId;
            }

            throw new Exception("Error In Read ClinicId From Token");
        }

        public string UserId
        {
            get
            {
                return GetUserId();
            }
        }

        private string GetUserId()
        {
            // NameIdentifier holds the caller's user id, which is used as the sender and the
            // requester in the derived controllers.
            string userId = User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

            if (!string.IsNullOrEmpty(userId))
            {
                return userId;
            }

            throw new Exception("Error In Read UserId From Token");
        }

        /// <summary>
        /// Maps the token's "iss" claim to an enum value. For example, iss
        /// "HealthyPlusDoctorServer" gives IssuerTypeEnum.Doctor.
        /// </summary>
        public IssuerTypeEnum Issuer
        {
            get
            {
                return GetIssuerType(GetIssuer());
            }
        }

        private string GetIssuer()
        {
            string issuer = User.FindFirst("iss")?.Value;

            if (!string.IsNullOrEmpty(issuer))
            {
                return issuer;
            }

            throw new Exception("Error In Read Issuer From Token");
        }

        [NonAction]
        private static IssuerTypeEnum GetIssuerType(string type)
        {
            // The == comparison is exact and case-sensitive. Any issuer string not listed here
            // throws.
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
