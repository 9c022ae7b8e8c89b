/*
 * Game tests that build a scene, drive it with Execute commands ("send", "show", "key", "wait")
 * and check labels, object activity, Account values and the captured console. NewScene points
 * Console at a StringWriter so that lines from Engine.Print can be searched, and it picks the
 * PlayerPrefs file, either a new empty one or the one an earlier scene saved.
 * InterstitialAd.noFill, Time, Account and the console are static and shared, so the assembly
 * attribute makes the tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit makes a new GameTests for each test, so this holds only the current test's lines,
    /// across every scene it builds.
    /// </summary>
    StringWriter output = new StringWriter();
    Scene scene;

    /// <summary>
    /// With prefs null a new temp path is taken and its file deleted, so the game finds no save;
    /// passing the path again reloads what the earlier scene wrote. started presses New Game at
    /// once.
    /// </summary>
    Scene NewScene(bool started, string prefs = null)
    {
        PlayerPrefs.path = prefs ?? Path.GetTempFileName();
        if (prefs == null)
            File.Delete(PlayerPrefs.path);
        Console.SetOut(output);
        scene = new Scene();
        if (started)
            scene.Execute("send MainScreen ButtonNewGame");
        return scene;
    }

    PlayerController Player { get { return scene.player; } }

    /// <summary>
    /// Puts a prey kind ahead of the wolf, facing the way given, as the spawner's target.
    /// </summary>
    NpcAI Prey(int kind, float ahead, float yaw = 0)
    {
        // yaw is a world heading, not one relative to the wolf: 180 makes the prey face world -z
        // whichever way the wolf looks.
        var prey = (GameObject)UnityEngine.Object.Instantiate(scene.preys[kind], Player.transform.position + Player.transform.forward * ahead, Quaternion.Euler(0, yaw, 0));
        scene.spawner.targetNpc = prey;
        // The wait runs frames, so the copy gets Start on the first of them and the game can react
        // to the new target before the caller reads it.
        scene.Execute("wait 0.6");
        return prey.GetComponent<NpcAI>();
    }

    /// <summary>
    /// Gives the text of the UILabel on a named scene object; a missing label throws
    /// NullReferenceException here.
    /// </summary>
    string Label(string name) { return scene.objects[name].GetComponent<UILabel>().text; }

    [Fact]
    public void ContinueNeedsASavedGameAndKeepsItsProgress()
    {
        NewScene(false);
        // With no save, Continue shows as disabled and pressing it leaves the main screen up.
        Assert.Equal(UIButtonColor.State.Disabled, scene.objects["ButtonContinue"].GetComponent<UIButtonColor>().state);
        scene.Execute("send MainScreen ButtonContinue");
        Assert.True(scene.objects["MainScreen"].activeSelf);
        scene.Execute("send MainScreen ButtonNewGame");
        // Killing a hare earns exp (40, as the last assert shows), so the save written here has
        // progress to bring back.
        Prey(0, 3).AddDamage(200, Player.gameObject, false);

        // Reusing PlayerPrefs.path makes the second scene read the first scene's save, not start
        // clean.
        NewScene(false, PlayerPrefs.path);
        Assert.False(Account.IsNewGame);
        scene.Execute("send MainScreen ButtonContinue");
        Assert.False(scene.objects["MenuCamera"].activeSelf);
        Assert.True(scene.objects["HudScreen"].activeSelf && Player.gameObject.activeSelf);
        Assert.Equal(40, Account.Exp);
    }

    [Fact]
    public void NewGameOverASaveAsksFirst()
    {
        // The first scene starts a game so that a save exists; the second, on the same file, has
        // progress that New Game must ask about.
        NewScene(true);
        NewScene(false, PlayerPrefs.path);
        scene.Execute("send MainScreen ButtonNewGame");
        Assert.Equal("Start a new game? Your wolf's progress will be lost.", Label("DialogText"));
        scene.Execute("send DialogScreen Canceled");
        scene.Execute("send MainScreen ButtonNewGame");
        // Cancel and then Escape must each close the dialog without starting a game, so after both
        // neither the dialog nor the wolf is active.
        scene.Execute("key escape");
        Assert.False(scene.objects["DialogScreen"].activeSelf || Player.gameObject.activeSelf);

        scene.Execute("send MainScreen ButtonNewGame");
        scene.Execute("send DialogScreen Confirmed");
        // Confirming starts over with Black fur, the wolf and Puppy2 active, and the CreateChar
        // analytics event printed.
        Assert.Equal(Account.CharColor.Black, Account.CharColorData);
        Assert.True(Player.gameObject.activeSelf && scene.objects["Puppy2"].activeSelf);
        Assert.Contains("Analytics event CreateChar", output.ToString());
    }

    [Fact]
    public void QuitAsksAndEscapeCloses()
    {
        NewScene(false);
        // The first Escape on the main screen opens the quit question and the second closes it.
        scene.Execute("key escape");
        Assert.Contains("Leave the forest?", output.ToString());
        scene.Execute("key escape");
        Assert.False(scene.objects["DialogScreen"].activeSelf);

        // A main screen made after the dialog updates after it; Escape still only closes it.
        var lateMainScreen = (GameObject)UnityEngine.Object.Instantiate(scene.objects["MainScreen"]);
        // With the original hidden only the copy handles these two presses, which must open the
        // dialog and then close it.
        scene.objects["MainScreen"].SetActive(false);
        scene.Execute("key escape");
        scene.Execute("key escape");
        Assert.False(scene.objects["DialogScreen"].activeSelf);
        // The copy is hidden and the original shown again, so the quit button and its confirmation
        // reach one main screen.
        lateMainScreen.SetActive(false);
        scene.objects["MainScreen"].SetActive(true);
        scene.Execute("send MainScreen ButtonQuit");
        scene.Execute("send DialogScreen Confirmed");
        // isQuitting is a static flag that Engine.Reset sets back to false.
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void MenuShowsAdsAndOpensPages()
    {
        NewScene(false);
        // Two presses are made; the checks need only one "Ad shown" line, so at least one press
        // must have found a loaded ad.
        scene.Execute("send MainScreen ButtonWatchAds");
        scene.Execute("send MainScreen ButtonWatchAds");
        scene.Execute("send MainScreen ButtonFB");
        scene.Execute("send MainScreen ButtonVK");
        string printed = output.ToString();
        Assert.Contains("Ad shown", printed);
        Assert.Contains("Analytics event MenuWatchAds", printed);
        Assert.Contains("Browser opens https://www.facebook.com/", printed);
        Assert.Contains("Browser opens https://vk.com/", printed);
    }

    [Fact]
    public void GameStartSchedulesTheNotificationAndRetriesTheAd()
    {
        NewScene(false);
        // With noFill set, every load on the stub interstitial fails and raises OnAdFailedToLoad
        // with a "No fill for" message; the flag is cleared before New Game, so a later retry can
        // load.
        InterstitialAd.noFill = true;
        scene.Execute("send MainScreen ButtonWatchAds");
        scene.Execute("send MainScreen ButtonWatchAds");
        InterstitialAd.noFill = false;
        scene.Execute("send MainScreen ButtonNewGame");
        // After 4 s the notification and the load failure are printed and SHOWN is not yet there;
        // 5 s more must bring it.
        scene.Execute("wait 4");
        Assert.Contains("Notification 1488 in 86100 s: The forest is waiting / Your pack is hungry.", output.ToString());
        Assert.Contains("Ad failed to load: No fill", output.ToString());
        Assert.DoesNotContain("SHOWN", output.ToString());
        scene.Execute("wait 5");
        Assert.Contains("SHOWN", output.ToString());
    }

    [Fact]
    public void CharacterScreenPicksFurAndBackReturns()
    {
        NewScene(false);
        // The menu wolf's shared material is kept, so its texture name tells which fur the picker
        // applied.
        var fur = scene.objects["MenuWolfBody"].GetComponent<SkinnedMeshRenderer>().sharedMaterial;
        scene.Execute("show CreateCharacterScreen");
        scene.Execute("send CreateCharacterScreen ButtonColor Button2");
        scene.Execute("send CreateCharacterScreen ButtonColor ButtonBack");
        // Back after picking Button2 still leaves White fur on the menu wolf.
        Assert.Equal("White", fur.mainTexture.name);
        scene.Execute("key escape");
        Assert.True(scene.objects["MainScreen"].activeSelf && !scene.objects["CreateCharacterScreen"].activeSelf);
        scene.Execute("wait 3");
        // Three seconds after Escape the menu camera must sit exactly on MenuCameraAnchor1, since
        // Vector3 is compared field by field.
        Assert.Equal(scene.objects["MenuCameraAnchor1"].transform.position, scene.objects["MenuCamera"].transform.position);

        scene.Execute("show CreateCharacterScreen");
        scene.Execute("send CreateCharacterScreen ButtonColor Button1");
        scene.Execute("send CreateCharacterScreen ButtonStart");
        Assert.Equal(Account.CharColor.Red, Account.CharColorData);
        // Button1 gives Red, which the prefs file stores as color=0.
        Assert.Contains("color=0", File.ReadAllText(PlayerPrefs.path));
        Assert.True(Player.gameObject.activeSelf);
    }

    [Fact]
    public void DraggedMenuCameraTurnsBack()
    {
        NewScene(false);
        var camera = scene.objects["MenuCamera"].transform;
        // A drag of 50 along x turns the camera to 10 degrees of yaw, checked to 2 decimals;
        // within 4 s it must turn back until its forward has no x part.
        scene.Execute("send TouchCamera OnDrag 50 0");
        Assert.Equal(10, camera.rotation.eulerAngles.y, 2);
        scene.Execute("wait 4");
        Assert.Equal(0, camera.forward.x, 3);
    }

    [Fact]
    public void JoystickMovesTurnsDashesAndJumps()
    {
        NewScene(true);
        // A drag of -60 on y must carry the wolf to a z between 105.5 and 106.5 within 1 s and
        // play step sounds; a drag of 30 on x then turns it toward -x.
        scene.Execute("send Joystick OnDrag 0 -60");
        scene.Execute("wait 1");
        Assert.InRange(Player.transform.position.z, 105.5f, 106.5f);
        Assert.Contains("Sound step", output.ToString());
        scene.Execute("send Joystick OnDrag 30 0");
        scene.Execute("wait 0.5");
        Assert.True(Player.transform.forward.x < -0.1f);
        Assert.True(Player.tweenRotation.to.y < -10);
        scene.Execute("send Joystick OnPress false");
        scene.Execute("send HudScreen ButtonAction");
        scene.Execute("wait 1");
        // The waits of 1 and 2.2 s put the second check 3.2 s after the dash press: 80 degrees of
        // view during the dash, 60 again and Speed 6 after it.
        Assert.Equal(80, Camera.main.fieldOfView, 0);
        scene.Execute("wait 2.2");
        Assert.Equal(60, Camera.main.fieldOfView, 0);
        Assert.Equal(6, Player.Speed);

        scene.Execute("send HudScreen ButtonJump");
        Assert.True(Player.transform.position.y > 0);
        scene.Execute("wait 2");
        // The first jump lifts y above 0 on the very frame of the press; moved to (150, 0, 370)
        // facing +z, the wolf must stay on the ground when it jumps.
        Player.transform.position = new Vector3(150, 0, 370);
        Player.transform.rotation = Quaternion.identity;
        scene.Execute("send HudScreen ButtonJump");
        Assert.Equal(0, Player.transform.position.y);
    }

    [Fact]
    public void StealthFollowsPreyAndSpeed()
    {
        NewScene(true);
        // Before any target exists the label reads "No prey near"; with a hare 20 ahead it reads
        // Hidden until the stick is pushed fully and the wolf is Visible.
        scene.Execute("wait 0.6");
        Assert.Equal("No prey near", Label("StealthLabel"));
        Prey(0, 20);
        Assert.Equal("Hidden", Label("StealthLabel"));
        scene.Execute("send Joystick OnDrag 0 -60");
        scene.Execute("wait 0.5");
        Assert.Equal("Visible", Label("StealthLabel"));
    }

    [Fact]
    public void SpawnerPlacesAllowedPreyAndReplacesFarOnes()
    {
        NewScene(true);
        // From (20, 0, 20) the first target must be a hare clone on the ground with x from 30 to
        // 50 and z from 30 to 60.
        Player.transform.position = new Vector3(20, 0, 20);
        scene.Execute("wait 4.2");
        var first = scene.spawner.targetNpc;
        Assert.Equal("Hare(Clone)", first.name);
        Vector3 at = first.transform.position;
        Assert.True(at.x >= 30 && at.z >= 30 && at.y == 0 && at.x <= 50 && at.z <= 60);
        Player.transform.position = new Vector3(200, 0, 200);
        scene.Execute("wait 9");
        // first == null uses Object's overloaded ==, which is true once the clone is destroyed
        // even though the reference remains.
        Assert.True(first == null && scene.spawner.targetNpc != null);

        Account.AddExp(4500);
        // npcsList is private and is read by reflection; renaming it makes GetField return null
        // and the test fail with NullReferenceException.
        var kinds = (System.Collections.IList)typeof(NpcSpawnController).GetField("npcsList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene.spawner);
        Assert.Equal(5, kinds.Count);
    }

    [Fact]
    public void PreyHearsRunningNotCreepingAndFleesUntilFar()
    {
        NewScene(true);
        var hare = Prey(0, 8);
        // A drag of -30 counts as creeping: the hare 8 ahead stays idle for the first second, and
        // the same drag for a second more must make it escape.
        scene.Execute("send Joystick OnDrag 0 -30");
        scene.Execute("wait 1");
        Assert.True(hare.IsIdle());
        scene.Execute("send Joystick OnDrag 0 -30");
        scene.Execute("wait 1");
        Assert.Equal(NpcAI.AiState.Escape, hare.aiState);
        scene.Execute("send Joystick OnPress false");
        // Six seconds after release the hare must be idle again and farther than ESCAPE_DISTANCE
        // from the wolf.
        scene.Execute("wait 6");
        Assert.True(hare.IsIdle());
        Assert.True(Vector3.Distance(hare.transform.position, Player.transform.position) > NpcAI.ESCAPE_DISTANCE);
    }

    [Fact]
    public void PreySeesTheWolfAndTheBoarFights()
    {
        NewScene(true);
        // Both prey face world -z; the hare must not stay idle, and the boar (kind 4) must attack
        // within 3 s, hurt the wolf and raise a popup whose colour prints with a red channel of
        // FF.
        Assert.False(Prey(0, 12, 180).IsIdle());
        var boar = Prey(4, 12, 180);
        scene.Execute("wait 3");
        Assert.Equal(NpcAI.AiState.Attack, boar.aiState);
        Assert.True(Player.HpCurrent < 100);
        Assert.Contains("Popup(Clone) #FF", output.ToString());
    }

    [Fact]
    public void HiddenTakedownCritsKillsAndFeeds()
    {
        NewScene(true);
        var hare = Prey(0, 3);
        // The attack button is Normal with a hare 3 ahead; the takedown halves timeScale, which is
        // 1 again by 1.2 s.
        Assert.Equal(UIButtonColor.State.Normal, scene.objects["ButtonAttack"].GetComponent<UIButtonColor>().state);
        scene.Execute("send HudScreen ButtonAttack");
        Assert.Equal(0.5f, Time.timeScale);
        scene.Execute("wait 1.2");
        Assert.Equal(1, Time.timeScale);
        Assert.False(hare.IsAlive());
        // The hidden kill must print a x4 critical, a hit sound and +40 exp and leave a Blood
        // clone.
        Assert.Contains("Critical x4!", output.ToString());
        Assert.Contains("Sound hit", output.ToString());
        Assert.Contains("+40 exp", output.ToString());
        Assert.Equal(40, Account.Exp);
        Assert.NotNull(GameObject.Find("Blood(Clone)"));

        // HP is lowered to 50 so eating has room to heal: 3.1 s of eating, with input off, bring
        // it to 70.
        Player.HpCurrent = 50;
        Assert.Equal("Eat", Label("ButtonEat"));
        scene.Execute("send HudScreen ButtonEat");
        Assert.False(Player.IsInputEnabled);
        scene.Execute("wait 3.1");
        Assert.Equal(70, Player.HpCurrent);
    }

    [Fact]
    public void SeenWolfSwingsPlainlyOncePerHalfSecond()
    {
        NewScene(true);
        // The boar faces world -z and is placed only 3 away.
        var boar = Prey(4, 3, 180);
        scene.Execute("send HudScreen ButtonAttack");
        float hp = boar.HpCurrent;
        scene.Execute("send HudScreen ButtonAttack");
        // The first press must hurt the boar below 120; the second, at once after, must leave its
        // HP and timeScale unchanged.
        Assert.True(hp < 120 && hp == boar.HpCurrent && Time.timeScale == 1);
    }

    [Fact]
    public void LevelsGrowTheWolfThePackAndEndTheGame()
    {
        NewScene(true);
        scene.Execute("show SkillsScreen");
        Player.HpCurrent = 10;
        // Setting the hare's exp to 300 and killing it lifts the account to level 3 at once: HP 10
        // becomes 110, scale 0.825, skill 5 shows at alpha 0.4 and a pack member clone appears.
        Prey(0, 3).exp = 300;
        scene.spawner.targetNpc.GetComponent<NpcAI>().AddDamage(200, Player.gameObject, false);
        scene.Execute("wait 0.1");
        Assert.Equal(3, Account.Level);
        Assert.Equal(110, Player.HpCurrent);
        Assert.Equal(0.825f, Player.transform.localScale.x, 3);
        Assert.Equal("Level up!", Label("NotificationLabel1"));
        Assert.Equal(0.4f, scene.objects["Skill5"].GetComponent<UIWidget>().alpha);
        var member = GameObject.Find("NPC-PackMember(Clone)").GetComponent<PackMemberAI>();
        scene.Execute("send SkillsScreen CloseButton");
        Assert.False(scene.objects["SkillsScreen"].activeSelf);

        // The stick runs for 3 s and is released; 2 s later the member must be 1.5 to 6 units from
        // the wolf.
        scene.Execute("send Joystick OnDrag 0 -60");
        scene.Execute("wait 3");
        scene.Execute("send Joystick OnPress false");
        scene.Execute("wait 2");
        Assert.InRange(Vector3.Distance(member.transform.position, Player.transform.position), 1.5f, 6);

        // 40000 more exp reaches level 25: a full-size member, the game-over text, skill 25 at
        // full alpha and the private packMember2 set, read by reflection.
        Account.AddExp(40000);
        scene.Execute("wait 2.1");
        Assert.Equal(25, Account.Level);
        Assert.Equal(1f, member.transform.localScale.x);
        Assert.Equal("You are the leader of the forest. The game is over!", Label("NotificationLabel1"));
        Assert.Equal(1f, scene.objects["Skill25"].GetComponent<UIWidget>().alpha);
        Assert.NotNull(typeof(PlayerController).GetField("packMember2", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player));
    }

    [Fact]
    public void PackAttacksTheTargetAndEatsTheKill()
    {
        NewScene(true);
        // 300 exp gives the level whose pack member is looked up by name once a frame has run.
        Account.AddExp(300);
        scene.Execute("wait 0.1");
        var member = GameObject.Find("NPC-PackMember(Clone)").GetComponent<PackMemberAI>();
        var boar = Prey(4, 3, 180);
        scene.Execute("send HudScreen ButtonAttack");
        // HP is raised after the first attack, so 3 s of fighting can only show a drop below 1000
        // if the pack took part.
        boar.HpCurrent = 1000;
        scene.Execute("wait 3");
        Assert.True(boar.HpCurrent < 1000);
        // 2000 damage kills the boar, leaving a kill to eat after 0.6 s.
        boar.AddDamage(2000, Player.gameObject, false);
        scene.Execute("wait 0.6");
        // From 20 units off the member walks about 2 s first, so its meal outlasts the wolf's.
        member.transform.position = boar.transform.position + Vector3.right * 20;
        scene.Execute("send HudScreen ButtonEat");
        scene.Execute("wait 3");
        Assert.True(member.GetComponent<Animator>().GetBool(HashIDs.Instance().eat));
        Assert.Equal(NpcAI.AiState.Eat, member.aiState);

        // An attack while the member still eats is not undone when its meal ends.
        Prey(4, 3, 180).HpCurrent = 1000;
        // A second boar with 1000 HP is attacked while the member is still eating; 2.5 s later the
        // member must be in Attack.
        scene.Execute("send HudScreen ButtonAttack");
        scene.Execute("wait 2.5");
        Assert.Equal(NpcAI.AiState.Attack, member.aiState);
    }

    [Fact]
    public void WaterAheadOffersDrink()
    {
        NewScene(true);
        // At (158, 0, 96) the action button reads Drink after 1.1 s; at (150, 0, 150) it is
        // hidden.
        Player.transform.position = new Vector3(158, 0, 96);
        scene.Execute("wait 1.1");
        Assert.Equal("Drink", Label("ButtonEat"));
        Player.transform.position = new Vector3(150, 0, 150);
        scene.Execute("wait 1.1");
        Assert.False(scene.objects["ButtonEat"].activeSelf);
    }

    [Fact]
    public void WolfRegeneratesWithRisingPopupsDiesAndRespawns()
    {
        NewScene(true);
        // From 98 HP, 10 s of regeneration must reach 100 and print +2 HP; the popup then rises 5
        // units in 1 s, checked to 1 decimal, faces +z and is gone 1 s later.
        Player.HpCurrent = 98;
        scene.Execute("wait 10");
        Assert.Equal(100, Player.HpCurrent);
        var popup = GameObject.Find("Popup(Clone)").transform;
        float y = popup.position.y;
        scene.Execute("wait 1");
        Assert.Equal(y + 5, popup.position.y, 1);
        Assert.Equal(1, popup.forward.z, 2);
        scene.Execute("wait 1");
        Assert.Null(GameObject.Find("Popup(Clone)"));
        Assert.Contains("+2 HP", output.ToString());

        Player.transform.position = new Vector3(100, 0, 100);
        // 500 damage sets the dead flag; a drag over the next 3.9 s leaves the wolf at (100, 0,
        // 100), and 0.2 s after release it stands at (150, 0, 100) with 100 HP.
        Player.AddDamage(500, null, false);
        Assert.True(Player.GetComponent<Animator>().GetBool(HashIDs.Instance().deadBool));
        scene.Execute("send Joystick OnDrag 0 -60");
        scene.Execute("wait 3.9");
        Assert.Equal(new Vector3(100, 0, 100), Player.transform.position);
        scene.Execute("send Joystick OnPress false");
        scene.Execute("wait 0.2");
        Assert.Equal(new Vector3(150, 0, 100), Player.transform.position);
        Assert.Equal(100, Player.HpCurrent);
    }
}
