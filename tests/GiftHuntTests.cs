/*
 * Drives the gift hunt behaviours through Engine and checks what they leave in the scene and on
 * disk. Each test builds a hint board over three hint objects with Board(), which points the
 * board's save at a temporary folder. Gift spawners, a shootable gift, an ammo box spawner and a
 * battlefield button are then loaded around it, and time is advanced with Engine.Run or
 * Engine.Frame. Results are read back through Shown, which gives each hint's active flag, and
 * Saved, which gives the raw save text.
 */
using System;
using System.IO;
using System.Linq;
using Atlas.MappingComponents.Sandbox;
using FistVR;
using Modmas26;
using UnityEngine;
using Xunit;

public class GiftHuntTests : SceneTest
{
    /// <summary>
    /// A fresh GUID path is made for each test instance, so one test never reads another's save;
    /// the directory is not created here, so tests that seed a save create it before writing.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private GameObject[] hints;

    private ModmasHintBoard Board()
    {
        // The hint objects are kept in the field before the board loads, so Shown reads exactly
        // the objects the board switches on and off.
        hints = Enumerable.Range(0, 3).Select(i => new GameObject("Hint " + i)).ToArray();
        return Engine.Load<ModmasHintBoard>("Board", Vector3.zero, b =>
        {
            b.giftHintObjects = hints;
            // mod_folder_name is set through Engine.SetField, which sends hintboard_save.json into
            // the temporary folder.
            Engine.SetField(b, "mod_folder_name", folder);
        });
    }

    private bool[] Shown => hints.Select(h => h.activeSelf).ToArray();
    /// <summary>
    /// The save is a JSON object that maps each hint index, written as a string, to "True" or
    /// "False".
    /// </summary>
    private string Saved => File.ReadAllText(Path.Combine(folder, "hintboard_save.json"));

    [Fact]
    public void AGiftInTheSceneIsTaggedAfterTwoSecondsAndShowsAndSavesItsHintWhenHeld()
    {
        var board = Board();
        var gift = Engine.Load<FVRPhysicalObject>("Gift", Vector3.zero, o => o.ObjectWrapper = new FVRObject { ItemID = "Bow" });
        Engine.Load<Modmas26GiftSpawner>("Spawner", Vector3.zero, s =>
        {
            s.HintBoard = board;
            s.GiftNumber = 2;
            s.GiftID = "Bow";
        });
        // At 1.9 seconds the gift has no grab checker yet, but the board has already written an
        // all-False entry for each of its three hints.
        Engine.Run(1.9f);
        Assert.Null(gift.GetComponent<Modmas26ItemGrabChecker>());
        Assert.Equal("{\"0\":\"False\",\"1\":\"False\",\"2\":\"False\"}", Saved);

        // Another 0.2 seconds passes the two-second mark, and the checker appears with HintIndex
        // equal to GiftNumber 2; the hint stays hidden until the gift is held.
        Engine.Run(0.2f);
        Assert.Equal(2, gift.GetComponent<Modmas26ItemGrabChecker>().HintIndex);
        Assert.Equal(new[] { false, false, false }, Shown);
        gift.IsHeld = true;
        // After one frame with IsHeld set, hint 2 shows and its entry in the save turns to "True".
        Engine.Frame();
        Assert.Equal(new[] { false, false, true }, Shown);
        Assert.Equal("{\"0\":\"False\",\"1\":\"False\",\"2\":\"True\"}", Saved);
    }

    /// <summary>
    /// In each case 0.6 is put on the total that the class is measured by: kinetic for Melee and
    /// Explosive, energetic for Projectile.
    /// </summary>
    [Theory]
    [InlineData(Damage.DamageClass.Melee, 0.6f, 0f)]
    [InlineData(Damage.DamageClass.Projectile, 0f, 0.6f)]
    [InlineData(Damage.DamageClass.Explosive, 0.6f, 0f)]
    public void AShootableGiftAnswersOnlyTheFirstHitOfItsClassesAboveTheThreshold(Damage.DamageClass hitClass, float kinetic, float energetic)
    {
        var board = Board();
        var gift = Engine.Load<Modmas26GiftSpawnerShootable>("Nut", new Vector3(1f, 2f, 3f), s =>
        {
            s.HintBoard = board;
            s.GiftNumber = 1;
            s.GiftID = "Nut";
            s.OSP = s.gameObject.AddComponent<ObjectSpawnPoint>();
            s.OSP.ItemID = "Nut";
            s.PSys = s.gameObject.AddComponent<ParticleSystem>();
            s.ASource = s.gameObject.AddComponent<AudioSource>();
            s.AClip = new AudioClip("Crack", 1f);
            s.NumParticles = 5;
        });
        // A hit of 0.5 on both totals stays under the threshold, and an Environment hit of 10 does
        // not count, so after a second nothing has been emitted or spawned.
        gift.Damage(new Damage { Class = hitClass, Dam_TotalKinetic = 0.5f, Dam_TotalEnergetic = 0.5f });
        gift.Damage(new Damage { Class = Damage.DamageClass.Environment, Dam_TotalKinetic = 10f });
        Engine.Run(1f);
        Assert.Equal(0, gift.PSys.Emitted);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FVRPhysicalObject>());

        gift.Damage(new Damage { Class = hitClass, Dam_TotalKinetic = kinetic, Dam_TotalEnergetic = energetic });
        // This follow-up hit of 10 kinetic must not crack the gift a second time; only one burst
        // and one item are expected.
        gift.Damage(new Damage { Class = hitClass, Dam_TotalKinetic = 10f });
        Assert.True(gift.ASource.isPlaying);
        // The crack happens at once: the clip plays and NumParticles, which is 5, are emitted.
        Assert.Equal(5, gift.PSys.Emitted);
        Engine.Run(0.46f);
        var item = Assert.Single(UnityEngine.Object.FindObjectsOfType<FVRPhysicalObject>());
        // Exactly one item spawns at 0.46 seconds, and it carries the spawn point's ItemID and the
        // gift's z of 3.
        Assert.Equal(("Nut", 3f), (item.ObjectWrapper.ItemID, item.transform.position.z));
        Assert.Null(item.GetComponent<Modmas26ItemGrabChecker>());
        // The grab checker is added between 0.46 and 0.52 seconds, and its HintIndex equals
        // GiftNumber 1.
        Engine.Run(0.06f);
        Assert.Equal(1, item.GetComponent<Modmas26ItemGrabChecker>().HintIndex);
    }

    [Fact]
    public void ABoardStartedOverASaveShowsWhatItHoldsAndIgnoresAnIndexOutOfRange()
    {
        string save = "{\"0\":\"True\",\"1\":\"False\",\"2\":\"True\"}";
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "hintboard_save.json"), save);
        var board = Board();
        // One frame lets the board read the seeded save, so hints 0 and 2 show.
        Engine.Frame();
        Assert.Equal(new[] { true, false, true }, Shown);

        // Indexes 3 and -1 lie outside the three hints, so neither changes a hint or rewrites the
        // save.
        board.MakeGiftFound(3);
        board.MakeGiftFound(-1);
        Assert.Equal(new[] { true, false, true }, Shown);
        Assert.Equal(save, Saved);
    }

    [Fact]
    public void ABoardStartedOverASaveWithFewerEntriesCountsTheMissingOnesNotFound()
    {
        Directory.CreateDirectory(folder);
        // This save only holds index 0, so indexes 1 and 2 load as not found.
        File.WriteAllText(Path.Combine(folder, "hintboard_save.json"), "{\"0\":\"True\"}");
        var board = Board();
        Engine.Frame();
        Assert.Equal(new[] { true, false, false }, Shown);

        board.MakeGiftFound(2);
        // Marking index 2 writes an entry for every hint, with "False" filled in for the missing
        // index 1.
        Assert.Equal("{\"0\":\"True\",\"1\":\"False\",\"2\":\"True\"}", Saved);
    }

    [Fact]
    public void TheAmmoBoxSpawnerPlacesOneConfiguredBoxAtItsPlaceAboutThreeSecondsIn()
    {
        Engine.Load<Modmas26AmmoBoxSpawner>("Spawner", new Vector3(1f, 0f, 2f), a =>
        {
            a.Type = FireArmRoundType.a12gauge;
            a.Class = FireArmRoundClass.Tracer;
        });
        // No box exists at 2.9 seconds. By 3.9 seconds there is exactly one, placed at the
        // spawner's x and z of (1, 2) with the configured round type and class.
        Engine.Run(2.9f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CartridgeBox>());

        Engine.Run(1f);
        var box = Assert.Single(UnityEngine.Object.FindObjectsOfType<CartridgeBox>());
        Assert.Equal((1f, 2f), (box.transform.position.x, box.transform.position.z));
        Assert.Equal((FireArmRoundType.a12gauge, FireArmRoundClass.Tracer), (box.RoundType, box.RoundClass));
    }

    [Fact]
    public void TheButtonTogglesTheBattlefieldHidesTheOtherObjectAndPlaysItsAnimation()
    {
        var battlefield = new GameObject("Battlefield");
        var other = new GameObject("Other");
        var button = Engine.Load<Modmas26BattlefieldButton>("Button", Vector3.zero, b =>
        {
            b.Bf = battlefield;
            b.OtherThing = other;
            b.Anim = b.gameObject.AddComponent<Animator>();
            b.PressAnim = "Press";
            b.Sound = new AudioEvent();
        });
        // The first press turns the active battlefield off, hides Other and sets the animator
        // state to PressAnim; the second press turns the battlefield back on.
        button.SimpleInteraction(null);
        Assert.Equal((false, false, "Press"), (battlefield.activeSelf, other.activeSelf, button.Anim.State));
        button.SimpleInteraction(null);
        Assert.True(battlefield.activeSelf);

        // Under an inactive parent the battlefield counts as off, so a press sets it active.
        var parent = new GameObject("Parent");
        battlefield.transform.parent = parent.transform;
        parent.SetActive(false);
        button.SimpleInteraction(null);
        Assert.True(battlefield.activeSelf);
    }
}
