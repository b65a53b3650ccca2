// Stand-in for the heat-distortion image effect: not that effect. A camera component that is switched on or off;
// nothing is drawn.
using UnityEngine;

public class HeatAir : MonoBehaviour
{
}
