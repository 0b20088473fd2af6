// More of what the world does by itself and what the player does against it: hunting, taming and
// slaughter, patrols, the ballista, doors smashed by enemies.
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using UnityEngine;
using Xunit;

public class WorldEventTests2
{
    private static Type ProfessionType(string name) { return typeof(APlayableEntity).Assembly.GetType("Timber_and_Stone.Profession.Human." + name, true); }

    [Fact]
    public void AForagerHuntsAWildBoarWithAKnife()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        APlayableEntity hunter = um.playerUnits[3];
        Assert.True(hunter.setProfession(ProfessionType("Forager")));
        hunter.preferences["preference.hunt.boar"] = true;
        hunter.preferences["inventory.forager.bow"] = false;
        ResourceManager.getInstance().AddResource(60, 1); // a knife in store
        Vector3i c = hunter.coordinate.absolute;
        WildFauna boar = um.AddAnimal("boar", SmallWorld.Ground(c.x + 5, c.z).world).GetComponent<WildFauna>();

        Assert.True(host.Until(() => hunter.getWhatImDoing().Contains("Hunting Boar"), 600));
        Assert.True(host.Until(() => boar == null, 4000));
        Assert.True(hunter.inventory.Quantity(3) >= 3); // pork: 2 + 1 and the rolls
    }

    [Fact]
    public void TheHerderSlaughtersATamedSheepMarkedInItsWindowAndFillsATrough()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        ResourceManager rm = ResourceManager.getInstance();
        // A tamed sheep in a livestock zone, marked for slaughter in its window.
        APlayableEntity herder = um.playerUnits[2];
        Assert.True(herder.setProfession(ProfessionType("Herder")));
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        Settlement.LivestockZone(c);
        ResourceManager.getInstance().AddResource(60, 1); // a knife in store
        ResourceManager.getInstance().AddResource(125, 1); // and a crook
        WildFauna sheep = um.AddAnimal("sheep", SmallWorld.Ground(c.x + 7, c.z + 1).world).GetComponent<WildFauna>();
        sheep.domesticated = true;
        host.Frames(2);

        Vector3 p = Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(0, 0.1f, 0));
        host.Click(p.x, Screen.height - p.y, 0);
        Assert.Contains("Sheep - Domesticated", GUI.ScreenText());
        host.ClickText("Slaughter");
        Assert.True(sheep.slaughter);

        Assert.True(host.Until(() => herder.getWhatImDoing().Contains("Slaughtering Sheep"), 1200));
        Assert.True(host.Until(() => sheep == null, 4000));
        Assert.True(herder.inventory.Quantity(124) >= 4); // wool

        // A trough put down as its Furniture button puts it, and built.
        ControlPlayer cp = WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>();
        cp.designType = eDesignType.STRUCTURE;
        cp.buildObj = rm.buildObjects[19];
        cp.StartDesigning();
        BuildStructure trough = null;
        for (int x = 600; trough == null; x += 40)
        {
            Input.SetMousePosition(x, Screen.height - 600);
            host.Frames(2);
            BuildStructure b = cp.currentSelectBox.GetComponent<BuildStructure>();
            if (b.canBuild) { host.Click(x, 600, 0); trough = b; }
        }
        trough.consumedResources = true;
        trough.Build(1000f);
        Assert.Contains(trough, CraftingManager.getInstance().troughStructures);
        rm.AddResource(40, 30); // wheat
        int wheat = rm.materials[40];
        Assert.True(host.Until(() => trough.fuelLevel > 0.9f, 3000));
        Assert.Equal(wheat - 20, rm.materials[40]); // 0.05 a wheat: the empty trough takes 20
    }

    [Fact]
    public void ASheepHerdedIntoALivestockZoneBesideAFullTroughIsAliveAfterTwoDays()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        TimeManager tm = TimeManager.getInstance();
        Timber_and_Stone.Event.EventManager.getInstance().Register(new PluginTests.Denier()); // no invasion
        BuildStructure trough = CraftingTests.PlaceBuilt(host, 19);
        trough.fuelLevel = 1f;
        // The zone south-west of the trough.
        Vector3i c = Coordinate.FromWorld(trough.transform.position).absolute - new Vector3i(12, 0, 3);
        Settlement.LivestockZone(c);
        Assert.True(um.playerUnits[2].setProfession(ProfessionType("Herder")));
        ResourceManager.getInstance().AddResource(125, 1); // a crook
        WildFauna sheep = um.AddAnimal("sheep", SmallWorld.Ground(c.x - 4, c.z).world).GetComponent<WildFauna>();
        sheep.taggedDomesticated = true; // as Herd in its window marks it
        Assert.True(host.Until(() => sheep.domesticated, 3000));

        // 48 hours at four times speed, each brought on at once unless the sheep is hungry (under 0.4).
        Time.timeScale = 4;
        for (int h = 0; h < 48; h++)
        {
            tm.time = tm.hour + 0.999f;
            host.Frames(2);
            host.Until(() => sheep.hunger >= 0.4f || sheep.action == "dead", 300);
        }
        Assert.NotEqual("dead", sheep.action);
        Assert.True(sheep.domesticated);
        Assert.True(trough.fuelLevel < 1f); // it has eaten there
    }

    [Fact]
    public void APatrolRouteDrawnFromTheMilitaryMenuOverTwoHeightsDrawsItsLinesAndIsWalkedByASoldier()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        DesignManager dm = DesignManager.getInstance();
        Vector3i c = um.playerUnits[0].coordinate.absolute;

        host.ClickText("Design");
        host.ClickText("Military");
        host.ClickText("Patrol Routes");
        foreach (var (dx, dz) in new[] { (2, -3), (6, 5) }) // seed 1: ground at layer 12 and around (6, 5) at 11
        {
            Vector3 p = Camera.main.WorldToScreenPoint(SmallWorld.Ground(c.x + dx, c.z + dz).world - new Vector3(0, 0.12f, 0));
            Input.SetMousePosition(p.x, p.y);
            host.Frames(3);
            host.Click(p.x, Screen.height - p.y, 0);
        }
        host.ClickText("Done");
        PatrolRoute route = dm.patrolRoutes.Single();
        // Each point is on the ground's cell, also on layer 11, where the marker's place on the
        // cell's bottom face is a hair below it in floats.
        Assert.Equal(new[] { 12, 11 }, route.patrolPoints.Select(pt => pt.coordinate.absolute.y));
        // Each point's line to the next (the loop's too) is drawn.
        Assert.All(route.patrolPoints, pt => Assert.NotEmpty(pt.markerObj.GetComponent<PatrolSelector>().line.GetComponent<MeshFilter>().mesh.vertices));

        // A soldier takes the route's one post and walks from point to point.
        APlayableEntity soldier = um.playerUnits.First(u => u.getProfession().getProfessionName() == "Infantry");
        soldier.preferences["preference.patrol"] = true; // "Walk patrol routes."
        Assert.True(host.Until(() => soldier.getWhatImDoing().Contains("Patrolling"), 1200));
        Assert.True(host.Until(() => route.patrolPoints.Any(pt => Vector3.Distance(soldier.coordinate.absolute, pt.coordinate.absolute) < 1.5f), 2400));
    }

    [Fact]
    public void AnEnemyBesideADoorSmashesIt()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false; // no pause when an enemy is spotted
        // A door put down as its Doors button puts it, and built.
        ControlPlayer cp = WorldManager.getInstance().controllerObj.GetComponent<ControlPlayer>();
        cp.designType = eDesignType.STRUCTURE;
        cp.buildObj = ResourceManager.getInstance().buildObjects[8];
        cp.StartDesigning();
        BuildStructure door = null;
        for (int x = 150; door == null; x += 40)
        {
            Input.SetMousePosition(x, Screen.height - 600);
            host.Frames(2);
            BuildStructure b = cp.currentSelectBox.GetComponent<BuildStructure>();
            if (b.canBuild) { host.Click(x, 600, 0); door = b; }
        }
        door.consumedResources = true;
        door.Build(1000f);
        host.Frames(2);
        Door hinge = door.transform.Find("HingeObject").GetComponent<Door>();
        Assert.True(hinge.isBuilt);

        // A skeleton walking on the block beside the door stops and smashes it. The door stands away
        // from the settlers and the soldier lays down arms, or they would strike the skeleton down first.
        foreach (APlayableEntity u in um.playerUnits)
            if (u.getProfession().getProfessionName() == "Infantry")
                u.setProfession(typeof(AProfession).Assembly.GetType("Timber_and_Stone.Profession.Human.Builder", true));
        Coordinate at = Coordinate.FromChunkBlock(door.startingChunk, door.startingBlock);
        Enemy skeleton = um.AddEnemy("skeleton", (at + new Vector3i(1, 0, 0)).world, false, 0).GetComponent<Enemy>();
        Assert.True(host.Until(() => skeleton.smashDoor, 600));
        Assert.Equal("breaking", skeleton.action);
        Assert.True(host.Until(() => door.health <= 0, 3000));
        Assert.Equal(0, ChunkManager.getInstance().GetBlockAt(at));
    }

    [Fact]
    public void ANecromancersFireballThatHitsASettlerTakesHitPointsAndLogsTheHit()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false;
        Vector3i c = um.playerUnits[0].coordinate.absolute;
        um.AddEnemy("necromancer", SmallWorld.Ground(c.x + 6, c.z).world, false, 0);
        const string hits = "Necromancer's Staff hits ";
        var log = GUIManager.getInstance().textLines;
        Assert.True(host.Until(() => log.Any(l => l.StartsWith(hits)), 1200));
        string hit = log.First(l => l.StartsWith(hits));
        APlayableEntity settler = um.playerUnits.First(u => hit.StartsWith(hits + u.unitName + " in the "));
        Assert.True(settler.hitpoints < settler.maxHP);
    }

    [Fact]
    public void ARichSettlementsNightInvasionCanBeTheNecromancer()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false;
        ResourceManager.getInstance().wealth = 25000; // the top tier: at night types 2 to 5
        UnityEngine.Random.InitState(0); // this invasion's rolls: type 5
        Assert.Equal(1, um.Invade(true));
        Enemy necromancer = um.GetNecromancer().GetComponent<Enemy>();
        Assert.Single(um.enemyUnits);
        Assert.True(Mathf.Max(Mathf.Abs(necromancer.transform.position.x), Mathf.Abs(necromancer.transform.position.z)) > WorldManager.getInstance().GetEdgePosition() - 0.5f);
        // It raises skeletons from the ground beside it.
        Assert.True(host.Until(() => um.enemyUnits.Any(e => e.tag == "Skeleton"), 2400));
    }
}
