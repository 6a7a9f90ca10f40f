/*
 * Holds one answer's question id, score and milliseconds, as listed in a tournement player's
 * Answers.
 */
namespace IxlevelShared
{
    public class bssTournementAnswer
    {
        public int QuestionId { get; set; }
        public int Score { get; set; }
        public int Milliseconds { get; set; }
    }
}
