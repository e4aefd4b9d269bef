using UnityEngine;
using Xunit;

public unsafe class PlatformToolTests
{
    /// <summary>
    /// This matches on x alone, within 0.5, so a platform at any z with that x counts.
    /// </summary>
    static Prop* platformAt(float x)
    {
        World world = SystemHolder.instance.world;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == PropPrototypeId.Platform && Mathf.Abs(prop->position.x - x) < 0.5f)
            {
                return prop;
            }
        }
        return null;
    }

    /// <summary>
    /// The first click starts a segment at fromX and the second ends it at toX.
    /// </summary>
    static void click(float fromX, float toX, float z = 0)
    {
        Game.aimDown(new Vector3(fromX, 0, z));
        Game.input("key Mouse0");
        Game.aimDown(new Vector3(toX, 0, z));
        Game.input("key Mouse0");
    }

    [Fact]
    public void buildsLinksDeletesAndRefusesPlatforms()
    {
        Game.startWith(new[] { ResearchId.Platforms });
        Game.input("key Alpha7");
        click(0, 5);
        click(5, 10);
        // 10 back to 0 closes the loop, so a→b→c→a.
        click(10, 0);
        Prop* a = platformAt(0), b = platformAt(5), c = platformAt(10);
        Assert.True(a->data.platform.next == b->getHandleToSelf() && b->data.platform.next == c->getHandleToSelf() && c->data.platform.next == a->getHandleToSelf());
        Assert.True(a->data.platform.grounded);
        Assert.True(SystemHolder.instance.syncer.propSyncer.tryGet(a->getHandleToSelf()).GetComponent<PlatformBehaviour>().strip.activeSelf);

        Game.aimDown(new Vector3(5, 0, 0));
        Assert.Equal("RMB: delete platform", Game.prompt("platform-mode-right-click"));
        Game.input("key Mouse1");
        // Deleting b clears both links that pointed at it: a's next and c's previous.
        Assert.True(platformAt(5) == null && a->data.platform.next == PropHandle.Null && c->data.platform.previous == PropHandle.Null);

        Game.aimDown(new Vector3(0, 0, 20));
        Game.input("key Mouse0");
        Game.aimDown(new Vector3(20, 0, 20));
        // A 20 m segment is refused, while the 5 m and 10 m ones above were built.
        Assert.Equal("Segment too long", Game.prompt("platform-mode-left-click"));
        Game.input("key Mouse0");
        Assert.True(platformAt(20) == null);
    }
}
