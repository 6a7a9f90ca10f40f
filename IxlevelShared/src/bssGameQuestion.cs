namespace IxlevelShared
{
    /// <summary>
    /// A question on the game board with its points and how it was answered.
    /// </summary>
    public class bssGameQuestion
    {
        public int QuestionId { get; set; }
        public string QuestionSortOrder { get; set; }
        public int Point { get; set; }
        public bssQuestionClient Question { get; set; }
        public bool AnsweredCorrect { get; set; }
        public long AnsweredUserId { get; set; }
        public bool LifelineWasUsed { get; set; }

        public bssGameQuestion()
        {
        }
    }
}
