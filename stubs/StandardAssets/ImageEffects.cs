// Stand-in for Unity's standard-assets image effects (legacy global classes): not those assets. Camera
// components the game only switches on and off (enabled); nothing is rendered.
using UnityEngine;

public class Antialiasing : MonoBehaviour { }
public class Bloom : MonoBehaviour { }
public class ContrastEnhance : MonoBehaviour { }
public class GlobalFog : MonoBehaviour { }
public class NoiseExtendedEffect : MonoBehaviour { }
public class SSAOEffect : MonoBehaviour { }
