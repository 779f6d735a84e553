namespace HealthyPlusModel.MessageSection
{
    public class Message
    {
        public int Id { get; set; }
        public int ClinicId { get; set; }
        public string FromUserId { get; set; }
        public string ToUserId { get; set; }
        public string Text { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
