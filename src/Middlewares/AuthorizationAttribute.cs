/*
 * Gates requests per clinic: the attribute has MVC build the filter through dependency injection,
 * and the filter reads the ClinicId claim, loads that clinic's ERP config row, and forbids the
 * request unless its JSON sets EnableChat to true.
 */
using HealthyPlusCore.Models.ClinicSection.ClinicConfig;
using HealthyPlusModel;
using HealthyPlusModel.ClinicSection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Threading.Tasks;
namespace HealthyPlusChat.Middlewares
{
    public class AuthorizationAttribute : TypeFilterAttribute
    {
        public AuthorizationAttribute()
            : base(typeof(AuthorizationAttributeFilter))
        {
        }
    }

    public class AuthorizationAttributeFilter : IAsyncAuthorizationFilter
    {
        private HealthyPlusContext db;

        public AuthorizationAttributeFilter(HealthyPlusContext db)
        {
            this.db = db;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            // A missing ERP config row throws instead of forbidding, so it surfaces as an error
            // rather than a 403.
            var clinicConfig = await db.ClinicConfigs.Where( s=> s.ClinicId == GetClinicId(context) && ((ClinicConfigTypeEnum)s.TypeId) == ClinicConfigTypeEnum.ERP).FirstOrDefaultAsync()
                    ?? throw new System.Exception("Error in Clinic Config");

            var config = JsonConvert.DeserializeObject<GeneralConfig>(clinicConfig.Json);

            // A null config, or EnableChat false or null, forbids; leaving Result unset lets the
            // request go on.
            if (config is not { EnableChat: true } )
            {
                context.Result = new ForbidResult();
            }
        }
        private static int GetClinicId(AuthorizationFilterContext context)
        {
            // A missing claim yields null, which TryParse rejects, so that also throws.
            if (int.TryParse(context.HttpContext.User.FindFirst("ClinicId")?.Value, out int clinicId)) return clinicId;
            throw new System.Exception("Error In Read ClinicId From Token");
        }
    }
}
