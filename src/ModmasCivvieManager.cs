/*
 * Keeps a fixed set of civilian sosigs in the level. FixedUpdate handles one civvie per physics
 * step: it spawns the civvie when its respawn time has passed, and when the civvie has died it
 * schedules the corpse's clearing and the next respawn. A civvie spawns in a random spawn volume,
 * dropped onto the ground and the navmesh. It then walks a path of random points in the wander
 * volumes, built once and reused on later respawns. Update has civvies with a speech override say
 * wander lines while pathing. Disabling the component despawns everyone and makes all civvies due
 * to spawn again.
 */
using FistVR;
using Sodalite.Api;
using Sodalite.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModmasCivvieManager : MonoBehaviour
{
    [SerializeField]
    protected ModmasCivvie[] civvies;

    [SerializeField]
    protected Transform[] wanderVolumes;
    [SerializeField]
    protected Transform[] spawnVolumes;
    [SerializeField]
    protected int pathPointsAmmount = 20;
    [SerializeField]
    protected Vector2 lingerTime = new Vector2(4f, 8f);
    [SerializeField]
    protected float respawnTime = 5f;

    [SerializeField]
    protected LayerMask navPointLayerMask = Physics.AllLayers;
    [SerializeField]
    protected Color wanderGizmoColor = Color.green;
    [SerializeField]
    protected Color spawnGizmoColor = Color.yellow;

    /// <summary>
    /// Example: with 10 civvies at 50 physics steps per second, each civvie is checked every 0.2
    /// seconds.
    /// </summary>
    private int sosindex;

    protected void Update()
    {
       foreach (ModmasCivvie civvie in civvies)
        {
            UpdateSosig(civvie);
        }
    }

    protected void FixedUpdate()
    {
        // respawntimestamp starts at -1, so each civvie spawns on its first visit; while it is
        // alive the timestamp is Infinity.
        if (civvies[sosindex].respawntimestamp <= Time.time)
        {
            SpawnSosig(civvies[sosindex]);
        }
        if ((civvies[sosindex].mySos != null) && (civvies[sosindex].mySos.BodyState == Sosig.SosigBodyState.Dead))
        {
            // The corpse clears after respawnTime, and the replacement becomes due at that same
            // moment.
            civvies[sosindex].mySos.TickDownToClear(respawnTime);
            civvies[sosindex].mySos = null;
            civvies[sosindex].respawntimestamp = Time.time + respawnTime;
        }

        sosindex++;
        sosindex %= civvies.Length;
    }
    protected void OnDisable()
    {
        foreach (var civvie in civvies)
        {
            if (civvie.mySos != null)
            {
                civvie.mySos.DeSpawnSosig();
            }
            // -1 makes every civvie spawn on its first visit after re-enabling, and that spawn
            // overwrites mySos.
            civvie.respawntimestamp = -1;
        }
        sosindex = 0;
    }

    private void SpawnSosig(ModmasCivvie civvie)
    {
        Transform volume = spawnVolumes[UnityEngine.Random.Range(0, spawnVolumes.Length)];
        Vector3 spawnpos = GetClosestValidDownNavPosition(RandomPositionInVolume(volume));
        // Random yaw from 0 to 359 degrees.
        Vector3 rot = new Vector3(0f, UnityEngine.Random.Range(0f, 359f), 0f);
        var options = new SosigAPI.SpawnOptions
        {
            SpawnState = Sosig.SosigOrder.Wander,
            SpawnActivated = true,
            EquipmentMode = SosigAPI.SpawnOptions.EquipmentSlots.Primary |
                                     SosigAPI.SpawnOptions.EquipmentSlots.Secondary |
                                     SosigAPI.SpawnOptions.EquipmentSlots.Tertiary,
            SpawnWithFullAmmo = true,
            IFF = -1,
            SosigTargetPosition = spawnpos,
            SosigTargetRotation = rot
        };
        civvie.mySos = SosigAPI.Spawn(FistVR.ManagerSingleton<FistVR.IM>.Instance.odicSosigObjsByID[(FistVR.SosigEnemyID)civvie.id], options, spawnpos, Quaternion.Euler(rot));
        // Each civilian's NavMeshAgent is switched to low-quality obstacle avoidance.
        civvie.mySos.GetComponent<UnityEngine.AI.NavMeshAgent>().obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        if (civvie.speechSetOverride != null)
        {
            civvie.mySos.Speech = civvie.speechSetOverride;
        }
        civvie.mySos.IgnoresNeedForWeapons = true;
        // Infinity blocks respawning until the death branch in FixedUpdate sets a real time.
        civvie.respawntimestamp = Mathf.Infinity;

        // A path is built only for a civvie that has none yet, so a respawned civvie walks the
        // same route.
        if (civvie.pathPositions == null || civvie.pathPositions.Count <= 0)
        {
            for (int i = 0; i < pathPointsAmmount; i++)
            {
                Transform wanderVolume = wanderVolumes[UnityEngine.Random.Range(0, wanderVolumes.Length)];
                // Each point lies in a randomly chosen wander volume and is dropped onto the
                // ground and the navmesh.
                civvie.pathPositions.Add(GetClosestValidDownNavPosition(RandomPositionInVolume(wanderVolume)));
                civvie.pathRotations.Add(new Vector3(0f, UnityEngine.Random.Range(0f, 359f), 0f));
            }
        }
        civvie.mySos.CommandPathTo(civvie.pathPositions, civvie.pathRotations, 1, lingerTime, 2f,
            Sosig.SosigMoveSpeed.Walking, Sosig.PathLoopType.Reverse, null, 0.2f, 1, false, 50f);
        // Speaks at once if the new sosig is already pathing.
        UpdateSosig(civvie);
    }
    /// <summary>
    /// Has a civvie with a speech override say a wander line whenever it is pathing and its speech
    /// state allows; called every frame from Update.
    /// </summary>
    private void UpdateSosig(ModmasCivvie civvie)
    {
        if ((civvie.mySos != null) && (civvie.speechSetOverride != null) && (civvie.mySos.CanSpeakState() && civvie.mySos.CurrentOrder == Sosig.SosigOrder.PathTo))
        {
            civvie.mySos.Speak_State(civvie.speechSetOverride.OnWander);
        }
    }
    /// <summary>
    /// Offsets a point 1.7 units above the volume's centre by up to half its localScale along world
    /// x and z, then snaps it to the navmesh within 2 units, ignoring rotation.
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
    /// The half-size is half the lossyScale, the world size of the volume's unit cube that the gizmo
    /// draws. Example: localScale 4 under an unscaled parent reaches ±2 along each axis.
    /// </summary>
    Vector3 RandomPositionInVolume(Transform volume)
    {
        Vector3 center = volume.position;

        Vector3 halfSize = (Vector3.one * 0.5f);

        Vector3 scaledHalf = Vector3.Scale(halfSize, volume.lossyScale);

        float x = UnityEngine.Random.Range(-scaledHalf.x, scaledHalf.x);
        float y = UnityEngine.Random.Range(-scaledHalf.y, scaledHalf.y);
        float z = UnityEngine.Random.Range(-scaledHalf.z, scaledHalf.z);

        return center + (volume.right * x) + (volume.up * y) + (volume.forward * z);
    }

    /// <summary>
    /// Casts down up to 50 units against navPointLayerMask and snaps the hit to the navmesh within
    /// 10 units; with no hit, the original point is snapped instead. Example: a point 3 units above
    /// a floor lands on the floor's nearest navmesh point.
    /// </summary>
    Vector3 GetClosestValidDownNavPosition(Vector3 point)
    {
        if (Physics.Raycast(point, Vector3.down, out var hit, 50f, navPointLayerMask))
        {
            return GetValidNavPosition(hit.point, 10f);
        }
        else
        {
            return GetValidNavPosition(point, 10f);
        }
    }

    /// <summary>
    /// Returns the nearest navmesh point within distance, or the input unchanged when none is
    /// found.
    /// </summary>
    Vector3 GetValidNavPosition(Vector3 position, float distance)
    {
        if (UnityEngine.AI.NavMesh.SamplePosition(position, out var hit, distance, UnityEngine.AI.NavMesh.AllAreas))
        {
            return hit.position;
        }

        return position;
    }

    /// <summary>
    /// Draws each spawn and wander volume in its own transform as a translucent filled box plus a
    /// wire box, which matches the rotated, scaled area that RandomPositionInVolume samples. Null
    /// entries are skipped and the gizmo matrix is restored afterwards.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (spawnVolumes != null && spawnVolumes.Length > 0)
        {
            Matrix4x4 originalMatrix = Gizmos.matrix;
            foreach (Transform volume in spawnVolumes)
            {
                if (volume == null)
                    continue;

                Gizmos.matrix = volume.localToWorldMatrix;

                Gizmos.color = new Color(spawnGizmoColor.r, spawnGizmoColor.g, spawnGizmoColor.b, 0.15f);
                Gizmos.DrawCube(Vector3.zero, Vector3.one);
                Gizmos.color = spawnGizmoColor;
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
            }
            Gizmos.matrix = originalMatrix;
        }

        if (wanderVolumes != null && wanderVolumes.Length > 0)
        {
            Matrix4x4 originalMatrix = Gizmos.matrix;
            foreach (Transform volume in wanderVolumes)
            {
                if (volume == null)
                    continue;

                Gizmos.matrix = volume.localToWorldMatrix;
                Gizmos.color = new Color(wanderGizmoColor.r, wanderGizmoColor.g, wanderGizmoColor.b, 0.15f);
                Gizmos.DrawCube(Vector3.zero, Vector3.one);
                Gizmos.color = wanderGizmoColor;
                Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
            }

            Gizmos.matrix = originalMatrix;
        }
    }
}

/// <summary>
/// Settings for one civilian, plus its live sosig, its path and its respawn time; the path lists
/// persist across respawns.
/// </summary>
[Serializable]
public class ModmasCivvie
{
    [HideInInspector]
    public FistVR.Sosig mySos;
    [HideInInspector]
    public List<Vector3> pathPositions;
    [HideInInspector]
    public List<Vector3> pathRotations;

    public FistVR.SosigSpeechSet speechSetOverride;
    /// <summary>
    /// Enemy ID as an int, cast to SosigEnemyID when spawning.
    /// </summary>
    public int id;
    [HideInInspector]
    public float respawntimestamp = -1;
}
