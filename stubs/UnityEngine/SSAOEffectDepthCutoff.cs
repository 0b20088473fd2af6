// Stand-in for an image effect from the game engine's standard assets (screen-space ambient
// occlusion). There is no renderer here; the component only holds whether it is enabled.
using UnityEngine;

public class SSAOEffectDepthCutoff : MonoBehaviour
{
}
