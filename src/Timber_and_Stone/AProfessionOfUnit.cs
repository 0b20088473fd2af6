/*
 * Ties a profession to one playable unit and keeps its XP bookkeeping. The constructor fills the
 * level bounds, and AddExperience adds XP capped at maxExperience, recalculating and posting a
 * level-up line when XP leaves the cached band.
 */
using UnityEngine;
using Timber_and_Stone.Tasks;

namespace Timber_and_Stone
{
    public abstract class AProfession<T> : AProfession where T : APlayableEntity
    {
        protected T unit;

        public AProfession(T unit, int experience) : base(experience)
        {
            this.unit = unit;
            // Runs after the base constructor has stored the XP, so level, currLevelXP and
            // nextLevelXP match the starting experience.
            CalculateExperience();
        }

        public override void AddExperience(int exp)
        {
            currentXP += exp;

            if (currentXP > maxExperience)
                currentXP = maxExperience;

            // The level is recomputed only when XP crosses a band edge. Example: at 470 XP with
            // nextLevelXP 475, adding 10 gives 480, and the level becomes 2.
            if (currentXP >= nextLevelXP || currentXP < currLevelXP)
            {
                this.CalculateExperience();
                AManager<GUIManager>.getInstance().AddTextLine("Level Up! " + unit.unitName + " is now a Lv. " + level + " " + this.getProfessionName() + ".", unit.transform, true);
            }
        }

        protected override void CalculateExperience()
        {
            level = ExperienceToLevelFloor(currentXP);
            nextLevelXP = LevelToExperience(level + 1);
            currLevelXP = LevelToExperience(level);
        }

        public override ALivingEntity getLivingEntity()
        {
            return unit;
        }

        public T getUnit()
        {
            return unit;
        }
    }
}
