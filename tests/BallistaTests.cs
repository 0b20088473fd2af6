// The ballista: a built ballista is operated by an infantry settler who operates siege
// engines, and it fires its bolt at an enemy in its target zone,
// impaling it.
using System;
using System.Linq;
using Host;
using Timber_and_Stone;
using UnityEngine;
using Xunit;

public class BallistaTests
{
    [Fact]
    public void AnOperatedBallistaFiresAtAnEnemyInRange()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false; // no pause when an enemy is spotted
        int slot = Array.FindIndex(AManager<ResourceManager>.getInstance().buildObjects, o => o != null && o.tag == "Ballista");
        Assert.Contains(slot, AManager<GUIManager>.getInstance().indexesSiegecraft);
        BuildStructure built = CraftingTests.PlaceBuilt(host, slot);
        Assert.True(built.isBuilt);
        Ballista ballista = built.GetComponent<Ballista>();
        ballista.autoReload = true;
        ballista.autoFire = true;
        ballista.barrel.localRotation = Quaternion.Euler(0, 0, 270 + 12); // the settings panel's vertical tilt, 12 degrees down

        APlayableEntity soldier = um.playerUnits[0];
        soldier.setProfession(typeof(AProfession).Assembly.GetType("Timber_and_Stone.Profession.Human.Infantry", true));
        soldier.preferences["preference.operatesiege"] = true;
        soldier.inventory.Add(120, 1); // a ballista bolt

        Assert.True(host.Until(() => ballista.loaded && ballista.hasOperator, 1200));
        Transform bolt = ballista.newBolt;
        Assert.Equal("ballistabolt", bolt.GetComponent<Arrow>().type);

        Enemy goblin = um.AddEnemy("goblin", ballista.trigger.position, false, 0).GetComponent<Enemy>();
        Assert.True(host.Until(() => !ballista.loaded, 300));
        Assert.True(bolt.GetComponent<Arrow>().shot);
        Assert.True(host.Until(() => goblin.action == "pinned", 300)); // the bolt impales the goblin
        Assert.Same(bolt, goblin.transform.parent);
    }
}
