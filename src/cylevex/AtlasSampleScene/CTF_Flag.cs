using UnityEngine;

namespace cylevex.AtlasSampleScene;

public class CTF_Flag : MonoBehaviour
{
    public CTF_Team Team;

    private Vector3    _startPosition;
    private Quaternion _startRotation;

    private void Awake()
    {
        _startPosition = transform.position;
        _startRotation = transform.rotation;
    }

    /// <summary>
    /// Puts the flag back where it started.
    /// </summary>
    public void ResetPosition()
    {
        transform.position = _startPosition;
        transform.rotation = _startRotation;
    }
}
