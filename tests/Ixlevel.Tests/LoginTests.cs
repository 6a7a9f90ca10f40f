using Xunit;

namespace Ixlevel.Tests
{
    public class LoginTests
    {
        [Fact]
        public void NewProfileIsCreatedAndTheLoginPageLogsItIn()
        {
            var server = new GameServer.Server { Log = _ => { } };
            server.Start(0, 0);
            try
            {
                using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
                {
                    Assert.Contains("SocialLoginResponse (IsSuccess: True", device.Log);
                    Assert.DoesNotContain("xception", device.Log);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
