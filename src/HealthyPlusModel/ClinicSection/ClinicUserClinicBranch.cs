namespace HealthyPlusModel.ClinicSection
{
    public class ClinicUserClinicBranch
    {
        public int Id { get; set; }
        public string ClinicUserId { get; set; }
        public int ClinicBranchId { get; set; }
        public ClinicBranch ClinicBranch { get; set; }
    }
}
