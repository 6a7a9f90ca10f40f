namespace IxlevelShared
{
    /// <summary>
    /// One question of a tournament at Position (1, 2, ...). TournementPosition, Score and the Is*
    /// flags are the client's view of the user's progress.
    /// </summary>
    public class bssTournementQuestion
    {
        public int QuestionId { get; set; }
        public int Position { get; set; }
        public string CategoryName { get; set; } = "";
        public int Point { get; set; }
        public string Question { get; set; } = "";
        public string Answer1 { get; set; } = "";
        public string Answer2 { get; set; } = "";
        public string Answer3 { get; set; } = "";
        public string Answer4 { get; set; } = "";
        public int CorrectAnswer { get; set; }

        public int Score { get; set; }
        public int TournementPosition { get; set; }
        public bool IsPast { get; set; }
        public bool IsPastCorrect { get; set; }
        public bool IsCurrent { get; set; }
        public bool IsFuture { get; set; }

        public string ScoreUI { get => Score.ToString(); }

        public bssTournementQuestion()
        {
        }
    }
}
