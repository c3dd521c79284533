/*
 * Covers the Library scene's card list, card selection, the flip-over detail view and the
 * UpdateSprite level-up scene. Each test starts from a fresh logged-in Game. Owned cards sit under
 * Canvas/content/owner and are found by card name. Unowned cards are noSpriteItem clones under
 * no_owner. Selection is read from which child objects are shown and from localScale, after
 * waiting out the 0.2 s animation. Taps that should be refused go through player.Run so their
 * message can be compared.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 19 to 22: the library of creature cards and the level-up.</summary>
public class LibraryTests
{
    /// <summary>
    /// Leafling holds 6 of the 5 copies needed, so it can level up; Emberpup holds 1 of 5, so it
    /// cannot.
    /// </summary>
    const string Leafling = "Canvas/content/owner/Leafling", Emberpup = "Canvas/content/owner/Emberpup";

    [Fact]
    public void LibraryListsOwnedAndUnownedCards()
    {
        using var game = Game.LoggedIn("Library");
        Assert.Equal("1级", game.Text(Leafling + "/bg/bar/title"));
        Assert.Equal("6/5", game.Text(Leafling + "/Slider/Text"));
        Assert.Equal("2级", game.Text(Emberpup + "/bg/bar/title"));
        Assert.Equal("1/5", game.Text(Emberpup + "/Slider/Text"));
        // The slider carries the raw copy count, matching the 1/5 label.
        Assert.Equal(1, game[Emberpup + "/Slider"].GetComponent<Slider>().value);
        Assert.Equal(81, game.Sprite(Emberpup + "/bg/icon").texture.width);
        Assert.Equal("Voltmoth", game.Text("Canvas/content/no_owner/noSpriteItem(Clone)#2/bg/bar/title"));
        Image grey = game["Canvas/content/no_owner/noSpriteItem(Clone)/bg/icon"].GetComponent<Image>();
        // An unowned card shows its own picture, tinted grey with red at half strength.
        Assert.Equal((82, 0.5f), (grey.sprite.texture.width, grey.color.r));
        Assert.Equal("已获得精灵: 2", game.Text("Canvas/bottomInfo"));
        // Two unowned cards take one row, which fits the panel's starting height.
        Assert.Equal(400, game["Canvas/content/no_owner"].GetComponent<RectTransform>().sizeDelta.y);
        Assert.False(game.Shown("Canvas/alertView"));
    }

    [Fact]
    public void LibraryWithExpiredSessionGoesToLogin()
    {
        // Logging in on main first means the expired cookie is met by Library's own request.
        using var game = Game.LoggedIn("main");
        PlayerPrefs.SetString("cookie", "sid=expired");
        game.Do("scene Library", "wait 0.1");
        Assert.Equal("login", game.Scene);
    }

    [Fact]
    public void SelectingACardEnlargesItAndDeselectsTheOthers()
    {
        using var game = Game.LoggedIn("Library");
        game.Do("call " + Leafling + " ItemDetail.itemDidClick", "wait 0.2");
        // The third argument rounds both values to 3 decimals before comparing, so an eased scale
        // near 1.2 still matches.
        Assert.Equal(1.2f, game[Leafling].transform.localScale.x, 3);
        Assert.True(game.Shown(Leafling + "/selectedBg") && game.Shown(Leafling + "/infoButton") && game.Shown(Leafling + "/updateButton"));
        Assert.False(game.Shown(Leafling + "/Slider"));

        // Selecting a second card must undo the first one's enlargement and buttons.
        game.Do("call " + Emberpup + " ItemDetail.itemDidClick", "wait 0.2");
        Assert.True(game.Shown(Emberpup + "/selectedBg") && game.Shown(Emberpup + "/infoButton"));
        // 1 of 5 copies: no level-up to tap.
        Assert.Equal(Emberpup + "/updateButton is not shown", game.player.Run("call " + Emberpup + "/updateButton ItemDetail.updateSprite"));
        Assert.False(game.Shown(Leafling + "/selectedBg") || game.Shown(Leafling + "/updateButton"));
        Assert.Equal(1f, game[Leafling].transform.localScale.x, 3);

        // Tapping the selected card again deselects it and brings its copy bar back.
        game.Do("call " + Emberpup + " ItemDetail.itemDidClick", "wait 0.2");
        Assert.False(game.Shown(Emberpup + "/selectedBg") || game.Shown(Emberpup + "/infoButton"));
        Assert.True(game.Shown(Emberpup + "/Slider"));

        game.server.Dispose();
        game.Do("call " + Leafling + " ItemDetail.itemDidClick", "call " + Leafling + "/updateButton ItemDetail.updateSprite", "wait 0.1");
        Assert.Equal("Library", game.Scene);
        Assert.DoesNotContain("Exception", game.log.ToString());
    }

    [Fact]
    public void DetailViewShowsTheFrontAndFlipsToTheBack()
    {
        using var game = Game.LoggedIn("Library");
        // Before the card is selected its info button is hidden, so the tap is refused.
        Assert.Equal(Leafling + "/infoButton is not shown", game.player.Run("call " + Leafling + "/infoButton ItemDetail.showInfo"));
        game.Do("call " + Leafling + " ItemDetail.itemDidClick", "call " + Leafling + "/infoButton ItemDetail.showInfo", "wait 0.1");
        Assert.True(game.Shown("Canvas/detailView"));
        Assert.Equal(120, game.Sprite("Canvas/detailView/bg/icon").texture.width);
        // Each flip takes under 1.1 s; the back shows a different picture and the second flip
        // returns to the front.
        game.Do("call Canvas LibraryList.rotateDetailView", "wait 1.1");
        Assert.Equal(121, game.Sprite("Canvas/detailView/bg/icon").texture.width);
        game.Do("call Canvas LibraryList.rotateDetailView", "wait 1.1");
        Assert.Equal(120, game.Sprite("Canvas/detailView/bg/icon").texture.width);
        game.Do("call Canvas LibraryList.closeDetailView");
        Assert.False(game.Shown("Canvas/detailView"));
    }

    [Fact]
    public void LevelUpDrainsTheBarRaisesTheLevelAndReturnsToTheLibrary()
    {
        using var game = Game.LoggedIn("Library");
        // Leafling's 6/5 bar drains to 0/5 as it reaches level 2. Back in the library it shows
        // 1/5, the one copy left over from 6 minus 5.
        game.Do("call " + Leafling + " ItemDetail.itemDidClick", "call " + Leafling + "/updateButton ItemDetail.updateSprite", "wait 0.1");
        Assert.Equal("UpdateSprite", game.Scene);
        Assert.Equal("Leafling", game.Text("Canvas/nameLabel"));
        Assert.Equal("1级", game.Text("Canvas/levelLabel"));
        Assert.Equal(80, game.Sprite("Canvas/sprite/icon").texture.width);
        // The background tap stays disabled while the level-up animation plays.
        Assert.Equal("Canvas/bgButton is not interactable", game.player.Run("call Canvas/bgButton UpdateSpriteController.bgClick"));
        game.Do("wait 2.2");
        Assert.Equal("0/5", game.Text("Canvas/Slider/Text"));
        Assert.Equal("2级", game.Text("Canvas/levelLabel"));
        game.Do("wait 2.6");
        // By 4.8 s the gem view has finished growing to full size, and the background tap then
        // leads back to the library.
        Assert.Equal(1f, game["Canvas/rubyView"].transform.localScale.x, 3);
        game.Do("call Canvas/bgButton UpdateSpriteController.bgClick", "wait 0.2");
        Assert.Equal("Library", game.Scene);
        Assert.Equal("2级", game.Text(Leafling + "/bg/bar/title"));
        Assert.Equal("1/5", game.Text(Leafling + "/Slider/Text"));
    }
}
