/*
 * Plays whack-a-mole. Pressing the machine starts a 60 s round, moles rise, and an arrow fired by
 * the Shoot helper scores only on a risen mole. The other tests check the +1 popup's rise and
 * lifetime, and that a new round starts only once the timer has run out.
 */
using System.Linq;
using _PROJECT.Components.Mole;
using TMPro;
using UnityEngine;
using Xunit;

public class MoleTests
{
    private static string Text(GameScene scene, string name) => scene.Find(name).GetComponent<TMP_Text>().text;

    // Shoots from 4 m in front of the point, a little above it for the arrow's drop.
    private static void Shoot(GameScene scene, Vector3 at)
    {
        scene.Do("grab right quiver");
        // The right hand ends 0.3 m behind the left, straight along z, so the arrow leaves along
        // +z with a 0.6 pull.
        scene.Find("left").transform.position = at + new Vector3(0, 0.1f, -4);
        scene.Do("grab left bow");
        scene.Do("wait 0.02");
        scene.Do("grab right notch");
        scene.Find("right").transform.position = at + new Vector3(0, 0.1f, -4.3f);
        scene.Do("release right");
        // Gives the arrow 0.3 s to cover the 4 m.
        scene.Do("wait 0.3");
    }

    [Fact]
    public void ARoundRisesMolesAndAnArrowScoresOnARisenMoleOnly()
    {
        var scene = Play.Scene("press machine");
        Assert.Equal("Score: 0", Text(scene, "score"));
        Assert.Equal("Time: 60", Text(scene, "timer"));

        Transform mole;
        // Polls in 0.02 s steps until one of the three moles stands above y 1.4, that is, until it
        // has risen.
        while ((mole = new[] { "mole1", "mole2", "mole3" }.Select(name => scene.Find(name).transform).FirstOrDefault(m => m.position.y > 1.4f)) == null)
            scene.Do("wait 0.02");
        Shoot(scene, mole.position);
        Assert.Equal("Score: 1", Text(scene, "score"));
        // A hit drops the mole back to y 1, so the next shot at the same spot finds no risen mole
        // and scores nothing.
        Assert.Equal(1, mole.position.y);

        Shoot(scene, mole.position);
        Assert.Equal("Score: 1", Text(scene, "score"));
    }

    [Fact]
    public void AHitShowsAPlusOnePopupThatRisesAndIsGoneAfterTwoSeconds()
    {
        var scene = Play.Scene();
        var mole = scene.Find("mole1").GetComponent<Mole>();
        mole.Rise(0.5f, 1.5f, 0.5f, scene.Find("machine").GetComponent<WhackAMoleMachine>());
        mole.Hit(null);
        var popup = scene.Find("points(Clone)");
        Assert.Equal("+1", popup.GetComponent<TMP_Text>().text);

        scene.Do("wait 1");
        // One second after the hit the popup has risen to about y 3.3, and 2.1 s after the hit it
        // is inactive.
        Assert.Equal(3.3f, popup.transform.position.y, 0.05f);
        scene.Do("wait 1.1");
        Assert.False(popup.activeSelf);
    }

    [Fact]
    public void ANewRoundStartsAfterGameOverButNotDuringARound()
    {
        var scene = Play.Scene("press machine", "wait 1");
        var machine = scene.Find("machine").GetComponent<WhackAMoleMachine>();
        machine.score = 5;
        scene.Do("press machine");
        Assert.Equal(5, machine.score);

        scene.Do("wait 60");
        Assert.Equal("Time: 0", Text(scene, "timer"));
        scene.Do("press machine");
        Assert.Equal("Score: 0", Text(scene, "score"));
        Assert.Equal("Time: 60", Text(scene, "timer"));
    }
}
