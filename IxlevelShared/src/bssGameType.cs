namespace IxlevelShared
{
    /// <summary>
    /// A kind of game; Name is also the translation key suffix ("GameType" + Name).
    /// </summary>
    public class bssGameType
    {
        public int GameTypeId { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public int LanguageId { get; set; }
        public string Screenshot { get; set; } = "";

        public bssGameType()
        {
        }
    }
}
