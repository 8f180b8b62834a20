using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cylevex.AtlasSampleScene;
using Atlas.MappingComponents.Sandbox;
using FistVR;
using Modmas2025;
using Modmas2026.Modmas_2026;
using Modmas26;
using UnityEngine;

/// <summary>
/// The start: does the loader's part, builds in code the objects that the scene would hold, then
/// runs frames and plays the player's part, printing what happens.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The loader puts the plug-in on an object; its Awake registers the scene.
        new GameObject("BepInEx").AddComponent<Modmas_2026Plugin>();
        RunPASystem();
        RunCaptureTheFlag();
        RunGiftHunt();
        RunBattlefieldAndCivvies();
    }

    private static void RunPASystem()
    {
        Console.WriteLine("\n== Mall PA system");
        var speakers = new[] { Engine.Load<AudioSource>("Speaker 1", Vector3.zero), Engine.Load<AudioSource>("Speaker 2", Vector3.one) };
        var pa = Engine.Load<MallPASystem>("PA", Vector3.zero, p =>
        {
            p.speakers = speakers;
            p.songVolume = 0.8f;
            p.psaVolume = 1f;
            p.UsesPAClips = true;
            p.songs = new List<AudioClip> { new AudioClip("Jingle Mall", 3f), new AudioClip("Tinsel Town", 4f), new AudioClip("Cart Carol", 5f) };
            p.announcements = new List<AudioClip> { new AudioClip("Lost child at desk 3", 2f), new AudioClip("Store closes at 9", 2f) };
        });
        var seen = new AudioClip[speakers.Length];
        Action print = () =>
        {
            for (int i = 0; i < speakers.Length; i++)
            {
                if (speakers[i].Playing != seen[i] && speakers[i].Playing != null)
                    Console.WriteLine($"t={Time.time:0.00} {speakers[i].name} plays {speakers[i].Playing.name} at volume {speakers[i].volume}");
                seen[i] = speakers[i].Playing;
            }
        };
        print();
        Engine.Run(26f, print);
        pa.gameObject.SetActive(false);
        Console.WriteLine($"PA disabled: {string.Join(", ", speakers.Select(s => s.name + (s.isPlaying ? " playing" : " stopped")))}");
    }

    private static void RunCaptureTheFlag()
    {
        Console.WriteLine("\n== Capture the flag");
        var manager = Engine.Load<CTF_Manager>("CTF Manager", Vector3.zero);
        foreach (var (team, x) in new[] { (CTF_Team.Red, 20f), (CTF_Team.Blue, 40f) })
        {
            var zone = Engine.Load<Collider>(team + " zone", new Vector3(x, 0f, 0f), c => c.isTrigger = true);
            zone.transform.localScale = new Vector3(4f, 4f, 4f);
            zone.gameObject.AddComponent<CTF_CaptureZone>().Team = team;
            zone.GetComponent<CTF_CaptureZone>().Manager = manager;
        }
        var red = Engine.Load<CTF_Flag>("Red flag", new Vector3(20f, 0f, 8f), f => f.Team = CTF_Team.Red);
        var blue = Engine.Load<CTF_Flag>("Blue flag", new Vector3(40f, 0f, 8f), f => f.Team = CTF_Team.Blue);
        red.gameObject.AddComponent<Collider>();
        blue.gameObject.AddComponent<Collider>();
        Engine.Frame();
        foreach (var flag in new[] { red, blue })
        {
            flag.transform.position = new Vector3(40f, 0f, 0f);
            Engine.Frame();
            Console.WriteLine($"{flag.name} carried into the Blue zone: Red {manager.RedScore}, Blue {manager.BlueScore}; flag now at {flag.transform.position}");
        }
    }

    private static ModmasHintBoard board;
    private static GameObject[] hints;

    private static void RunGiftHunt()
    {
        Console.WriteLine("\n== Gift hunt");
        hints = Enumerable.Range(0, 3).Select(i => new GameObject("Hint " + i)).ToArray();
        board = Engine.Load<ModmasHintBoard>("Hint board", Vector3.zero, b =>
        {
            b.giftHintObjects = hints;
            Engine.SetField(b, "mod_folder_name", "saves");
        });
        Engine.Frame();
        PrintBoard("Board at start");

        var bow = Engine.Load<FVRPhysicalObject>("Gift bow", new Vector3(2f, 0f, 1f), o => o.ObjectWrapper = new FVRObject { ItemID = "GiftBow" });
        Engine.Load<Modmas26GiftSpawner>("Gift spawner", Vector3.zero, s =>
        {
            s.HintBoard = board;
            s.GiftNumber = 0;
            s.GiftID = "GiftBow";
        });
        var shootable = Engine.Load<Modmas26GiftSpawnerShootable>("Shootable gift", new Vector3(5f, 2f, 5f), s =>
        {
            s.HintBoard = board;
            s.GiftNumber = 1;
            s.GiftID = "GiftNut";
            s.OSP = s.gameObject.AddComponent<ObjectSpawnPoint>();
            s.OSP.ItemID = "GiftNut";
            s.PSys = s.gameObject.AddComponent<ParticleSystem>();
            s.ASource = s.gameObject.AddComponent<AudioSource>();
            s.AClip = new AudioClip("Crack", 1f);
            s.NumParticles = 12;
        });
        Engine.Load<Modmas26AmmoBoxSpawner>("Ammo box spawner", new Vector3(3f, 0f, -2f), a =>
        {
            a.Type = FireArmRoundType.a12gauge;
            a.Class = FireArmRoundClass.Tracer;
        });
        Engine.Run(3.5f);
        PrintTags();
        foreach (var box in UnityEngine.Object.FindObjectsOfType<CartridgeBox>())
            Console.WriteLine($"Ammo box at {box.transform.position}: {box.RoundType}, {box.RoundClass}");

        foreach (var kinetic in new[] { 0.3f, 40f })
        {
            shootable.Damage(new Damage { Class = Damage.DamageClass.Projectile, Dam_TotalKinetic = kinetic });
            Console.WriteLine($"Hit of {kinetic} kinetic: sound {(shootable.ASource.isPlaying ? "plays" : "silent")}, {shootable.PSys.Emitted} particles");
        }
        Engine.Run(1f);
        PrintTags();

        bow.IsHeld = true;
        UnityEngine.Object.FindObjectsOfType<FVRPhysicalObject>().First(o => o.ObjectWrapper?.ItemID == "GiftNut").IsHeld = true;
        Engine.Frame();
        PrintBoard("Both gifts held");
        board.MakeGiftFound(7);
    }

    private static void PrintTags()
    {
        foreach (var checker in UnityEngine.Object.FindObjectsOfType<Modmas26ItemGrabChecker>())
            Console.WriteLine($"Tagged {checker.PO.ObjectWrapper.ItemID} at {checker.transform.position} for hint {checker.HintIndex}");
    }

    private static void PrintBoard(string when)
    {
        Console.WriteLine($"{when}: hints shown [{string.Join(", ", hints.Where(h => h.activeSelf).Select(h => h.name))}]; save file {File.ReadAllText("saves/hintboard_save.json")}");
    }

    private static void RunBattlefieldAndCivvies()
    {
        Console.WriteLine("\n== Battlefield and civvies");
        GM.CurrentPlayerBody = Engine.Load<FVRPlayerBody>("Player", Vector3.zero);
        GM.CurrentPlayerRoot = GM.CurrentPlayerBody.transform;
        var names = new[] { "None", "Elf Trooper", "Nutcracker", "Shopper", "Mall Santa" };
        for (int id = 1; id < names.Length; id++)
            ManagerSingleton<IM>.Instance.odicSosigObjsByID[(SosigEnemyID)id] = new SosigEnemyTemplate { DisplayName = names[id] };
        Func<string, float, float, Transform> volume = (name, x, z) =>
        {
            var t = new GameObject(name).transform;
            t.position = new Vector3(x, 0f, z);
            t.localScale = new Vector3(4f, 1f, 4f);
            return t;
        };
        var wanderLine = new SosigSpeechSet { OnWander = { new AudioClip("Ho ho ho", 2f) } };

        var teams = new[] { 1, 2 }.Select(iff => new ModmasBattlefieldTeam
        {
            spawnPoints = new[] { volume("Spawn " + iff + "a", iff * 30f, -5f), volume("Spawn " + iff + "b", iff * 30f, 5f) },
            maxSosigs = 3,
            sosigID = new[] { iff },
            sosigIFF = iff
        }).ToArray();
        var battlefield = Engine.Load<ModmasBattlefield>("Battlefield", Vector3.zero, b =>
        {
            Engine.SetField(b, "teams", teams);
            Engine.SetField(b, "assaultVolume", volume("Assault volume", 45f, 0f));
        }, false);
        var civvies = new[] { 3, 3, 4 }.Select(id => new ModmasCivvie
        {
            id = id,
            speechSetOverride = id == 4 ? wanderLine : null,
            pathPositions = new List<Vector3>(),
            pathRotations = new List<Vector3>()
        }).ToArray();
        var civvieManager = Engine.Load<ModmasCivvieManager>("Civvie manager", Vector3.zero, m =>
        {
            Engine.SetField(m, "civvies", civvies);
            Engine.SetField(m, "spawnVolumes", new[] { volume("Mall door", 0f, -20f), volume("Parking", 10f, -20f) });
            Engine.SetField(m, "wanderVolumes", new[] { volume("Food court", 0f, -40f), volume("Toy shop", 10f, -40f) });
            Engine.SetField(m, "pathPointsAmmount", 4);
            Engine.SetField(m, "respawnTime", 3f);
        });
        var seen = new Sosig[civvies.Length];
        Action printCivvies = () =>
        {
            for (int i = 0; i < civvies.Length; i++)
            {
                var sosig = civvies[i].mySos;
                if (sosig != null && sosig != seen[i])
                    Console.WriteLine($"t={Time.time:0.00} civvie {i} {sosig.name} {(seen[i] == null ? "spawned" : "respawned")} at {sosig.transform.position}, walks {sosig.PathSpeed} a path of {sosig.PathPositions.Count} points from {sosig.PathPositions[0]}");
                seen[i] = sosig ?? seen[i];
            }
        };
        Action printTeams = () =>
        {
            foreach (var team in teams)
                Console.WriteLine($"t={Time.time:0.00} team {team.sosigIFF}: {UnityEngine.Object.FindObjectsOfType<Sosig>().Count(s => s.IFF == team.sosigIFF)} live, sent to {string.Join(" ", team.spawnedSosigs.Select(s => s.TargetPoint))}");
        };

        var button = Engine.Load<Modmas26BattlefieldButton>("Battlefield button", Vector3.zero, b =>
        {
            b.Bf = battlefield.gameObject;
            b.OtherThing = new GameObject("Closed sign");
            b.Anim = b.gameObject.AddComponent<Animator>();
            b.PressAnim = "Press";
            b.Sound = new AudioEvent { Clips = { new AudioClip("Click", 0.2f) } };
        });
        Action press = () =>
        {
            button.SimpleInteraction(null);
            Console.WriteLine($"Button pressed: battlefield {(battlefield.gameObject.activeSelf ? "on" : "off")}, sign {(button.OtherThing.activeSelf ? "shown" : "hidden")}, animation {button.Anim.State}");
        };
        press();
        Engine.Run(6f, printCivvies);
        printTeams();

        teams[0].spawnedSosigs[0].BodyState = Sosig.SosigBodyState.Dead;
        teams[1].spawnedSosigs[0].BodyState = Sosig.SosigBodyState.Dead;
        civvies[2].mySos.BodyState = Sosig.SosigBodyState.Dead;
        Console.WriteLine($"t={Time.time:0.00} killed one sosig of each team and civvie 2");
        Engine.Run(5f, printCivvies);
        printTeams();

        GM.CurrentPlayerBody.Health = 0f;
        Engine.Run(2f);
        printTeams();
        Console.WriteLine($"Player died: {UnityEngine.Object.FindObjectsOfType<Sosig>().Count(s => s.IFF != -1)} battlefield sosigs remain, {civvies.Count(c => c.mySos)} civvies walk on");
        press();
        civvieManager.gameObject.SetActive(false);
        Engine.Frame();
        Console.WriteLine($"Battlefield and civvie manager disabled: {UnityEngine.Object.FindObjectsOfType<Sosig>().Length} sosigs remain");
    }
}
