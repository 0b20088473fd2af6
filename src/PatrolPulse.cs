/*
 * Scales the object every frame so that each axis swings between scaleOffset and scaleOffset plus
 * pulseAmount, taking one second each way.
 */
using UnityEngine;

public class PatrolPulse : MonoBehaviour {

    public Vector3 scaleOffset = new Vector3(1.0f, 1.0f, 1.0f);
    public float pulseAmount = 0.1f;
	
    void Update () {
        float scale;

        scale = Mathf.PingPong(Time.time, 1.0f);
        this.transform.localScale = new Vector3(scaleOffset.x+scale*pulseAmount, scaleOffset.y+scale*pulseAmount, scaleOffset.z+scale*pulseAmount);
	}
}
