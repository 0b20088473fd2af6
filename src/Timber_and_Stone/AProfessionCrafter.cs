/*
 * Serves as an empty intermediate base whose constructor forwards unit and experience to
 * AProfession<T>.
 */
using Timber_and_Stone.Tasks;

namespace Timber_and_Stone {
    abstract internal class AProfessionCrafter<T> : AProfession<T> where T : APlayableEntity {
        public AProfessionCrafter(T unit, int experience) : base(unit, experience) {
        }
    }
}
