using UnityEngine;

namespace cylevex.AtlasSampleScene;

public class CTF_Manager : MonoBehaviour
{
    public int RedScore;
    public int BlueScore;

    /// <summary>
    /// A captured flag scores for the other team, whose zone it entered, and goes back to its start.
    /// </summary>
    public void FlagCaptured(CTF_Flag flag)
    {
        if (flag.Team == CTF_Team.Red) BlueScore++;
        else RedScore++;
        flag.ResetPosition();
    }
}
