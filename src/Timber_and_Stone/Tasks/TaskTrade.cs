/*
 * Keeps the unit turned toward a merchant every frame, ignoring height, for as long as the
 * merchant reference is non-null.
 */
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone;

namespace Timber_and_Stone.Tasks
{
    class TaskTrade : ATask
    {
        public ALivingEntity unit { get; private set; }
        public ALivingEntity merchant { get; private set; }

        public TaskTrade(ALivingEntity unit, ALivingEntity merchant)
        {
            this.unit = unit;
            this.merchant = merchant;
            name = "Trading";
        }

        public override IEnumerable<ATask> task()
        {
            while (true)
            {
                // This is the loop's only exit, and it leaves completedSuccessfully unset, so the
                // task never reports success itself.
                if (merchant == null)
                {
                    yield break;
                }
                unit.LookAtIgnoreHeight(merchant.transform.position);
                yield return null;
            }
        }

        public override void cleanup()
        {
            base.cleanup();
        }
    }
}
