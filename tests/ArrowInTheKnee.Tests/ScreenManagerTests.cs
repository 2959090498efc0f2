using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ArrowInTheKnee.Tests
{
    public class ScreenManagerTests
    {
        [Fact]
        public void CoveredScreensTransitionOffButAPopupLeavesThemOnAndAnExitingScreenGoesOnceOff()
        {
            using (var game = new GameHarness())
            {
                MainMenuScreen menu = game.StartToMainMenu();
                BackgroundScreen background = (BackgroundScreen)game.Screens[0];

                // A popup takes the focus but leaves the menu on.
                var box = new MessageBoxScreen("Hello", false, "OK");
                game.Manager.AddScreen(box, null);
                game.StepSeconds(0.5);
                Assert.Equal(ScreenState.Active, menu.ScreenState);
                Assert.False(menu.IsActive);
                Assert.True(box.IsActive);
                game.Press(Keys.Enter);
                game.StepSeconds(0.3);
                Assert.True(menu.IsActive);

                // A full screen on top turns the menu off; the background keeps itself on.
                var credits = new CreditsScreen();
                game.Manager.AddScreen(credits, null);
                game.StepSeconds(0.25);
                Assert.Equal(ScreenState.TransitionOff, menu.ScreenState);
                game.StepSeconds(0.3);
                Assert.Equal(ScreenState.Hidden, menu.ScreenState);
                Assert.Equal(ScreenState.Active, background.ScreenState);

                // An exiting screen stays while it fades over its off time, then is removed.
                credits.ExitScreen();
                game.StepSeconds(0.25);
                Assert.Contains(credits, game.Screens);
                Assert.Equal(ScreenState.TransitionOff, credits.ScreenState);
                game.StepSeconds(0.3);
                Assert.DoesNotContain(credits, game.Screens);
                Assert.Equal(ScreenState.Active, menu.ScreenState);
            }
        }
    }
}
