/*
 * Human entity death event; getUnit hides the base versions, so the reference's static type
 * decides which runs.
 */
namespace Timber_and_Stone.API.Event {
    class EventDeathHumanEntity : EventDeathPlayableEntity {
        private HumanEntity unit;

        public EventDeathHumanEntity(HumanEntity unit) : base(unit) {
            this.unit = unit;
        }

        public HumanEntity getUnit() {
            return unit;
        }
    }
}
