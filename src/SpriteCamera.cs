using UnityEngine;

/// <summary>
/// Added to the main camera by a level: the camera that draws SpriteCollection over the scene.
/// Nothing here draws pixels, so it only marks the camera that would.
/// </summary>
public class SpriteCamera : MonoBehaviour
{
}
