using UnityEngine;

/// <summary>
/// An arrow in flight.
/// </summary>
public class ArrowController : MonoBehaviour
{
}
