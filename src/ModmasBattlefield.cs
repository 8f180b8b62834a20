/*
 * Runs a sosig battle while enabled, handling one team per frame in turn. For that team, Update
 * spawns a sosig if the team is below its cap and its timer has passed. It also removes dead
 * sosigs from the team's list, which frees their slots. Each spawned sosig starts in assault order
 * with its team's IFF and is sent to a random point in the assault volume, snapped to the navmesh.
 * If the player dies, the arena despawns every tracked sosig and stops spawning until the
 * component is enabled again.
 */
using FistVR;
using Sodalite.Api;
using Sodalite.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// teams must hold at least one entry, since Update indexes it and wraps teamindex by its length.
/// </summary>
public class ModmasBattlefield : MonoBehaviour
{
    [SerializeField]
    protected Transform assaultVolume;
    [SerializeField]
    protected ModmasBattlefieldTeam[] teams;
    [SerializeField]
    protected float SpawnDelay = 1f;

    /// <summary>
    /// With three teams, each team is handled on every third frame.
    /// </summary>
    private int teamindex;
    private Vector3 playerPos;
    /// <summary>
    /// Set by OnEnable and cleared by DisableArena, so after the player dies spawning stays off
    /// until the component is re-enabled.
    /// </summary>
    private bool canSpawn;
    private bool hasDied = false;
    protected void Update()
    {
        if (canSpawn)
        {
            // With no player body, the frame is skipped without advancing teamindex.
            if (FistVR.GM.CurrentPlayerBody == null)
                return;
            if (FistVR.GM.CurrentPlayerBody.Health <= 0)
            {
                hasDied = true;
                DisableArena();
                return;
            }
            else
            {
                if (hasDied)
                {
                    if (FistVR.GM.CurrentPlayerBody.Health>0)
                    {
                        hasDied = false;
                    }
                }
            }
            SpawnTeam(teams[teamindex]);
            // Runs backwards so that removing an entry does not skip the one after it.
            for (int i = teams[teamindex].spawnedSosigs.Count - 1; i >= 0; i--)
            {
                if (teams[teamindex].spawnedSosigs[i].BodyState == FistVR.Sosig.SosigBodyState.Dead)
                {
                    // Dead sosigs clear after 4 seconds and are dropped from the list at once,
                    // which frees a slot under maxSosigs.
                    teams[teamindex].spawnedSosigs[i].TickDownToClear(4f);
                    teams[teamindex].spawnedSosigs.Remove(teams[teamindex].spawnedSosigs[i]);
                }
            }
            teamindex++;
            teamindex %= teams.Length;
        }
    }

    protected void SpawnTeam(ModmasBattlefieldTeam team)
    {
        playerPos = FistVR.GM.CurrentPlayerRoot.position - Vector3.down;
        // A team spawns only while its count is below maxSosigs, and at most once every
        // SpawnDelay seconds. Example: with a delay of 1, each team gains at most one sosig per
        // second.
        if (team.spawnedSosigs.Count < team.maxSosigs && team.spawnTimer <= Time.time)
        {
            SpawnSosig(team.spawnPoints.GetRandom(), team.sosigID.GetRandom(), team);
            team.spawnTimer = SpawnDelay + Time.time;
        }
    }

    /// <summary>
    /// Spawns an active, fully armed sosig of the given enemy ID in the spawn point's area, records
    /// it in the team list and orders it to assault.
    /// </summary>
    protected void SpawnSosig(Transform sp, int id, ModmasBattlefieldTeam team)
    {
        Vector3 sospos = GetSpawnPositionInArea(sp);
        var options = new SosigAPI.SpawnOptions
        {
            SpawnState = Sosig.SosigOrder.Assault,
            SpawnActivated = true,
            EquipmentMode = SosigAPI.SpawnOptions.EquipmentSlots.Primary |
                                     SosigAPI.SpawnOptions.EquipmentSlots.Secondary |
                                     SosigAPI.SpawnOptions.EquipmentSlots.Tertiary,
            SpawnWithFullAmmo = true,
            IFF = team.sosigIFF,
            SosigTargetPosition = sospos,
            SosigTargetRotation = sp.eulerAngles
        };
        // The int ID is cast to SosigEnemyID to look up the sosig template in the item manager.
        Sosig s = SosigAPI.Spawn(FistVR.ManagerSingleton<FistVR.IM>.Instance.odicSosigObjsByID[(FistVR.SosigEnemyID)id], options, sospos, sp.rotation);
        if (team.speechSetOverride!=null)
        {
            s.Speech = team.speechSetOverride;
        }
        team.spawnedSosigs.Add(s);
        // The assault target is snapped to the navmesh within 5 units; if no navmesh point is
        // found, the raw point is used.
        s.CommandAssaultPoint(GetValidNavPosition(RandomNavPointInVolume(assaultVolume), 5f));
    }

    /// <summary>
    /// For each spawn point this draws a red forward line, three stacked spheres and a flat,
    /// axis-aligned box sized from its local x and z scale. The assault volume gets a green box of
    /// the same kind.
    /// </summary>
    protected void OnDrawGizmos()
    {
        foreach (var team in teams)
        {
            foreach (var sp in team.spawnPoints)
            {
                // Reset first, because the previous spawn point's box left a TRS matrix set.
                Gizmos.matrix = Matrix4x4.identity;
                Gizmos.color = new Color(1f, 0.105f, 0.105f, 0.8f);
                Gizmos.DrawLine(sp.position, sp.position + sp.forward + (Vector3.up * 0.125f));
                Gizmos.DrawSphere(sp.position + (Vector3.up * 0.125f), 0.25f);
                Gizmos.DrawSphere(sp.position + Vector3.up, 0.25f);
                Gizmos.DrawSphere(sp.position + (Vector3.up * 1.75f), 0.25f);
                Vector3 volumeSize = new Vector3(sp.localScale.x, 0.1f, sp.localScale.z);
                Gizmos.matrix = Matrix4x4.TRS(sp.position, Quaternion.identity, volumeSize);
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
            }
        }

        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = new Color(0.105f, 1f, 0.105f, 0.8f);
        Vector3 volSize = new Vector3(assaultVolume.localScale.x, 0.1f, assaultVolume.localScale.z);
        Gizmos.matrix = Matrix4x4.TRS(assaultVolume.position, Quaternion.identity, volSize);
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
    }

    /// <summary>
    /// Despawns every tracked sosig of every team and empties the lists. Spawn timers are kept, so
    /// a team may spawn again right away.
    /// </summary>
    protected void DisableArena()
    {
        canSpawn = false;
        for (int i = 0; i < teams.Length; i++)
        {
            if (teams[i].spawnedSosigs.Count > 0)
            {
                foreach (Sosig s in teams[i].spawnedSosigs)
                {
                    s.DeSpawnSosig();
                }
                teams[i].spawnedSosigs.Clear();
            }
        }
    }
    protected void OnEnable()
    {
        canSpawn = true;
    }
    protected void OnDisable()
    {
        DisableArena();
    }

    /// <summary>
    /// Offsets a point 1.7 units above the volume's centre by up to half its localScale along world
    /// x and z, then snaps it to the navmesh within 2 units. Example: localScale x of 6 gives an x
    /// offset from -3 to 3. Rotation and parent scale are ignored.
    /// </summary>
    Vector3 GetSpawnPositionInArea(Transform spawnVolume)
    {
        var position = spawnVolume.position + (Vector3.up * 1.7f);

        var volumeSizeHalved = spawnVolume.localScale / 2f;

        position.x += UnityEngine.Random.Range(-volumeSizeHalved.x, volumeSizeHalved.x);
        position.z += UnityEngine.Random.Range(-volumeSizeHalved.z, volumeSizeHalved.z);

        position = GetValidNavPosition(position, 2f);

        return position;
    }

    /// <summary>
    /// The half-size is half the lossyScale, the world size of the volume's unit cube. Example:
    /// localScale 4 under an unscaled parent gives lossyScale 4, so offsets reach ±2 along the
    /// volume's own axes.
    /// </summary>
    public static Vector3 RandomNavPointInVolume(Transform volume)
    {
        Vector3 center = volume.position;

        Vector3 halfSize = (Vector3.one * 0.5f);

        Vector3 scaledHalf = Vector3.Scale(halfSize, volume.lossyScale);

        float x = UnityEngine.Random.Range(-scaledHalf.x, scaledHalf.x);
        float y = UnityEngine.Random.Range(-scaledHalf.y, scaledHalf.y);
        float z = UnityEngine.Random.Range(-scaledHalf.z, scaledHalf.z);

        // Offsets follow the volume's own axes, so a rotated volume yields points in a rotated
        // box.
        return center + (volume.right * x) + (volume.up * y) + (volume.forward * z);
    }

    /// <summary>
    /// Drops the point onto the first collider below it, on any layer and at any distance, then
    /// snaps it to the navmesh within 2 units. With no hit, the original point is snapped instead.
    /// </summary>
    public static Vector3 GetClosestValidDownPoint(Vector3 point)
    {
        if (Physics.Raycast(point, Vector3.down, out var hit))
            point = hit.point;

        point = GetValidNavPosition(point, 2f);

        return point;
    }

    /// <summary>
    /// Returns the nearest navmesh point within distance, or the input unchanged when none is
    /// found.
    /// </summary>
    public static Vector3 GetValidNavPosition(Vector3 position, float distance)
    {
        if (UnityEngine.AI.NavMesh.SamplePosition(position, out var hit, distance, UnityEngine.AI.NavMesh.AllAreas))
        {
            return hit.position;
        }

        return position;
    }
}

/// <summary>
/// Settings for one team, together with its spawn timer and the sosigs it is tracking.
/// </summary>
[Serializable]
public class ModmasBattlefieldTeam
{
    public FistVR.SosigSpeechSet speechSetOverride;
    public Transform[] spawnPoints;
    public int maxSosigs;
    /// <summary>
    /// Enemy IDs as ints, cast to SosigEnemyID when spawning.
    /// </summary>
    public int[] sosigID;
    public int sosigIFF;
    [HideInInspector]
    public float spawnTimer;
    [HideInInspector]
    public List<FistVR.Sosig> spawnedSosigs = new List<FistVR.Sosig>();
}
