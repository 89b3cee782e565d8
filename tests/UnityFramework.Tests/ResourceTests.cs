using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityFramework.Resource;
using Xunit;

// UFResource and UFRuntime keep static state, and the tests read the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnityFramework.Tests
{
    /// <summary>
    /// The resource jobs as a game script runs them: requests through UFResource, frames played on
    /// the stand-in engine, and files that each test writes.
    /// </summary>
    public class ResourceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own directory, which
        /// Dispose deletes.
        /// </summary>
        readonly string m_dir = Directory.CreateTempSubdirectory().FullName;
        readonly TextWriter m_console = Console.Out;
        readonly StringWriter m_log = new StringWriter();

        /// <summary>
        /// DeInit comes first because UFResource's state is static and may be left over from the
        /// test before. The console is redirected only after Init, so m_log holds just what the
        /// test itself causes.
        /// </summary>
        public ResourceTests()
        {
            UFResource.DeInit();
            UFResource.Init("");
            Console.SetOut(m_log);
        }

        public void Dispose()
        {
            Console.SetOut(m_console);
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Each frame moves Time.time on by deltaTime, so Play(3) advances it by 0.3 s and Play(1,
        /// 200) by 200 s, which the pool-clearing test uses to age objects.
        /// </summary>
        internal static void Play(int frames, float deltaTime = 0.1f)
        {
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.PlayFrame(deltaTime);
            }
        }

        /// <summary>
        /// With content null nothing is written, which gives the URL of a missing file; writing the
        /// same name later makes that URL loadable.
        /// </summary>
        string Url(string name, string content = null)
        {
            string path = Path.Combine(m_dir, name);
            if (content != null)
            {
                File.WriteAllText(path, content);
            }
            return new Uri(path).AbsoluteUri;
        }

        /// <summary>
        /// After DeInit the setters and a download are still expected to work: one played frame
        /// gives exactly one progress report, the settings read back from UFResourceConfig, and
        /// nothing is logged.
        /// </summary>
        [Fact]
        public void DeInitLeavesNoRootAndSettingsApply()
        {
            UFResource.DeInit();
            Play(1);
            UFResource.SetVersion("2.0");
            UFResource.SetDebug(false);
            UFResource.SetAutoClearResourcePool(true);
            int reports = 0;
            UFResource.DownloadResource(Url("a.bin", "a"), bytes => { }, progress => reports++);
            Play(1);

            Assert.Equal(1, reports);
            Assert.Equal("2.0", UFResource.UFResourceConfig.Version);
            Assert.True(UFResource.UFResourceConfig.AutoClearResourcePool);
            Assert.Equal("", m_log.ToString());
        }

        /// <summary>
        /// The bytes must be the file's three UTF-8 bytes, and every reported progress value must
        /// lie within 0 to 1.
        /// </summary>
        [Fact]
        public void DownloadResourceGivesBytesWithProgress()
        {
            byte[] bytes = null;
            List<float> progress = new List<float>();
            UFResource.DownloadResource(Url("d.bin", "xyz"), b => bytes = b, progress.Add);
            Play(1);

            Assert.Equal(new byte[] { (byte)'x', (byte)'y', (byte)'z' }, bytes);
            Assert.NotEmpty(progress);
            Assert.All(progress, p => Assert.InRange(p, 0f, 1f));
        }

        /// <summary>
        /// Five frames answer the existing file, but they are not enough for the missing one to
        /// give up; the sixth makes it fail and log. Writing the file afterwards lets a new request
        /// for the same URL succeed in one frame, and a null callback gives the ID "-1".
        /// </summary>
        [Fact]
        public void ReqTextGivesTextOrFailsAfterRetries()
        {
            string text = null;
            UFResource.ReqText(Url("t.txt", "hello"), t => text = t);
            bool failed = false;
            UFResource.ReqText(Url("missing.txt"), t => { }, () => failed = true);
            Play(5);

            Assert.Equal("hello", text);
            Assert.False(failed);
            Play(1);
            Assert.True(failed);
            Assert.Contains("Error: Failed to load file", m_log.ToString());
            UFResource.ReqText(Url("missing.txt", "found"), t => text = t);
            Play(1);
            Assert.Equal("found", text);
            Assert.Equal("-1", UFResource.ReqText(Url("n.txt", "n"), null));
        }

        /// <summary>
        /// Two requests for one prefab get different IDs yet the same GameObject. A texture request
        /// without a name takes the bundle's first asset, skin, while "face" is found by name. A
        /// request made after the load returns "0" and is answered before any further frame.
        /// </summary>
        [Fact]
        public void BundleRequestsGiveTypedAssetsAndShareOneLoad()
        {
            string prefab = Url("hero.ab", "GameObject hero");
            string skins = Url("skins.ab", "Texture2D skin\nTexture2D face");
            GameObject hero = null, joined = null, late = null;
            AnimationClip clip = null;
            AudioClip sound = null;
            Texture2D skin = null, face = null;
            UnityEngine.Object body = null;
            string first = UFResource.ReqGameObject(prefab, g => hero = g);
            string second = UFResource.ReqGameObject(prefab, g => joined = g);
            UFResource.ReqAnimation(Url("run.ab", "AnimationClip run"), c => clip = c);
            UFResource.ReqAudio(Url("step.ab", "AudioClip step"), c => sound = c);
            UFResource.ReqTexture(skins, t => skin = t);
            UFResource.ReqTexture(skins, "face", t => face = t);
            UFResource.ReqObject(Url("body.ab", "Mesh body"), o => body = o);
            Play(2);

            Assert.NotEqual(first, second);
            Assert.Equal("hero", hero.name);
            Assert.Same(hero, joined);
            Assert.Equal("run", clip.name);
            Assert.Equal("step", sound.name);
            Assert.Equal("skin", skin.name);
            Assert.Equal("face", face.name);
            Assert.IsType<Mesh>(body);
            Assert.Equal("0", UFResource.ReqGameObject(prefab, g => late = g));
            Assert.Same(hero, late);
        }

        [Fact]
        public void SceneIsHeldUntilUnLoadScene()
        {
            string url = Url("level.ab", "GameObject level");
            AssetBundle scene = null;
            float progress = 0;
            UFResource.ReqScene(url, b => scene = b, p => progress = p);
            Play(1);
            UFResource.ClearUnusedResourceObject();

            Assert.Equal("level", scene.mainAsset.name);
            Assert.Equal(1f, progress);
            Assert.Equal("0", UFResource.ReqScene(url, b => { }));
            UFResource.UnLoadScene(url);
            UFResource.ClearUnusedResourceObject();
            Assert.NotEqual("0", UFResource.ReqScene(url, b => { }));

            // Unloaded while still loading: the finished load holds no reference.
            UFResource.UnLoadScene(url);
            Play(1);
            UFResource.ClearUnusedResourceObject();
            Assert.NotEqual("0", UFResource.ReqScene(url, b => { }));
        }

        /// <summary>
        /// Both requests wait on one text; cancelling the first ID stops only its callback, and an
        /// ID never issued logs an error.
        /// </summary>
        [Fact]
        public void CancelledCallbackDoesNotRun()
        {
            string url = Url("c.txt", "c");
            bool cancelled = false, kept = false;
            string requestID = UFResource.ReqText(url, t => cancelled = true);
            UFResource.ReqText(url, t => kept = true);
            UFResource.CancelReqResource(requestID);
            UFResource.CancelReqResource("unknown");
            Play(1);

            Assert.False(cancelled);
            Assert.True(kept);
            Assert.Contains("Error: CancelReqResource error", m_log.ToString());
        }

        /// <summary>
        /// Two references and then three releases end at 0, not below it, and a texture that never
        /// came from the pool reports -1.
        /// </summary>
        [Fact]
        public void RefCountsOnlyForPooledObjectsAndNeverBelowZero()
        {
            Texture2D texture = null;
            UFResource.ReqTexture(Url("r.ab", "Texture2D r"), t => texture = t);
            Play(1);
            UFResource.AddResourceObjRef(texture);
            UFResource.AddResourceObjRef(texture);

            Assert.Equal(2, UFResource.GetResourceRefCount(texture));
            for (int i = 0; i < 3; i++)
            {
                UFResource.ReleaseResourceObjRef(texture);
            }
            Assert.Equal(0, UFResource.GetResourceRefCount(texture));
            Assert.Equal(-1, UFResource.GetResourceRefCount(new Texture2D(1, 1)));
        }

        /// <summary>
        /// The two textures from one bundle are separate pooled objects, so a clear drops the
        /// unreferenced one and keeps the other. With auto clear on and kept released to zero, it
        /// must survive a 200 s frame and be gone after another 101 s, 301 s after its release.
        /// </summary>
        [Fact]
        public void ClearingDropsUnreferencedObjectsOnly()
        {
            string atlas = Url("pool.ab", "Texture2D kept\nTexture2D dropped");
            Texture2D kept = null, dropped = null;
            UFResource.ReqTexture(atlas, "kept", t => kept = t);
            UFResource.ReqTexture(atlas, "dropped", t => dropped = t);
            UFResource.DownloadResource(Url("pool.bin", "b"), b => { });
            Play(2);
            UFResource.AddResourceObjRef(kept);
            UFResource.ClearUnusedResourceObject();
            UFResource.LogResourcePoolStatus();

            Assert.Equal(-1, UFResource.GetResourceRefCount(dropped));
            Assert.Equal(1, UFResource.GetResourceRefCount(kept));
            Assert.Contains("kept valid:True refCount:1", m_log.ToString());
            Assert.DoesNotContain("Error", m_log.ToString());

            UFResource.SetAutoClearResourcePool(true);
            UFResource.ReleaseResourceObjRef(kept);
            Play(1, 200);
            Assert.Equal(0, UFResource.GetResourceRefCount(kept));
            Play(1, 101);
            Assert.Equal(-1, UFResource.GetResourceRefCount(kept));
        }
    }
}
