/*
 * Each test starts its own Game, disposed by `using`, and drives it with script commands: `call`
 * runs a component method on a path, `wait` advances time, `scene` loads a scene and `gui` presses
 * a named GUI control. The tests then check the current scene, label texts, sprites and component
 * state. Many of the waits are sized to fall before or after a delay the code under test is
 * expected to have.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10 to 18: navigation and the small screens.</summary>
public class ScreenTests
{
    [Fact]
    public void SceneButtonLoadsAfterItsClickSoundOrAtOnceWithout()
    {
        using var game = Game.LoggedIn("main");
        // After 0.1 s the click sound is still playing and the scene is still main, so the load
        // waits for the sound. After another 0.15 s, 0.25 s in all, the about scene is current.
        game.Do("call Canvas/aboutButton LoadNewScene.OnStartGame about", "wait 0.1");
        Assert.True(game["Canvas/aboutButton"].GetComponent<AudioSource>().isPlaying);
        Assert.Equal("main", game.Scene);
        game.Do("wait 0.15");
        Assert.Equal("about", game.Scene);

        PlayerPrefs.SetString("openBox_type", "1");
        // Here the scene has changed after only 0.03 s, well inside the first button's delay, so
        // this load happens almost at once.
        game.Do("scene openBox", "wait 2", "call Canvas/backButton LoadNewScene.OnStartGame box", "wait 0.03");
        Assert.Equal("box", game.Scene);
    }

    [Fact]
    public void AsyncSceneButtonPassesThroughTheLoadingSceneWithATip()
    {
        using var game = Game.LoggedIn("main");
        // At 0.3 s the intermediate LoadingScene is showing, and its title label holds text taken
        // from `Loading.msg`. The Library scene is reached by about 0.9 s.
        game.Do("call Canvas/libraryButton LoadNewScene.OnStartGameAsync Library", "wait 0.3");
        Assert.Equal("LoadingScene", game.Scene);
        Assert.Contains(game.Text("Canvas/titleLabel"), game["Canvas"].GetComponent<Loading>().msg);
        game.Do("wait 0.6");
        Assert.Equal("Library", game.Scene);
    }

    [Fact]
    public void BackButtonReturnsToMain()
    {
        using var game = Game.LoggedIn("box");
        game.Do("call Canvas/backButton BackToMain.back", "wait 0.03");
        Assert.Equal("main", game.Scene);
    }

    [Fact]
    public void AboutCyclesThroughItsImagesAndWraps()
    {
        using var game = new Game("about");
        Sprite[] images = game["Canvas"].GetComponent<AboutController>().imgs;
        // The first sprite shows at start. Three `next` calls give indices 1, 2 and then 0, so the
        // test expects exactly three sprites and a wrap after the last.
        Assert.Same(images[0], game.Sprite("Canvas/content"));
        foreach (int expected in new[] { 1, 2, 0 })
        {
            game.Do("call Canvas AboutController.next");
            Assert.Same(images[expected], game.Sprite("Canvas/content"));
        }
    }

    [Fact]
    public void AlertShowsItsTitleAndMessageAndCloses()
    {
        using var game = Game.LoggedIn("main");
        // The `noOpen` call opens errorAlert with its title and message filled in, and `close`
        // hides it again.
        game.Do("call Canvas MainScript.noOpen", "wait 0.05");
        Assert.Equal("errorAlert", game.Text("Canvas/errorAlert/titleLabel"));
        Assert.Equal("errorAlert message", game.Text("Canvas/errorAlert/msgLabel"));
        game.Do("call Canvas/errorAlert AlertViewController.close");
        Assert.False(game.Shown("Canvas/errorAlert"));
    }

    [Fact]
    public void BackgroundScrollsDiagonallyAndWraps()
    {
        using var game = Game.LoggedIn("main");
        float previous = 0;
        bool wrapped = false;
        for (int frame = 0; frame < 180; frame++)
        {
            game.Do("wait 0.03");
            Vector3 position = game["Background"].transform.position;
            // The expected offset is Time.time × 20, wrapped into [0, 100). At 2.0 s it is 40, so
            // the position is (-40, 40). At 5.5 s, 110 wraps to 10. Positions are compared to
            // three decimal places.
            float expected = Mathf.Repeat(Time.time * 20, 100);
            Assert.Equal(-expected, position.x, 3);
            Assert.Equal(expected, position.y, 3);
            // A wrap shows up as the offset dropping below the previous frame's value. 180 waits
            // of 0.03 s add 5.4 s, enough to pass one 100-unit cycle at 20 per second.
            wrapped |= expected < previous;
            previous = expected;
        }
        Assert.True(wrapped);
    }

    [Fact]
    public void ButtonSoundIsNotRestartedWhilePlaying()
    {
        using var game = new Game();
        AudioSource sound = game["Canvas/loginBtn"].GetComponent<AudioSource>();
        game.Do("call Canvas/loginBtn ButtonAudio.playAudio", "wait 0.2");
        Assert.True(sound.isPlaying);
        // If this second call restarted the clip, it would still be playing 0.15 s later.
        game.Do("call Canvas/loginBtn ButtonAudio.playAudio", "wait 0.15");
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void DepthSetsTheCanvasOrderOrTheRenderersOrder()
    {
        using var game = Game.LoggedIn("scan");
        Canvas canvas = game["Canvas"].GetComponent<Canvas>();
        Assert.True(canvas.overrideSorting);
        Assert.Equal(10, canvas.sortingOrder);
        // In the scan scene the Canvas overrides sorting with order 10, while the plane's renderer
        // is set to order 5.
        Assert.Equal(5, game["ModelContent/catchModel/plane"].GetComponent<Renderer>().sortingOrder);
    }

    [Fact]
    public void DebugPanelShowsTheReplyToGetAndToPostOrTheError()
    {
        using var game = new Game("debug");
        // `GUI.shown` collects the drawn GUI lines, and before any request the label reads
        // "Nothing".
        Assert.Contains("label Nothing", GUI.shown);
        game.Do("gui Get Data", "wait 0.1");
        // Exactly one label must begin with "{" and echo the method name with the upload token.
        Assert.Contains("GET upload token", GUI.shown.Single(line => line.StartsWith("label {")));
        game.Do("gui Post Data", "wait 0.1");
        Assert.Contains("POST upload token", GUI.shown.Single(line => line.StartsWith("label {")));

        // Disposing the server makes the next request fail, and the label must then hold text
        // other than an empty string or a reply.
        game.server.Dispose();
        game.Do("gui Get Data", "wait 0.1");
        string error = GUI.shown.Single(line => line.StartsWith("label "));
        Assert.False(error == "label " || error.Contains("upload token"), error);
    }
}
