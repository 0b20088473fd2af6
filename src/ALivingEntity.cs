/*
 * Shared base for living units. Each frame, a living unit's needs advance: fatigue drains,
 * hitpoints regenerate, and hunger rises until starvation kills it. About once per second the unit
 * also scans for enemies, updates morale, and chooses between attacking and fleeing. Behaviour
 * runs on a stack of coroutine tasks: each frame the top task steps once, yielding null to
 * continue or yielding a child task to push it, and finished tasks are popped and cleaned up.
 * Every interrupt clears the whole stack and pushes one replacement. The class also draws speech
 * bubbles, handles arrow hits and damage, and reads and writes a slash-separated save line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone.API.Event;
using Timber_and_Stone.Blocks;
using Timber_and_Stone.Tasks;
using UnityEngine;
using Timber_and_Stone.Utility;
using Timber_and_Stone;

/// <summary>
/// Subclasses supply work pools, walk speed, death handling and defaultTask.
/// </summary>
public abstract class ALivingEntity : MonoBehaviour, IDamageable
{
    public Transform bloodParticles;

    /// <summary>
    /// OnTriggerEnter parents non-ballista arrows to this bone without a null check, so it must be
    /// set before such hits.
    /// </summary>
    public Transform mainBone { get; protected set; }

    /// <summary>
    /// GetPosition stores the previous coordinate here just before it re-picks the block.
    /// </summary>
    protected Coordinate lastPosition;

    /// <summary>
    /// Above zero means alive. Damage and starvation clamp it to 0, and regeneration clamps it to
    /// maxHP.
    /// </summary>
    public float hitpoints;
    public float hitpointsRegen { get; set; }
    public float maxHP;

    /// <summary>
    /// Update lowers it over time and keeps it within 0 to 1.
    /// </summary>
    public float fatigue;
    public float fatigueRate { get; set; }

    /// <summary>
    /// Rises by 1 every 7500 seconds of game time, and passing 1 kills the unit.
    /// </summary>
    public float hunger;

    /// <summary>
    /// With this infinite default, InventoryAvailable passes any finite weight unless the limit is
    /// lowered.
    /// </summary>
    public float inventoryMaxWeight = float.PositiveInfinity;

    /// <summary>
    /// EnemyCheck recomputes this through tanh, so it stays between -1 and 1. Above zero the unit
    /// attacks; zero or below, it flees.
    /// </summary>
    public float morale;

    /// <summary>
    /// Only saved and loaded here, shifted by 128.
    /// </summary>
    public int timeToEat;

    public string unitName;

    /// <summary>
    /// Radius of the enemy scan; Awake sets it to 4.
    /// </summary>
    public float sightRange;
    /// <summary>
    /// Accumulates time for EnemyCheck. Awake seeds it randomly so units created together do not
    /// all scan on the same frame.
    /// </summary>
    private float timerLOS;

    public AFactionController faction;

    public List<int> unpathableIndexes;
    public List<Transform> unpathableObjects;

    /// <summary>
    /// May still reference an occupiable now held by another unit; isUsingOccupiable checks
    /// ownership.
    /// </summary>
    public Occupiable usingObject { get; set; }

    /// <summary>
    /// The top entry is the task running now, and the entries below are parents waiting for their
    /// child to finish.
    /// </summary>
    private Stack<TaskAndEnumerator> taskStack = new Stack<TaskAndEnumerator>();
    /// <summary>
    /// Pushed whenever the stack empties; when null, a 5 second TaskWait is pushed instead.
    /// </summary>
    protected ATask defaultTask;

    public Inventory inventory { get; protected set; }

    /// <summary>
    /// Derived from the transform rather than stored, so setting it moves the unit to the
    /// coordinate's world position.
    /// </summary>
    public Coordinate coordinate
    {
        get { return Coordinate.FromWorld(transform.position); }
        set { transform.position = value.world; }
    }

    /// <summary>
    /// Seconds left for the current bubble. It keeps falling below zero, and setBubble waits until
    /// it is under -10.
    /// </summary>
    public float bubbleCounter { get; private set; }
    public string bubbleString { get; private set; }

    protected virtual void Awake()
    {
        // Keeps an inventory that a subclass assigned before this base Awake ran.
        if (inventory == null) { inventory = new Inventory(); }

        sightRange = 4;
        timerLOS = UnityEngine.Random.Range(0.0f, 1.0f);
        hitpointsRegen = 1.0f;
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Cached text for getWhatImDoing. Every stack change sets it to null so the next call rebuilds
    /// it.
    /// </summary>
    private string whatImDoing;

    protected virtual void Update()
    {
        if (isAlive())
        {
            // With fatigueRate 0 this removes 0.0002 per second, so fatigue drains from 1 to 0 in
            // 5000 seconds.
            fatigue -= ((2.0f + fatigueRate) * Time.deltaTime) * 0.0001f;
            if (fatigue > 1)
            {
                fatigue = 1;
            }
            else if (fatigue < 0)
            {
                fatigue = 0;
            }

            // Health Regenerate
            hitpoints += hitpointsRegen * Time.deltaTime * (maxHP / 16000f + 1f / 160f);
            // Regeneration scales with maxHP: with maxHP 100 and hitpointsRegen 1 it adds
            // 100/16000 + 1/160 = 0.0125 hitpoints per second.
            if (hitpoints > maxHP)
            {
                hitpoints = maxHP;
            }

            hunger += Time.deltaTime / 7500f;
            // TaskDead is issued while hitpoints are still positive, because interruptTask refuses
            // dead units. Zeroing hitpoints afterwards also stops this alive-only block from
            // running again.
            if (hunger > 1)
            {
                // DEATH
                interruptTask(new TaskDead(this));
                OnDeath();
                GUIManager.getInstance().AddTextLine(unitName + " has died due to starvation. Your settlement needs more food.", transform, true);

                hitpoints = 0;
                hunger = 1;
            }

            // Skips the enemy scan for the player's first-person unit and while any TaskSleep is
            // on the stack.
            if (WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>().firstPersonUnit != this
                && !taskStackContains(typeof(TaskSleep)))
            {
                EnemyCheck();
            }
        }

        // A timeScale of 0 freezes the task stack; the needs above still run, but Time.deltaTime
        // is then 0.
        if (Time.timeScale != 0)
        {
            #region task stack manipulation

            // A finished task pops so its parent steps again this same frame, and a yielded child
            // is pushed and stepped at once. The loop stops only when some task yields null or the
            // stack empties.
            while (taskStack.Count > 0)
            {
                TaskAndEnumerator tae = taskStack.Peek();

                // check if task has finished
                if (!tae.enumerator.MoveNext())
                {
                    // if yes, remove task from stack
                    taskStack.Pop().task.cleanup();

                    // dirty task stack
                    whatImDoing = null;
                }
                else
                {
                    // if no, check IEnumerator<ATask> status

                    // IEnumerator<ATask> result == null
                    // - execute task
                    if (tae.enumerator.Current == null)
                    {
                        break;
                    }

                    // IEnumerator<ATask> result != null
                    // - push new task on stack
                    taskStack.Push(new TaskAndEnumerator(tae.enumerator.Current));

                    // dirty task stack
                    whatImDoing = null;
                }
            }


            // if task stack is empty push wait task on to the stack
            if (taskStack.Count == 0)
            {
                // The fallback task is pushed here but not stepped until the next frame.
                taskStack.Push(new TaskAndEnumerator(defaultTask ?? new TaskWait(5f, "No Behavior Set")));

                // dirty task stack
                whatImDoing = null;
            }
            #endregion
        }
    }

    /// <summary>
    /// Each OnGUI call lowers bubbleCounter by Time.deltaTime, and while the counter is not below
    /// zero the bubble is drawn above the unit.
    /// </summary>
    public void OnGUI()
    {
        bubbleCounter -= Time.deltaTime;
        if (bubbleCounter >= 0)
        {
            Vector3 screenpos = Camera.main.WorldToViewportPoint(transform.position + new Vector3(0, 0.5f, 0));
            // Viewport z is the distance in world units in front of the camera, so bubbles appear
            // only for units 1.5 to 11 units away.
            if (screenpos.z >= 1.5 && screenpos.z <= 11)
            {
                // Box width is the measured text length plus 20 pixels, centred on the unit's
                // screen x.
                float size = GUIManager.getInstance().GetTextLength(bubbleString) + 20;

                // main box
                GUI.Label(new Rect(
                    (Screen.width * screenpos.x) - size / 2,
                    Screen.height - (Screen.height * screenpos.y) - 30, // the minus 30 is needed, somehow the y coordinate in the top left corner is biased by - 30
                    size, 30), string.Empty, GUIManager.getInstance().boxStyle);


                GUI.Label(
                new Rect(
                    (Screen.width * screenpos.x) - size / 2,
                    Screen.height - (Screen.height * screenpos.y) - 30,
                    size, 30),
                bubbleString, GUIManager.getInstance().centeredTextStyle);

                // The tail texture is drawn 20 pixels below the box top, with its left edge at the
                // unit's screen x.
                GUI.DrawTexture(new Rect(
                    (Screen.width * screenpos.x),
                    Screen.height - (Screen.height * screenpos.y) + 20 - 30, // the minus 30 is needed, somehow the y coordinate in the top left corner is biased by - 30
                    32, 32), GUIManager.getInstance().bubble);
            }
        }
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        Arrow arrow;

        if (collider.OutComponent<Arrow>(out arrow))
        {
            if (arrow.type == "ballistabolt")
            {
                // Turns the unit around, pins it 0.15 below the bolt and parents it, so it travels
                // with the bolt; this branch applies no damage.
                Vector3 rotation = transform.eulerAngles;
                rotation.y += 180;
                transform.eulerAngles = rotation;

                transform.position = collider.transform.position;
                transform.position = new Vector3(transform.position.x, transform.position.y - 0.15f, transform.position.z);
                transform.parent = collider.transform;
            }
            else
            {
                // A unit is never hurt by an arrow it shot itself.
                if (arrow.shooter == transform)
                {
                    return;
                }

                arrow.transform.parent = mainBone.transform;
                arrow.Stick();
                // Damage is 18 to 22 times the arrow's modifier; a modifier of 1.5 gives 27 to 33.
                TakeDamage(arrow.shooter, UnityEngine.Random.Range(18.0f, 22.0f) * arrow.damageModifier);
            }
        }
    }

    /// <summary>
    /// About once per second this scans sightRange for enemies to spot and allies that add courage,
    /// recomputes morale, then reacts to the nearest spotted enemy within 1 unit.
    /// </summary>
    private void EnemyCheck()
    {
        float threat = 0;
        timerLOS += Time.deltaTime;
        if (timerLOS > 1)
        {
            float courage = CalculateCourage();
            // Subtracting a random 0.9 to 1.1, rather than resetting to 0, keeps leftover time and
            // jitters the interval.
            timerLOS = timerLOS - UnityEngine.Random.Range(0.9f, 1.1f);

            foreach (Collider collider in Physics.OverlapSphere(transform.position, sightRange))
            {
                Enemy enemy;
                if (collider.OutComponent<Enemy>(out enemy) && enemy.isAlive())
                {
                    Coordinate coord = Coordinate.FromWorld(enemy.transform.position);
                    Vector3 targetHeight = Vector3.zero;

                    Vector3 enemyTargeting = Vector3.zero;
                    if (enemy.path.Count > 0)
                    {
                        // The last point of the enemy's path is passed to the line-of-sight check.
                        enemyTargeting = enemy.path[enemy.path.Count - 1];
                    }

                    // If the enemy stands in block id 80, the same id that selects "wateridle" and
                    // "watermove" in PlayAnimation, the sight target is raised one block.
                    if (ChunkManager.getInstance().GetBlockAt(coord) == 80)
                    {
                        targetHeight = Vector3.up;
                    }

                    // Only enemies not yet spotted are announced and reported to UnitManager, and
                    // only once line of sight holds.
                    if (!enemy.spotted &&
                        ChunkManager.getInstance().CheckLOS(
                            coordinate.chunk + Vector3i.up, coordinate.block,
                            coord.chunk + targetHeight, coord.block, false, enemyTargeting))
                    {
                        GUIManager.getInstance().AddTextLine("A " + enemy.unitName + " has been spotted by " + unitName + ".", enemy.transform, true);
                        UnitManager.getInstance().EnemySpotted(enemy.transform);
                    }

                    threat += Mathf.Max(enemy.GetThreat());
                }

                ALivingEntity humanEntity;
                // Each living same-faction entity in range adds half its courage, never a negative
                // amount; an ally with 100 hitpoints adds 17.5 / 2 = 8.75.
                if (collider.OutComponent<ALivingEntity>(out humanEntity) && humanEntity.faction == faction && humanEntity.isAlive())
                {
                    courage += Mathf.Max(humanEntity.CalculateCourage() / 2, 0);
                }
            }
            // The ±8 offset follows the old sign and makes morale sticky. Example: courage 17.5,
            // threat 0, previous morale positive gives tanh(25.5/20) ≈ 0.86; once morale is
            // negative, courage must beat threat by more than 8 to turn it positive.
            morale = (float)Math.Tanh(((courage - threat + (morale < 0 ? -8 : 8)) / 20f));

            Enemy closestEnemy = null;
            float smallestDistance = float.PositiveInfinity;
            // Melee range: among living, spotted enemies within 1 world unit, the nearest is kept.
            foreach (Collider collider in Physics.OverlapSphere(transform.position, 1.0f))
            {
                Enemy enemy;
                if (collider.OutComponent<Enemy>(out enemy) && enemy.isAlive() && enemy.spotted)
                {
                    float tempDistance = Vector3.Distance(enemy.transform.position, transform.position);
                    if (tempDistance < smallestDistance)
                    {
                        smallestDistance = tempDistance;
                        closestEnemy = enemy;
                    }
                }
            }
            // A TaskForcedMove anywhere on the stack suppresses both reactions.
            if (closestEnemy != null && !taskStackContains(typeof(TaskForcedMove)))
            {
                if (morale > 0)
                {
                    TaskAttackTarget attackTarget = getTaskStackTask<TaskAttackTarget>();
                    // Re-targets only when not already attacking this exact enemy, so repeated
                    // scans do not restart the attack.
                    if (attackTarget == null || attackTarget.target.GetComponent<Enemy>() != closestEnemy)
                    {
                        interruptTask(new TaskAttackTarget(this, closestEnemy.transform));
                    }
                }
                else
                {
                    // Morale of exactly zero also flees, aimed away from the enemy's current
                    // position.
                    if (!taskStackContains(typeof(TaskFlee)))
                    {
                        interruptTask(new TaskFlee(this, closestEnemy.transform.position));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the chain root first. Example: "Farm" with child "Walk" on top enumerates as [Walk,
    /// Farm] and yields " &gt; Farm &gt; Walk"; tasks with null names are skipped.
    /// </summary>
    public string getWhatImDoing()
    {
        if (whatImDoing == null)
        {
            whatImDoing = string.Empty;

            List<String> list = new List<string>(taskStack.Count);
            foreach (TaskAndEnumerator task in taskStack)
            {
                list.Add(task.task.name);
            }

            for (int i = list.Count - 1; i >= 0; --i)
            {
                if (list[i] != null)
                {
                    whatImDoing += " > " + list[i];
                }
            }
        }

        return whatImDoing;
    }

    public abstract List<string> getWorkPools();

    public abstract bool canPerformWork(AWorkTask task);

    private Texture2D avatar;
    public Texture2D getAvatar() { return avatar; }
    public void setAvatar(Texture2D avatar) { this.avatar = avatar; }

    private Transform model;
    public Transform getModel() { return model; }
    /// <summary>
    /// Destroys any previous model, then instantiates the new one as a child at the unit's origin
    /// with the unit's rotation.
    /// </summary>
    public virtual void setModel(Transform model)
    {
        if (this.model != null)
        {
            Destroy(this.model.gameObject);
        }
        this.model = Instantiate(model, Vector3.zero, Quaternion.identity) as Transform;
        this.model.parent = transform;
        this.model.localPosition = Vector3.zero;
        this.model.rotation = transform.rotation;
    }

    public void LookAtIgnoreHeight(Coordinate lookAt)
    {
        Vector3 target = lookAt.world;
        target.y = transform.position.y;
        transform.LookAt(target);
    }

    public void LookAtIgnoreHeight(Vector3 lookAtPos)
    {
        lookAtPos.y = transform.position.y;
        transform.LookAt(lookAtPos);
    }

    /// <summary>
    /// Blood spawns even on dead units; only living units lose hitpoints.
    /// </summary>
    public virtual void TakeDamage(Transform unit, float damage)
    {
        if (bloodParticles != null)
        {
            Instantiate(bloodParticles, transform.position + new Vector3(0, 0.21f, 0), transform.rotation);
        }

        if (!isAlive())
        {
            return;
        }

        this.hitpoints -= damage;
        if (hitpoints <= 0)
        {
            hitpoints = 0;
            // Must bypass the alive check, because hitpoints are already 0 and interruptTask would
            // return without pushing TaskDead.
            interruptTaskIgnoreAlive(new TaskDead(this));
            OnDeath();
            GUIManager.getInstance().AddTextLine(unitName + " has died!", unit.transform, true);
        }
    }

    public abstract float getWalkSpeed();

    /// <summary>
    /// Snaps the unit to its block's world position, 0.1 lower, optionally re-picking the block
    /// first.
    /// </summary>
    public void SquareUp(bool getNewPosition)
    {
        if (getNewPosition)
        {
            GetPosition();
        }

        transform.position = ChunkManager.getInstance().GetWorldPosition(coordinate.chunk, coordinate.block) + new Vector3(0, -0.1f, 0);
    }

    public void GetPosition()
    {
        // When the block below is id 0, the unit is first nudged down 0.2 before picking.
        if (ChunkManager.getInstance().GetBlockAtPosition(coordinate.chunk, coordinate.block, Vector3.down) == 0)
        {
            transform.position += Vector3.down * 0.2f;
        }

        // Pick receives a point 0.1 above the unit and returns chunk and block vectors in its
        // first two entries.
        Vector3[] c = ChunkManager.getInstance().Pick(new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z));

        lastPosition = coordinate;
        coordinate = Coordinate.FromChunkBlock(c[0], c[1]);
    }

    #region Task Stack Control
    /// <summary>
    /// Stack.Peek throws InvalidOperationException when the stack is empty.
    /// </summary>
    public ATask peekTaskStack() { return taskStack.Peek().task; }

    public bool taskStackContains(ATask task)
    {
        foreach (TaskAndEnumerator tae in taskStack)
        {
            if (tae.task == task)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches the exact runtime type only, so subclasses do not count, unlike getTaskStackTask.
    /// </summary>
    public bool taskStackContains(Type task)
    {
        foreach (TaskAndEnumerator tae in taskStack)
        {
            if (tae.task.GetType().Equals(task))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the topmost task of type T or a subclass, or null if none is found.
    /// </summary>
    public T getTaskStackTask<T>() where T : ATask
    {
        foreach (TaskAndEnumerator tae in taskStack)
        {
            if (tae.task is T)
            {
                return (T)tae.task;
            }
        }

        return null;
    }

    /**
     * interrupts the current task and puts a TaskWait on the task stack for 0.5 seconds.
     * the AUnit will re-think what he wants to do afterwards
     */
    public void interruptTask()
    {
        interruptTask(0.5f);
    }

    /**
    * interrupts the current task and puts a TaskWait on the task stack for some time.
    * the AUnit will re-think what he wants to do afterwards.
    */
    public void interruptTask(float time)
    {
        interruptTask(new TaskWait(time, "Interrupted"));
    }

    /**
     * interrupts the tasks that this unit is performing and will perform the interruptTask instead.
     * if interruptTask is null a TaskWait for 5 secs is submitted.
     * afterwards will re-think what he wants to do. 
     */
    public void interruptTask(ATask interuptTask)
    {
        if (!isAlive())
        {
            return;
        }

        interruptTaskIgnoreAlive(interuptTask);
    }

    /**
    * interrupts the tasks that this unit is performing and will perform the interruptTask instead.
    * if interruptTask is null a TaskWait for 5 secs is submitted.
    * afterwards will re-think what he wants to do. 
    */
    public void interruptTaskIgnoreAlive(ATask interuptTask)
    {
        // Pops every task top first, so children are cleaned up before their parents.
        while (taskStack.Count > 0)
        {
            taskStack.Pop().task.cleanup();
        }

        // Idle may resolve to a sitting or "wateridle" clip, depending on the occupiable and the
        // block below.
        PlayAnimation(Animations.Idle);

        taskStack.Push(new TaskAndEnumerator(interuptTask ?? new TaskWait(5f, "No Behavior Set")));

        // dirty task stack
        whatImDoing = null;
    }


    #endregion


    public bool isAlive()
    {
        return hitpoints > 0;
    }

    #region Occupiable System
    /// <summary>
    /// True only while this unit is the current holder of usingObject.
    /// </summary>
    public bool isUsingOccupiable()
    {
        return usingObject != null && usingObject.unit == this;
    }

    public Occupiable getUsingOccupiable()
    {
        return isUsingOccupiable() ? usingObject : null;
    }

    /**
     * pass null to leave a seat
     */
    public void setUsingOccupiable(Occupiable obj)
    {
        if (obj == null)
        {
            // Clears the seat only if this entity still holds it, so a seat taken over by another
            // unit is left alone.
            if (usingObject != null && usingObject.unit == this)
            {
                usingObject.unit = null;
            }
        }
        else
        {
            obj.unit = this;
        }

        usingObject = obj;
    }
    #endregion


    /// <summary>
    /// Die has no case here, so it plays nothing.
    /// </summary>
    public void PlayAnimation(Animations animation)
    {
        switch (animation)
        {
            case Animations.Idle:
                Occupiable o = getUsingOccupiable();

                if (o != null && o.transform.tag == "Chair")
                {
                    PlayAnimation("sit");
                }
                else if (o != null && o.transform.tag == "Bench")
                {
                    PlayAnimation("sitbench");
                }
                else if (ChunkManager.getInstance().GetBlockAtPosition(coordinate.chunk, coordinate.block, Vector3.down) == 80)
                {
                    PlayAnimation("wateridle"); break;
                }
                else
                {
                    PlayAnimation("idle");
                }
                break;
            case Animations.Sleep_Ground:
                PlayAnimation("sleepground"); break;
            case Animations.Walk:
                if (ChunkManager.getInstance().GetBlockAtPosition(coordinate.chunk, coordinate.block, Vector3.down) == 80)
                {
                    PlayAnimation("watermove"); break;
                }
                else
                {
                    PlayAnimation("walk"); break;
                }
        }
    }

    /// <summary>
    /// Cross-fades over 0.1 seconds; an unknown clip name shows a bubble instead, and a unit
    /// without a model does nothing.
    /// </summary>
    public void PlayAnimation(string animation)
    {
        if (getModel() != null)
        {
            if (getModel().animation[animation] != null)
            {
                getModel().animation.CrossFade(animation, 0.1f);
            }
            else
            {
                setBubble("I cant play the animation \"" + animation + "\"");
            }
        }
    }

    public void setBubble(string text)
    {
        // A new bubble is accepted only once the counter is below -10, about 10 seconds after the
        // last one expired. Starting from 0, OnGUI must first drive it there.
        if (bubbleCounter >= -10)
        {
            return;
        }

        bubbleString = text;
        // Display time is 0.25 seconds per character, so 20 characters show for 5 seconds.
        bubbleCounter = bubbleString.Length * 0.25f;
    }

    public abstract void OnDeath();

    public virtual bool canBuildStructure(BuildStructure structure) { return false; }

    public virtual bool canCraft(Resource resource) { return false; }

    public virtual bool InventoryAvailable()
    {
        // Strict comparison: a weight equal to the limit counts as full.
        return GetInventoryWeight() < inventoryMaxWeight;
    }

    public virtual float GetInventoryWeight()
    {
        return inventory.getWeight();
    }

    public virtual float CalculateCourage()
    {
        float totalHP = hitpoints;

        // Example: 100 hitpoints gives 5 + 100/8 = 17.5.
        return 5 + (totalHP / 8);
    }




    #region Save System
    public virtual String getSaveLine()
    {
        // Eleven fields in the order loadSaveLine reads. Hitpoints, fatigue and hunger are each
        // packed into a single char: 42.5 hitpoints become code 553, read back as (553 - 128) /
        // 10; fatigue 0.5 becomes 5128 and hunger 0.25 becomes 12628.
        String ret = String.Empty;
        // name
        ret += unitName + "/";
        // hitpoints
        ret += (char)Mathf.CeilToInt(hitpoints * 10 + 128) + "/";
        //fatigue
        ret += (char)(ushort)(fatigue * 10000 + 128) + "/";
        //hunger
        ret += (char)(ushort)(hunger * 10000 + 128 + 10000) + "/";
        //dirty
        ret += (char)(128 * 1) + "/";

        // inventory
        ret += inventory.getSaveLine() + "/";

        // transform.position (preferred over coordinates, as chunk generation is determinstic)
        ret += transform.position.x + 128 + "/";
        ret += transform.position.y + 128 + "/";
        ret += transform.position.z + 128 + "/";

        // rotation
        ret += transform.localRotation.eulerAngles.y + 128 + "/";

        // not dying while eating
        ret += timeToEat + 128;

        // No slash follows the last field, matching how loadSaveLine strips fields 0 to 10.
        return ret;
    }

    public virtual void loadSaveLine(ref String line)
    {
        // Field 4 is not read, and morale restarts at 0.
        String[] words = line.Split('/');

        // name
        unitName = words[0];

        // hitpoints
        hitpoints = (words[1][0] - 128) / 10f;

        // fatigue
        fatigue = (words[2][0] - 128) / 10000f;

        // hunger
        hunger = (words[3][0] - 128 - 10000) / 10000f;

        // morale
        morale = 0;

        // inventory
        inventory.loadSaveLine(words[5]);

        // transform.position
        Vector3 position = Vector3.zero;
        // Positions were written as text with 128 added, so 128 is subtracted after parsing.
        position.x = float.Parse(words[6]) - 128;
        position.y = float.Parse(words[7]) - 128;
        position.z = float.Parse(words[8]) - 128;
        transform.position = position;

        // rotation
        Vector3 rotation = transform.localRotation.eulerAngles;
        rotation.y = float.Parse(words[9]) - 128;
        transform.eulerAngles = rotation;

        timeToEat = int.Parse(words[10]) - 128;

        // remove
        removeFromLine(0, 10, ref line, false);
    }

    public void removeFromLine(int startIDX, int endIDX, ref string line)
    {
        removeFromLine(startIDX, endIDX, ref line, true);
    }

    /// <summary>
    /// Rejoins words startIDX to endIDX with slashes, optionally adds a trailing slash, and deletes
    /// every occurrence of that text. Example: "a/b/c/d" with 0 to 1 and a trailing slash becomes
    /// "c/d".
    /// </summary>
    public void removeFromLine(int startIDX, int endIDX, ref string line, bool trailingSlash)
    {
        String bufferString;

        //remove
        String[] words = line.Split('/');
        List<string> bufferList = new List<string>();
        for (int i = startIDX; i <= endIDX; i++)
        {
            bufferList.Add(words[i]);
        }

        bufferString = string.Empty;
        for (int i = 0; i < bufferList.Count; i++)
        {
            bufferString += bufferList[i];
            if (i < bufferList.Count - 1)
            {
                bufferString += "/";
            }
        }

        if (trailingSlash)
        {
            bufferString += "/";
        }

        line = line.Replace(bufferString, String.Empty);
    }
    #endregion

    public enum Animations
    {
        Die, Idle, Sleep_Ground, Walk
    }

    /**
     * needed as task can push more than one task affecting whatImDoing
     */
    private struct TaskAndEnumerator
    {
        public ATask task { get; private set; }
        public IEnumerator<ATask> enumerator { get; private set; }

        /// <summary>
        /// Calls task.task() once and keeps the enumerator, so the task's coroutine state carries
        /// across frames.
        /// </summary>
        public TaskAndEnumerator(ATask task)
            : this()
        {
            this.task = task;
            this.enumerator = task.task().GetEnumerator();
        }
    }
}
