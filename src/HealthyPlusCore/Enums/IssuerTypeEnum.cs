namespace HealthyPlusCore.Enums
{
    /// <summary>
    /// A token's issuer names the kind of user it signs in: a clinic server's token is a clinic
    /// user's, a doctor server's a doctor user's.
    /// </summary>
    public enum IssuerTypeEnum
    {
        Manager,
        Clinic,
        Doctor,
        Chat,
        ClinicUser = Clinic,
        DoctorUser = Doctor
    }
}
