namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Names of server commands that view models switch on.
    /// </summary>
    public static class Commands
    {
        public const string UserLoginResponse = "UserLoginResponse";
        public const string PingResponse = "PingResponse";
    }
}
