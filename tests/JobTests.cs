/*
 * Drives the example's scenes with Example.Start and Example.Command, then checks the returned
 * state line or objects looked up by name. Each Run sets the microphone samples and reloads the
 * Menu, which destroys every object, so tests share no objects. Static values such as
 * Time.timeScale, Application.quitRequested and Microphone.devices do carry over, and the two
 * tests that change the last two put them back. Every wait counts 0.02 s game frames, not wall
 * time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of shared/jobs.md, then the rules they rest on, all through the example's scenes.
/// The engine's state is static: one class, so the tests run one at a time.
/// </summary>
public class JobTests
{
    static readonly float[] loud = Tone(0.5f);
    static readonly float[] middle = Tone(0.025f);

    /// <summary>
    /// One second of a 440 Hz sine at 48000 samples per second. Its RMS is amplitude/√2, so 0.3
    /// gives 0.212.
    /// </summary>
    static float[] Tone(float amplitude) =>
        Enumerable.Range(0, 48000).Select(i => amplitude * (float)Math.Sin(2 * Math.PI * 440 * i / 48000)).ToArray();

    /// <summary>
    /// Null samples mean the microphone records silence. The state returned is that of the last
    /// command.
    /// </summary>
    static string Run(float[] microphone, params string[] commands)
    {
        Microphone.samples = microphone;
        string state = Example.Start();
        foreach (string command in commands)
            state = Example.Command(command);
        return state;
    }

    /// <summary>
    /// Find sees only active objects, so this is false both for hidden and for absent objects.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    static Vector3 Position(string name) => GameObject.Find(name).transform.position;

    [Fact]
    public void MenuStartsTheLevels()
    {
        Assert.StartsWith("scene=Level 1 ", Run(null, "click b_start"));
        Assert.StartsWith("scene=Level 2 ", Run(null, "click b_lvl2"));
        Run(null);
        // A level number outside the buttons' range leaves the menu in place.
        GameObject.Find("Menu").GetComponent<Menu>().onLevelButtonPressed(4);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenuShowsHowToAndCredits()
    {
        Run(null, "click b_howto", "click b_credits");
        Assert.True(Active("panelHow") && Active("panelCredits"));
    }

    [Fact]
    public void MenuQuits()
    {
        Run(null, "click b_quit");
        Assert.True(Application.quitRequested);
        // Reset so the flag does not leak into later tests.
        Application.quitRequested = false;
    }

    [Fact]
    public void BackHidesOnlyTheLevelButtons()
    {
        Run(null, "click b_howto", "click back");
        Assert.False(Active("b_lvl1") || Active("b_lvl2") || Active("b_lvl3"));
        Assert.True(Active("b_start") && Active("panelHow"));
    }

    [Fact]
    public void CountdownHoldsTimeThenHides()
    {
        // Six seconds in, the countdown shows its second-to-last sprite. The checks every three
        // seconds show time held at zero until the start sprite has passed.
        Run(null, "click b_start", "wait 6");
        StartLevel countdown = GameObject.Find("startLevel").GetComponent<StartLevel>();
        SpriteRenderer image = countdown.GetComponent<SpriteRenderer>();
        Assert.Same(countdown.two, image.sprite);
        Example.Command("wait 3");
        Assert.Same(countdown.one, image.sprite);
        Example.Command("wait 3");
        Assert.Same(countdown.start, image.sprite);
        Assert.Equal(0f, Time.timeScale);
        Example.Command("wait 3");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("startLevel"));
    }

    [Fact]
    public void ToneShowsItsLevelAndPitch()
    {
        Run(Tone(0.3f), "click b_start");
        PitchTracker tracker = GameObject.Find("pitchtracker").GetComponent<PitchTracker>();
        Assert.Equal(0.212f, tracker.rmsValue, 0.005f);
        // 0.212 RMS reads as about 6.5 dB.
        Assert.Equal(6.5f, tracker.dbValue, 0.2f);
        Assert.Equal(440f, tracker.pitchValue.Value, 23.4f);
        Assert.Matches(@"^RMS: 0\.21 \(6\.\d dB\)\nPitch: 4[2-6]\d Hz$", tracker.display.text);
    }

    [Fact]
    public void SilenceReadsTheFloorAndNoPitch()
    {
        Run(null, "click b_start");
        PitchTracker tracker = GameObject.Find("pitchtracker").GetComponent<PitchTracker>();
        Assert.Equal(-160f, tracker.dbValue);
        Assert.Equal(0f, tracker.pitchValue.Value);

        // Without a microphone the level starts all the same, in silence.
        Microphone.devices = new string[0];
        // Run in a task with a timeout, so a hang in starting without a microphone fails the test
        // instead of blocking it. The devices are restored before asserting, so a failure cannot
        // leak an empty list.
        bool started = Task.Run(() => Run(null, "click b_start")).Wait(TimeSpan.FromSeconds(10));
        Microphone.devices = new[] { "WAV" };
        Assert.True(started);
        Assert.Equal(-160f, GameObject.Find("pitchtracker").GetComponent<PitchTracker>().dbValue);
    }

    [Fact]
    public void MiddleVoiceLiftsThePlayerIntoTheTriggerWhichPushesItBack()
    {
        Run(middle, "click b_start", "wait 16");
        // 0.025 is twelve times quieter than 0.3, so 6.5 − 20·log10 12 ≈ −15.1 dB. Adding 20 gives
        // 4.9, which puts the player near −4 + 0.8·4.9 ≈ −0.1, inside the trigger's span of −1..1.
        float db = GameObject.Find("pitchtracker").GetComponent<PitchTracker>().dbValue + 20;
        Assert.Equal(db, PitchLine.instance.db, 0.2f);
        Assert.Equal(-4 + 0.8f * db, Position("player").y, 0.3f);
        Assert.Equal(Position("player").y - 6, Position("wave").y, 0.3f);
        // One unit between centres of two one-wide boxes means they touch edge to edge.
        Assert.Equal(Position("trigger").x - 1, Position("player").x, 0.15f);
        Assert.True(Position("player").x < -1);
    }

    [Fact]
    public void LoudVoiceIsCappedAtTen()
    {
        Run(loud, "click b_start", "wait 16.5");
        // Capping at ten puts the player at −4 + 0.8·10 = 4, and the wave six below, at −2.
        Assert.Equal(4f, Position("player").y, 0.1f);
        Assert.Equal(-2f, Position("wave").y, 0.1f);
    }

    [Fact]
    public void SilenceLetsPlayerAndWaveSink()
    {
        Run(null, "click b_start", "wait 15");
        // Both are lifted to 0 so the sinking over the next second can be measured from a known
        // height.
        GameObject.Find("player").transform.position = new Vector3(0f, 0f);
        GameObject.Find("wave").transform.position = new Vector3(0f, 0f);
        Example.Command("wait 1");
        Assert.InRange(Position("player").y, -1.2f, -0.9f);
        Assert.InRange(Position("wave").y, -3f, -2.5f);
    }

    [Fact]
    public void WorldScrollsLevelObjectsAsOne()
    {
        Run(null, "click b_start", "wait 15.5");
        float parent = Position("levelObjects").x;
        Assert.True(parent < 0);
        // The children keep the offsets they were built with, 4 and 12, so they scroll with their
        // parent while the player's x stays 0.
        Assert.Equal(parent, Position("trigger").x - 4, 3);
        Assert.Equal(parent, Position("ende").x - 12, 3);
        Assert.Equal(0f, Position("player").x);
    }

    [Fact]
    public void TentakelLosesTheRun()
    {
        // In silence the player stays at −4, the tentakel's height, so the tentakel reaches it and
        // loses the run.
        string state = Run(null, "click b_start", "wait 17");
        Assert.Contains("timeScale=0 ", state);
        Assert.Contains("text=Sorry, you dead! buhu.. :( ", state);
        Assert.True(Active("lose") && Active("ui"));
        Assert.False(Active("next"));
    }

    [Fact]
    public void EndeWinsTheRun()
    {
        // The loud tone holds the player above the tentakel until ende, which is too tall to pass.
        string state = Run(loud, "click b_start", "wait 18");
        Assert.Contains("timeScale=0 ", state);
        Assert.True(Active("next") && Active("img") && Active("ui"));
        Assert.False(Active("winscreen") || Active("lose"));
    }

    [Fact]
    public void LevelEndScreenGoesOnOrBackToMenu()
    {
        Assert.StartsWith("scene=Level 2 ", Run(loud, "click b_start", "wait 18", "click next"));
        Assert.StartsWith("scene=Menu ", Example.Command("click menu"));
    }

    [Fact]
    public void LevelThreeShowsTheWinscreenAndHasNoNext()
    {
        Run(loud, "click b_lvl3", "wait 18");
        Assert.True(Active("winscreen"));
        Assert.False(Active("ui"));
        // Level 3 has no next level, so clicking next leaves the scene unchanged.
        Assert.StartsWith("scene=Level 3 ", Example.Command("click next"));
    }

    [Fact]
    public void SpacePausesAndResumesEscapeLeaves()
    {
        // 15.2 seconds is past the countdown, so time runs at scale 1 before the first Space.
        Run(null, "click b_start", "wait 15.2");
        Assert.Contains("timeScale=0 ", Example.Command("key Space"));
        Assert.Contains("timeScale=1 ", Example.Command("key Space"));
        Assert.StartsWith("scene=Menu ", Example.Command("key Escape"));
    }

    [Fact]
    public void EscapeWinsOverSpace()
    {
        // With both keys in one frame, the menu is loaded and time scale is back at 1.
        Assert.StartsWith("scene=Menu timeScale=1 ", Run(null, "click b_start", "wait 15.2", "key Space Escape"));
    }

    [Fact]
    public void WaveMeshDoublesItsFirstTwoVertices()
    {
        Run(null, "click b_start");
        Vector3[] v = GameObject.Find("wave").GetComponent<MeshFilter>().mesh.vertices;
        // The expected flat list is x, y for each of the four vertices: the first two come out as
        // (0,2) and (2,2), the last two stay (0,0) and (1,0).
        Assert.Equal(new[] { 0f, 2f, 2f, 2f, 0f, 0f, 1f, 0f }, v.SelectMany(p => new[] { p.x, p.y }));
    }
}
