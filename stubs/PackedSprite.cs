// Stand-in for the sprite package's PackedSprite: the scripts use only its type.
public class PackedSprite : UnityEngine.MonoBehaviour { }
