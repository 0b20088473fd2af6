// The ballista (issue 14): a built ballista is operated by an infantry settler who operates siege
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
    /// <summary>Starts placing a structure as its structures-menu button does, clicks the first spot where it can stand, and ends its build.</summary>
    static BuildStructure PlaceBuilt(ScriptRunner host, int slot)
    {
        ControlPlayer cp = AManager<WorldManager>.getInstance().controllerObj.GetComponent<ControlPlayer>();
        cp.designType = eDesignType.STRUCTURE;
        cp.buildObj = AManager<ResourceManager>.getInstance().buildObjects[slot];
        cp.StartDesigning();
        for (int y = 400; y < 900; y += 40)
            for (int x = 600; x < 1400; x += 40)
            {
                Input.SetMousePosition(x, Screen.height - y);
                host.Frames(2);
                BuildStructure b = cp.currentSelectBox.GetComponent<BuildStructure>();
                if (!b.canBuild) continue;
                host.Click(x, y, 0);
                b.consumedResources = true;
                b.Build(1000f);
                return b;
            }
        throw new InvalidOperationException("no spot for " + cp.buildObj.name);
    }

    [Fact]
    public void AnOperatedBallistaFiresAtAnEnemyInRange()
    {
        ScriptRunner host = Harness.NewGame(1);
        UnitManager um = UnitManager.getInstance();
        Options.getInstance().toggleOptions[0] = false; // no pause when an enemy is spotted
        int slot = Array.FindIndex(AManager<ResourceManager>.getInstance().buildObjects, o => o != null && o.tag == "Ballista");
        Assert.Contains(slot, AManager<GUIManager>.getInstance().indexesSiegecraft);
        BuildStructure built = PlaceBuilt(host, slot);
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
