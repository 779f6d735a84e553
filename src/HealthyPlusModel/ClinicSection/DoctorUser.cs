namespace HealthyPlusModel.ClinicSection
{
    public class DoctorUser
    {
        public string Id { get; set; }
        public int ClinicId { get; set; }
        public string? Photo { get; set; }
        public bool IsDeleted { get; set; }
        public int DoctorId { get; set; }
        public Doctor Doctor { get; set; }
    }
}
