/*
 * Sends a unit to man a ballista, loading a bolt first when the ballista is unloaded. getPriority
 * gives a finite score only when the ballista is loaded, loading or set to auto-reload. task
 * equips the unit, fetches item 120 if needed, walks to the stand position and runs a timed load.
 * hasOperator is set once the unit arrives and cleared in cleanup.
 */
using System.Collections.Generic;
using Timber_and_Stone.Utility;
using UnityEngine;

namespace Timber_and_Stone.Tasks
{
	internal class WorkOperateBallista : AWorkTask
	{
		#region Fields
		Ballista ballista;
		#endregion

		#region Constructors
		public WorkOperateBallista(iPool pool, Ballista ballista) : base(pool)
		{
			this.ballista = ballista;
			this.name = "Operating ballista";
		}
		#endregion

		#region Methods
		public override float getPriority(Coordinate coordinate)
		{
			if (ballista.loaded || (!ballista.loaded && (ballista.loading ||ballista.autoReload)))
				return Vector3.Distance(coordinate.absolute, Coordinate.FromWorld(ballista.transform.position).absolute);
			else
				return float.PositiveInfinity;
		}

		public override IEnumerable<ATask> task()
		{
			this.completedSuccessfully = false;
			var buildStructure = ballista.GetComponent<BuildStructure>();
			var equip = new TaskMilitaryEquip(unit);
			if (!ballista.loaded)
				equip.otherItems = ItemList.All(new int[] { 120 });
			yield return equip;

			// The equip step may fail to supply a bolt, so an unloaded ballista with no item 120
			// in the inventory ends the job.
			if (!ballista.loaded && !unit.inventory.Contains(120))
			{
				unit.setBubble("One does not simply shoot a ballista without bolts");
				yield break;
			}

			var walkTask = new TaskSmartWalk(unit, start =>
			{
				var targets = buildStructure.GetBallistaStandPosition();
				return new TaskGetPathToBlock(start, Coordinate.FromChunkBlock(targets[0], targets[1]), unit.collider);
			});
			yield return walkTask;

			if (!walkTask.completedSuccessfully)
				yield break;

			unit.LookAtIgnoreHeight(ballista.transform.position);
			ballista.hasOperator = true;
			if (!ballista.loaded)
			{
				ballista.PlayLoadAnimation();
				unit.getModel().animation.CrossFade("gather", 0.1f);
				unit.workPercent = 0f;
				// Progress rises by frame time / 3, so a full load takes about 3 seconds. The bolt
				// leaves the inventory and enters the ballista at 0.8, about 2.4 seconds in.
				while (unit.workPercent < 0.8f)
				{
					unit.workPercent += Time.deltaTime / 3f;
					yield return null;
				}
				unit.inventory.Remove(120);
				ballista.LoadBolt();
				while (unit.workPercent < 1.0f)
				{
					unit.workPercent += Time.deltaTime / 3f;
					yield return null;
				}
			}
			ballista.loaded = true;
			completedSuccessfully = true;
			yield return new TaskWait(1f, "Operating Ballista");
		}

		public override void cleanup()
		{
			unit.PlayAnimation(ALivingEntity.Animations.Idle);
			ballista.hasOperator = false;
			unit.workPercent = null;

			base.cleanup();
		}
		#endregion
	}
}
