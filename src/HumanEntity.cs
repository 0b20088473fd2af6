/*
 * Defines a playable human unit. Start fills in missing sleep preferences and a carry limit, then
 * installs TaskHuman as the default task. That task's iterator picks, on each pass, between
 * controlled adventuring, eating, sleeping, faction or profession work, emptying the inventory and
 * idling. The unit's taskBlackList links that loop to canPerformWork: profession work that fails
 * is added to the list and then refused until a later success or idle step clears it. TakeDamage
 * scales incoming damage by a randomly chosen body part and its armor before passing it to the
 * base class. The save methods put the carry limit and per-profession experience ahead of the base
 * save line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Timber_and_Stone; using Timber_and_Stone.Tasks;
using Timber_and_Stone.API.Event; using Timber_and_Stone.Event;

public class HumanEntity : APlayableEntity {
    public HumanEntity() {
    }

    /// <summary>
    /// Runs base.Start first, then makes sure a sleep mode exists. With neither autonomous nor
    /// scheduled sleep chosen, autonomous sleep is switched on. For autonomous sleep, the fatigued
    /// level is used when no tiredness level is set, and wellrested is used when none of the three
    /// rested levels is set.
    /// </summary>
    protected override void Start(){
        base.Start();

        if(!preferences["sleep.autonomous"] && !preferences["sleep.schedule"]){
            preferences["sleep.autonomous"] = true;
        }

        if(preferences["sleep.autonomous"] && !preferences["sleep.autonomous.winded"] && !preferences["sleep.autonomous.fatigued"] && !preferences["sleep.autonomous.exhausted"]){
            preferences["sleep.autonomous.fatigued"] = true;
        }
        if(preferences["sleep.autonomous"] && !preferences["sleep.autonomous.rested"] && !preferences["sleep.autonomous.wellrested"] && !preferences["sleep.autonomous.energetic"]){
            preferences["sleep.autonomous.wellrested"] = true;
        }

        defaultTask = new TaskHuman(this);
        // An infinite carry limit is treated as unset and replaced with 12. getWalkSpeed uses its
        // own 12/15/10 limits, not this field.
        if(float.IsPositiveInfinity(inventoryMaxWeight)){
            inventoryMaxWeight = 12.0f;
        }
    }

    /// <summary>
    /// Decision loop for a unit with nothing else to do, where each yielded task is one step. The
    /// code reads completedSuccessfully right after a yield, so it relies on the consumer finishing
    /// that task before resuming the iterator.
    /// </summary>
    private class TaskHuman : ATask{
        private HumanEntity unit;
        
        public TaskHuman(HumanEntity unit){
            this.unit = unit;
            this.name = "Human";
        }
        
        public override IEnumerable<ATask> task(){
            // A unit the player controls in first person only gets TaskAdventure; none of the
            // autonomous steps below run for it.
            if(unit.faction != null && unit.faction is ControlPlayer){
                ControlPlayer cplayer = unit.faction as ControlPlayer;
                
                if(cplayer.firstPersonUnit == unit){
                    yield return new TaskAdventure();
                    yield break;
                }
            }
            
            unit.CheckTorch();
            
            TaskCheckFreeInvSpace invSpace =  new TaskCheckFreeInvSpace( unit );
            yield return invSpace;
            // Eating, sleep and work are only tried when the inventory check succeeds. Otherwise
            // control drops to emptying the inventory below.
            if(invSpace.completedSuccessfully){
                // Hunger above 0.07 triggers eating. A failed meal does not end the pass, so the
                // unit goes on to consider sleep and work.
                if(unit.hunger > 0.07f){
                    ATask task = new TaskEatFood( unit );
                    yield return task;
                    if(task.completedSuccessfully){
                        yield break;
                    }
                }
                
                // Sleep is considered only when no live, unpinned enemy is within sight range.
                // Autonomous sleep takes priority over the schedule when both flags are set.
                if(unit.SafeToSleep()){
                    if(unit.preferences["sleep.autonomous"]){
                        // Lower fatigue means more tired here. Sleep starts when fatigue is at or
                        // below the threshold of any enabled level: 0 for exhausted, 0.175 for
                        // fatigued, 0.35 for winded. With fatigue at 0.2, only winded triggers,
                        // since 0.2 is above 0.175.
                        if(((unit.preferences["sleep.autonomous.exhausted"] && unit.fatigue <= 0) ||
                            (unit.preferences["sleep.autonomous.fatigued"] && unit.fatigue <= 0.175f) ||
                            (unit.preferences["sleep.autonomous.winded"] && unit.fatigue <= 0.35f))){
                            yield return new TaskSleep(unit);
                            yield break;
                        }
                    }
                    else if(unit.preferences["sleep.schedule"]){
                        bool sleep = false;
                        // Each two-hour block of the day maps to one schedule flag; for example,
                        // hour 13 falls in the 12–13 case and reads sleep.schedule.midday. An hour
                        // outside 0–23 matches no case and leaves sleep false.
                        switch(AManager<TimeManager>.getInstance().hour){
                            case 0:
                            case 1:
                            if(unit.preferences["sleep.schedule.midnight"]){ sleep = true; }
                            break;
                            case 2:
                            case 3:
                            if(unit.preferences["sleep.schedule.latenight"]){ sleep = true; }
                            break;
                            case 4:
                            case 5:
                            if(unit.preferences["sleep.schedule.dawn"]){ sleep = true; }
                            break;
                            case 6:
                            case 7:
                            if(unit.preferences["sleep.schedule.earlymorning"]){ sleep = true; }
                            break;
                            case 8:
                            case 9:
                            if(unit.preferences["sleep.schedule.morning"]){ sleep = true; }
                            break;
                            case 10:
                            case 11:
                            if(unit.preferences["sleep.schedule.latemorning"]){ sleep = true; }
                            break;
                            case 12:
                            case 13:
                            if(unit.preferences["sleep.schedule.midday"]){ sleep = true; }
                            break;
                            case 14:
                            case 15:
                            if(unit.preferences["sleep.schedule.afternoon"]){ sleep = true; }
                            break;
                            case 16:
                            case 17:
                            if(unit.preferences["sleep.schedule.lateafternoon"]){ sleep = true; }
                            break;
                            case 18:
                            case 19:
                            if(unit.preferences["sleep.schedule.dusk"]){ sleep = true; }
                            break;
                            case 20:
                            case 21:
                            if(unit.preferences["sleep.schedule.evening"]){ sleep = true; }
                            break;
                            case 22:
                            case 23:
                            if(unit.preferences["sleep.schedule.night"]){ sleep = true; }
                            break;
                        }
                        if(sleep){
                            yield return new TaskSleep(unit);
                            yield break;
                        }
                    }
                }
                
                // Faction work comes before profession work. Success clears the blacklist, but a
                // failed faction task is not blacklisted, and either way the pass ends here.
                if(unit.faction != null){
                    ATask task = unit.faction.getFactionWork(unit);
                    if(task != null){
                        yield return task;
                        if(task.completedSuccessfully){
                            unit.taskBlackList.Clear();
                        }
                        yield break;
                    }
                }
                
                //Work
                {
                // A failed AWorkTask goes on taskBlackList, which makes canPerformWork refuse that
                // task until the list is cleared by a later success, the hall step or idling.
                ATask task = unit.getProfession().getProfessionTask();
                if(task != null){
                    yield return task;
                    if(task.completedSuccessfully){
                        unit.taskBlackList.Clear();
                    }
                    else if(task is AWorkTask){
                        unit.taskBlackList.Add(task as AWorkTask);
                    }
                    yield break;
                }
                }
            }
            // Reached when the inventory check failed or when nothing above ended the pass.
            // Non-adventurers empty both hands, re-check the torch so one can be equipped again at
            // night, and empty their inventory.
            if(!(unit.getProfession() is Timber_and_Stone.Profession.Human.Adventurer)){
                unit.EquipHandR(null);
                unit.EquipHandL(null);
                unit.CheckTorch();
                yield return new TaskEmptyInventory(unit);
            }
            // With the idle-in-hall preference set and a hall zone present, a unit not on a hall
            // block walks to the hall and ends the pass. The block is read from the chunk one
            // lower in y at the unit's block indices, the same lookup getWalkSpeed uses for roads.
            if(unit.preferences["preference.waitinhallwhileidle"] && AManager<DesignManager>.getInstance().hallZone != null){
                if(!AManager<ChunkManager>.getInstance().chunkArray[unit.coordinate.chunk.x, unit.coordinate.chunk.y - 1, unit.coordinate.chunk.z].blocks[unit.coordinate.block.x,unit.coordinate.block.y,unit.coordinate.block.z].isHall){
                    yield return new TaskMoveToHall(unit);
                    unit.taskBlackList.Clear();
                    yield break;
                }
            }
            
            {
            // Integer Random.Range excludes its upper bound, so wandering has a 1 in 6 chance and
            // a chair search 1 in 8 of the rest; otherwise the unit waits 1 to 5 seconds. A unit
            // already using an occupiable always waits.
            float randomWaitTime = Random.Range(1.0f, 5.0f);
            if(Random.Range(0,6) == 1 && !unit.isUsingOccupiable()){
                yield return new TaskWander(unit, 1.0f);
            }
            else if(Random.Range(0,8) == 1 && !unit.isUsingOccupiable()){
                yield return new TaskFindChair(unit, randomWaitTime);
            }
            else {
                yield return new TaskWait(randomWaitTime);
            }
            // Clearing the blacklist after idling gives previously failed work another chance on
            // the next pass.
            unit.taskBlackList.Clear();
            }
        }
    }
    
    /// <summary>
    /// Picks a body part from a roll of 0–99: 0–14 head (15%), 15–59 chest (45%), 60–79 legs (20%),
    /// 80–99 arms (20%). An unarmored part multiplies damage by a random factor. An armored part
    /// rolls for breakage, passing the Clumsy trait, and scales damage by a random factor times the
    /// armor's damageReduction.
    /// </summary>
    public override void TakeDamage(Transform damager, float damage){
        int limb = Random.Range(0,100);
        if(limb < 15){
            //Head
            if(armorHelm == null){ //Taking Damage to Head
                damage *= Random.Range(2.0f,3.5f);
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "head", false, damager);
            }
            else { //Helm as Armor
                // The Equipment reference is taken before the break check, so a helm that breaks
                // still reduces this hit even though armorHelm is cleared. For example, a roll of
                // 1.2 with damageReduction 0.5 turns 10 damage into 6.
                Equipment helm = armorHelm.GetComponent<Equipment>();
                if(armorHelm.GetComponent<Equipment>().CheckForBreak( preferences["Trait.Clumsy"] )){
                    AManager<GUIManager>.getInstance().AddTextLine( unitName + "'s " + armorHelm.GetComponent<Equipment>().equipmentName + " was destroyed.", transform, false);
                    armorHelm = null;
                }
                damage *= Random.Range(1.0f,1.5f) * helm.damageReduction;
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "head", false, damager);
            }
        }
        else if(limb < 60) {
            //Chest
            if(armorChest == null){ //Taking Damage to Chest
                damage *= Random.Range(1.0f,2.0f);
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "chest", false, damager);
            }
            else { //Chest as Armor
                // As with the helm, a chest piece that breaks on this hit still applies its
                // reduction.
                Equipment chest = armorChest.GetComponent<Equipment>();
                if(armorChest.GetComponent<Equipment>().CheckForBreak( preferences["Trait.Clumsy"] )){
                    AManager<GUIManager>.getInstance().AddTextLine( unitName + "'s " + armorChest.GetComponent<Equipment>().equipmentName + " was destroyed.", transform, false);
                    armorChest = null;
                }
                damage *= Random.Range(0.75f,1.25f) * chest.damageReduction;
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "chest", false, damager);
            }
        }
        else if(limb < 80){
            //Legs
            if(armorBoots == null){ //Taking Damage to Legs
                damage *= Random.Range(1.0f,1.5f);
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "legs", false, damager);
            }
            else { //Boots as Armor
                Equipment boots = armorBoots.GetComponent<Equipment>();
                if(armorBoots.GetComponent<Equipment>().CheckForBreak( preferences["Trait.Clumsy"] )){
                    AManager<GUIManager>.getInstance().AddTextLine( unitName + "'s " + armorBoots.GetComponent<Equipment>().equipmentName + " was destroyed.", transform, false);
                    armorBoots = null;
                }
                damage *= Random.Range(0.75f,1.25f) * boots.damageReduction;
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "legs", false, damager);
            }
        }
        else {
            //Arms
            bool defending = false;
            // Only a left-hand item with resource index 113 or 114 counts as defending. Any other
            // item, or an empty hand, means the arms take 0.25 to 0.75 times the damage.
            if(weaponL != null){
                if(weaponL.GetComponent<Resource>().resourceIndex == 113
                || weaponL.GetComponent<Resource>().resourceIndex == 114){ //Defending with Shield
                    defending = true;
                }
            }
            if(!defending){ //Taking Damage to Arms
                damage *= Random.Range(0.25f,0.75f);
                AManager<GUIManager>.getInstance().AttackFlavorText(this.transform, "arms", false, damager);
            }
            else { //Shield as Armor
                // When defending, only the shield's break roll runs, and the damage passed to
                // base.TakeDamage keeps its incoming value.
                if(weaponL.GetComponent<Equipment>().CheckForBreak( preferences["Trait.Clumsy"] )){
                    AManager<GUIManager>.getInstance().AddTextLine( unitName + "'s " + weaponL.GetComponent<Equipment>().equipmentName + " was destroyed.", transform, false);
                    weaponL = null;
                }
            }
        }
        base.TakeDamage(damager, damage);
    }

    /// <summary>
    /// Raises EventDeathPlayableEntity through EventManager; base.OnDeath is not called from here.
    /// </summary>
    public override void OnDeath(){
        EventManager.getInstance().Invoke(new EventDeathPlayableEntity(this));
    }

    /// <summary>
    /// Merchants move at a fixed 0.37. Others get 0.65 / ((weight/max)^4 + 1), halved when the
    /// block below has id 80 and multiplied by 1.2 on a road, plus 0.02. For example, weight 12
    /// with max 12 gives 0.325 + 0.02 = 0.345, and an empty inventory gives 0.67.
    /// </summary>
    public override float getWalkSpeed(){
        if(getProfession() is Timber_and_Stone.Profession.Human.Merchant){
            return 0.37f;
        }
        int maxWeight = 12;
        if(preferences["trait.strongback"]){ maxWeight = 15; }
        // weakback is checked last, so it wins when both back traits are set.
        if(preferences["trait.weakback"]){ maxWeight = 10; }
        float weight = GetInventoryWeight();
        float modifier = (0.65f / ( (Mathf.Pow(( weight / maxWeight ), 4)) + 1 ));
        
        if(AManager<ChunkManager>.getInstance().GetBlockAtPosition(coordinate.chunk, coordinate.block, Vector3.down, false) == 80){
            modifier *= 0.5f;
        }
        if(AManager<ChunkManager>.getInstance().chunkArray[coordinate.chunk.x, coordinate.chunk.y - 1, coordinate.chunk.z].blocks[coordinate.block.x,coordinate.block.y,coordinate.block.z].isRoad){
            modifier *= 1.2f;
        }
        return modifier + 0.02f;
    }

    /// <summary>
    /// The structure-building pool is always listed first; profession pools follow when a
    /// profession is set.
    /// </summary>
    public override List<string>getWorkPools(){
        List<string> pools = new List<string>( new string[]{"vanilla.build.structure"} );
        if(profession != null){
            pools.AddRange( profession.getWorkPools() );
        }
        return pools;
    }

    /// <summary>
    /// Blacklisted tasks are refused first. Build and craft tasks need the profession's name in the
    /// crafters list. Guard and patrol tasks are accepted only for an Archer where archers are
    /// allowed or an Infantry where infantry is allowed. Every other task is accepted.
    /// </summary>
    public override bool canPerformWork(AWorkTask task){
        if(taskBlackList.Contains(task)){ return false; }
        if(task is WorkBuildStructure){
            BuildStructure structure = (task as WorkBuildStructure).structure.GetComponent<BuildStructure>();
            if(!structure.crafters.Contains( profession.getProfessionName() )){
                return false;
            }
        }
        if(task is WorkCraftResource){
            Resource resource = (task as WorkCraftResource).resource;
            if(!resource.crafters.Contains( profession.getProfessionName() )){
                return false;
            }
        }
        if(task is WorkGuardPosition){
            if((task as WorkGuardPosition).guardPoint.allowArchers && profession is Timber_and_Stone.Profession.Human.Archer){
                return true;
            }
            else if((task as WorkGuardPosition).guardPoint.allowInfantry && profession is Timber_and_Stone.Profession.Human.Infantry){
                return true;
            }
            return false;
        }
        if(task is WorkPatrolRoute){
            if((task as WorkPatrolRoute).route.allowArchers && profession is Timber_and_Stone.Profession.Human.Archer){
                return true;
            }
            else if((task as WorkPatrolRoute).route.allowInfantry && profession is Timber_and_Stone.Profession.Human.Infantry){
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// The same crafters test canPerformWork applies to build tasks, without the blacklist check.
    /// </summary>
    public override bool canBuildStructure(BuildStructure structure){
        if(structure.crafters.Contains( profession.getProfessionName() )){
            return true;
        }
        return false;
    }

    /// <summary>
    /// The same crafters test canPerformWork applies to craft tasks, without the blacklist check.
    /// </summary>
    public override bool canCraft(Resource resource){
        if(resource.crafters.Contains( profession.getProfessionName() )){
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Works on a reversed copy of the torch index list, so the manager's list stays in order and
    /// the last-listed torch is tried first. At night, an empty left hand gets the first torch
    /// EquipHandL accepts. By day, a torch in the left hand is unequipped, while other left-hand
    /// items stay.
    /// </summary>
    public void CheckTorch(){
        List<int> torches = new List<int>();
        torches.AddRange(AManager<ResourceManager>.getInstance().listIndexTorch);
        torches.Reverse();
        if(!AManager<TimeManager>.getInstance().isDayTime()){
            if(weaponL == null){
                foreach(int i in torches){
                    if(EquipHandL(Resource.FromID( i ))){
                        break;
                    }
                }
            }
        }
        else if(weaponL != null){
            if(torches.Contains(weaponL.GetComponent<Resource>().resourceIndex)){
                EquipHandL(null);
            }
        }
    }

    /// <summary>
    /// Returns false if any Enemy collider within sightRange has an action other than dead or
    /// pinned. With no such enemy, including when there are none at all, it returns true.
    /// </summary>
    public bool SafeToSleep(){
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, sightRange);
        foreach(Collider collider in hitColliders){
            if(collider.transform.GetComponent<Enemy>() != null){
                if(collider.GetComponent<Enemy>().action != "dead" && collider.GetComponent<Enemy>().action != "pinned"){
                    return false;
                }
            }
        }
        //No enemies in range
        return true;
    }

    /// <summary>
    /// Writes the carry limit, then one char per profession whose code is currentXP + 128 (XP 5
    /// becomes char 133). Each part ends in '/' and comes before the base save line.
    /// </summary>
    public override string getSaveLine(){
        string saveLine = string.Empty;
        saveLine += inventoryMaxWeight + "/";
        foreach(AProfession profession in getProfessions()){
            saveLine += System.Convert.ToChar(profession.currentXP + 128);
        }
        saveLine += "/";
        return saveLine + base.getSaveLine();
    }
    /// <summary>
    /// Reads back the carry limit and the experience chars, subtracting 128 from each char.
    /// Professions beyond the string's length keep their current experience, and removeFromLine
    /// runs before the base class parses the rest.
    /// </summary>
    public override void loadSaveLine(ref string line){
        //Huamnentity Special Load
        string[] values = line.Split('/');
        inventoryMaxWeight = float.Parse(values[0]);
        AProfession[] professions = getProfessions();
        
        for(int i = 0; i < professions.Length; i++){
            AProfession profession = professions[i];
            if(values[1].Length > i){
                professions[i].setExperience(System.Convert.ToInt32(values[1][i]) - 128);
            }
        }

        removeFromLine(0,1,ref line);
        base.loadSaveLine(ref line);
    }
}
