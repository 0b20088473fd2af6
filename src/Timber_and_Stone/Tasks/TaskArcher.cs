/*
 * Keeps an idle archer busy. It first hands back an equip task, then runs three rounds of looking
 * for something to shoot and handing back an attack, attack-target or short wander task. Each
 * round then rechecks for targets several times with one-second waits in between. LookForTarget
 * picks what to shoot: charge-priority enemies when the unit allows it, then the nearest live
 * enemy in sight, and only then a built training target.
 */
using System.Collections.Generic;
using Timber_and_Stone.Tasks;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
    class TaskArcher : ATask
    {
        APlayableEntity unit;
        public TaskArcher(APlayableEntity unit)
        {
            this.unit = unit;
            name = "Idle (archer)";
        }

        override public IEnumerable<ATask> task()
        {
            yield return new TaskMilitaryEquip(unit);
            // Success is recorded as soon as the equip step returns, so the task counts as
            // successful however the later rounds end.
            completedSuccessfully = true;

            //Repeat this three times
            for (int i = 0; i < 3; i++)
            {
                Transform t = LookForTarget();

                if (t != null)
                {//Attack or go where the target is
                    if (t.tag == "ArcherTarget")
                    {
                        yield return new TaskAttack(unit, t);
                    }
                    else
                    {
                        yield return new TaskAttackTarget(unit, t);
                    }
                }
                else
                {
                    yield return new TaskWander(unit, 1f);
                }

                //Look for targets again several times, waiting between checks
                int repeat = Random.Range(5, 8);
                // Random.Range with ints excludes the upper bound, so each round rechecks 5 to 7
                // times, each check followed by a one-second wait.
                while (repeat > 0)
                {
                    t = LookForTarget();
                    if (t != null)
                    {
                        if (t.tag == "ArcherTarget")
                        {
                            yield return new TaskAttack(unit, t);
                        }
                        else
                        {
                            yield return new TaskAttackTarget(unit, t);
                        }
                    }
                    yield return new TaskWait(1f);
                    repeat--;
                }
            }
        }

        public override void cleanup()
        {
            base.cleanup();
        }

        /// <summary>
        /// Return null if there is no target
        /// </summary>
        public Transform LookForTarget()
        {
            float dis = float.PositiveInfinity;

            Transform target = null;
            UnitManager um = AManager<UnitManager>.getInstance();
            
            // With this preference on, the nearest live priority enemy is returned regardless of
            // distance or sight; if none is alive, the normal sight search below runs.
            if (unit.preferences["preference.attackchargetargets"])
            {
                foreach (Transform g in um.priorityEnemies) //get highest priority enemy
                {
                    if (g != null)
                    {
                        float d = Vector3.Distance(unit.transform.position, g.transform.position);
                        if (d < dis && g.GetComponent<Enemy>().isAlive())
                        {
                            target = g;
                            dis = d;
                        }
                    }
                }
                if (target != null)
                {
                    return target;//using priority enemy
                }
            }

            //x and y are based on sight
            float y = 4f;
            // The sight radius is 4 units, 4.5 with good vision and 3.5 with bad vision; good
            // vision wins if both traits are set.
            if (unit.preferences["trait.goodvision"])
            {
                y = 4.5f;
            }
            else
                if (unit.preferences["trait.badvision"])
                {
                    y = 3.5f;
                }

            //Get points in the ball and find the closest enemy
            Collider[] col = Physics.OverlapSphere(unit.transform.position, y);
            // Set once any enemy collider has been seen in this pass; because it depends on
            // collider order, a training target met before any enemy can still be picked first.
            bool enemiesWithinSight = false;
            dis = float.PositiveInfinity;
            foreach (Collider c in col)
            {
                float d = Vector3.Distance(unit.transform.position, c.transform.position);
                var enemy = c.GetComponent<Enemy>();
                if (enemy != null)
                {
                    enemiesWithinSight = true;
                    //wander off and fight it.
                    if (target != null && target.tag == "ArcherTarget")
                    {
                        // Resetting the distance lets any live enemy replace a training target
                        // chosen earlier in the loop, whatever its distance.
                        dis = float.PositiveInfinity;
                    }

                    if (d < dis && enemy.isAlive())
                    {
                        target = c.transform;
                        dis = d;
                    }
                }
                //only go shoot target is no enemies are actively attacking.
                if (!enemiesWithinSight && d < dis && c.transform.tag == "ArcherTarget" && unit.preferences["preference.train.archer"] && c.GetComponent<BuildStructure>().isBuilt)
                {
                    target = c.transform;
                    dis = d;
                }
            }
            return target;
        }
    }
}
