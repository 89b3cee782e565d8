/*
 * Exercises the game object pool that UFRuntime creates and the combined texture material, using
 * xunit facts. The pool test runs as one ordered sequence of steps. It covers reuse of returned
 * clones and destruction of objects the pool did not create. It then covers tick-driven clearing
 * of idle clones and the exemption from bulk clearing. The material test packs two textures into
 * one atlas and checks how the UVs are remapped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework.Runtime;
using UnityFramework.Runtime.Materials;
using Xunit;

namespace UnityFramework.Tests
{
    /// <summary>
    /// The game object pool as UFRuntime creates it, and the combined texture material.
    /// </summary>
    public class RuntimeTests
    {
        [Fact]
        public void PoolReusesClonesAndClearsUnusedOnes()
        {
            UFRuntime.Init();
            UFGameObjectPool pool = UFRuntime.UFGameObjectPool;
            GameObject prefab = new GameObject("prefab");
            GameObject first = pool.Instantiate(prefab);
            GameObject placed = pool.Instantiate(prefab, new Vector3(1, 2, 3), Quaternion.identity);
            pool.Destroy(first);

            Assert.Equal(2f, placed.transform.position.y);
            // The returned clone is handed back by the next Instantiate, reactivated.
            Assert.Same(first, pool.Instantiate(prefab));
            Assert.True(first.activeSelf);
            GameObject stranger = new GameObject("stranger");
            // An object the pool never created is destroyed rather than pooled; Unity's overloaded
            // == then reports it as null.
            pool.Destroy(stranger);
            Assert.True(stranger == null);

            pool.Destroy(first);
            // Half the clear interval leaves the idle clone alive, while going past the remaining
            // half removes it.
            ResourceTests.Play(1, UFGameObjectPool.CLEAR_UNUSE_OBJECT_TICK / 2);
            Assert.False(first == null);
            ResourceTests.Play(1, UFGameObjectPool.CLEAR_UNUSE_OBJECT_TICK / 2 + 1);
            Assert.True(first == null);

            GameObject kept = pool.Instantiate(prefab);
            GameObject dropped = pool.Instantiate(prefab);
            pool.Destroy(kept);
            pool.Destroy(dropped);
            // The marked clone survives ClearAllObjectsInPools(true), but Clear still destroys it.
            pool.DontDestroyWhenClearObjectPool(kept);
            pool.ClearAllObjectsInPools(true);
            Assert.True(dropped == null);
            Assert.False(kept == null);
            pool.Clear();
            Assert.True(kept == null);
        }

        [Fact]
        public void CombinedMaterialPacksTexturesAndRemapsUV()
        {
            List<Texture2D> textures = new List<Texture2D> { new Texture2D(10, 10) { name = "a" }, new Texture2D(30, 10) { name = "b" } };
            // The atlas places the 10-wide and 30-wide textures side by side, 40 pixels in all. So
            // 0.5 maps to 5/40 = 0.125, and 10.5 and 20.5 both land at 25/40 = 0.625, halfway into
            // the second texture.
            Vector2[] uv = { new Vector2(0.5f, 0.5f), new Vector2(10.5f, 1), new Vector2(20.5f, 0) };
            Shader shader = Shader.Find("Unlit/Texture");
            UFCombiedTextureMaterial material = new UFCombiedTextureMaterial(textures, shader, ref uv);
            Texture atlas = material.Material.mainTexture;

            Assert.Same(shader, material.Material.shader);
            // The material name joins the texture names in list order.
            Assert.Equal("ab", material.Material.name);
            Assert.Equal(40, atlas.width);
            Assert.Equal(new[] { 0.125f, 0.625f, 0.625f }, uv.Select(v => v.x));
            Assert.Equal(new[] { 0.5f, 1f, 0f }, uv.Select(v => v.y));
            // Clear destroys the atlas texture and sets Material to null.
            material.Clear();
            Assert.True(atlas == null);
            Assert.Null(material.Material);
        }
    }
}
