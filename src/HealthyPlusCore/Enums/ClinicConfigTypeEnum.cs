namespace HealthyPlusCore.Enums
{
    public enum ClinicConfigTypeEnum
    {
        ERP = 1
    }
}
