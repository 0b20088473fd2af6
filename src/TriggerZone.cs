using UnityEngine;

/// <summary>
/// Reports whether a living, unpinned enemy of the listed tags is inside the trigger.
/// </summary>
public class TriggerZone : MonoBehaviour {

	public bool triggered;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// FixedUpdate is called once per physics step, before the trigger callbacks
	void FixedUpdate () {
        // Cleared every physics step, so the flag stays true only while OnTriggerStay keeps reporting an
        // enemy.
        triggered = false;
	}

    public void OnTriggerEnter(Collider other) {
        if(other.transform.tag == "Spider" || other.transform.tag == "Skeleton" || other.transform.tag == "Goblin" || other.transform.tag == "Wolf" || other.transform.tag == "Necromancer") {
            // Dead or pinned enemies do not count.
            if(other.transform.GetComponent<Enemy>().action != "dead" && other.transform.GetComponent<Enemy>().action != "pinned") {
                triggered = true;
            }
        }
    }
    public void OnTriggerStay(Collider other) {
        if(other.transform.tag == "Spider" || other.transform.tag == "Skeleton" || other.transform.tag == "Goblin" || other.transform.tag == "Wolf" || other.transform.tag == "Necromancer") {
            if(other.transform.GetComponent<Enemy>().action != "dead" && other.transform.GetComponent<Enemy>().action != "pinned") {
                triggered = true;
            }
        }
    }
    public void OnTriggerExit(Collider other) {
        if(other.transform.tag == "Spider" || other.transform.tag == "Skeleton" || other.transform.tag == "Goblin" || other.transform.tag == "Wolf" || other.transform.tag == "Necromancer") {
            triggered = false;
        }
    }
}
