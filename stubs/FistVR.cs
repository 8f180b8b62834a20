// Plain stand-in for the game's own code (FistVR): not the game. Only the members that the mod
// calls, each doing the least that lets the mod's code run: no physics, weapons or AI. The player's
// hand is played by whoever sets IsHeld; a sosig only keeps its orders and its state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FistVR
{
    public class FVRViveHand : MonoBehaviour
    {
    }

    public class FVRInteractiveObject : MonoBehaviour
    {
        public virtual void SimpleInteraction(FVRViveHand hand)
        {
        }
    }

    /// <summary>
    /// The item record that names an item.
    /// </summary>
    public class FVRObject
    {
        public string ItemID;
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public FVRObject ObjectWrapper;

        /// <summary>
        /// Set by the player's hand while it holds the item.
        /// </summary>
        public bool IsHeld { get; set; }
    }

    public enum FireArmRoundType
    {
        a9mm,
        a12gauge
    }

    public enum FireArmRoundClass
    {
        FMJ,
        Tracer
    }

    public class CartridgeBox : FVRPhysicalObject
    {
        public FireArmRoundType RoundType;
        public FireArmRoundClass RoundClass;

        public void ConfigureShapeForRoundType(FireArmRoundType type, FireArmRoundClass roundClass)
        {
            RoundType = type;
            RoundClass = roundClass;
        }
    }

    /// <summary>
    /// The ammo manager.
    /// </summary>
    public static class AM
    {
        /// <summary>
        /// An inactive box object, as an asset, to copy.
        /// </summary>
        public static GameObject GetAmmoBox(FireArmRoundType type)
        {
            var box = new GameObject("CartridgeBox " + type);
            box.SetActive(false);
            box.AddComponent<CartridgeBox>();
            return box;
        }
    }

    public class AudioEvent
    {
        public List<AudioClip> Clips = new List<AudioClip>();
    }

    public enum FVRPooledAudioType
    {
        UIChirp
    }

    /// <summary>
    /// The sound manager: says on the console what it plays.
    /// </summary>
    public static class SM
    {
        public static void PlayCoreSound(FVRPooledAudioType type, AudioEvent audioEvent, Vector3 position)
        {
            Console.WriteLine($"[Sound] {type} {string.Join(", ", audioEvent.Clips.Select(c => c.name))} at {position}");
        }
    }

    public interface IFVRDamageable
    {
        void Damage(Damage d);
    }

    public class Damage
    {
        public enum DamageClass
        {
            Environment,
            Projectile,
            Melee,
            Explosive
        }

        public DamageClass Class;
        public float Dam_TotalKinetic;
        public float Dam_TotalEnergetic;
    }

    public class FVRPlayerBody : MonoBehaviour
    {
        public float Health = 1f;
    }

    /// <summary>
    /// The game manager: the player, set by the game.
    /// </summary>
    public static class GM
    {
        public static FVRPlayerBody CurrentPlayerBody;
        public static Transform CurrentPlayerRoot;
    }

    public class SosigSpeechSet
    {
        public List<AudioClip> OnWander = new List<AudioClip>();
    }

    public enum SosigEnemyID
    {
        None
    }

    /// <summary>
    /// What a sosig of one kind is made from.
    /// </summary>
    public class SosigEnemyTemplate
    {
        public string DisplayName;
    }

    public class ManagerSingleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }

    /// <summary>
    /// The item manager: its sosig table is filled by the game's content.
    /// </summary>
    public class IM
    {
        public Dictionary<SosigEnemyID, SosigEnemyTemplate> odicSosigObjsByID = new Dictionary<SosigEnemyID, SosigEnemyTemplate>();
    }

    /// <summary>
    /// A sosig keeps its orders and state; it neither moves nor fights.
    /// </summary>
    public class Sosig : MonoBehaviour
    {
        public enum SosigBodyState
        {
            InControl,
            Dead
        }

        public enum SosigOrder
        {
            Wander,
            Assault,
            PathTo
        }

        public enum SosigMoveSpeed
        {
            Walking,
            Running
        }

        public enum PathLoopType
        {
            Loop,
            Reverse
        }

        public SosigBodyState BodyState;
        public SosigOrder CurrentOrder;
        public SosigSpeechSet Speech;
        public bool IgnoresNeedForWeapons;
        public int IFF;

        /// <summary>
        /// Stand-in only: where it was last sent, and the path and speed of its last path order.
        /// </summary>
        public Vector3 TargetPoint;
        public List<Vector3> PathPositions;
        public SosigMoveSpeed PathSpeed;

        private float speakingUntil;

        public void TickDownToClear(float seconds)
        {
            Destroy(gameObject, seconds);
        }

        public void DeSpawnSosig()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// False while a line still plays.
        /// </summary>
        public bool CanSpeakState()
        {
            return Time.time >= speakingUntil;
        }

        public void Speak_State(List<AudioClip> lines)
        {
            speakingUntil = Time.time + lines[UnityEngine.Random.Range(0, lines.Count)].length;
        }

        public void CommandAssaultPoint(Vector3 point)
        {
            CurrentOrder = SosigOrder.Assault;
            TargetPoint = point;
        }

        /// <summary>
        /// Only the path and its speed are kept; the other settings shape a walk that the stand-in
        /// does not make.
        /// </summary>
        public void CommandPathTo(List<Vector3> positions, List<Vector3> rotations, int startIndex, Vector2 lingerTime,
            float arriveDistance, SosigMoveSpeed speed, PathLoopType loopType, List<Vector3> lookAts, float turnSpeed,
            int repeats, bool randomOrder, float range)
        {
            CurrentOrder = SosigOrder.PathTo;
            PathPositions = positions;
            PathSpeed = speed;
        }
    }
}
