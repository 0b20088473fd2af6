/*
 * Faction controller without overrides, so it supplies no faction work.
 */
using UnityEngine;
using Timber_and_Stone.Tasks;

class GaiaFactionController : AFactionController {

    public GaiaFactionController() { }
}
