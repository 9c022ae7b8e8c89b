// The host's scene: builds the objects the game's Unity scene would hold, with the names, tags,
// children and fields the scripts look up, registers the prefabs, and runs the console commands.
// Blank placeholders stand for meshes, textures and sounds; stats are plain numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Execute and Status find objects by name through the objects map, so a command can only reach an
/// object that Make registered. The constructor must wire every reference before its closing frame
/// runs.
/// </summary>
public class Scene
{
    /// <summary>
    /// Make overwrites an earlier entry with the same name. Every prey has children named Eyes and
    /// Popup, so objects["Eyes"] ends up as the Boar's and objects["Popup"] as the wolf's, which is
    /// made last.
    /// </summary>
    public Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    public PlayerController player;
    public NpcSpawnController spawner;
    /// <summary>
    /// The five prey prefabs, which also become the spawner's npcs; the pack member prefab is not
    /// among them.
    /// </summary>
    public GameObject[] preys;

    /// <summary>
    /// The position is local, so for a child it is an offset from its parent: CameraAnchor at (0,
    /// 4, -8) sits 4 up and 8 behind the wolf.
    /// </summary>
    GameObject Make(string name, GameObject parent, float x, float y, float z)
    {
        var go = new GameObject(name);
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        objects[name] = go;
        return go;
    }

    /// <summary>
    /// Returns the new component, not its object; callers reach the object through gameObject.
    /// </summary>
    T Add<T>(string name, GameObject parent, float x = 0, float y = 0, float z = 0) where T : Component, new()
    {
        return Make(name, parent, x, y, z).AddComponent<T>();
    }

    static AudioClip[] Clips(string name) { return new[] { new AudioClip { name = name } }; }

    public Scene()
    {
        Engine.Reset();
        // Reads the saved level, exp and colour again while the scene is built, after the engine
        // reset.
        Account.Load();

        var sounds = Add<SoundController>("GameController", null);
        // Tagged so it can be found by tag rather than by name.
        sounds.gameObject.tag = Tags.GameController;
        sounds.stepSounds = Clips("step");
        sounds.hitSounds = Clips("hit");
        sounds.howlSounds = Clips("howl");
        Add<BoxCollider>("Ground", null, 150, 0, 150).radius = 215;
        var water = Add<BoxCollider>("Water", null, 160, 0.05f, 100);
        water.radius = 5;
        // The water lies at (160, 0.05, 100), 10 units east of the spawn point, and its layer
        // marks it as water.
        water.gameObject.layer = Tags.LayerWater;
        var spawnPoint = Make("SpawnPoint", null, 150, 0, 100);
        var cave = Add<CaveWithPuppies>("CaveWithPuppies", null, 140, 0, 90);
        // CaveWithPuppies.UpdateCave hides puppy i when i is below Account.PackMembersOnLvl. At
        // level 1 both puppies show, from level 3 Puppy1 is hidden, and from level 6 both are.
        cave.puppies = new[] { Make("Puppy1", cave.gameObject, 1, 0, 0), Make("Puppy2", cave.gameObject, -1, 0, 0) };

        // Main menu: camera, its anchors and drag surface, the menu wolf and the screens.
        var anchor1 = Make("MenuCameraAnchor1", null, 150, 3, 80).transform;
        var anchor2 = Make("MenuCameraAnchor2", null, 156, 2, 84).transform;
        // Only the second anchor is turned; Show moves the menu camera there when Create Character
        // opens.
        anchor2.rotation = Quaternion.Euler(10, -40, 0);
        var menuCamera = Add<Camera>("MenuCamera", null, 150, 3, 80);
        menuCamera.gameObject.tag = "MainCamera";
        var cameraTween = menuCamera.gameObject.AddComponent<TweenTransform>();
        cameraTween.from = menuCamera.transform;
        cameraTween.to = anchor1;
        // The tween starts from the camera's own transform toward the first anchor and stays off
        // until something plays it.
        cameraTween.enabled = false;
        var touch = Add<TouchCamera>("TouchCamera", null);
        touch.camera = menuCamera.transform;
        touch.tween = cameraTween;
        var menuWolf = Make("MenuWolf", null, 150, 0, 88);
        Add<SkinnedMeshRenderer>("MenuWolfBody", menuWolf).sharedMaterial = new Material { name = "Fur" };

        var main = Add<MainScreen>("MainScreen", null);
        var dialog = Add<DialogScreen>("DialogScreen", null);
        dialog.textLabel = Add<UILabel>("DialogText", dialog.gameObject);
        // Dialog, Create Character, HUD and Skills all start inactive, so at build only MainScreen
        // and MenuCamera are active and would be listed by Status.
        dialog.gameObject.SetActive(false);
        var create = Add<CreateCharacterScreen>("CreateCharacterScreen", null);
        foreach (string button in new[] { "Button1", "Button2", "Button3", "ButtonStart", "ButtonBack" })
            Add<BoxCollider>(button, create.gameObject);
        // Listed in the order of Account.CharColor's values: Red 0, White 1, Black 2.
        create.skinTextures = new[] { new Texture { name = "Red" }, new Texture { name = "White" }, new Texture { name = "Black" } };
        create.gameObject.SetActive(false);

        // In-game HUD, notices and skills.
        var hud = Add<HudScreen>("HudScreen", null);
        hud.stealthLabel = Add<UILabel>("StealthLabel", hud.gameObject);
        hud.hpLabel = Add<UILabel>("HpLabel", hud.gameObject);
        hud.attackButton = Add<UIButtonColor>("ButtonAttack", hud.gameObject);
        // Starts in the state OnCanAttack(false) would set, until a target comes within reach.
        hud.attackButton.state = UIButtonColor.State.Disabled;
        hud.eatLabel = Add<UILabel>("ButtonEat", hud.gameObject);
        // The eat button is the label's own object, hidden until the player reports an eat or
        // drink state other than None.
        hud.eatButton = hud.eatLabel.gameObject;
        hud.eatButton.SetActive(false);
        Add<Joystick>("Joystick", hud.gameObject);
        hud.gameObject.SetActive(false);
        var notice = Add<UILabel>("NotificationLabel1", null).gameObject;
        notice.AddComponent<NotificationLabel>();
        // Localize starts off so the label keeps its text; NotificationLabel.SetText turns it on
        // only for localized text.
        notice.AddComponent<Localize>().enabled = false;
        var skills = Add<SkillsScreen>("SkillsScreen", null);
        // One item per unlock level, the last at Account.MAX_LEVEL, 25.
        skills.items = new[] { 1, 5, 10, 25 }.Select(level =>
        {
            var item = Add<SkillsScreenItem>("Skill" + level, skills.gameObject);
            item.gameObject.AddComponent<UIWidget>();
            item.UnlockLvl = level;
            return item;
        }).ToArray();
        skills.gameObject.SetActive(false);

        // Prefabs: five prey kinds (the last one fights back), the pack member and the effects.
        preys = new[]
        {
            Animal("Hare", 30, 9, 0, 40), Animal("Fox", 40, 8, 0, 50), Animal("Goat", 50, 7, 0, 60),
            Animal("Deer", 60, 10, 0, 70), Animal("Boar", 120, 6, 15, 150)
        };
        foreach (var prey in preys)
        {
            // The eyes are a trigger of radius 8 centred 10 units ahead of the animal; the ears
            // are a trigger of radius 12 around its own position.
            var eyes = Add<NpcEyes>("Eyes", prey, 0, 0, 10).gameObject.AddComponent<Collider>();
            eyes.isTrigger = true;
            eyes.radius = 8;
            var ears = Add<NpcEars>("Ears", prey).gameObject.AddComponent<Collider>();
            ears.isTrigger = true;
            ears.radius = 12;
            // Registered under the prey's own name, so Resources.Load with that name returns this
            // prefab.
            Resources.Register(prey.name, prey);
        }
        // An exp of 0 makes Animal give this prefab PackMemberAI instead of NpcAI.
        Resources.Register("NPC-PackMember", Animal("NPC-PackMember", 100, 8, 0, 0));
        foreach (string effect in new[] { "Blood", "Slash", "LevelUp" })
            Resources.Register("Effects/" + effect, new GameObject(effect));

        // The wolf: body, camera anchors, popup, spawner; shown when a game starts.
        var wolf = Make("Player", null, 150, 0, 100);
        wolf.tag = Tags.Player;
        wolf.AddComponent<Rigidbody>().mass = 2;
        wolf.AddComponent<Collider>().radius = 1;
        wolf.AddComponent<Animator>();
        wolf.AddComponent<TweenPosition>().enabled = false;
        wolf.GetComponent<TweenPosition>().duration = 0.5f;
        var cameraAnchor = Make("CameraAnchor", wolf, 0, 4, -8);
        // Tilts the follow camera 15 degrees down from its place 4 up and 8 behind.
        cameraAnchor.transform.localRotation = Quaternion.Euler(15, 0, 0);
        Add<Camera>("GameCamera", cameraAnchor).gameObject.tag = "MainCamera";
        // The two attack anchors mirror each other, 5 units to either side and 3 ahead, each
        // turned 60 degrees back toward the wolf.
        Make("AttackCamera1Anchor", wolf, 5, 2, 3).transform.localRotation = Quaternion.Euler(10, -60, 0);
        Make("AttackCamera2Anchor", wolf, -5, 2, 3).transform.localRotation = Quaternion.Euler(10, 60, 0);
        Add<PopupLabel>("Popup", wolf).gameObject.AddComponent<TextMesh>();
        player = wolf.AddComponent<PlayerController>();
        // The rotation tween sits on the camera anchor, not on the wolf, and stays off until it is
        // played.
        player.tweenRotation = cameraAnchor.AddComponent<TweenRotation>();
        player.tweenRotation.enabled = false;
        player.spawnPoint = spawnPoint;
        player.isPlayer = true;
        player.hpMax = 100;
        player.hpRegen = 5;
        player.attackMin = 10;
        player.attackMax = 20;
        player.speed = 6;
        player.dashSpeed = 4;
        player.rotationSpeed = 3;
        spawner = wolf.AddComponent<NpcSpawnController>();
        spawner.spawnDelayMin = 2;
        spawner.spawnDelayMax = 4;
        spawner.npcs = preys;
        // The wolf, together with its cameras and spawner, stays inactive until a game starts.
        wolf.SetActive(false);

        main.dialogScreen = dialog;
        main.createCharacterScreen = create.gameObject;
        main.buttonContinue = Add<UIButtonColor>("ButtonContinue", main.gameObject);
        main.buttonContinue.gameObject.AddComponent<BoxCollider>();
        create.mainScreen = main.gameObject;
        // dynamic binds each assignment at run time, so both screen classes must declare all six
        // members with assignable types, or construction throws.
        foreach (dynamic screen in new object[] { main, create })
        {
            screen.mainMenuCamera = cameraTween;
            screen.mainMenuCameraAnchor1 = anchor1;
            screen.mainMenuCameraAnchor2 = anchor2;
            screen.menuWolf = menuWolf;
            screen.hudScreen = hud.gameObject;
            screen.gameWolf = wolf;
        }
        // Running one frame here means the scene has run once before Program prints the first
        // status.
        Engine.Run(Engine.FRAME);
    }

    /// <summary>
    /// A prey kind, or with no exp the pack member: stats, animator, body and a popup.
    /// </summary>
    GameObject Animal(string name, float hp, float speed, float attack, int exp)
    {
        var animal = Make(name, null, 0, 0, 0);
        animal.tag = Tags.NPC;
        animal.AddComponent<Animator>();
        animal.AddComponent<Collider>().radius = 1;
        // Only the Boar has attack above 0. For it, attackMin is 15 / 2 = 7.5 and attackMax is 15.
        // Every other animal has attackMax 0, so NpcAI makes it escape instead of attack.
        var ai = exp > 0 ? animal.AddComponent<NpcAI>() : animal.AddComponent<PackMemberAI>();
        ai.hpMax = hp;
        ai.speed = speed;
        ai.attackMin = attack / 2;
        ai.attackMax = attack;
        ai.exp = exp;
        ai.crit = 10;
        Add<PopupLabel>("Popup", animal).gameObject.AddComponent<TextMesh>();
        return animal;
    }

    /// <summary>
    /// What a scene button does to open a screen: Create Character also leaves the menu and turns
    /// the menu camera to its second anchor.
    /// </summary>
    public void Show(string name)
    {
        // An unknown name throws KeyNotFoundException, which Program reports as no such object.
        objects[name].SetActive(true);
        if (name != "CreateCharacterScreen")
            return;
        var tween = objects["MenuCamera"].GetComponent<TweenTransform>();
        objects["MainScreen"].SetActive(false);
        // Retargets the shared tween to run from wherever the camera is now to the second anchor,
        // and restarts it from the beginning.
        tween.from = tween.transform;
        tween.to = objects["MenuCameraAnchor2"].transform;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// send OBJECT MESSAGE [ARG], key escape, wait SECONDS or show OBJECT; every command but wait
    /// runs one frame after it.
    /// </summary>
    public void Execute(string line)
    {
        // Runs of spaces are ignored, so "send  Joystick   OnDrag" still gives three words.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // target stays null unless the first branch's lookup finds the object.
        GameObject target = null, button;
        // A send fails here if its target is unknown or inactive. The message name doubles as a
        // button name, so a message named like a hidden button, or one whose collider is off, is
        // refused. Five words pass a Vector2: "send Joystick OnDrag 30 0" drags the stick by (30,
        // 0), giving direction (0.5, 0) with radius 60. Four words pass a bool or a named object,
        // and three words pass null. "send X" alone falls through to the usage text.
        if (w.Length > 1 && w[0] == "send" && (!objects.TryGetValue(w[1], out target) || !target.activeInHierarchy))
            Console.WriteLine(w[1] + " is not on screen");
        else if (w.Length > 2 && w[0] == "send" && objects.TryGetValue(w[2], out button) && (!button.activeInHierarchy || button.GetComponent<Collider>() != null && !button.GetComponent<Collider>().enabled))
            Console.WriteLine(w[2] + " cannot be clicked");
        else if (w.Length > 2 && w[0] == "send")
            target.SendMessage(w[2], w.Length == 5 ? new Vector2(Number(w[3]), Number(w[4])) : w.Length == 4 ? Argument(w[3]) : null);
        else if (w.Length == 2 && w[0] == "show")
            Show(w[1]);
        else if (w.Length == 2 && w[0] == "key" && w[1] == "escape")
            Input.keyUp = KeyCode.Escape;
        else if (w.Length == 2 && w[0] == "wait")
        {
            // wait runs the engine for the given seconds and returns, so it adds no extra frame.
            Engine.Run(Number(w[1]));
            return;
        }
        else
            Console.WriteLine("commands: send OBJECT MESSAGE [ARG], key escape, wait SECONDS, show OBJECT");
        // Every other path, the usage text included, runs one frame.
        Engine.Run(Engine.FRAME);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses with a dot in any locale. Any other text throws
    /// FormatException, which Program catches.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    object Argument(string text)
    {
        bool flag;
        // bool.TryParse ignores case, so "True" becomes a bool. Any other text must name an
        // object, or it throws KeyNotFoundException.
        return bool.TryParse(text, out flag) ? flag : (object)objects[text];
    }

    /// <summary>
    /// The screens shown, the wolf and the current prey.
    /// </summary>
    public string Status()
    {
        // Listed in this fixed order, and only when active in the hierarchy, so a screen under an
        // inactive parent is left out.
        var shown = new[] { "MainScreen", "DialogScreen", "CreateCharacterScreen", "HudScreen", "SkillsScreen", "MenuCamera" }.Where(n => objects[n].activeInHierarchy);
        string status = "[" + string.Join(", ", shown) + "]";
        // activeSelf checks only the camera's own flag, not its parents'.
        if (objects["MenuCamera"].activeSelf)
            status += string.Format(" menu camera facing {0:0}", objects["MenuCamera"].transform.rotation.eulerAngles.y);
        if (player.gameObject.activeInHierarchy)
            status += string.Format(" wolf {0} facing {6:0} view {7:0} HP {1:0}/{2:0} level {3} exp {4}/{5}", player.transform.position, player.HpCurrent, player.HpMax, Account.Level, Account.Exp, Account.ExpToNextLevel,
                player.transform.rotation.eulerAngles.y, Camera.main.fieldOfView);
        // Only a target with an NpcAI component adds a prey section.
        var prey = spawner.targetNpc == null ? null : spawner.targetNpc.GetComponent<NpcAI>();
        if (prey != null)
            status += string.Format(" | {0} {5} HP {1:0} at {2:0.0}{3}{4}", prey.gameObject.name, prey.HpCurrent, Vector3.Distance(prey.transform.position, player.transform.position),
                prey.IsAlive() ? "" : " dead", prey.IsIdle() ? " idle" : " " + prey.aiState, prey.transform.position);
        // Pack members share the NPC tag with prey; only objects with PackMemberAI are listed
        // here.
        foreach (var member in GameObject.FindGameObjectsWithTag(Tags.NPC).Select(o => o.GetComponent<PackMemberAI>()).Where(m => m != null))
            status += string.Format(" | member {0} {1} {2}", member.memberNumber, member.transform.position, member.aiState);
        return status;
    }
}
