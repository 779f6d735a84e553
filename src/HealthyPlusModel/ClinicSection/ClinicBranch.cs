namespace HealthyPlusModel.ClinicSection
{
    public class ClinicBranch
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string? Code { get; set; }
    }
}
