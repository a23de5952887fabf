using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LoggingInShowsThePlayersMainMenu()
    {
        Game.Start("2001:Lena");
        Game.LogIn();
        string screen = Game.Screen();
        Assert.Contains("Lena", screen);
        Assert.Contains("Rookie", screen);
        Assert.Null(Game.Active("PFUILoading(Clone)"));
        Assert.True(UnityEngine.EventSystems.EventSystem.current.gameObject.activeSelf);
    }
}
