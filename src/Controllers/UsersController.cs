/*
 * GET Chat/Users/List returns the caller's clinic users and doctor users in one object with
 * ClinicUsers and DoctorUsers properties. A null from either lookup gives 400.
 */
using HealthyPlusChat.Services;
using HealthyPlusCore.Models.MessageSection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HealthyPlusChat.Controllers
{
    public class UsersController : ApiBaseController
    {
        #region [- Private Properties -]

        private readonly IUsersService _userService;

        #endregion

        #region [- Ctor -]
        public UsersController(IUsersService usersService)
        {
            _userService = usersService;
        }
        #endregion

        [HttpGet]
        public async Task<IActionResult> List()
        {
            // Both lookups are awaited one after the other, and both get the token's clinic and
            // user id.
            var clinicUsers = await _userService.GetClinicUsers(ClinicId, UserId);
            var doctorUsers = await _userService.GetDoctorUsers(ClinicId, UserId);

            if (clinicUsers == null || doctorUsers == null)
                return BadRequest();

            return Ok(new { ClinicUsers = clinicUsers, DoctorUsers = doctorUsers });
        }
    }
}
