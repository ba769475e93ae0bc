/*
 * Checks how the pool manager reuses instances. One helper builds an explosion prefab with a
 * Rigidbody2D and a "Sparks" child listed for restoring. Another builds a pool of it inside
 * Engine.Build and steps a frame so the pool can fill. The first test changes a pulled copy,
 * pushes it back and expects it reset, then pulled again as the same object with its part rebuilt.
 * The second test pulls more copies than the pool holds and expects an extra copy that the pool
 * keeps and counts.
 */
using Calretro.Game.PoolMngr;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class PoolTests : GameTest
    {
        /// <summary>
        /// Spawn point for every pull; it is not the origin, so a reset to zero on push can be told
        /// apart from it.
        /// </summary>
        private static readonly Vector3 At = new Vector3(5f, 3f, 0f);

        /// <summary>An explosion prefab as the scenes pool it: a body and a "Sparks" part that RestoreOnPool puts back.</summary>
        private static GameObject Explosion()
        {
            GameObject prefab = Engine.Prefab(new GameObject("Explosion"));
            prefab.AddComponent<Rigidbody2D>();
            // The unit's name must match the child's name, "Sparks", for the restore to find the
            // part.
            prefab.AddComponent<RestoreOnPool>().units = new[] { new RestoreUnit { name = "Sparks" } };
            var sparks = new GameObject("Sparks");
            sparks.transform.SetParent(prefab.transform);
            // The offset (0,1,0) is the value the first test expects to see again once the part is
            // restored.
            sparks.transform.localPosition = new Vector3(0f, 1f, 0f);
            return prefab;
        }

        private static PoolManager BuildPool(GameObject prefab, int count)
        {
            PoolManager pool = null;
            Engine.Build(() =>
            {
                pool = new GameObject("PoolManager").AddComponent<PoolManager>();
                pool.items = new[] { new PoolManager.PoolItem { prefab = prefab, count = count } };
            });
            // The step after Build lets the component start with its items already assigned,
            // before any Pull is made.
            Engine.Step();
            return pool;
        }

        [Fact]
        public void PushedCopyIsPulledAgainWithItsPartsPutBack()
        {
            GameObject prefab = Explosion();
            PoolManager pool = BuildPool(prefab, 1);

            GameObject copy = pool.Pull(prefab, At, Quaternion.identity);
            Transform sparks = copy.transform.Find("Sparks");
            copy.GetComponent<Rigidbody2D>().velocity = new Vector2(4f, 0f);
            sparks.localPosition = new Vector3(2f, 2f, 0f);
            sparks.gameObject.SetActive(false);
            // Ten frames let the changed copy run, so the push must clear a live velocity and the
            // moved, hidden part.
            Engine.Step(10);
            pool.Push(copy);

            Assert.False(copy.activeSelf);
            Assert.Equal(Vector3.zero, copy.transform.position);
            Assert.Equal(Vector2.zero, copy.GetComponent<Rigidbody2D>().velocity);
            // A frame passes between push and pull before the copy is taken out again.
            Engine.Step();

            GameObject again = pool.Pull("Explosion", At, Quaternion.identity);
            Transform restored = again.transform.Find("Sparks");
            Assert.Same(copy, again);
            Assert.NotSame(prefab, again);
            // The pool still holds a single child, the reused copy, and no new one was made.
            Assert.Equal(1, pool.transform.childCount);
            Assert.True(again.activeSelf);
            Assert.Equal(At, again.transform.position);
            // Unity's == reports a destroyed object as null, so the old part is gone and the found
            // "Sparks" is a new child at the prefab's offset.
            Assert.True(sparks == null);
            Assert.True(restored.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, 1f, 0f), restored.localPosition);
        }

        [Fact]
        public void PullWhenEveryCopyIsInUseMakesOneMoreThatStaysInThePool()
        {
            GameObject prefab = Explosion();
            PoolManager pool = BuildPool(prefab, 1);

            GameObject first = pool.Pull(prefab, At, Quaternion.identity);
            GameObject second = pool.Pull(prefab, At, Quaternion.identity);

            Assert.NotSame(first, second);
            Assert.Equal(At, second.transform.position);
            Assert.Same(pool.transform, second.transform.parent);
            // With no free copy, the pull raises the item's count from 1 to 2 and parents the new
            // copy under the pool.
            Assert.Equal(2, pool.items[0].count);

            pool.Push(first);
            pool.Push(second);
            // After both pushes, the copies come back in the order they were pushed: first, then
            // second.
            Assert.Same(first, pool.Pull(prefab, At, Quaternion.identity));
            Assert.Same(second, pool.Pull(prefab, At, Quaternion.identity));
            Assert.Equal(2, pool.transform.childCount);
        }
    }
}
