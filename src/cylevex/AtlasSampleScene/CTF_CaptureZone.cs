/*
 * Trigger zone that tells the manager when a flag belonging to another team enters it.
 */
using UnityEngine;

namespace cylevex.AtlasSampleScene;

public class CTF_CaptureZone : MonoBehaviour
{
    public CTF_Manager Manager;
    public CTF_Team    Team;

    public void OnTriggerEnter(Collider other)
    {
        var otherFlag = other.GetComponent<CTF_Flag>();
        if (otherFlag && otherFlag.Team != Team) Manager.FlagCaptured(otherFlag);
    }
}
