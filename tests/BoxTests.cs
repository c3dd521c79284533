using System;
using UnityEngine;
using Xunit;

/// <summary>Jobs 23 and 24: the treasure boxes.</summary>
public class BoxTests
{
    [Fact]
    public void BoxListShowsEachBoxOrTheAlertWhenThereIsNone()
    {
        using var game = Game.LoggedIn("box");
        Assert.Equal("Wooden box", game.Text("Canvas/content/boxItem(Clone)/Text"));
        Assert.Equal(91, game.Sprite("Canvas/content/boxItem(Clone)#2/box").texture.width);
        Assert.Equal("已获得源码蛋: 2", game.Text("Canvas/bottomInfo"));
        Assert.False(game.Shown("Canvas/alertView"));

        game.Account.boxes.Clear();
        game.Do("scene box", "wait 0.1");
        Assert.True(game.Shown("Canvas/alertView"));
        Assert.Null(game.player.Find("Canvas/content/boxItem(Clone)"));

        // Only the cookie is spoiled; reloading the list sends it and lands on login.
        PlayerPrefs.SetString("cookie", "sid=expired");
        game.Do("scene box", "wait 0.1");
        Assert.Equal("login", game.Scene);
    }

    [Fact]
    public void OpeningABoxPlaysItsMovieAndShowsTheRewardsOrLogsOutOnAnExpiredSession()
    {
        using var game = Game.LoggedIn("box");
        const string Button = "Canvas/content/boxItem(Clone)#2/Button";
        game.Do("call " + Button + " BoxDetail.boxDidClick");
        // A refused tap makes Run return a message instead of null, so it is called directly here;
        // Game.Do would fail the test on it.
        Assert.Equal(Button + " is not interactable", game.player.Run("call " + Button + " BoxDetail.boxDidClick"));
        game.Do("wait 0.1");
        Assert.Equal("openBox", game.Scene);
        Assert.Contains("PlayFullScreenMovie box2.mp4", game.log.ToString());
        Assert.Same(game["Canvas"].GetComponent<OpenBoxController>().bgs[1], game.Sprite("Canvas/bg"));
        Assert.Equal("x5", game.Text("Canvas/ballCard/ballLabel"));
        Assert.Equal("x300", game.Text("Canvas/moneyCard/moneyLabel"));
        Assert.Equal(83, game.Sprite("Canvas/spriteCard/spriteIcon").texture.width);
        Assert.Equal(40, game.Sprite("Canvas/ballCard/ballIcon").texture.width);
        Assert.False(game.Interactable("Canvas/backButton"));

        // After 1.6 more seconds the cards have reached their final places and the back button is
        // enabled again.
        game.Do("wait 1.6");
        Assert.Equal(new Vector3(0, 180), game["Canvas/spriteCard"].transform.localPosition);
        Assert.Equal(new Vector3(150, -180), game["Canvas/moneyCard"].transform.localPosition);
        Assert.True(game.Interactable("Canvas/backButton"));

        game.Do("call Canvas/backButton LoadNewScene.OnStartGame box", "wait 0.1");
        Assert.Equal("Wooden box", game.Text("Canvas/content/boxItem(Clone)/Text"));
        Assert.Null(game.player.Find("Canvas/content/boxItem(Clone)#2"));
        // Login gave 500 gold and 3 balls; the box's x300 and x5 rewards make 800 and 8.
        game.Do("scene main", "wait 0.1");
        Assert.Equal("800", game.Text("Canvas/顶部信息/金币/Text"));
        Assert.Equal("8", game.Text("Canvas/顶部信息/源码球/Text"));

        game.Do("scene box", "wait 0.1");
        // Port 9 on the loopback has no listener, so the open request fails; the scene stays on
        // box and the button becomes tappable again.
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
        game.Do("call Canvas/content/boxItem(Clone)/Button BoxDetail.boxDidClick", "wait 0.1");
        Assert.Equal("box", game.Scene);
        Assert.True(game.Interactable("Canvas/content/boxItem(Clone)/Button"));
        Environment.SetEnvironmentVariable("GAME_SERVER", game.server.url);
        PlayerPrefs.SetString("cookie", "sid=expired");
        game.Do("call Canvas/content/boxItem(Clone)/Button BoxDetail.boxDidClick", "wait 0.1");
        Assert.Equal("login", game.Scene);
    }
}
