/*
 * Checks that FindRecursive on the bow's transform reaches nested children by exact name or by
 * predicate and returns the first match in its search order, here string before string-middle. A
 * name outside the bow gives null.
 */
using _PROJECT;
using _PROJECT.Multiplayer.NewBow;
using Xunit;

public class FindRecursiveTests
{
    [Fact]
    public void FindsANestedDescendantByNameOrPredicateAndNullWhenNoneFits()
    {
        var scene = Play.Scene();
        var bow = scene.Find("bow").transform;

        Assert.Equal("string-middle", bow.FindRecursive("string-middle").name);
        Assert.Same(scene.Find("notch").transform, bow.FindRecursive(node => node.GetComponent<TwoHandedBowNotch>() != null));
        Assert.Equal("string", bow.FindRecursive(node => node.name.StartsWith("string")).name);
        Assert.Null(bow.FindRecursive("quiver"));
    }
}
