/*
 * Base faction component that owns a work pool; getFactionWork returns null unless a subclass
 * overrides it.
 */
using UnityEngine;
using Timber_and_Stone.Tasks;

public abstract class AFactionController : MonoBehaviour {
    protected WorkPool workPool = new WorkPool();

    protected AFactionController() {}

    public WorkPool getWorkPool() { return workPool; }

    public virtual ATask getFactionWork(ALivingEntity unit) { return null; }
}
