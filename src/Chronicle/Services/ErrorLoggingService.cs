namespace Chronicle.Services
{
    /// <summary>
    /// Writes each error, with the user and the request path it came from, through the app's logger.
    /// </summary>
    public class ErrorLoggingService : IErrorLoggingService
    {
        private readonly ILogger<ErrorLoggingService> _logger;

        public ErrorLoggingService(ILogger<ErrorLoggingService> logger)
        {
            _logger = logger;
        }

        public Task LogError(Exception exception, string userId, string? path)
        {
            _logger.LogError(exception, "Error for user {UserId} on {Path}", userId, path);
            return Task.CompletedTask;
        }
    }
}
