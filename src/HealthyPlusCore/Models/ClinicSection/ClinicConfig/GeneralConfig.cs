namespace HealthyPlusCore.Models.ClinicSection.ClinicConfig
{
    public class GeneralConfig
    {
        public bool EnableChat { get; set; }
    }
}
