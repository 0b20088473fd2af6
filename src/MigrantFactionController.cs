/*
 * Faction controller that answers every request for work with a fresh task to leave the map by
 * road.
 */
using UnityEngine;
using Timber_and_Stone.Tasks;

class MigrantFactionController : AFactionController {

    public MigrantFactionController() { }

    public override ATask getFactionWork(ALivingEntity unit) {
        return new TaskExitMapViaRoads(unit, true);
    }
}
