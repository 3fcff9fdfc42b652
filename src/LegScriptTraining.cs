/*
 * Reports a leg shot to the manager when an arrow-tagged collider enters.
 */
using UnityEngine;

public class LegScriptTraining : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow")
        {
            SingletonBehaviour<TrainingManager>.instance.LegShot();
        }        
    }
}
