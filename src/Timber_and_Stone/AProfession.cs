/*
 * Provides the base for unit professions. It maps experience to levels along a quadratic curve and
 * stores the current XP along with cached level bounds, which subclasses refresh in
 * CalculateExperience. setLevel and setExperience both set currentXP and then recalculate.
 * Professions sort by name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Timber_and_Stone.Tasks;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone {
    public abstract class AProfession : IComparable<AProfession> {
        #region Helper methods
        static public readonly int maxLevel = 20;
        /// <summary>
        /// Static initializers run in textual order, so this uses maxLevel 20: (75*400 + 325*20) /
        /// 2 = 18250.
        /// </summary>
        static public readonly int maxExperience = LevelToExperience(maxLevel);

        static public double ExperienceToLevel(int exp) {
            if(exp < 0)
                return 0;

            // Inverts LevelToExperience by solving 37.5L² + 162.5L = exp for L. Example: 200 XP
            // gives (sqrt(9025) - 65) / 30 = (95 - 65) / 30 = 1.
            return (System.Math.Sqrt(4225.0 + 24 * exp) - 65.0) / 30.0;
        }

        static public int ExperienceToLevelFloor(int exp) {
            // Example: 199 XP gives about 0.99, which floors to level 0, and 200 XP gives level 1.
            return (int)System.Math.Floor(ExperienceToLevel(exp));
        }

        static public int LevelToExperience(double level) {
            if(level < 0)
                return 0;

            // The result is truncated to int. Example: level 2 gives (300 + 650) / 2 = 475.
            return (int)((75.0 * level * level + 325.0 * level) / 2);
        }
        #endregion

        #region Member variables
        protected int level;
        protected int nextLevelXP;
        protected int currLevelXP;

        public int currentXP { get; protected set; }
        #endregion

        public abstract Transform getModel(bool female);
        public abstract Texture2D getAvatar(bool female);
        public abstract string getProfessionName();
        public abstract void AddExperience(int exp);

        public int getLevel() {
            return level;
        }

        public float PercentToNextLevel() {
            // Gives the fraction of the current level's band already earned. Example: bounds 200
            // and 475 with 300 XP give 100 / 275 ≈ 0.36.
            return (float)(currentXP - currLevelXP) / (float)(nextLevelXP - currLevelXP);
        }

        public void setLevel(double level) {
            this.currentXP = LevelToExperience(level);
            this.CalculateExperience();
        }

        public void setExperience(int experience) {
            if(experience < 0)
                experience = 0;
            
            this.currentXP = experience;
            this.CalculateExperience();
        }
        
        public abstract List<string> getWorkPools();
        public virtual ATask getProfessionTask() { return null; }
        protected abstract void CalculateExperience();

        public AProfession(int experience) {
            // Stores the XP as given, with no clamping and no level calculation; AProfession<T>
            // calls CalculateExperience right after.
            this.currentXP = experience;
        }

        public abstract ALivingEntity getLivingEntity();
        public abstract ItemList GetDefaultItems();

        /// <summary>
        /// A null argument sorts after this profession; otherwise the comparison uses the
        /// culture-sensitive string CompareTo on the profession names.
        /// </summary>
        public int CompareTo(AProfession other) {
            if(other == null)
                return 1;

            return getProfessionName().CompareTo(other.getProfessionName());
        }

    }
}
