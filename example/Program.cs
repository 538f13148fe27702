// The engine's part: builds MenuScene and GameScene as the editor would wire them, runs frames
// and plays them from typed commands, printing the screen after each.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Set by BuildGame and cleared by BuildMenu; while it is null PrintScreen stops after the text
    /// line, and Bearing must not be called.
    /// </summary>
    static Camera cam;
    /// <summary>
    /// Only the three round panels; PrintScreen names the shown ones in this array's order, not in
    /// scene order.
    /// </summary>
    static GameObject[] panels = new GameObject[0];
    static GameObject[] hands = new GameObject[0];

    /// <summary>
    /// Reads one command per line until input ends or Application.Quit has set quitCalled; the flag
    /// is checked before each read, so a Quit clicked by one command leaves the following lines
    /// unread.
    /// </summary>
    public static void Main(string[] args)
    {
        // An optional seed makes a run repeat.
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Start();
        string line;
        while (!Application.quitCalled && (line = Console.ReadLine()) != null)
            Command(line);
    }

    public static void Start()
    {
        SceneManager.builders["MenuScene"] = BuildMenu;
        SceneManager.builders["GameScene"] = BuildGame;
        SceneManager.LoadScene("MenuScene");
        // LoadScene only marks the scene pending: this frame still runs whatever scene was there,
        // then LoadPending clears it and runs BuildMenu, and the next frame runs Start on the
        // menu's scripts.
        Engine.Frame();
        Engine.Frame();
        PrintScreen();
    }

    public static void Command(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word that does not parse becomes NaN, so the guards below count arguments only; "click
        // Play" gives n = [NaN], the one argument click needs.
        var n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray();
        // A blank line or a wrong argument count falls through to default, which prints the line
        // back and skips the screen.
        switch (w.FirstOrDefault())
        {
            // Each Finger call is one frame, so a tap is a touch that begins and ends at one point
            // over two frames.
            case "tap" when n.Length == 2:
                Finger(TouchPhase.Began, n[0], n[1]);
                Finger(TouchPhase.Ended, n[0], n[1]);
                break;
            case "drag" when n.Length == 4:
                Finger(TouchPhase.Began, n[0], n[1]);
                Finger(TouchPhase.Moved, n[2], n[3]);
                Finger(TouchPhase.Ended, n[2], n[3]);
                break;
            case "wait" when n.Length == 1:
                // Seconds become whole 60 Hz frames: "wait 2.1" runs 126 frames, and a NaN count
                // runs none.
                for (int i = 0; i < Math.Round(n[0] * 60); i++) Engine.Frame();
                break;
            case "click" when n.Length == 1:
                var button = Engine.scene.FirstOrDefault(o => o.name == w[1] && o.activeInHierarchy)?.GetComponent<Button>();
                if (button == null)
                {
                    Console.WriteLine(w[1] + " is not there");
                    return;
                }
                // The listeners run between frames; the two frames after them let a scene load
                // they request take place and the new scene start, as in Start.
                button.onClick.Invoke();
                Engine.Frame();
                Engine.Frame();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        PrintScreen();
    }

    static void Finger(TouchPhase phase, float x, float y) => Engine.Frame(new Touch { position = new Vector2(x, y), phase = phase });

    /// <summary>The yaw and pitch at which a point stands from the camera, as the camera's angles read.</summary>
    public static (float yaw, float pitch) Bearing(Vector3 point)
    {
        // Only the camera's position is used. Yaw is 0 along +z and 90 along +x; pitch is negated,
        // so a point below the eye reads positive, like a camera pitched down; from (0, 1.6, 0),
        // the point (10, 1.6, 10) reads yaw 45, pitch 0.
        var d = point - cam.transform.position;
        return (MathF.Atan2(d.x, d.z) * 180 / MathF.PI, -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180 / MathF.PI);
    }

    /// <summary>
    /// Maps the 0 to 360 read-back of eulerAngles to signed degrees: 350 gives -10, while 180 stays
    /// 180.
    /// </summary>
    public static float Signed(float angle) => angle > 180 ? angle - 360 : angle;

    static void PrintScreen()
    {
        var shown = Engine.scene.Where(o => o.activeInHierarchy).ToList();
        Console.WriteLine($"== {SceneManager.activeScene} | panels: {string.Join(" ", panels.Where(shown.Contains).Select(o => o.name))}"
            + $" | buttons: {string.Join(" ", shown.Where(o => o.GetComponent<Button>() != null).Select(o => o.name))}");
        Console.WriteLine(string.Join(" | ", shown.Select(o => o.GetComponent<TextMeshProUGUI>()).Where(t => t != null).Select(t => t.gameObject.name + " " + t.text)));
        if (cam == null) return;
        var angles = cam.transform.eulerAngles;
        Console.WriteLine($"camera yaw {Signed(angles.y):F1} pitch {Signed(angles.x):F1} | hands {hands.Count(h => h.GetComponent<ManoDerecha>().manoMesh.GetComponent<SkinnedMeshRenderer>().enabled)}");
        // The Target prefab was taken out of the scene, so only its clones are listed, each by its
        // first material name.
        foreach (var target in shown.Select(o => o.GetComponent<TargetCollider>()).Where(t => t != null))
        {
            var (yaw, pitch) = Bearing(target.transform.position);
            Console.WriteLine($"target {target.GetComponent<Renderer>().materials[0].name} at yaw {yaw:F1} pitch {pitch:F1}");
        }
    }

    /// <summary>
    /// The parent only matters for activeness: a child is shown only while its parents are active.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        return go;
    }

    static GameObject Button(string name, GameObject parent, Action call)
    {
        var go = Child(name, parent);
        go.AddComponent<Button>().onClick.AddListener(call);
        return go;
    }

    static TextMeshProUGUI Text(string name, GameObject parent = null) => Child(name, parent).AddComponent<TextMeshProUGUI>();

    static Material Material(string name) => new Material { name = name };

    static void BuildMenu()
    {
        // The menu has no camera, panels or hands, and clearing them keeps PrintScreen from
        // reading objects of the cleared game scene.
        cam = null;
        panels = hands = new GameObject[0];
        var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.scoreText = Text("best score");
        Button("Play", null, menu.PlayGame);
        Button("Quit", null, menu.QuitGame);
    }

    static void BuildGame()
    {
        var camera = new GameObject("camera");
        camera.transform.position = new Vector3(0, 1.6f, 0);
        cam = camera.AddComponent<Camera>();
        var panel = new GameObject("panelTactil");
        panel.AddComponent<RectTransform>().rect = new Rect(0, 0, Screen.width, Screen.height);

        var ready = new GameObject("readyMenu");
        var go = new GameObject("goMenu");
        var over = new GameObject("gameOverMenu");
        // Only readyMenu starts active; scripts on the other two panels do not Start until their
        // object is shown, because Frame runs only scripts active in the hierarchy.
        go.SetActive(false);
        over.SetActive(false);
        panels = new[] { ready, go, over };
        var gameOverMenu = over.AddComponent<GameOverMenu>();

        // The hands before the Gun, whose Start plays the first hand's entry.
        hands = new GameObject[4];
        var gun = new GameObject("Gun") { tag = "Gun" };
        var audio = new GameObject("audioManager");
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>();
        for (int i = 0; i < 4; i++)
        {
            hands[i] = new GameObject("hand" + (i + 1));
            hands[i].AddComponent<Animator>();
            var mesh = Child(hands[i].name + " mesh", hands[i]);
            mesh.AddComponent<SkinnedMeshRenderer>().enabled = i == 0;
            hands[i].AddComponent<ManoDerecha>().manoMesh = mesh;
        }
        var shooter = gun.AddComponent<Gun>();
        shooter.fpsCam = cam;
        shooter.fireRate = 1;
        shooter.manoDerechaGO1 = hands[0];
        shooter.manoDerechaGO2 = hands[1];
        shooter.manoDerechaGO3 = hands[2];
        shooter.manoDerechaGO4 = hands[3];
        shooter.audioManager = audio;
        shooter.panelTactil = panel;

        var player = camera.AddComponent<Player>();
        player.fpsCam = cam;
        player.panelTactil = panel;

        var ad = new GameObject("AdScript") { tag = "AdGameObject" };
        ad.AddComponent<AdScript>();

        // The prefab, kept out of the scene; its art is a blank placeholder.
        var prefab = new GameObject("Target");
        // The constructor added the prefab to the scene; once it is removed, Frame drops its
        // scripts before any can Start, and raycasts never see it.
        Engine.scene.Remove(prefab);
        prefab.AddComponent<Animator>();
        prefab.AddComponent<Renderer>().materials = new[] { Material("blank") };
        prefab.AddComponent<SphereCollider>();
        var target = prefab.AddComponent<TargetCollider>();
        // Both fields point at the prefab itself; Instantiate rewrites fields that point at the
        // source object, so in each clone they point at that clone.
        target.target = target.mesh = prefab;
        target.targetScoreMat = Material("score");
        target.targetTimeMat = Material("time");
        target.targetHandMat = Material("hand");

        // The spawn area: a box 16 wide, 4 high and 8 deep, 12 to 20 ahead of the camera.
        var area = new GameObject("spawn area") { tag = "GeneralManager" };
        area.transform.position = new Vector3(0, 2.5f, 16);
        area.transform.localScale = new Vector3(8, 2, 4);
        area.AddComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = Enumerable.Range(0, 8).Select(i => new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)).ToArray()
        };
        var manager = area.AddComponent<GeneralManager>();
        manager.targetPrefab = prefab;
        manager.timeText = Text("time");
        manager.scoreText = Text("score");
        manager.scoreTextGO = Text("final score", over);
        manager.readyMenu = ready;
        manager.goMenu = go;
        manager.gameOverMenu = over;
        manager.tryAgainButton = Button("TryAgain", over, gameOverMenu.TrayAgain);
        manager.mainMenuButton = Button("MainMenu", over, gameOverMenu.MainMenu);
        manager.gunGameObject = gun;
        manager.playerGameObject = camera;
        manager.adGameObject = ad;
    }
}
