namespace HealthyPlusModel.ClinicSection
{
    public class Doctor
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int GenderId { get; set; }
        public string? Notes { get; set; }
    }
}
