/*
 * Turns an arrow hit on a built target into training. The arrow is parented to the target and
 * stuck, the shooter's active profession gains experience, and the target takes a little damage.
 */
using System;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.API.Event;

public class ArcheryTarget : BuildStructure
{
    public override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        if(collider.tag == "Arrow" && transform.GetComponent<BuildStructure>().isBuilt)
        {
            collider.transform.parent = transform;
            collider.transform.GetComponent<Arrow>().Stick();

            Transform shooter = collider.transform.GetComponent<Arrow>().shooter;
            APlayableEntity shooterEntity = shooter.GetComponent<APlayableEntity>();

            if(shooterEntity != null)
            {
                // Experience is (20 - level) * 0.5, rounded; for example, level 4 gives 8, and
                // higher levels earn less.
                shooterEntity.getProfession().AddExperience(
                    Mathf.RoundToInt((20 - shooterEntity.getProfession().getLevel()) * 0.5f)
                );
            }

            // Random.Range with int arguments excludes the maximum, so the damage is 1, 2 or 3.
            GetComponent<BuildStructure>().TakeDamage(null, UnityEngine.Random.Range(1,4));
        }
    }
}
