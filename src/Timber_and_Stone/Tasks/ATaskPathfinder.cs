/*
 * Abstract task whose subclasses must also supply a PathFinderPath through getPath.
 */
namespace Timber_and_Stone.Tasks
{
    public abstract class ATaskPathfinder : ATask
    {
        protected ATaskPathfinder() { }
        abstract public PathFinderPath getPath();
    }
}
