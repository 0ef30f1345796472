using Xunit;

namespace BelsaZa.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsSignInAndSignUpOpensTrackingSelectionWithRunningChosen()
        {
            Assert.Contains("screen SignInActivity", TestPhone.StartFresh());

            string screen = TestPhone.SignUp();

            Assert.Contains("screen TrackingSelectionActivity", screen);
            Assert.Contains("[0*] Running", screen);
            Assert.Contains("[3] Yoga", screen);
        }
    }
}
