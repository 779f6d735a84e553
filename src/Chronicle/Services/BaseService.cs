using AutoMapper;
using HealthyPlusModel;

namespace Chronicle.Services
{
    public class BaseService
    {
        protected readonly HealthyPlusContext db;
        private readonly IErrorLoggingService _errorLogger;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public BaseService(HealthyPlusContext db, IMapper mapper, IErrorLoggingService errorLogger, IHttpContextAccessor httpContextAccessor)
        {
            this.db = db;
            _errorLogger = errorLogger;
            _httpContextAccessor = httpContextAccessor;
        }

        protected Task LogError(Exception exception, string userId)
        {
            return _errorLogger.LogError(exception, userId, _httpContextAccessor.HttpContext?.Request.Path.Value);
        }
    }
}
