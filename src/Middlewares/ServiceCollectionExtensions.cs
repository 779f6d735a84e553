/*
 * Registers the user and message services as scoped, one instance per request scope, and returns
 * the collection so calls can be chained.
 */
using HealthyPlusChat.Services;
namespace HealthyPlusChat.Middlewares
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddDIService(this IServiceCollection services)
        {
            services.AddScoped<IUsersService, UsersService>();
            services.AddScoped<IMessageService, MessageService>();
            return services;
        }
    }
}
