namespace HealthyPlusModel.ClinicSection
{
    public class ClinicUser
    {
        public string Id { get; set; }
        public int ClinicId { get; set; }
        public string Name { get; set; }
        public int GenderId { get; set; }
        public string? Note { get; set; }
        public string? Photo { get; set; }
        public bool IsDeleted { get; set; }
        public ICollection<ClinicUserClinicBranch> ClinicUserClinicBranch { get; set; }
    }
}
