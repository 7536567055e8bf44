using UnityEngine;

/// <summary>
/// The game screen; GameManager only holds a reference to it.
/// </summary>
public class GameScene : MonoBehaviour
{
}
