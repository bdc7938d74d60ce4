/*
 * Depth-first search of a transform's descendants that returns the first one matching a name or
 * predicate, or null; self is never tested.
 */
using System;
using UnityEngine;

namespace _PROJECT
{
    public static class TransformExtensions
    {
        public static Transform FindRecursive(this Transform self, string exactName)
        {
            return self.FindRecursive(child => child.name == exactName);
        }

        public static Transform FindRecursive(this Transform self, Func<Transform, bool> selector)
        {
            foreach (Transform child in self)
            {
                if (selector(child))
                {
                    return child;
                }

                // Each child is tested before its subtree, so for children B (with child C) and D
                // the order is B, C, D.
                Transform result = FindRecursive(child, selector);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
