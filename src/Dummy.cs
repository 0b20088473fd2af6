/*
 * Training dummy that rewards the attacker's profession, takes 1 to 3 damage and faces the
 * attacker.
 */
using UnityEngine;

public class Dummy : BuildStructure 
{
	public override void TakeDamage(Transform damager, float damage)
	{
		APlayableEntity pe = damager.GetComponent<APlayableEntity>();

		if(pe != null)
		{
			// Experience falls with level: level 10 gives 5, level 20 gives 0.
			pe.getProfession().AddExperience(Mathf.RoundToInt((20 - pe.getProfession().getLevel()) * 0.5f));
		}

		base.TakeDamage(null, Random.Range(1, 4));

		Vector3 lookPos = damager.transform.position;
		lookPos.y = transform.position.y;
		transform.LookAt(lookPos);
	}
}
