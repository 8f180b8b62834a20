namespace cylevex.AtlasSampleScene;

public enum CTF_Team
{
    Red,
    Blue
}
