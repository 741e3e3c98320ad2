using Microsoft.Xna.Framework.Input;
using Xunit;

[Collection("game")]
public class StartTests
{
    readonly GameFixture fixture;

    public StartTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void SplashLoadsThenStartGoesToTitleWithItsMenu()
    {
        fixture.Run(g =>
        {
            g.StepUntil(() => g.Screen is StartScreen);
            g.Press(Keys.Space);
            g.Step(2);
            Assert.IsType<TitleScreen>(g.Screen);
            Assert.Equal("mainMenu", g.getDialogName(g.Dialogs[0]));
        });
    }
}
