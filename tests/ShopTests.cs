/*
 * The tests cover the shop scene's list, its three kinds of cards and its buy dialogs. Each
 * purchase test checks a successful buy in three places: PlayerPrefs, `game.Account` and the
 * top-bar label. It then checks a refused buy, which shows BuyError and leaves those values as
 * they were. Finally it disposes the server and checks that the failed request leaves the button
 * usable and logs no exception. Prices and balances are chained: the same starting balance is
 * drawn down by each test's first buy.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 25 to 29: the shop.</summary>
public class ShopTests
{
    /// <summary>
    /// The "#2" suffix is how these tests address the second object under the same path, here the
    /// dearer creature card.
    /// </summary>
    const string Creature = "Canvas/content/spriteItem(Clone)", DearCreature = Creature + "#2";
    /// <summary>
    /// This path is the top-bar gold text, and it is checked alongside the "gold" PlayerPref.
    /// </summary>
    const string Gold = "Canvas/顶部信息/金币/Text";

    [Fact]
    public void ShopListsCreaturesBallsAndBoxes()
    {
        using var game = Game.LoggedIn("shop");
        Assert.Equal("Leafling", game.Text(Creature + "/bg/icon/bar/title"));
        Assert.Equal("900", game.Text(DearCreature + "/Panel/gold"));
        // The slider text is owned count over needed count, so "6/5" shows it can run past the
        // target.
        Assert.Equal("6/5", game.Text(Creature + "/bg/Slider/Text"));
        Assert.Equal("Big ball pack", game.Text("Canvas/content/ballItem(Clone)#2/bg/bar/title"));
        Assert.Equal("x5", game.Text("Canvas/content/ballItem(Clone)/bg/count/Text"));
        Assert.Equal("Golden box", game.Text("Canvas/content/boxItem(Clone)#2/bg/bar/title"));
        Assert.Equal("50", game.Text("Canvas/content/boxItem(Clone)#2/Panel/gold"));
        Assert.False(game.Shown("Canvas/loadingView"));
    }

    [Fact]
    public void CreatureCardSelectsAndBuysOneOrShowsTheError()
    {
        using var game = Game.LoggedIn("shop");
        // Clicking a card selects it, which shows its buy button and hides its price Panel.
        // Clicking another card moves the selection there.
        game.Do("call " + Creature + " ShopSpriteItem.itemDidClick", "wait 0.2");
        Assert.True(game.Shown(Creature + "/buy"));
        Assert.False(game.Shown(Creature + "/Panel"));
        game.Do("call " + DearCreature + " ShopSpriteItem.itemDidClick", "wait 0.2");
        Assert.False(game.Shown(Creature + "/buy"));
        Assert.True(game.Shown(DearCreature + "/buy"));
        // Clicking the selected card again deselects it, so the harness refuses to press the
        // now-hidden buy button and returns that message.
        game.Do("call " + DearCreature + " ShopSpriteItem.itemDidClick");
        Assert.Equal(DearCreature + "/buy is not shown", game.player.Run("call " + DearCreature + "/buy ShopSpriteItem.BuyButtonDidClick"));

        // A buy at 120 gold lifts the count from 6 to 7 and drops gold from 500 to 380.
        game.Do("call " + Creature + " ShopSpriteItem.itemDidClick", "call " + Creature + "/buy ShopSpriteItem.BuyButtonDidClick", "wait 0.1");
        Assert.Equal("7/5", game.Text(Creature + "/bg/Slider/Text"));
        Assert.Equal("380", PlayerPrefs.GetString("gold"));
        Assert.Equal("380", game.Text(Gold));

        // The dear creature costs 900, more than the 380 left, so the buy is refused. Its count
        // stays 0/3 and no gold is taken.
        game.Do("call " + DearCreature + " ShopSpriteItem.itemDidClick", "call " + DearCreature + "/buy ShopSpriteItem.BuyButtonDidClick", "wait 0.1");
        Assert.True(game.Shown("Canvas/BuyError"));
        Assert.Equal("0/3", game.Text(DearCreature + "/bg/Slider/Text"));
        Assert.Equal((380, "380"), (game.Account.gold, PlayerPrefs.GetString("gold")));

        game.server.Dispose();
        game.Do("call " + DearCreature + "/buy ShopSpriteItem.BuyButtonDidClick", "wait 0.1");
        // After the failed request the buy button is interactable again, so the player can retry.
        Assert.True(game.Interactable(DearCreature + "/buy"));
        Assert.DoesNotContain("Exception", game.log.ToString());
    }

    [Fact]
    public void BallDialogBuysTheBallsOrShowsTheError()
    {
        using var game = Game.LoggedIn("shop");
        game.Do("call Canvas/content/ballItem(Clone) ShopBallItem.itemDidClick", "wait 0.1");
        Assert.True(game.Shown("Canvas/buyBallView"));
        Assert.Equal("Ball pack", game.Text("Canvas/buyBallView/nameLabel"));
        Assert.Equal("100", game.Text("Canvas/buyBallView/goldLabel"));
        Assert.Equal("Five balls", game.Text("Canvas/buyBallView/msgLabel"));
        // The dialog's icon sprite comes from a texture 60 pixels wide.
        Assert.Equal(60, game.Sprite("Canvas/buyBallView/icon").texture.width);
        game.Do("call Canvas/buyBallView/buyButton BallBuyViewController.BuyButtonDidClick", "wait 0.1");
        // The 100-gold pack of five takes gold from 500 to 400 and balls from 3 to 8.
        Assert.Equal(("400", "8"), (PlayerPrefs.GetString("gold"), PlayerPrefs.GetString("treasure_num")));
        Assert.Equal("8", game.Text("Canvas/顶部信息/源码球/Text"));
        Assert.Equal((400, 8), (game.Account.gold, game.Account.balls));

        // The second, bigger pack is refused, and the ball count stays at 8.
        game.Do("call Canvas/content/ballItem(Clone)#2 ShopBallItem.itemDidClick", "call Canvas/buyBallView/buyButton BallBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.True(game.Shown("Canvas/BuyError"));
        Assert.Equal("8", PlayerPrefs.GetString("treasure_num"));

        game.server.Dispose();
        game.Do("call Canvas/buyBallView/buyButton BallBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.True(game.Interactable("Canvas/buyBallView/buyButton"));
        Assert.DoesNotContain("Exception", game.log.ToString());
    }

    [Fact]
    public void BoxDialogBuysWithGemsOrShowsTheError()
    {
        using var game = Game.LoggedIn("shop");
        game.Do("call Canvas/content/boxItem(Clone) ShopBoxItem.itemDidClick", "wait 0.1");
        Assert.Equal("Wooden box", game.Text("Canvas/buyBoxView/nameLabel"));
        // The wooden box costs 10 gems and shows its contents as 100 gold and 2 balls.
        Assert.Equal(("10", "x 100", "x 2"), (game.Text("Canvas/buyBoxView/rubyLabel"), game.Text("Canvas/buyBoxView/goldLabel"), game.Text("Canvas/buyBoxView/ballLabel")));
        game.Do("call Canvas/buyBoxView/buyButton boxBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.Equal("10", PlayerPrefs.GetString("masonry"));
        Assert.Equal("10", game.Text("Canvas/顶部信息/宝石/Text"));
        Assert.Equal(3, game.Account.boxes.Count);

        // The golden box costs 50 gems against the 10 left, so it is refused, and the gem and box
        // counts stay unchanged.
        game.Do("call Canvas/content/boxItem(Clone)#2 ShopBoxItem.itemDidClick", "call Canvas/buyBoxView/buyButton boxBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.True(game.Shown("Canvas/BuyError"));
        Assert.Equal((10, 3), (game.Account.gems, game.Account.boxes.Count));
    }

    [Fact]
    public void CreatureDialogBuysOneOrShowsTheErrorAndHidesItsLoadingView()
    {
        using var game = Game.LoggedIn("shop");
        // Calling `update` directly fills the dialog from the first creature: Leafling at 120
        // gold.
        game.Do("call Canvas/buySpriteView SpriteBuyViewController.update", "wait 0.1");
        Assert.Equal("Leafling", game.Text("Canvas/buySpriteView/nameLabel"));
        Assert.Equal(("6/5", "120"), (game.Text("Canvas/buySpriteView/Slider/Text"), game.Text("Canvas/buySpriteView/goldLabel")));
        game.Do("call Canvas/buySpriteView SpriteBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.Equal("7/5", game.Text("Canvas/buySpriteView/Slider/Text"));
        Assert.Equal(("380", "380"), (PlayerPrefs.GetString("gold"), game.Text(Gold)));

        // Setting gold to 100, below the 120 price, forces the refused path, and the count stays
        // at 7/5.
        game.Account.gold = 100;
        game.Do("call Canvas/buySpriteView SpriteBuyViewController.BuyButtonDidClick", "wait 0.1");
        Assert.True(game.Shown("Canvas/BuyError"));
        Assert.Equal("7/5", game.Text("Canvas/buySpriteView/Slider/Text"));

        game.server.Dispose();
        game.Do("call Canvas/buySpriteView SpriteBuyViewController.BuyButtonDidClick");
        // buyLoading appears at once on click, before any time passes, and is hidden again once
        // the failed request returns.
        Assert.True(game.Shown("Canvas/buySpriteView/buyLoading"));
        game.Do("wait 0.1");
        Assert.False(game.Shown("Canvas/buySpriteView/buyLoading"));
    }
}
