namespace Chronicle.Services
{
    public interface IErrorLoggingService
    {
        Task LogError(Exception exception, string userId, string? path);
    }
}
