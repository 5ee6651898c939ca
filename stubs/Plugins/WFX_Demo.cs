// Stand-in for WFX_Demo, an effects pack's demo script: spawnParticle makes a copy of its particle prefab.
using UnityEngine;

public class WFX_Demo : MonoBehaviour
{
    public GameObject particle;

    public GameObject spawnParticle()
    {
        return Instantiate(particle);
    }
}
