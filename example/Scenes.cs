// The engine's part that Unity's scene files would hold: the objects, their components, the
// serialized fields and the buttons' onClick wiring of each scene.
using System;
using System.Collections.Generic;
using System.Linq;
using DoctorGame;
using GmaeMain;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one scene at a time into the engine's object list, and keeps two things for the host: a
/// name-to-button map for Click and a show function that prints the scene's state as text.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// MakeButton fills this map with Dictionary.Add, so two buttons with the same name in one
    /// scene would throw ArgumentException.
    /// </summary>
    private static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// Set by BuildHospital or BuildRhythm. Program calls Show only after Build has returned true,
    /// so it is never null there.
    /// </summary>
    private static Func<string> show;

    /// <summary>
    /// Builds the named scene and runs its first frame; false for an unknown name.
    /// </summary>
    public static bool Build(string scene)
    {
        buttons.Clear();
        if (scene == "hospital")
            BuildHospital();
        else if (scene == "rhythm")
            BuildRhythm();
        else
            return false;
        // Awake was already sent as each component was added. This first step sends Start to every
        // active behaviour, so the scene is running before the first command is read.
        Engine.Step();
        return true;
    }

    /// <summary>
    /// Clicks a button that is shown; a hidden one can't be clicked.
    /// </summary>
    public static void Click(string name)
    {
        // A button counts as hidden when it or any parent is inactive, because activeInHierarchy
        // also checks the parents.
        if (!buttons.TryGetValue(name, out var button))
            Console.WriteLine("no button " + name);
        else if (!button.gameObject.activeInHierarchy)
            Console.WriteLine(name + " is hidden");
        else
            button.onClick.Invoke();
    }

    public static string Show() => show();

    /// <summary>
    /// The object is activated or deactivated before it gets a parent. The position is set after
    /// the parent, so x and y are relative to it. For example, PlayerSprite under Player at (0,
    /// -5.45) ends up at world (0, -5.45).
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var obj = new GameObject(name);
        obj.SetActive(active);
        obj.transform.parent = parent;
        obj.transform.localPosition = new Vector3(x, y, 0);
        return obj;
    }

    /// <summary>
    /// AddComponent sends Awake at once on an active object. Fields assigned after Make&lt;T&gt;
    /// returns are therefore still unset during Awake; they are in place before the first Step
    /// sends Start.
    /// </summary>
    private static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0, bool active = true) where T : Component
    {
        return Make(name, parent, x, y, active).AddComponent<T>();
    }

    /// <summary>
    /// Only the name is set, and that name is what the engine prints when the clip is played.
    /// </summary>
    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static Button MakeButton(string name, Transform parent, Action onClick)
    {
        // Only the Start button begins shown. The others start inactive and can't be clicked until
        // something activates them.
        var button = Make<Button>(name, parent, active: name == "Start");
        button.onClick.AddListener(onClick);
        buttons.Add(name, button);
        return button;
    }

    private static void BuildHospital()
    {
        var camera = Make<Camera>("Main Camera");
        // With orthographicSize 5 on a 1920 by 1080 screen, the view spans x from camera x − 8.9
        // to camera x + 8.9. So "mouse 960 540" casts a ray from the camera's own x and y along
        // +z.
        camera.transform.position = new Vector3(0, 0, -10);

        var game = Make<DoctorGameManager>("GameManager");
        game.audioSource = game.gameObject.AddComponent<AudioSource>();
        game.door_L = Make("Door_L").transform;
        game.door_R = Make("Door_R").transform;
        game.render_Player = Make<SpriteRenderer>("PlayerSprite", Make("Player", null, 0, -5.45f).transform);
        game._playerAnimator = game.render_Player.gameObject.AddComponent<Animator>();
        game.render_Patient = Make<SpriteRenderer>("PatientSprite", Make("Patient", null, -10, -1).transform);
        game._patientAnimator = game.render_Patient.gameObject.AddComponent<Animator>();
        game.happyParticle = Make("HappyParticle", game.render_Patient.transform, active: false);
        game.sound_Happy1 = Clip("sound_Happy1");
        game.sound_Happy2 = Clip("sound_Happy2");
        game.sound_Happy3 = Clip("sound_Happy3");
        game.sound_NoHappy = Clip("sound_NoHappy");

        // The item starts inactive, so a copy made by Instantiate is inactive too and gets no
        // Awake until it is activated. It carries a 3D box, which Physics.Raycast can hit on the
        // ItemObject layer, and a 2D box, which the engine's trigger check tests against the cup.
        var item = Make("Item", active: false);
        item.layer = LayerMask.NameToLayer("ItemObject");
        item.AddComponent<SpriteRenderer>();
        item.AddComponent<CureItem>();
        item.AddComponent<Collider>();
        item.AddComponent<Collider2D>();
        Make<SpriteRenderer>("Icon", item.transform);

        // The cup stands at x 24, outside the first view. Its 2-by-2 trigger box and a 1-by-1 box
        // start to overlap when their centres are less than 1.5 apart in both x and y; at that
        // point OnTriggerEnter2D goes to the cup's object.
        var cup = Make<DoctorGameCup>("Cup", null, 24, -2);
        var cupTrigger = cup.gameObject.AddComponent<Collider2D>();
        cupTrigger.size = new Vector2(2, 2);
        cupTrigger.isTrigger = true;
        // Because the position is relative to the cup, the drop point lies at world (24, -1.5).
        cup.dropPoint = Make("DropPoint", cup.transform, 0, 0.5f).transform;
        cup.sound_Ice = Clip("sound_Ice");

        var cure = Make<DoctorCureObjectManager>("CureObjectManager");
        cure.ItemPrefab = item;
        cure.CreatePoint = Make("CreatePoint", null, 16, -1).transform;
        cure.itemBgColors = new List<Color> { new Color(1, 0.8f, 0.8f), new Color(0.8f, 1, 0.8f), new Color(0.8f, 0.8f, 1) };
        cure._animatorCup = cup.gameObject.AddComponent<Animator>();
        cure._candyRender = Make<SpriteRenderer>("Candy", cup.transform);
        cure.sound_PickIce = Clip("sound_PickIce");

        var ui = Make<DoctorUIManager>("UI");
        ui.btn_Click = Clip("btn_Click");
        // The listeners run in the order they were added: Start opens the door first, then plays
        // its own clip through the DoctorSoundController on the button.
        ui.btn_Start = MakeButton("Start", ui.transform, () => game.OpenDoor());
        var startSound = ui.btn_Start.gameObject.AddComponent<DoctorSoundController>();
        var startClip = Clip("btn_Start");
        ui.btn_Start.onClick.AddListener(() => startSound.PlaySound(startClip));
        ui.btn_Over = MakeButton("Over", ui.transform, () => game.CloseDoor());
        ui.btn_GoToBack = MakeButton("GoToBack", ui.transform, () => game.GoToBack());
        ui.btn_GoToFront = MakeButton("GoToFront", ui.transform, () => game.GoToFront());
        ui.btn_Shake = MakeButton("Shake", ui.transform, () => cure.StartShake());
        // Each of these four buttons plays the click sound after its own action.
        foreach (var button in new[] { ui.btn_Over, ui.btn_GoToBack, ui.btn_GoToFront, ui.btn_Shake })
            button.onClick.AddListener(() => ui.PlayClickSound());
        ui.diseaseText = Make<Text>("DiseaseText", ui.transform, active: false);
        ui.diseaseTextObj = ui.diseaseText.gameObject;
        ui.resultPanel = Make("ResultPanel", ui.transform, active: false);
        ui.happyCount = Make<Text>("HappyCount", ui.resultPanel.transform);
        ui.itemNamePanel = Make("ItemNamePanel", ui.transform, active: false);
        // This is added before the Name child is made, so Name is parented to the RectTransform
        // that the panel's transform now returns.
        ui.itemNamePanel.AddComponent<RectTransform>();
        Make<Text>("Name", ui.itemNamePanel.transform);

        // Lines for the item and the score appear only while their panels are active. The null
        // entries are then dropped, so a fresh scene prints four lines, ending with "camera x:
        // 0.0".
        show = () => string.Join(Environment.NewLine, new[]
        {
            "buttons: " + string.Join(" ", buttons.Where(b => b.Value.gameObject.activeInHierarchy).Select(b => b.Key)),
            "disease: " + (ui.diseaseTextObj.activeInHierarchy ? ui.diseaseText.text : "-"),
            ui.itemNamePanel.activeInHierarchy ? "item: " + ui.itemNamePanel.GetComponentInChildren<Text>().text : null,
            ui.resultPanel.activeInHierarchy ? "score: " + ui.happyCount.text : null,
            "patient: " + (game.render_Patient.sprite?.name ?? "-"),
            "camera x: " + camera.transform.position.x.ToString("0.0"),
        }.Where(l => l != null));
    }

    private static void BuildRhythm()
    {
        var main = Make("GameMain");
        var music = main.AddComponent<AudioSource>();
        Make("CreatePoint", main.transform, 10, 0);
        var manager = main.AddComponent<GameMainManager>();
        // The prefab is inactive, and FindObjectsOfType skips inactive objects, so only active
        // copies are listed as markers.
        manager.rhythmPrefab = Make("Rhythm", active: false);
        manager.rhythmPrefab.AddComponent<RhythmController>();
        manager.bgmList = new List<AudioClip> { Clip("Song01") };
        manager.defaultBgm = Clip("MenuBgm");

        // Music shows "-" while nothing is playing. Each active marker adds a space and its x
        // position with one decimal, for example " 10.0".
        show = () => "music: " + (music.isPlaying ? music.clip.name : "-") + Environment.NewLine + "markers:"
            + string.Concat(UnityEngine.Object.FindObjectsOfType(typeof(RhythmController)).Select(m => " " + ((RhythmController)m).transform.position.x.ToString("0.0")));
    }
}
