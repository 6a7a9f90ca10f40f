namespace IxlevelShared
{
    /// <summary>
    /// Question text and its four answers; CorrectAnswer is 1 to 4.
    /// </summary>
    public class bssQuestionClient
    {
        public int QuestionId { get; set; }
        public string Question { get; set; } = "";
        public string Answer1 { get; set; } = "";
        public string Answer2 { get; set; } = "";
        public string Answer3 { get; set; } = "";
        public string Answer4 { get; set; } = "";
        public int CorrectAnswer { get; set; }

        public bssQuestionClient()
        {
        }
    }
}
