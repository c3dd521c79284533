using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 9: login, the main screen, the top info and the session.</summary>
public class LoginTests
{
    const string TypeAccount = "type Canvas/username 13800000000";

    [Fact]
    public void PhoneLoginStoresTheAccountAndOpensMain()
    {
        using var game = new Game();
        // One frame: the reply is read and main is loaded, before main's own requests.
        game.Do(TypeAccount, "type Canvas/password secret", "call Canvas/loginBtn LoginScript.loginButtonDidClick", "wait 0.03");
        Assert.Equal("main", game.Scene);
        // The session cookie and the profile fields from the login reply are all kept in
        // PlayerPrefs.
        Assert.StartsWith("sid=", PlayerPrefs.GetString("cookie"));
        Assert.Equal("Tester", PlayerPrefs.GetString("nickname"));
        Assert.EndsWith("avatar-96x96.png", PlayerPrefs.GetString("avatar"));
        Assert.Equal(new[] { "500", "3", "20" }, new[] { PlayerPrefs.GetString("gold"), PlayerPrefs.GetString("treasure_num"), PlayerPrefs.GetString("masonry") });
    }

    [Fact]
    public void PhoneLoginFailsOnWrongPasswordEmptyFieldAndServerDown()
    {
        using var game = new Game();
        game.Do(TypeAccount, "type Canvas/password wrong", "call Canvas/loginBtn LoginScript.loginButtonDidClick", "wait 0.2");
        Assert.True(game.Shown("Canvas/loginFailure"));
        // A wrong password shows the failure alert and stores no cookie.
        Assert.Equal("", PlayerPrefs.GetString("cookie"));

        // Typing with no text empties the field. The login tap then never gets as far as the
        // loading view.
        game.Do("type Canvas/password", "call Canvas/loginBtn LoginScript.loginButtonDidClick");
        Assert.False(game.Shown("Canvas/loadingView"));

        game.server.Dispose();
        game.Do("type Canvas/password secret", "call Canvas/loginBtn LoginScript.loginButtonDidClick", "wait 0.2");
        Assert.True(game.Shown("Canvas/loginError"));
        Assert.Equal("login", game.Scene);
    }

    [Fact]
    public void WechatButtonShowsWithAnAccountAndLogsIn()
    {
        using var game = new Game();
        Assert.Equal("Canvas/wechatBtn is not shown", game.player.Run("call Canvas/wechatBtn LoginScript.wechatGetInfo"));
        // With a WeChat account set, the button appears once the login scene is loaded again.
        game.Do("account wechat wx-union-1", "scene login", "wait 0.1");
        Assert.True(game.Shown("Canvas/wechatBtn"));
        game.Do("call Canvas/wechatBtn LoginScript.wechatGetInfo", "wait 0.2");
        Assert.Equal("main", game.Scene);
        Assert.Equal("Tester", PlayerPrefs.GetString("nickname"));
        Assert.StartsWith("sid=", PlayerPrefs.GetString("cookie"));
    }

    [Fact]
    public void QqLoginAuthorisesThenLogsIn()
    {
        using var game = new Game();
        game.Do("account qq qq-open-1", "call Canvas/qqBtn LoginScript.qqGetInfo", "wait 0.2");
        Assert.Equal("main", game.Scene);
        Assert.Equal("Tester", PlayerPrefs.GetString("nickname"));
    }

    [Fact]
    public void ThirdPartyLoginFailsOnCancelAndUnknownIds()
    {
        using var game = new Game();
        // With no QQ account set the tap behaves as a cancelled authorisation and shows the
        // third-party error.
        game.Do("call Canvas/qqBtn LoginScript.qqGetInfo", "wait 0.1");
        Assert.True(game.Shown("Canvas/loginThirdError"));
        game.Do("account qq nobody", "account wechat nobody", "scene login", "wait 0.1", "call Canvas/qqBtn LoginScript.qqGetInfo", "call Canvas/wechatBtn LoginScript.wechatGetInfo", "wait 0.2");
        Assert.True(game.Shown("Canvas/loginFailureQQ"));
        Assert.True(game.Shown("Canvas/loginFailureWechat"));
        Assert.Equal("login", game.Scene);
    }

    [Fact]
    public void GuestLoginShowsMainWithItsButtonsLocked()
    {
        using var game = new Game();
        game.Do("call Canvas/freeBtn LoginScript.freeLogin", "wait 0.5");
        Assert.Equal("main", game.Scene);
        foreach (string button in new[] { "scanButton", "libraryButton", "boxButton", "shopButton" })
        {
            Assert.False(game.Interactable("Canvas/" + button));
        }
        Assert.True(game.Shown("Canvas/freeText"));
        // A guest gets the literal cookie "free" rather than a session id.
        Assert.Equal("free", PlayerPrefs.GetString("cookie"));
        Assert.Equal("Canvas/scanButton is not interactable", game.player.Run("call Canvas/scanButton LoadNewScene.OnStartGame scan"));
    }

    [Fact]
    public void StoredCookieGoesStraightToMain()
    {
        // LoggedIn already stored a cookie, so loading login sends the player straight to main.
        using var game = Game.LoggedIn("login");
        Assert.Equal("main", game.Scene);
        Assert.Equal("Tester", game.Text("Canvas/nameLabel"));
    }

    [Fact]
    public void OutOfDateVersionShowsTheUpdateAlertOnLoginAndMain()
    {
        using var game = Game.LoggedIn("main");
        Assert.False(game.Shown("Canvas/checkAlertView"));
        game.server.data.minimum_version = "1.4";
        game.Do("scene main", "wait 0.1");
        Assert.True(game.Shown("Canvas/checkAlertView"));
        PlayerPrefs.DeleteAll();
        game.Do("scene login", "wait 0.1");
        Assert.True(game.Shown("Canvas/checkAlertView"));
    }

    [Fact]
    public void MainShowsTheAccountAndItsAlertsAndLogsOut()
    {
        using var game = Game.LoggedIn("main");
        Assert.True(game.Shown("Canvas/icon"));
        Assert.Equal(96, game.Sprite("Canvas/icon").texture.width);
        Assert.Equal("Tester", game.Text("Canvas/nameLabel"));
        Assert.True(game.Interactable("Canvas/shopButton"));
        Assert.False(game.Shown("Canvas/freeText"));
        game.Do("call Canvas MainScript.noOpen", "call Canvas MainScript.setting");
        Assert.True(game.Shown("Canvas/errorAlert"));
        Assert.True(game.Shown("Canvas/settingAlert"));
        // Logging out empties PlayerPrefs completely, unlike an expired session, which keeps the
        // nickname.
        game.Do("call Canvas MainScript.logout", "wait 0.1");
        Assert.Equal("login", game.Scene);
        Assert.Empty(PlayerPrefs.All);
    }

    [Fact]
    public void MainWithoutCookieGoesBackToLogin()
    {
        // A fresh Game has no stored cookie, so starting on main bounces to login.
        using var game = new Game("main");
        Assert.Equal("login", game.Scene);
    }

    [Fact]
    public void TopInfoShowsAndStoresTheCountsAndOpensItsAlerts()
    {
        using var game = Game.LoggedIn("main");
        game.Account.gold = 777;
        game.Account.balls = 9;
        game.Do("scene main", "wait 0.1");
        Assert.Equal("777", game.Text("Canvas/顶部信息/金币/Text"));
        Assert.Equal("9", game.Text("Canvas/顶部信息/源码球/Text"));
        Assert.Equal("20", game.Text("Canvas/顶部信息/宝石/Text"));
        Assert.Equal("777", PlayerPrefs.GetString("gold"));
        game.Do("call Canvas/顶部信息 UpdateTopInfo.getMoreGoldAlertView", "call Canvas/顶部信息 UpdateTopInfo.getMoreBallAlertView", "call Canvas/顶部信息 UpdateTopInfo.getMoreRubyAlertView");
        Assert.True(game.Shown("Canvas/goldAlertView") && game.Shown("Canvas/ballAlertView") && game.Shown("Canvas/rubyAlertView"));
    }

    [Fact]
    public void ExpiredSessionOnMainLogsOutKeepingTheNickname()
    {
        using var game = Game.LoggedIn("main");
        PlayerPrefs.SetString("cookie", "sid=expired");
        game.Do("scene main", "wait 0.2");
        Assert.Equal("login", game.Scene);
        // An expired session clears only the cookie; the nickname stays.
        Assert.Equal("", PlayerPrefs.GetString("cookie"));
        Assert.Equal("Tester", PlayerPrefs.GetString("nickname"));
    }

    [Fact]
    public void SessionRefreshStoresTheCookieTheServerSets()
    {
        using var game = Game.LoggedIn("main");
        string cookie = PlayerPrefs.GetString("cookie");
        // An extra cookie part is appended. After the refresh the stored value is the plain
        // session cookie again, so the stored cookie is replaced rather than kept as sent.
        PlayerPrefs.SetString("cookie", cookie + "; lang=zh");
        game["Canvas"].GetComponent<MainScript>().StartCoroutine(Global.getSession());
        game.Do("wait 0.1");
        Assert.Equal(cookie, PlayerPrefs.GetString("cookie"));
    }
}
