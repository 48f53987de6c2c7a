/*
 * Checks that a fresh start shows the main menu, and that its Garage button shows the first car
 * with the gold and diamond balances.
 */
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void aFreshStartShowsTheMainMenuAndItsGarageButtonTheFirstCar()
    {
        start();
        Assert.True(shown("Garage/Dialogs/MainMenu"));

        run("tap Garage/Dialogs/MainMenu/Btn-Garage");

        Assert.False(shown("Garage/Dialogs/MainMenu"));
        Assert.Equal("Falcon GT", text("Garage/UI/CarTitle/Name"));
        Assert.Equal("1/" + XGameConfigs.instance.cars.Count, text("Garage/UI/CarTitle/Index"));
        Assert.Equal(LocalDB.gold.ToString(), text("Garage/TOP/BG/Gold"));
        Assert.Equal(LocalDB.diamond.ToString(), text("Garage/TOP/BG/Diamond"));
        // The log records the index label as 1/17, which agrees with the 17 cars in the config.
        Assert.Contains("Garage/UI/CarTitle/Index = 1/17", printed());
    }
}
