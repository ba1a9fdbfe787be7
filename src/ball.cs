using UnityEngine;

// Marks the ball for the sensors.
public class ball : MonoBehaviour
{
}
