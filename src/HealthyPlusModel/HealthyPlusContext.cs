using HealthyPlusModel.ClinicSection;
using HealthyPlusModel.MessageSection;
using Microsoft.EntityFrameworkCore;

namespace HealthyPlusModel
{
    public class HealthyPlusContext : DbContext
    {
        public HealthyPlusContext(DbContextOptions<HealthyPlusContext> options) : base(options)
        {
        }

        public DbSet<HubConnection> HubConnections { get; set; }
        public DbSet<ClinicConfig> ClinicConfigs { get; set; }
        public DbSet<ClinicUser> ClinicUsers { get; set; }
        public DbSet<DoctorUser> DoctorUsers { get; set; }
        public DbSet<Message> Messages { get; set; }
    }
}
