/*
 * Checks the storage question at the title against real files in the save container. Yes loads
 * saved level progress, No writes no user data, and a save that cannot be read brings an error and
 * is deleted. TitleAsking clears the chosen device and disposes the open container, so each part
 * starts again from the question.
 */
using System.IO;
using M3Game;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Storage and saved progress: the question at the title, loading, refusing and a corrupt save.
/// </summary>
[Collection("game")]
public class StorageTests
{
    static readonly string container = GameFixture.SaveContainer;
    readonly GameFixture fixture;

    public StorageTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>Shows the title with no device chosen yet, so the question is asked again.</summary>
    static void TitleAsking(TestGame g)
    {
        g.Step(60);
        g.storageState = Game1.storageDeviceState.nothing;
        // The open container is disposed so the next answer starts with none.
        if (g.playerSave != null)
            g.playerSave.DisposeContainer();
        g.changeScreen("titlescreen", null);
        g.Step(2);
        Assert.Equal("Would you like to save your progress?", g.TopText);
    }

    [Fact]
    public void YesLoadsSavedProgress_NoSavesNothing_ACorruptSaveIsDeleted()
    {
        fixture.Run(g =>
        {
            Directory.CreateDirectory(container);
            // The save marks level 4 completed, and index 3 is locked first so the unlock can only
            // come from loading it.
            File.WriteAllText(Path.Combine(container, "levelData.xml"),
                "<ArrayOfLevelSaveInfo><levelSaveInfo><levelNumber>4</levelNumber><completed>true</completed></levelSaveInfo></ArrayOfLevelSaveInfo>");
            g.gameLevels[3].unlocked = false;
            TitleAsking(g);
            g.Press(Keys.A);
            g.StepUntil(() => g.TopDialog is MainDialog);
            Assert.True(g.gameLevels[3].unlocked);

            // Deleting userData.xml first means its absence after No and a trip through Options
            // shows nothing was saved.
            File.Delete(Path.Combine(container, "userData.xml"));
            TitleAsking(g);
            g.Press(Keys.Down, Keys.A);
            Assert.Equal("Your progress will not be saved", g.TopText);
            g.Press(Keys.A);
            g.StepUntil(() => g.TopDialog is MainDialog);
            // The keys walk the menu to Options, open it, reach its exit entry and leave, the step
            // that writes volumes when a device is chosen.
            g.Press(Keys.Up, Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
            Assert.IsType<MainDialog>(g.TopDialog);
            Assert.False(File.Exists(Path.Combine(container, "userData.xml")));

            // Unparsable content: Yes brings the corrupt-data error, and A deletes the file.
            File.WriteAllText(Path.Combine(container, "levelData.xml"), "garbage");
            TitleAsking(g);
            g.Press(Keys.A);
            g.Step(2);
            Assert.Equal("Error, data seems to be corrupt, it will have to be deleted", g.TopText);
            g.Press(Keys.A);
            Assert.False(File.Exists(Path.Combine(container, "levelData.xml")));
            g.StepUntil(() => g.TopDialog is MainDialog);
        });
    }
}
