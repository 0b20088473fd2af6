/*
 * Growth adjutant that registers itself for events when constructed; its Tick does nothing and its
 * plant map starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Tasks;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.API;

namespace Timber_and_Stone
{
    class AdjutantGrowth : AAdjutant, IEventListener
    {
        private Dictionary<Coordinate, float> plants = new Dictionary<Coordinate, float>();

        public AdjutantGrowth()
            : base()
        {
            Event.EventManager.getInstance().Register(this);
        }

        public override void Tick()
        {
        }

    }
}
