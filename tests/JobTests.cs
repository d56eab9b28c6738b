// One test a job of shared/JOBS.md, each through the real scenes that example/ builds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class JobTests
{
    static List<string> Sounds() => SceneManager.GetActiveScene().GetRootGameObjects()
        .Where(g => g.name == "Sound" && g.GetComponent<AudioSource>().isPlaying).Select(g => g.GetComponent<AudioSource>().clip.name).ToList();

    [Fact]
    public void MainMenuStartsTheOpeningAfterTheClickSoundAndQuits()
    {
        Play.Start(0);
        Host.Frame();
        Program.Click("Menu", "buttonHover", null);
        Program.Click("Menu", "buttonClick", null);
        Assert.Equal(new[] { "buttonHover", "buttonClick" }, Sounds());
        Program.Click("Menu", "startGame", null);
        Host.Run(0.3f);
        Assert.Equal("Menu", Play.Scene);
        Host.Run(0.2f);
        Assert.Equal("Opening", Play.Scene);

        Play.Start(0);
        Program.Click("Menu", "quitGame", null);
        Assert.True(Host.quit);
    }

    [Fact]
    public void OptionsAreSavedAndReadBackAtTheNextStart()
    {
        Play.Start(0);
        Host.Frame();
        Dropdown resolution = Play.Find("Resolution").GetComponent<Dropdown>();
        Assert.Equal("1920 x 1080 (16:9)", resolution.options[resolution.value].text);
        Program.Click("Options", "setVolume", "0.5");
        Program.Click("Options", "setResolution", "2");
        Program.Click("Options", "setFullScreen", "False");
        Assert.Equal(0.5f, SoundManager.Instance.volume);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        Play.Start(0, keepPrefs: true);
        Host.Frame();
        resolution = Play.Find("Resolution").GetComponent<Dropdown>();
        Assert.Equal("1280 x 720 (16:9)", resolution.options[resolution.value].text);
        Assert.Equal(0.5f, Play.Find("Volume").GetComponent<Slider>().value);
        Assert.False(Play.Find("FullScreen").GetComponent<Toggle>().isOn);
        Assert.Equal(0.5f, SoundManager.Instance.volume);
    }

    [Fact]
    public void CursorIsDrawnCentredOnTheMouseAndAnOptionSwapsIt()
    {
        Play.Start(0);
        Host.SetMouse(new Vector3(100, 200, 0));
        Host.Frame();
        var drawn = GUI.drawn.Single();
        Assert.Equal(("cursor1", 68f, 848f), (drawn.texture.name, drawn.rect.x, drawn.rect.y));
        Assert.False(Cursor.visible);
        Program.Click("Cursor 2", "setCursor", null);
        Host.Frame();
        Assert.Equal("cursor2", GUI.drawn.Single().texture.name);
    }

    [Fact]
    public void OpeningTypesLettersClicksCompleteAndSkipThenTheGameLoads()
    {
        Play.Start(1);
        Host.Run(0.5f);
        Text text = Play.Find("Scrawl").GetComponent<Text>();
        string first = "A long time ago on a planet far, far away...";
        Assert.InRange(text.text.Length, 10, 20);
        Assert.StartsWith(text.text, first);
        Play.Press("Fire1");
        Assert.Equal(first, text.text);
        Host.Run(0.1f);
        Play.Press("Fire1");
        Assert.StartsWith(text.text, "There was placeholder text...");
        Assert.InRange(text.text.Length, 1, 2);
        for (int i = 0; i < 16; i++) { Play.Press("Fire1"); Host.Run(0.1f); }
        Host.Run(3);
        Assert.Equal("Opening", Play.Scene);
        Assert.InRange(text.color.a, 0.01f, 0.9f);
        Host.Run(3);
        Assert.Equal("Game", Play.Scene);
    }

    [Fact]
    public void FloorGrowsCorridorsAndRoomsUpToTheLimitSealedWithAnExit()
    {
        LevelInfo level = Play.Game();
        Assert.Equal(5, level.getMaxRooms());
        Assert.Equal(5, Play.Rooms.Count);
        Assert.True(Play.Rooms[0].GetComponent<RoomManager>().getIsEntry());
        var cells = Play.Cells();
        Assert.Contains(cells, c => c.Value == "stairs");
        // Sealed: every floor cell's neighbours hold a tile.
        foreach (var c in cells.Where(c => c.Value == "floor"))
            foreach (var n in new[] { (c.Key.x + 1, c.Key.y), (c.Key.x - 1, c.Key.y), (c.Key.x, c.Key.y + 1), (c.Key.x, c.Key.y - 1) })
                Assert.True(cells.ContainsKey(n), "open edge at " + n);
        // Rooms do not overlap.
        foreach (GameObject a in Play.Rooms)
            foreach (GameObject b in Play.Rooms.Where(b => b != a))
                Assert.True((a.transform.position - b.transform.position).magnitude > 17);
    }

    [Fact]
    public void PlayerWalksIsStoppedByWallsAndAimsTheGun()
    {
        Play.Game();
        Program.Press("D", true);
        Host.Run(1);
        Assert.InRange(Play.HeroPos.x, 4.5f, 5.5f);
        Animator animator = Play.Hero.GetComponent<Animator>();
        Assert.Equal((1f, 0f, 1f), (animator.GetFloat("moveX"), animator.GetFloat("moveY"), animator.GetFloat("speed")));
        Host.Run(2);
        Assert.InRange(Play.HeroPos.x, 9.5f, 9.7f);
        Program.Press("D", false);
        Program.Aim(Play.HeroPos.x, Play.HeroPos.y + 2);
        Host.Run(0.2f);
        Vector3 gun = Play.Hero.transform.Find("FireObject").position - Play.Hero.transform.position;
        Assert.Equal(0f, gun.x, 2);
        Assert.Equal(0.5f, gun.y, 2);
        Assert.Equal(1f, animator.GetFloat("faceDir"));
        Assert.True(Play.Find("Main Camera").transform.position.y > 0.5f);
    }

    [Fact]
    public void ShootingFiresPooledBulletsCountsAmmoAndReloads()
    {
        LevelInfo level = Play.Game();
        Program.Aim(5, 0);
        Play.Press("Fire1");
        GameObject bullet = GameObject.FindGameObjectsWithTag("Projectile").Single();
        Assert.Equal(12f, bullet.GetComponent<Rigidbody2D>().velocity.x, 1);
        Text ammo = Play.Find("Ammo").GetComponent<Text>();
        Assert.Equal("11/..", ammo.text);
        Play.Press("R");
        Assert.True(Play.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        Host.Run(1.1f);
        Assert.Equal("12/..", ammo.text);
        Assert.False(Play.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        for (int i = 0; i < 12; i++) { Play.Press("Fire1"); Host.Run(0.25f); }
        Assert.Equal("0/..", ammo.text);
        Play.Press("Fire1");
        Assert.Equal("0/..", ammo.text);
        Host.Run(1);
        Assert.Equal("12/..", ammo.text);
    }

    [Fact]
    public void ForcePowersSlowBlinkEchoPushAndFlashWhenShort()
    {
        LevelInfo level = Play.Game();
        Play.Press("Space");
        Assert.Equal(70, level.getForceBar());
        Assert.Equal(120 / 4.5f, level.getEnemySpeed(), 2);
        Assert.Equal(1 / 4.5f, SoundManager.Instance.Pitch, 2);
        Host.Run(4);
        Assert.Equal(120, level.getEnemySpeed());
        Assert.Equal(1f, SoundManager.Instance.Pitch);

        Program.Aim(20, 0);
        Play.Press("F");
        Assert.Equal(0f, Play.Hero.GetComponent<SpriteRenderer>().color.a);
        Host.Run(1.1f);
        Assert.Equal(3f, Play.HeroPos.x, 3);
        Assert.Equal(60, level.getForceBar());
        Host.Run(0.5f);
        Play.Press("Alpha1");
        Host.Run(1.1f);
        Assert.Equal(Vector2.zero, Play.HeroPos);

        Host.Run(2.5f);
        Program.Aim(Play.HeroPos.x, Play.HeroPos.y);
        for (int i = 0; i < 3; i++) Play.Press("Alpha2");
        Assert.Equal(0, level.getForceBar());
        Play.Press("Alpha2");
        Assert.Equal(0, level.getForceBar());
        Assert.Equal(124 / 255f, Play.Find("Bar").GetComponent<Image>().color.r, 3);
    }
}
