/*
 * Playable entity death event; it keeps its own typed reference, and its getUnit hides the
 * living-entity version.
 */
namespace Timber_and_Stone.API.Event {
    public class EventDeathPlayableEntity : EventDeathLivingEntity {
        private APlayableEntity unit;

        public EventDeathPlayableEntity(APlayableEntity unit) : base(unit) {
            this.unit = unit;
        }

        public APlayableEntity getUnit() {
            return unit;
        }
    }
}
