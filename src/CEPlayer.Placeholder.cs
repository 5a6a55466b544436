// interim: stands for CEPlayer.cs until the gameplay files join the build; delete when CEPlayer.cs compiles.
using UnityEngine;

public class CEPlayer : MonoBehaviour
{
}
