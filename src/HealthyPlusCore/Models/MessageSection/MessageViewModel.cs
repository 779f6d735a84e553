namespace HealthyPlusCore.Models.MessageSection
{
    public class MessageViewModel
    {
        public string ToUserId { get; set; }
        public string Text { get; set; }
    }
}
