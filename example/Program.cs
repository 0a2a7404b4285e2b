// The start: does the engine's part. Builds each scene's objects in code, feeds the microphone from
// a WAV file and turns typed commands into clicks, key presses and time.
using System;
using System.Globalization;
using System.Linq;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The first argument, if given, is a WAV file whose samples become the microphone's clip; with
// none, the microphone records silence.
if (args.Length > 0)
{
    Microphone.samples = Example.Read(args[0]);
}
Console.WriteLine(Example.Start());
string command;
// Stops once Application.Quit has been called or standard input ends, so piped input drives a
// whole session.
while (!Application.quitRequested && (command = Console.ReadLine()) != null)
{
    Console.WriteLine(Example.Command(command));
}

public static class Example
{
    /// <summary>
    /// Seconds per simulated frame. At time scale 1 the engine's fixed step equals this, so each
    /// frame runs one fixed step.
    /// </summary>
    const float frame = 0.02f;

    /// <summary>
    /// ToSampleProvider converts the PCM data to floats in -1..1; the returned array becomes the
    /// microphone's clip.
    /// </summary>
    public static float[] Read(string path)
    {
        using (WaveFileReader reader = new WaveFileReader(path))
        {
            float[] samples = new float[reader.SampleCount];
            reader.ToSampleProvider().Read(samples);
            return samples;
        }
    }

    public static string Start()
    {
        // Set before LoadScene because LoadScene destroys every object and calls buildScene at
        // once to create the new scene.
        Engine.buildScene = Build;
        SceneManager.LoadScene("Menu");
        return Frame();
    }

    /// <summary>
    /// click NAME, key NAME... (one frame), or wait SECONDS; then one frame, and the state on one line.
    /// </summary>
    public static string Command(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless. A blank line matches no case
        // and only runs the closing frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "click":
                // An unknown or inactive name finds nothing and does nothing. A missing name
                // throws on words[1].
                GameObject.Find(words[1])?.GetComponent<Button>()?.onClick.Invoke();
                break;
            case "key":
                // Key names parse case-sensitively, and an unknown one throws. The keys last this
                // one frame; the Frame call below adds a frame without keys.
                Engine.Frame(frame, words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
                break;
            case "wait":
                // Rounds seconds to whole frames: "wait 15.2" gives 760 frames, plus the closing
                // frame. Values under 0.01 give none. The invariant culture makes "." the decimal
                // mark.
                for (int i = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / frame); i > 0; i--)
                    Engine.Frame(frame);
                break;
        }
        return Frame();
    }

    static string Frame()
    {
        Engine.Frame(frame);
        string state = "scene=" + SceneManager.GetActiveScene().name + " timeScale=" + Time.timeScale;
        GameObject player = GameObject.Find("player");
        // Only level scenes have a player, and they always build display and text with it, so
        // those lookups succeed there.
        if (player != null)
        {
            // Invariant formatting keeps the decimal point fixed whatever the machine's culture,
            // with two decimals per coordinate.
            state += FormattableString.Invariant($" player=({player.transform.position.x:F2}, {player.transform.position.y:F2})")
                + " display=" + GameObject.Find("display").GetComponent<Text>().text.Replace("\n", " ")
                + " text=" + GameObject.Find("text").GetComponent<Text>().text;
        }
        // Lists every active object in creation order, so hidden panels and end screens show up
        // here only once activated.
        return state + " active=" + string.Join(",", Engine.objects.Where(g => g.activeSelf).Select(g => g.name));
    }

    /// <summary>
    /// "Menu" builds the menu. Every other name builds the same level layout, so Level 1, 2 and 3
    /// differ only in what their scripts do with the scene name.
    /// </summary>
    static void Build(string scene)
    {
        if (scene == "Menu")
        {
            // Fields are assigned after AddComponent, so the scripts' Awake runs with them unset.
            // They are set before Start, which runs in the next frame.
            Menu menu = new GameObject("Menu").AddComponent<Menu>();
            menu.b_start = Add<Button>("b_start");
            menu.b_howto = Add<Button>("b_howto");
            menu.b_credits = Add<Button>("b_credits");
            menu.b_quit = Add<Button>("b_quit");
            menu.b_lvl1 = Add<Button>("b_lvl1");
            menu.b_lvl2 = Add<Button>("b_lvl2");
            menu.b_lvl3 = Add<Button>("b_lvl3");
            menu.panelHow = Add<Image>("panelHow", false).gameObject;
            menu.panelCredits = Add<Image>("panelCredits", false).gameObject;
            Add<Button>("back").onClick.AddListener(menu.onBackButtonPressed);
            return;
        }

        // The player gets its Rigidbody2D, then its script, then a 1×1 box. It starts at x 0, y
        // -4.
        Collision collision = Add<Rigidbody2D>("player").gameObject.AddComponent<Collision>();
        collision.gameObject.AddComponent<BoxCollider2D>();
        collision.transform.position = new Vector3(0f, -4f);

        MeshFilter mf = Add<MeshFilter>("wave");
        // The wave starts as a unit quad: (0,1), (1,1), (0,0), (1,0).
        mf.mesh = new Mesh { vertices = new[] { new Vector3(0f, 1f), new Vector3(1f, 1f), new Vector3(0f, 0f), new Vector3(1f, 0f) } };
        mf.gameObject.AddComponent<WaveMesh>().mf = mf;
        mf.transform.position = new Vector3(0f, -10f);

        PitchTracker pitchtracker = Add<AudioSource>("pitchtracker").gameObject.AddComponent<PitchTracker>();
        pitchtracker.masterMixer = new AudioMixer();
        pitchtracker.display = Add<Text>("display");

        PitchLine pitchLine = Add<LineRenderer>("pitchLine").gameObject.AddComponent<PitchLine>();
        pitchLine.pitchtracker = pitchtracker;
        pitchLine.player = collision.gameObject;
        pitchLine.wave = mf.gameObject;

        World world = new GameObject("world").AddComponent<World>();
        world.movement = 5f;
        world.levelObjects = new GameObject("levelObjects");
        // Obstacles sit 4, 8 and 12 units right of the origin. The trigger covers heights -1..1,
        // the tentakel sits at the player's start height, and ende is 100 high, so height cannot
        // avoid it.
        Obstacle(world, "trigger", 4f, 0f, 2f).isTrigger = true;
        Obstacle(world, "tentakel", 8f, -4f, 2f).gameObject.tag = "Tentakel";
        Obstacle(world, "ende", 12f, 0f, 100f).gameObject.tag = "Ende";

        StartLevel startLevel = Add<SpriteRenderer>("startLevel").gameObject.AddComponent<StartLevel>();
        startLevel.two = new Sprite();
        startLevel.one = new Sprite();
        startLevel.start = new Sprite();
        new GameObject("insert").AddComponent<Insert>();

        collision.text = Add<Text>("text");
        // The end-screen pieces start inactive. The next button is shared with levelEndScreen
        // below.
        collision.next = Add<Button>("next", false);
        collision.img = Add<Image>("img", false);
        collision.lose = Add<Image>("lose", false);
        collision.ui = Add<Image>("ui", false).gameObject;
        collision.winscreen = Add<Image>("winscreen", false).gameObject;

        LevelEndScreen levelEndScreen = new GameObject("levelEndScreen").AddComponent<LevelEndScreen>();
        levelEndScreen.nextLvl = collision.next;
        levelEndScreen.menu = Add<Button>("menu");
    }

    /// <summary>
    /// The object is deactivated before the component is added, so in this engine the component
    /// gets no Awake message.
    /// </summary>
    static T Add<T>(string name, bool active = true) where T : Component, new()
    {
        GameObject g = new GameObject(name);
        g.SetActive(active);
        return g.AddComponent<T>();
    }

    /// <summary>
    /// The position is set before parenting, and SetParent keeps world position, so x and y are
    /// world coordinates of a box one unit wide.
    /// </summary>
    static BoxCollider2D Obstacle(World world, string name, float x, float y, float height)
    {
        BoxCollider2D c = Add<BoxCollider2D>(name);
        c.size = new Vector2(1f, height);
        c.transform.position = new Vector3(x, y);
        c.transform.SetParent(world.levelObjects.transform);
        return c;
    }
}
