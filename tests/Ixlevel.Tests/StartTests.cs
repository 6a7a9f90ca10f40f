/*
 * Checks that a freshly started device process lands on the login page with its credential fields
 * and buttons, and logs no exception.
 */
using Xunit;

namespace Ixlevel.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherActivityOpensTheLoginPage()
        {
            using (var device = new DeviceProcess())
            {
                // Cuts the screen dump before any modal or popup section, so the assertions only
                // see the page itself.
                string page = device.Screen.Split("== modal:")[0].Split("== popup:")[0];

                Assert.StartsWith("== page: UserLoginPage", page);
                Assert.Contains("entry 1: Enter your username = ", page);
                Assert.Contains("entry 2: Enter your password = ", page);
                Assert.Contains("button: Log in", page);
                Assert.Contains("button: Create new profile", page);
                Assert.Contains("Facebook", page);
                Assert.Contains("Google", page);
                Assert.DoesNotContain("xception", device.Log);
            }
        }
    }
}
