// The host: plays Unity's part. It builds the scenes as the editor would, loads Splash, then passes the
// player's input from standard input, one command a line: wait S, click METHOD [ARG], pass N, look.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts the game once, then hands each input line to the host until standard input ends and
// ReadLine returns null.
string line;
Host.Start();
while ((line = Console.ReadLine()) != null)
{
    Host.Command(line);
}

public static class Host
{
    public static void Start()
    {
        // LoadScene looks up the builder by the scene's name, so every scene the game loads needs
        // an entry here.
        SceneManager.builders["Splash"] = () =>
        {
            GameObject splash = new GameObject("Splash");
            AdsManager adm = splash.AddComponent<AdsManager>();
            // AddComponent runs Splash's Awake before adm is set. Start, which calls adm.Init,
            // only runs on the first frame.
            splash.AddComponent<Splash>().adm = adm;
        };
        SceneManager.builders["Menu"] = () =>
        {
            GameObject menu = new GameObject("Menu");
            menu.AddComponent<AudioSource>();
            Menu script = menu.AddComponent<Menu>();
            script.snd0 = new GameObject("snd0");
            script.snd1 = new GameObject("snd1");
        };
        SceneManager.builders["Basketball"] = () =>
        {
            test game = new GameObject("game").AddComponent<test>();
            game.board = new GameObject("board").AddComponent<Board>();
            game.board.tst = game;
            for (int n = 1; n <= 2; n++)
            {
                Datchik d = new GameObject("datchik" + n).AddComponent<Datchik>();
                d.d_num = n;
                d.tst = game;
            }
            GameObject ball = new GameObject("ball");
            ball.AddComponent<ball>();
            // The Collider is what the pass command finds by name and hands to the sensors.
            ball.AddComponent<Collider>();
        };
        SceneManager.LoadScene("Splash");
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Guard logs any exception, such as a missing argument or a failed parse, and the reading
        // loop goes on.
        Frames.Guard(() =>
        {
            switch (words.FirstOrDefault())
            {
                case "wait":
                    // Invariant culture makes 0.2 parse the same under any locale. The engine
                    // turns seconds into whole 1/30 s frames, so wait 0.2 runs 6 frames.
                    Frames.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(words[1], words.Length > 2 ? words[2] : null);
                    break;
                case "pass":
                    // First throws when there is no object named ball, for example outside the
                    // game scene.
                    Collider ball = Find<Collider>().First(c => c.name == "ball");
                    Datchik sensor = Find<Datchik>().First(d => d.d_num == int.Parse(words[1]));
                    // Entry and exit come in one command, with no frame between them.
                    sensor.OnTriggerEnter(ball);
                    sensor.OnTriggerExit(ball);
                    break;
                case "look":
                    Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
                    foreach (GameObject go in GameObject.all)
                    {
                        AudioSource music = go.GetComponent<AudioSource>();
                        Console.WriteLine("  " + go.name + " active " + go.activeSelf + " at " + go.transform.position
                            + (music == null ? "" : " music " + (music.isPlaying ? "on" : "off")));
                    }
                    break;
                case null:
                    break;
                default:
                    Console.WriteLine("commands: wait S, click METHOD [ARG], pass N, look");
                    break;
            }
        });
    }

    static T[] Find<T>() => GameObject.all.SelectMany(go => go.components.OfType<T>()).ToArray();

    // As a button's onClick: the public method of that name on the objects of the active scene and the kept ones.
    static void Click(string method, string arg)
    {
        int calls = 0;
        // Find builds its array before any call is made. If one call loads another scene, the old
        // scene's objects left in the array still get called.
        foreach (MonoBehaviour m in Find<MonoBehaviour>())
        {
            // Only public methods count, matched by name and parameter count. For example, click
            // showBanner true picks a showBanner with one parameter, and the string true is
            // converted to that parameter's type.
            MethodInfo info = m.GetType().GetMethods().FirstOrDefault(i => i.Name == method && i.GetParameters().Length == (arg == null ? 0 : 1));
            if (info == null) continue;
            // A conversion that fails throws out of Click, and the objects after this one are not
            // called.
            object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            object result = info.Invoke(m, args);
            calls++;
            if (info.ReturnType != typeof(void)) Console.WriteLine(method + " returns " + result);
        }
        if (calls == 0) Console.WriteLine("no object has " + method);
    }
}
