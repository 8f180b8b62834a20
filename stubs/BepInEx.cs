// Plain stand-in for the BepInEx mod loader (BepInEx, BepInEx.Logging): the base class and the
// attributes that a plug-in declares. The loader itself is played by whoever adds the plug-in.
using System;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; } = new Logging.ManualLogSource();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string guid, string minimumVersion) { }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
    }
}
