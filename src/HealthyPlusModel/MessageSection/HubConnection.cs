using HealthyPlusCore.Enums;

namespace HealthyPlusModel.MessageSection
{
    public class HubConnection
    {
        public int Id { get; set; }
        public int ClinicId { get; set; }
        public string UserId { get; set; }
        public string ConnectionId { get; set; }
        public string? DeviceId { get; set; }
        public IssuerTypeEnum Issuer { get; set; }
    }
}
