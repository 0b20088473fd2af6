/*
 * Base classes for adjutants and C# plugins whose Tick and lifecycle methods do nothing, so
 * subclasses override only what they need.
 */
namespace Timber_and_Stone.API
{
	public abstract class AAdjutant
	{
        protected AAdjutant()
        {
        }

		public virtual void Tick()
		{
		}
	}

	public abstract class CSharpPlugin : IPlugin
	{
		protected CSharpPlugin()
		{
		}

		public virtual void OnLoad()
		{
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDisable()
		{
		}
	}
}
