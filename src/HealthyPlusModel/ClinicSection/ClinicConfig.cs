namespace HealthyPlusModel.ClinicSection
{
    public class ClinicConfig
    {
        public int Id { get; set; }
        public int ClinicId { get; set; }
        public int TypeId { get; set; }
        public string Json { get; set; }
    }
}
