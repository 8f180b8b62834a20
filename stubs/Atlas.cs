// Working replacement for the Atlas scene loader's calls that the mod makes (Atlas,
// Atlas.MappingComponents.Sandbox): it keeps the scenes registered, but loads none, since a scene
// is an engine asset.
using System;
using System.Collections.Generic;
using FistVR;
using UnityEngine;

namespace Atlas
{
    public static class AtlasPlugin
    {
        public static readonly List<string> RegisteredScenes = new List<string>();

        public static void RegisterScene(string path)
        {
            RegisteredScenes.Add(path);
            Console.WriteLine("[Atlas] Registered scene " + path);
        }
    }
}

namespace Atlas.MappingComponents.Sandbox
{
    /// <summary>
    /// Makes the item whose id it holds at its own place.
    /// </summary>
    public class ObjectSpawnPoint : MonoBehaviour
    {
        public string ItemID;

        public void Spawn()
        {
            var item = new GameObject(ItemID);
            item.transform.position = transform.position;
            item.transform.rotation = transform.rotation;
            item.AddComponent<FVRPhysicalObject>().ObjectWrapper = new FVRObject { ItemID = ItemID };
        }
    }
}
