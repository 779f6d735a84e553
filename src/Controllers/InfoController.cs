/*
 * Anonymous GET /Info endpoint that reports the database named in the "ClinicConnection"
 * connection string, along with two environment variables of the hosting process.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Data.Common;

namespace HealthyPlusChat.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class InfoController : ControllerBase
    {
        private IConfiguration _configuration;

        public InfoController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// The class has no [Authorize] and does not derive from ApiBaseController, so this
        /// endpoint has no "Chat/" prefix and needs no token.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public IActionResult GetDetails()
        {
            var connectionString = _configuration.GetConnectionString("ClinicConnection");

            // The builder parses the connection string, and InitialCatalog is the database it
            // names.
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            var database = connectionStringBuilder.InitialCatalog;

            // If either environment variable is not set, its value in the JSON is null.
            return Ok(new { database = database, domain = Environment.GetEnvironmentVariable("APP_POOL_ID"), machine = Environment.GetEnvironmentVariable("COMPUTERNAME") });
        }
    }
}
