/*
 * Runs one first-person attack for a player-controlled entity as a frame-by-frame coroutine.
 * task() looks at the right-hand weapon when it is called. It returns the iterator of MeleeAttack,
 * with per-weapon animation, damage and timing, or of BowAttack when a bow is paired with an
 * accepted left-hand item; anything else falls back to a bare-hand swing. Both attack routines
 * wait out a channel time, then apply the hit or fire the arrow, then wait until the total time
 * has passed before marking the task successful. Aim comes from the adventurer camera: the mouse
 * ray for melee and the camera heading for arrows.
 */
using System.Collections.Generic;
using Timber_and_Stone.Tasks;
using UnityEngine;
using Timber_and_Stone;
using Timber_and_Stone.Profession.Human;
using Timber_and_Stone.Utility;

namespace Timber_and_Stone.Tasks
{
    /// <summary>
    /// Player entity Attack Task
    /// <para> Entities use two different types of weapons, for ranged or melee </para>
    /// </summary>
    public class TaskAdventureAttack : ATask
    {
        /// <summary>
        /// The attacker; set once in the constructor and read by both attack routines.
        /// </summary>
        private APlayableEntity entity;

        public TaskAdventureAttack(APlayableEntity entity)
        {
            this.entity = entity;
            name = "First Person Attack";
        }

        /// <summary>
        /// Not an iterator itself: the weapon is chosen at call time and the chosen routine's
        /// iterator is returned, so that routine's body only starts running when the caller first
        /// enumerates it.
        /// </summary>
        public override IEnumerable<ATask> task()
        {
            if (entity != null)
            {
                //Get the Weapon EquipmentInfo
                Equipment weaponR = entity.weaponR == null ? null : entity.weaponR.GetComponent<Equipment>();
                Equipment weaponL = entity.weaponL == null ? null : entity.weaponL.GetComponent<Equipment>();
                if (weaponR != null)
                {
                    //Get Profession Info -- Attack performance based on profession level
                    float prof = entity.getProfession().getLevel() * 1.5f;

                    // Damage is (prof + base) * damageMod with prof = 1.5 * profession level; for
                    // a sword at level 4 with damageMod 1 that is (6 + 20) * 1 = 26. The last two
                    // arguments are the channel point as a fraction of the animation and the total
                    // task time in seconds.
                    switch (weaponR.resourceIndex)
                    {
                        case 60://Knife
                            return MeleeAttack("hunt", weaponR.range, (prof + 15f) * weaponR.damageMod, .5f, 2.17f);
                        case 61://Sword
                        case 62://Cutlass
                        case 63://Katana
                        case 64://Machete
                            return MeleeAttack("1hattack", weaponR.range, (prof + 20f) * weaponR.damageMod, 0.3f, 1.24f);
                        case 128://Polearm
                        case 129://Alabard
                        case 130://Halberd
                        case 131://Spear
                            return MeleeAttack("polearmattack", weaponR.range, (prof + 20f) * weaponR.damageMod, 0.4f, 1.34f);
                        case 87://Shortbow
                        case 88://Woodbow
                        case 89://Oakbow
                        case 90://Chestnutbow
                        case 91://Maplebow
                        case 92://Walnutbow
                            // A bow only shoots when the left hand holds an item with one of the
                            // three accepted resource indices, whose damageMod multiplies in and
                            // whose range is passed on. Otherwise the break leaves the switch and
                            // the bare-hand attack below is used.
                            if (weaponL != null)
                            {
                                if (weaponL.resourceIndex == 65 ||
                                    weaponL.resourceIndex == 66 ||
                                    weaponL.resourceIndex == 67)
                                {
                                    return BowAttack(weaponL.range, (prof + 20f) * weaponR.damageMod * weaponL.damageMod);
                                }
                            }
                            break;
                    }
                }
            }
            //This is the task for using your hand.
            return MeleeAttack("workattack", .3f, 10f, 0.54f, 1.5f);
        }

        /// <summary>
        /// Draws for 1.3 s, spawns one arrow aimed along the adventurer camera, then idles until 3
        /// s have passed in total, since elapsedTime keeps counting across both loops.
        /// </summary>
        private IEnumerable<ATask> BowAttack(float range, float damage)
        {
            //Bows take time to draw.
            if (entity == null) yield break;
            float elapsedTime = 0;
            float channelTime = 1.3f;
            float totalTime = 3;

            // The camera is read from the entity's faction, so this routine expects the attacker
            // to belong to the player controller.
            ControlPlayer cplayer = entity.faction as ControlPlayer;

            //Use Player Camera direction as the direction to fire
            Vector3 tempEuler = entity.transform.eulerAngles;
            // Only the yaw is copied, so the body turns to face where the camera looks without
            // tilting.
            Vector3 cplayerCamEuler = cplayer.adventurerCam.eulerAngles;
            tempEuler.y = cplayerCamEuler.y;
            entity.transform.eulerAngles = tempEuler;

            //Play Animation and sound
            entity.getModel().animation.CrossFade("shoot", 0.1f);
            // QueueMode.CompleteOthers returns the model to idle once the shoot animation has
            // finished.
            entity.getModel().animation.CrossFadeQueued("idle", 0.1f, QueueMode.CompleteOthers);
            entity.audio.clip = AManager<EntityAssetManager>.getInstance().archerySFX.RandomElement();
            entity.audio.volume = AManager<Options>.getInstance().soundfxVolume;
            entity.audio.Play();

            while (elapsedTime < channelTime)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            //Instantiate Arrow
            Arrow arrow = ((Transform)Object.Instantiate(AManager<EntityAssetManager>.getInstance().humanArrow, entity.transform.position + new Vector3(0f, 0.27f, 0f) + 0.15f * entity.transform.forward, Quaternion.identity)).GetComponent<Arrow>();
            // The arrow starts 0.27 up and 0.15 ahead of the entity and is pointed at a spot one
            // unit in front of the camera, so it flies toward the middle of the view.
            arrow.transform.LookAt(cplayer.adventurerCam.position + cplayer.adventurerCam.forward);
            arrow.shooter = entity.transform;
            arrow.shot = true;

            //Arrow damage based on bow used.
            arrow.damageModifier = 0;
            // Arrow strength scales with the bow's tier from 0.75 to 1.75; the modifier stays 0
            // for any other index, though only indices 87 to 92 reach this routine from task().
            switch (entity.weaponR.GetComponent<Equipment>().resourceIndex)
            {
                case 87:
                    arrow.damageModifier = 0.75f;
                    break;
                case 88:
                    arrow.damageModifier = 0.9f;
                    break;
                case 89:
                    arrow.damageModifier = 1f;
                    break;
                case 90:
                    arrow.damageModifier = 1.25f;
                    break;
                case 91:
                    arrow.damageModifier = 1.5f;
                    break;
                case 92:
                    arrow.damageModifier = 1.75f;
                    break;
            }

            //Accuracy of arrow fired determined by profession level
            float accuracy = 5;
            // Spread in degrees shrinks with Adventurer level: level 8 gives (20 - 8) / 4 = 3;
            // without that profession the spread stays 5.
            AProfession p = entity.getProfession<Adventurer>();
            if (p != null)
                accuracy = (20 - p.getLevel()) / 4;

            // Rolling randomly about the arrow's own axis first makes the following pitch of 0 to
            // accuracy + 0.1 degrees deviate in a random direction, scattering shots inside a cone
            // around the aim.
            arrow.transform.Rotate(0, 0, Random.Range(-180f, 180f), Space.Self);
            arrow.transform.Rotate(Random.Range(0, accuracy + .1f), 0, Random.Range(-180f, 180f), Space.Self);

            while (elapsedTime <= totalTime)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // Success is only recorded if the caller enumerates to the end; stopping early leaves
            // completedSuccessfully false.
            completedSuccessfully = true;
            yield return null;
        }

        private IEnumerable<ATask> MeleeAttack(string animation, float range, float damage, float channelNormalized)
        {
            return MeleeAttack(animation, range, damage, channelNormalized, entity.getModel().animation[animation].length);
        }

        /// <summary>
        /// totalTime is the task length in seconds; channelNormalized is the fraction of the
        /// possibly sped-up animation that must play before the hit is tested.
        /// </summary>
        private IEnumerable<ATask> MeleeAttack(string animation, float range, float damage, float channelNormalized, float totalTime)
        {
            AnimationState anim = entity.getModel().animation[animation];
            IDamageable target = null;

            // An animation longer than totalTime is sped up to fit it exactly; a shorter one plays
            // at normal speed. For a 3 s clip with totalTime 1.5, speed is 2 and a channel
            // fraction of 0.3 lands at 3 / 2 * 0.3 = 0.45 s.
            if (anim.length > totalTime)
                anim.speed = anim.length / totalTime;
            else
                anim.speed = 1;

            var channelTime = anim.length / anim.speed * channelNormalized;
            float elapsedTime = 0;

            //Play Animation
            entity.getModel().animation.Stop(animation);
            entity.getModel().animation.CrossFade(animation, 0.1f);
            entity.getModel().animation.CrossFadeQueued("idle", 0.1f, QueueMode.CompleteOthers);

            //Wait for channeling time
            while (elapsedTime < channelTime)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            //Ray cast based on mouse position and find out whether it hit a target.
            RaycastHit hit;
            // The hit test uses the player controller's camera and the mouse position at the
            // channel point, not the entity's facing, and is limited to the weapon's range.
            ControlPlayer cplayer = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();
            if (Physics.Raycast(cplayer.adventurerCam.camera.ScreenPointToRay(Input.mousePosition), out hit, range))
            {
                // The swing sound plays for any collider hit within range, but damage only applies
                // if that object has an IDamageable component.
                target = hit.collider.GetComponent(typeof(IDamageable)) as IDamageable;
                entity.audio.clip = AManager<EntityAssetManager>.getInstance().meleeSFX.RandomElement();
                entity.audio.volume = AManager<Options>.getInstance().soundfxVolume;
                entity.audio.Play();
            }

            if (target != null)
            {//Damage
                // Damage is truncated to an int, so 26.9 deals 26.
                target.TakeDamage(entity.transform, (int)damage);
            }

            while (elapsedTime <= totalTime)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            completedSuccessfully = true;
            yield return null;
        }

        /// <summary>
        /// Only defers to ATask.cleanup, which is empty there.
        /// </summary>
        public override void cleanup()
        {
            base.cleanup();
        }
    }
}
