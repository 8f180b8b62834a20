/*
 * Provides the shared test base and several small test groups. SceneTest resets Engine before
 * every test, and the assembly-wide attribute turns off parallel runs because that single scene is
 * shared. Volume and OnFloorIn give the battlefield and civvie tests floor areas and a containment
 * check. The groups cover where the plugin registers its scene, the PA system's song and
 * announcement timing, capture-the-flag scoring, and the Shuffle and HasFlag extensions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alloy;
using Atlas;
using cylevex.AtlasSampleScene;
using Modmas2025;
using Modmas2026.Modmas_2026;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in holds one scene, so each test starts from an empty one.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        // xUnit builds a new instance for each test, so this reset runs before every test.
        Engine.Reset();
    }

    /// <summary>
    /// A volume of scale (4, 1, 4) on the floor.
    /// </summary>
    protected static Transform Volume(float x, float z)
    {
        var t = new GameObject("Volume").transform;
        t.position = new Vector3(x, 0f, z);
        t.localScale = new Vector3(4f, 1f, 4f);
        return t;
    }

    /// <summary>
    /// True when the point lies on the floor within reach of the volume's centre on x and z.
    /// </summary>
    protected static bool OnFloorIn(Vector3 point, Transform volume, float reach)
    {
        // y is compared exactly, so a point only counts when it lies on the floor plane itself.
        // For example, Volume(0, 50) with a reach of 2 accepts x from -2 to 2 and z from 48 to 52.
        return point.y == 0f && Math.Abs(point.x - volume.position.x) <= reach && Math.Abs(point.z - volume.position.z) <= reach;
    }
}

public class PluginAndPATests : SceneTest
{
    [Fact]
    public void PluginRegistersTheSceneBesideItsDll()
    {
        new GameObject("BepInEx").AddComponent<Modmas_2026Plugin>();

        string dll = Path.GetDirectoryName(typeof(Modmas_2026Plugin).Assembly.Location);
        // The last registered scene is the "waronxmas" folder that sits beside the assembly
        // holding the plugin.
        Assert.Equal(Path.Combine(dll, "waronxmas"), AtlasPlugin.RegisteredScenes.Last());
    }

    /// <summary>
    /// Runs a PA system with three songs and two announcements for two passes, and returns each
    /// clip start on the first speaker with its time and volume.
    /// </summary>
    private static List<(float time, AudioClip clip, float volume)> Play(bool usesPAClips, out MallPASystem pa, out AudioSource[] speakers)
    {
        // Both speakers are checked on every step, and they must play the same clip at the same
        // volume.
        var s = speakers = new[] { Engine.Load<AudioSource>("A", Vector3.zero), Engine.Load<AudioSource>("B", Vector3.zero) };
        pa = Engine.Load<MallPASystem>("PA", Vector3.zero, p =>
        {
            p.speakers = s;
            p.songVolume = 0.5f;
            p.psaVolume = 0.9f;
            p.UsesPAClips = usesPAClips;
            p.songs = new List<AudioClip> { new AudioClip("s1", 1f), new AudioClip("s2", 2f), new AudioClip("s3", 3f) };
            p.announcements = new List<AudioClip> { new AudioClip("a1", 1f), new AudioClip("a2", 1f) };
        });
        var starts = new List<(float, AudioClip, float)>();
        AudioClip last = null;
        Action watch = () =>
        {
            Assert.Equal(s[0].Playing, s[1].Playing);
            Assert.Equal(s[0].volume, s[1].volume);
            // A start is only recorded when the first speaker's clip changes to a non-null one, so
            // a clip that repeats after silence still counts.
            if (s[0].Playing != null && s[0].Playing != last)
                starts.Add((Time.time, s[0].Playing, s[0].volume));
            last = s[0].Playing;
        };
        watch();
        // With PA clips, the twelfth start falls at 28 seconds: eleven clips totalling 17 seconds
        // plus eleven 1-second gaps. Stopping at 29.5 seconds leaves out a thirteenth start.
        // Without PA clips, the sixth song ends by 17 seconds and a seventh could not begin before
        // 18.
        Engine.Run(usesPAClips ? 29.5f : 17.5f, watch);
        return starts;
    }

    [Fact]
    public void PASystemPlaysEachSongThenAnAnnouncementOnEverySpeakerAndStopsWhenDisabled()
    {
        var starts = Play(true, out var pa, out var speakers);

        Assert.Equal(12, starts.Count);
        // Songs and announcements alternate, so songs are at the even positions and announcements
        // at the odd ones.
        var songs = starts.Where((_, i) => i % 2 == 0).ToList();
        Assert.All(songs, s => Assert.Equal(0.5f, s.volume));
        Assert.All(starts.Where((_, i) => i % 2 == 1), a => Assert.Equal(0.9f, a.volume));
        Assert.All(starts.Where((_, i) => i % 2 == 1), a => Assert.StartsWith("a", a.clip.name));
        Assert.Equal(3, songs.Take(3).Select(s => s.clip).Distinct().Count());
        // The first pass plays three distinct songs, and the second pass repeats that order.
        Assert.Equal(songs.Take(3).Select(s => s.clip), songs.Skip(3).Select(s => s.clip));
        // Each clip ends, then a grace period of 1 second passes before the next.
        for (int i = 1; i < starts.Count; i++)
            Assert.InRange(starts[i].time - starts[i - 1].time - starts[i - 1].clip.length, 0.99f, 1.05f);

        pa.gameObject.SetActive(false);
        // Disabling the PA object stops both speakers.
        Assert.All(speakers, s => Assert.False(s.isPlaying));
    }

    [Fact]
    public void PASystemWithoutPAClipsPlaysSongAfterSong()
    {
        var starts = Play(false, out _, out _);

        // Two passes of three songs give six starts, each at songVolume.
        Assert.Equal(6, starts.Count);
        Assert.All(starts, s => Assert.Equal(0.5f, s.volume));
        Assert.Equal(starts.Take(3).Select(s => s.clip), starts.Skip(3).Select(s => s.clip));
    }
}

public class CaptureTheFlagTests : SceneTest
{
    [Fact]
    public void AFlagOfTheOtherTeamScoresAndGoesBackWhileATeamsOwnFlagDoesNothing()
    {
        var manager = Engine.Load<CTF_Manager>("Manager", Vector3.zero);
        var zone = Engine.Load<Collider>("Red zone", Vector3.zero, c => c.isTrigger = true);
        zone.gameObject.AddComponent<CTF_CaptureZone>().Team = CTF_Team.Red;
        zone.GetComponent<CTF_CaptureZone>().Manager = manager;
        var blue = Engine.Load<CTF_Flag>("Blue flag", new Vector3(10f, 0f, 0f), f => f.Team = CTF_Team.Blue);
        var red = Engine.Load<CTF_Flag>("Red flag", new Vector3(-10f, 0f, 0f), f => f.Team = CTF_Team.Red);
        // The red capture zone is a trigger at the origin, and both flags start 10 units away on
        // either side.
        blue.gameObject.AddComponent<Collider>();
        red.gameObject.AddComponent<Collider>();

        red.transform.position = Vector3.zero;
        Engine.Frame();
        // A red flag moved into the red zone leaves both scores at zero and stays where it was
        // moved.
        Assert.Equal((0, 0), (manager.RedScore, manager.BlueScore));
        Assert.Equal(0f, red.transform.position.x);

        blue.transform.position = Vector3.zero;
        Engine.Frame();
        // A blue flag in the red zone scores one for Red and is sent back to its starting x of 10.
        Assert.Equal((1, 0), (manager.RedScore, manager.BlueScore));
        Assert.Equal(10f, blue.transform.position.x);
    }
}

public class ExtensionTests
{
    [Fact]
    public void ShuffleKeepsTheItemsInANewOrderFromTheRandomGiven()
    {
        var items = Enumerable.Range(0, 20).ToList();
        var again = Enumerable.Range(0, 20).ToList();

        // The same seed of 7 must give the same order, and that order must be a true permutation
        // that differs from the input.
        items.Shuffle(new System.Random(7));
        again.Shuffle(new System.Random(7));

        Assert.NotEqual(Enumerable.Range(0, 20), items);
        Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(i => i));
        Assert.Equal(items, again);
    }

    [Flags]
    private enum Bits
    {
        /// <summary>
        /// Each member is a single bit, so combinations such as A | C stay distinct.
        /// </summary>
        A = 1,
        B = 2,
        C = 4
    }

    [Fact]
    public void HasFlagIsTrueOnlyWhenEveryBitOfTheFlagIsSet()
    {
        Assert.True(EnumExtension.HasFlag(Bits.A | Bits.B, Bits.A));
        Assert.True(EnumExtension.HasFlag(Bits.A | Bits.B, Bits.A | Bits.B));
        // A | B does not contain C, so asking for A | C fails even though A is set.
        Assert.False(EnumExtension.HasFlag(Bits.A | Bits.B, Bits.A | Bits.C));
    }
}
