/*
 * Tests the battlefield team spawner and the civvie manager against a player and enemy templates.
 * SosigTest places a player body in GM and registers templates for ids 1 to 4. It also shares a
 * speech set with a single 2-second wander clip, and Live picks sosigs by IFF. Battlefield tests
 * use two teams of IFF 1 and 2, each with two spawn volumes and at most two sosigs, sent toward an
 * assault volume. Civvie tests use civvies 3 and 4, with one spawn and one wander volume, three
 * path points and a 2-second respawn. Private fields are set through Engine.SetField.
 */
using System.Collections.Generic;
using System.Linq;
using FistVR;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public abstract class SosigTest : SceneTest
{
    /// <summary>
    /// Only team 1 and civvie 3 receive this speech set; the others get null as their override.
    /// </summary>
    protected readonly SosigSpeechSet speech = new SosigSpeechSet { OnWander = { new AudioClip("Hello", 2f) } };

    protected SosigTest()
    {
        GM.CurrentPlayerBody = Engine.Load<FVRPlayerBody>("Player", Vector3.zero);
        GM.CurrentPlayerRoot = GM.CurrentPlayerBody.transform;
        // Templates for ids 1 to 4 cover the team sosigID values 1 and 2 as well as civvie ids 3
        // and 4.
        for (int id = 1; id <= 4; id++)
            ManagerSingleton<IM>.Instance.odicSosigObjsByID[(SosigEnemyID)id] = new SosigEnemyTemplate { DisplayName = "Sosig " + id };
    }

    protected static Sosig[] Live(int iff)
    {
        // Civvies are read back with an IFF of -1, and team sosigs with their team's IFF.
        return Object.FindObjectsOfType<Sosig>().Where(s => s.IFF == iff).ToArray();
    }
}

public class BattlefieldTests : SosigTest
{
    private readonly ModmasBattlefieldTeam[] teams;
    private readonly Transform assault = Volume(0f, 50f);
    private readonly ModmasBattlefield battlefield;

    public BattlefieldTests()
    {
        // Both spawn volumes of a team sit at x = iff * 20, which puts team 1 at (20, 0) and team
        // 2 at (40, 0).
        teams = new[] { 1, 2 }.Select(iff => new ModmasBattlefieldTeam
        {
            spawnPoints = new[] { Volume(iff * 20f, 0f), Volume(iff * 20f, 0f) },
            maxSosigs = 2,
            sosigID = new[] { iff },
            sosigIFF = iff,
            speechSetOverride = iff == 1 ? speech : null
        }).ToArray();
        battlefield = Engine.Load<ModmasBattlefield>("Battlefield", Vector3.zero, b =>
        {
            Engine.SetField(b, "teams", teams);
            Engine.SetField(b, "assaultVolume", assault);
        });
    }

    [Fact]
    public void EachTeamSpawnsAtItsSpawnPointWithItsIFFAndIsSentIntoTheAssaultVolume()
    {
        Engine.Run(0.1f);
        foreach (var team in teams)
        {
            // After 0.1 seconds there is one sosig per team. It stands on the floor within 2 units
            // of its spawn, has an Assault order with a target inside the assault volume at (0,
            // 50), and uses its team's speech override.
            var sosig = Assert.Single(Live(team.sosigIFF));
            Assert.True(OnFloorIn(sosig.transform.position, team.spawnPoints[0], 2f));
            Assert.Equal(Sosig.SosigOrder.Assault, sosig.CurrentOrder);
            Assert.True(OnFloorIn(sosig.TargetPoint, assault, 2f));
            Assert.Equal(team.speechSetOverride, sosig.Speech);
        }
    }

    [Fact]
    public void ATeamSpawnsOnceASpawnDelayWhileItsCountIsBelowMaxSosigs()
    {
        Engine.Run(0.9f);
        // One sosig per team appears at the start, and a second appears between 0.9 and 1.1
        // seconds; after that, maxSosigs of 2 holds the count.
        Assert.Equal((1, 1), (Live(1).Length, Live(2).Length));
        Engine.Run(0.2f);
        Assert.Equal((2, 2), (Live(1).Length, Live(2).Length));
        Engine.Run(5f);
        Assert.Equal((2, 2), (Live(1).Length, Live(2).Length));
    }

    [Fact]
    public void ADeadSosigStopsCountingAndIsClearedFourSecondsOn()
    {
        Engine.Run(5f);
        var dead = teams[0].spawnedSosigs[0];
        dead.BodyState = Sosig.SosigBodyState.Dead;
        // Within 1.1 seconds the dead sosig leaves spawnedSosigs, and a replacement brings the
        // count back to 2. The dead object still exists until it is destroyed between 4.1 and 7.1
        // seconds.
        Engine.Run(1.1f);
        Assert.DoesNotContain(dead, teams[0].spawnedSosigs);
        Assert.Equal(2, teams[0].spawnedSosigs.Count);
        Assert.True(dead);
        Engine.Run(3f);
        Assert.False(dead);
    }

    [Fact]
    public void ThePlayersDeathAndDisablingDespawnEverySosigAndStopSpawning()
    {
        Engine.Run(5f);
        // Zero health despawns every sosig within 2 seconds. Restoring health does not restart
        // spawning; only turning the object off and on again does.
        GM.CurrentPlayerBody.Health = 0f;
        Engine.Run(2f);
        Assert.Empty(Object.FindObjectsOfType<Sosig>());
        GM.CurrentPlayerBody.Health = 1f;
        Engine.Run(2f);
        Assert.Empty(Object.FindObjectsOfType<Sosig>());

        battlefield.gameObject.SetActive(false);
        battlefield.gameObject.SetActive(true);
        Engine.Run(0.1f);
        Assert.NotEmpty(Object.FindObjectsOfType<Sosig>());
        // Disabling despawns every sosig within one frame.
        battlefield.gameObject.SetActive(false);
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<Sosig>());
    }

    [Fact]
    public void TheStaticHelpersGiveAPointInAVolumeAndSnapToTheNavmeshBelow()
    {
        var volume = Volume(10f, 20f);
        volume.localScale = new Vector3(1f, 1f, 4f);
        // Turning by 90 degrees about y lays the volume's 4-unit z scale along x. Points then span
        // x 8 to 12 and z 19.5 to 20.5, with y within 0.5 of the floor.
        volume.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        var points = Enumerable.Range(0, 20).Select(_ => ModmasBattlefield.RandomNavPointInVolume(volume)).ToList();
        Assert.All(points, point => Assert.Equal((true, true, true), (point.x >= 8f && point.x <= 12f, point.y >= -0.5f && point.y <= 0.5f, point.z >= 19.5f && point.z <= 20.5f)));
        Assert.Equal(0f, ModmasBattlefield.GetValidNavPosition(points[0], 2f).y);

        // A point at y 7 searched within 5 comes back with y 7, while the point searched within 2
        // above moved to the floor at 0.
        Assert.Equal(7f, ModmasBattlefield.GetValidNavPosition(new Vector3(1f, 7f, 2f), 5f).y);
        // From y 40 the downward search lands on the floor at (3, 0, 4).
        Assert.Equal((3f, 0f, 4f), Tuple(ModmasBattlefield.GetClosestValidDownPoint(new Vector3(3f, 40f, 4f))));
    }

    private static (float, float, float) Tuple(Vector3 v)
    {
        return (v.x, v.y, v.z);
    }
}

public class CivvieTests : SosigTest
{
    private readonly ModmasCivvie[] civvies;
    private readonly Transform spawn = Volume(0f, -20f);
    private readonly Transform wander = Volume(0f, -40f);
    private readonly ModmasCivvieManager manager;

    public CivvieTests()
    {
        civvies = new[] { 3, 4 }.Select(id => new ModmasCivvie
        {
            id = id,
            speechSetOverride = id == 3 ? speech : null,
            pathPositions = new List<Vector3>(),
            pathRotations = new List<Vector3>()
        }).ToArray();
        manager = Engine.Load<ModmasCivvieManager>("Civvies", Vector3.zero, m =>
        {
            Engine.SetField(m, "civvies", civvies);
            Engine.SetField(m, "spawnVolumes", new[] { spawn });
            Engine.SetField(m, "wanderVolumes", new[] { wander });
            // pathPointsAmmount of 3 gives each civvie exactly three path points inside the wander
            // volume.
            Engine.SetField(m, "pathPointsAmmount", 3);
            Engine.SetField(m, "respawnTime", 2f);
        });
    }

    [Fact]
    public void EachCivvieSpawnsInASpawnVolumeAndWalksAPathThroughTheWanderVolumes()
    {
        Engine.Run(0.1f);
        var sosigs = Live(-1);
        // Each civvie's mySos is one of the live sosigs with IFF -1, listed in civvie order.
        Assert.Equal(civvies.Select(c => c.mySos), sosigs);
        foreach (var sosig in sosigs)
        {
            Assert.True(OnFloorIn(sosig.transform.position, spawn, 2f));
            Assert.Equal(3, sosig.PathPositions.Count);
            Assert.All(sosig.PathPositions, p => Assert.True(OnFloorIn(p, wander, 2f)));
            Assert.Equal((Sosig.SosigOrder.PathTo, Sosig.SosigMoveSpeed.Walking), (sosig.CurrentOrder, sosig.PathSpeed));
            Assert.Equal(ObstacleAvoidanceType.LowQualityObstacleAvoidance, sosig.GetComponent<NavMeshAgent>().obstacleAvoidanceType);
            Assert.True(sosig.IgnoresNeedForWeapons);
        }
    }

    [Fact]
    public void ADeadCivvieIsClearedAndRespawnsAfterRespawnTimeOnTheSamePath()
    {
        Engine.Run(0.1f);
        var first = civvies[0].mySos;
        var path = first.PathPositions.ToList();
        first.BodyState = Sosig.SosigBodyState.Dead;
        // Two seconds after death the civvie's mySos is cleared. By 2.2 seconds the old sosig is
        // destroyed and a new one walks the same recorded path.
        Engine.Run(1.9f);
        Assert.Null(civvies[0].mySos);

        Engine.Run(0.2f);
        Assert.False(first);
        Assert.True(civvies[0].mySos);
        Assert.Equal(path, civvies[0].mySos.PathPositions);
    }

    [Fact]
    public void OnlyACivvieWithASpeechOverrideSpeaksItsWanderLineAndOnlyOnItsPath()
    {
        Engine.Run(0.1f);
        // On its PathTo order the civvie with the override reports false here, while the civvie
        // without an override reports true.
        Assert.False(civvies[0].mySos.CanSpeakState());
        Assert.True(civvies[1].mySos.CanSpeakState());

        civvies[0].mySos.CurrentOrder = Sosig.SosigOrder.Wander;
        // After 2.1 seconds on Wander, the overridden civvie reports true. One frame after it
        // returns to PathTo, it reports false again.
        Engine.Run(2.1f);
        Assert.True(civvies[0].mySos.CanSpeakState());
        civvies[0].mySos.CurrentOrder = Sosig.SosigOrder.PathTo;
        Engine.Frame();
        Assert.False(civvies[0].mySos.CanSpeakState());
    }

    [Fact]
    public void DisablingDespawnsEveryCivvieAndEnablingSpawnsThemAgain()
    {
        Engine.Run(0.1f);
        manager.gameObject.SetActive(false);
        Engine.Frame();
        // Disabling the manager despawns both civvies within a frame, and enabling it brings both
        // back within 0.1 seconds.
        Assert.Empty(Live(-1));

        manager.gameObject.SetActive(true);
        Engine.Run(0.1f);
        Assert.Equal(2, Live(-1).Length);
    }
}
