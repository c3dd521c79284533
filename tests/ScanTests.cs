using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 30 to 35: scan, aim and catch, the screenshot and the AR target.</summary>
public class ScanTests
{
    /// <summary>The `gyro` command that turns the camera to that pitch and yaw (GyroController's mapping, inverted).</summary>
    static string Gyro(float pitch, float yaw)
    {
        Quaternion camera = Quaternion.Euler(pitch, yaw, 0);
        // The camera rotation is taken with its z and w parts negated, then turned 90 degrees
        // about x; its Euler angles become the command's three numbers.
        Vector3 a = (Quaternion.Euler(90, 0, 0) * new Quaternion(camera.x, camera.y, -camera.z, -camera.w)).eulerAngles;
        // Invariant culture keeps the decimal point a dot whatever the machine's locale, so the
        // command parses the same everywhere.
        return string.Format(CultureInfo.InvariantCulture, "gyro {0} {1} {2}", a.x, a.y, a.z);
    }

    [Fact]
    public void ScanShowsTheBallCountAndPutsTheCreatureOnThePlane()
    {
        using var game = Game.LoggedIn("scan");
        Assert.Equal("x3", game.Text("Canvas/spriteNumberLabel"));
        Assert.Equal(82, game["ModelContent/catchModel/plane"].GetComponent<Renderer>().material.mainTexture.width);
    }

    [Fact]
    public void AimingShowsHintsThenCountsDownAndThrows()
    {
        using var game = Game.LoggedIn("scan");
        Vector3 model = game["ModelContent"].transform.rotation.eulerAngles;
        // Pitching 30 degrees above the model shows only the up hint after 2 s.
        game.Do(Gyro(model.x + 30, model.y), "wait 2");
        Assert.True(game.Shown("Canvas/up"));
        Assert.False(game.Shown("Canvas/down") || game.Shown("Canvas/瞄准提示"));
        // Turned 60 degrees one way or the other, not across 0.
        bool turnLeft = model.y < 180;
        game.Do(Gyro(model.x, model.y + (turnLeft ? 60 : -60)), "wait 2");
        Assert.Equal(turnLeft, game.Shown("Canvas/left"));
        Assert.Equal(!turnLeft, game.Shown("Canvas/right"));

        // Aims within a degree of the model. Yaw 2 goes to 2.5 rather than 1, so it stays on the
        // same side of 0 as the model.
        game.Do(Gyro(model.x, model.y >= 3 ? model.y - 1 : model.y + 0.5f));
        string shown = "";
        // Up to 300 steps of 0.03 s, about 9 s. Each new countdown digit is appended once, because
        // a digit already at the end of the string is skipped while it stays on screen.
        for (int frame = 0; frame < 300 && game.Scene == "scan"; frame++)
        {
            game.Do("wait 0.03");
            if (game.Scene == "scan" && game.Shown("Canvas/countDown") && !shown.EndsWith(game.Text("Canvas/countDown")))
            {
                Assert.True(game.Shown("Canvas/瞄准提示"));
                shown += game.Text("Canvas/countDown");
            }
        }
        Assert.Contains("321", shown);
        Assert.Equal("scan_success", game.Scene);

        // With no balls the throw only shows the alert; after a long aim, looking away and back counts down again.
        game.Account.balls = 0;
        game.Do("gyro 0 0 0", "scene scan", "wait 0.1");
        // The reloaded scene is a new instance, so the model's rotation is read again.
        model = game["ModelContent"].transform.rotation.eulerAngles;
        string aim = Gyro(model.x, model.y >= 3 ? model.y - 1 : model.y + 0.5f);
        game.Do(aim, "wait 10");
        Assert.True(game.Shown("Canvas/ballCountEmptyAlert"));
        // Looking 30 degrees away and then back restarts the aim, and a countdown shows within a
        // second.
        game.Do(Gyro(model.x + 30, model.y), "wait 2", aim, "wait 1");
        Assert.True(game.Shown("Canvas/countDown"));
    }

    [Fact]
    public void WithoutAGyroscopeTheErrorAlertShows()
    {
        using var game = Game.LoggedIn("main");
        // Turning off gyroscope support before the scan scene loads makes it show the error alert.
        SystemInfo.supportsGyroscope = false;
        game.Do("scene scan", "wait 0.1");
        Assert.True(game.Shown("Canvas/errorAlert"));
        game.Do("call Camera GyroController.close");
        Assert.False(game.Shown("Canvas/errorAlert"));
    }

    [Fact]
    public void CatchSucceedsFailsOrFindsNoBalls()
    {
        using var game = Game.LoggedIn("scan");
        // A touch throws at once: the scene is still scan at 0.5 s and has moved to scan_success
        // by 1.1 s, with sprite 3 added to the account's cards.
        game.Do("call Canvas picker.touchFunc", "wait 0.5");
        Assert.Equal("scan", game.Scene);
        game.Do("wait 0.6");
        Assert.Equal("scan_success", game.Scene);
        Assert.Equal(124, game.Sprite("Canvas/iconView").texture.width);
        Assert.Contains(game.Account.cards, card => card.sprite == 3);
        game.Do("wait 0.5");
        // 10000 degrees over 500 s, eased out: about 20 degrees after half a second.
        Assert.InRange(game["Canvas/bgLigth"].transform.localRotation.eulerAngles.z, 10f, 30f);

        // The second catch fails and adds no card. The account started with 3 balls and two were
        // thrown, leaving 1.
        game.Do("scene scan", "wait 0.1", "call Canvas picker.touchFunc", "wait 1.1");
        Assert.Equal("scan_failure", game.Scene);
        Assert.DoesNotContain(game.Account.cards, card => card.sprite == 4);
        Assert.Equal(1, game.Account.balls);

        // With no balls the touch only shows the empty alert and the scene stays on scan.
        game.Account.balls = 0;
        game.Do("scene scan", "wait 0.1", "call Canvas picker.touchFunc", "wait 1.1");
        Assert.True(game.Shown("Canvas/ballCountEmptyAlert"));
        Assert.Equal("scan", game.Scene);
    }

    [Fact]
    public void AfterTheCatchTheAlertsLeadOn()
    {
        using var game = Game.LoggedIn("scan_success");
        // go only hides the success alert; showSprite leads to the library.
        game.Do("call Canvas/alert getSuccessAlert.go");
        Assert.False(game.Shown("Canvas/alert"));
        game.Do("scene scan_success", "wait 0.1", "call Canvas/alert getSuccessAlert.showSprite", "wait 0.1");
        Assert.Equal("Library", game.Scene);
        game.Do("scene scan_failure", "wait 0.1", "call Canvas/alert getFailureAlert.go");
        Assert.False(game.Shown("Canvas/alert"));
        game.Do("scene scan_failure", "wait 0.1", "call Canvas/alert getFailureAlert.back", "wait 0.1");
        Assert.Equal("main", game.Scene);
        game.Do("scene scan", "wait 0.1", "call Canvas picker.bagDidClick");
        Assert.True(game.Shown("Canvas/bagAlert"));
        game.Do("call Canvas picker.back", "wait 0.1");
        Assert.Equal("main", game.Scene);
    }

    [Fact]
    public void ScreenshotIsSavedThenItsAlertShows()
    {
        using var game = Game.LoggedIn("scan");
        // The scene's first instance is gone; the save reaches the new one.
        game.Do("scene scan", "wait 0.1", "call Canvas/photoButton Takephoto.screenshot", "wait 0.05");
        // The file is written by 0.05 s, but its alert shows only at the next check 0.1 s later.
        Assert.True(File.Exists(Path.Combine(game.Folder, "MyApp", "MyScreenshot.png")));
        Assert.False(game.Shown("Canvas/photoAlert"));
        game.Do("wait 0.1");
        Assert.True(game.Shown("Canvas/photoAlert"));
        game.Do("call Canvas/photoButton Takephoto.closeAlert");
        Assert.False(game.Shown("Canvas/photoAlert"));
    }

    [Fact]
    public void FoundTargetShowsItsContentAndLostHidesIt()
    {
        using var game = Game.LoggedIn("scan");
        GameObject mesh = game["ImageTarget/mesh"];
        // Statuses alternate between hidden and shown, so every step changes the mesh's renderer,
        // collider and wireframe. Only DETECTED and TRACKED enable them; EXTENDED_TRACKED hides
        // them like NOT_FOUND.
        foreach (var (status, shown) in new[] { ("NOT_FOUND", false), ("DETECTED", true), ("EXTENDED_TRACKED", false), ("TRACKED", true) })
        {
            game.Do("track ImageTarget " + status);
            Assert.Equal(shown, mesh.GetComponent<Renderer>().enabled);
            Assert.Equal(shown, mesh.GetComponent<Collider>().enabled);
            Assert.Equal(shown, mesh.GetComponent<Vuforia.WireframeBehaviour>().enabled);
        }
    }
}
