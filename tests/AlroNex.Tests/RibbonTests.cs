using Xunit;

namespace AlroNex.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void LoginLabelFollowsSignInAndLesson()
        {
            TestHost.OpenDeck();
            RibbonControl login = new RibbonControl { Id = "loginButton" };
            Globals.ThisAddIn.userid = 0;
            Assert.Equal("\n登录\n", TestHost.Ribbon.GetLabel(login));
        }
    }
}
