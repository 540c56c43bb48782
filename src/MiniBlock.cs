/*
 * Per-tile data: group id, destroy effect, and whether still falling.
 */
using UnityEngine;

public class MiniBlock : MonoBehaviour
{
    public int blockId;
    public ParticleSystem Effect_Destroy;

    public bool moveEnable = true;
}
