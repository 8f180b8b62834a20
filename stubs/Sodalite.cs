// Working replacement for the Sodalite library's calls that the mod makes (Sodalite.Api,
// Sodalite.Utilities): spawning a sosig from its template, and a random element of a list.
// The stand-in's sosigs carry no weapons, so the equipment and ammo options have nothing to arm.
using System;
using System.Collections.Generic;
using FistVR;
using UnityEngine;
using UnityEngine.AI;

namespace Sodalite.Api
{
    public static class SosigAPI
    {
        public class SpawnOptions
        {
            [Flags]
            public enum EquipmentSlots
            {
                Primary = 1,
                Secondary = 2,
                Tertiary = 4
            }

            public Sosig.SosigOrder SpawnState;
            public bool SpawnActivated;
            public EquipmentSlots EquipmentMode;
            public bool SpawnWithFullAmmo;
            public int IFF;
            public Vector3 SosigTargetPosition;
            public Vector3 SosigTargetRotation;
        }

        /// <summary>
        /// Makes a sosig, with its navmesh agent, from the template, with the options applied.
        /// </summary>
        public static Sosig Spawn(SosigEnemyTemplate template, SpawnOptions options, Vector3 position, Quaternion rotation)
        {
            var go = new GameObject(template.DisplayName);
            go.SetActive(false);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.AddComponent<NavMeshAgent>();
            var sosig = go.AddComponent<Sosig>();
            sosig.CurrentOrder = options.SpawnState;
            sosig.IFF = options.IFF;
            sosig.TargetPoint = options.SosigTargetPosition;
            go.SetActive(options.SpawnActivated);
            return sosig;
        }
    }
}

namespace Sodalite.Utilities
{
    public static class CollectionExtensions
    {
        public static T GetRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
