/*
 * BepInEx plugin for the h3vr.exe process. On load it keeps the plugin logger in a static field
 * and registers with Atlas a scene file named waronxmas, located in the plugin assembly's folder.
 */
using Atlas;
using BepInEx;
using BepInEx.Logging;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace Modmas2026.Modmas_2026;

[BepInPlugin("Modmas2026.Modmas_2026", "Modmas_2026", "1.0.0")]
[BepInProcess("h3vr.exe")]
[BepInDependency("cylevex.Atlas", "1.0.1")]
[Description("Built with MeatKit")]
public class Modmas_2026Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Hides the base property so other classes in the assembly can log without a plugin instance.
    /// </summary>
    internal static new ManualLogSource Logger;
    private static readonly string BasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

    private void Awake()
    {
        Logger = base.Logger;
         LoadAssets();
    }
    
    private void LoadAssets() => AtlasPlugin.RegisterScene(Path.Combine(BasePath, "waronxmas"));
}
