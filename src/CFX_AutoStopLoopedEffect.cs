/*
 * Counts down effectDuration after each enable, then stops the particle system, children included,
 * and disables any CFX_Demo_Translate.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
    public float effectDuration = 2.5f;

    float d = 0;


    void OnEnable()
    {
        d = effectDuration;
    }

    void Update()
    {
        // After firing, d stays at or below zero, so the stop runs once per enable.
        if (d > 0)
        {
            d -= Time.deltaTime;
            if (d <= 0)
            {
                GetComponent<ParticleSystem>().Stop(true);

                CFX_Demo_Translate trans = gameObject.GetComponent<CFX_Demo_Translate>();
                if (trans != null)
                    trans.enabled = false;
            }
        }
    }
}
