/*
 * Calls framework pieces directly as the game's code does: AssetManager loading, cloning, groups
 * and cancellation; FontGroup size selection; file URL and Android path helpers; cached reflection
 * results; DisposableHelper; Vector3Extensions.InverseLerp; and UiBouncePopulator. Small nested
 * classes record callbacks into lists or count disposals so that order and counts can be asserted.
 * ManagedObjects reads the asset manager's private tracking list by reflection, so the tests can
 * check that finished operations are released. Several tests construct a TestGame only for the
 * engine host and data folder it sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.DataManagement;
using DallaVo.Error;
using DallaVo.Helper;
using DallaVo.Io.Path;
using DallaVo.Reflection;
using DallaVo.Ui;
using Template;
using UnityEngine;
using Xunit;
using static Example.Build;

namespace Game.Tests
{
    /// <summary>
    /// The framework's asset loading, helpers and the bounce populator, called as the game's code calls them.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Logs group completion or cancellation into the shared list, so their order relative to
        /// the child loads can be asserted.
        /// </summary>
        class GroupOperation : IAsynchronousOperation
        {
            public List<string> events;
            public void OnComplete() => events.Add("group complete");
            public void OnCancel() => events.Add("group cancelled");
        }

        /// <summary>
        /// As a record, Query compares by value, so two queries named "a" are equal even as
        /// different instances.
        /// </summary>
        record Query(string name) : IReflectionTypeQuery
        {
            /// <summary>
            /// A new Result is built on each read, so any shared instance must come from the
            /// helper's cache.
            /// </summary>
            public IReflectionTypeResult result => new Result();
        }

        class Result : IReflectionTypeResult
        {
        }

        class Disposable : IDisposable
        {
            /// <summary>
            /// Counts Dispose calls, so a repeated dispose would show as 2.
            /// </summary>
            public int disposed;
            public void Dispose() => disposed++;
        }

        static int ManagedObjects(Manager manager)
        {
            // Reads the private managedObjects field by name; the call throws if the field is
            // renamed or is not an IList.
            return ((IList)typeof(Manager).GetField("managedObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager)).Count;
        }

        [Fact]
        public void AssetsLoadAndCloneFromResourcesAndAMissingOrUnnamedOneFails()
        {
            var assets = new TestGame().Manager<AssetManager>();
            GameObject loaded = null, cloned = null;
            IError error = null;

            // The loads are queued: none completes until the next engine step.
            assets.LoadAsset("Prefabs/Enemy_Regular", new DefaultAsynchronousOperation<GameObject>(asset => loaded = asset));
            assets.CloneAsset("Prefabs/Enemy_Regular", new DefaultAsynchronousOperation<GameObject>(asset => cloned = asset));
            assets.LoadAsset("Missing", new DefaultAsynchronousOperation<Sprite> { failedAction = failure => error = failure });
            Assert.Null(loaded);
            EngineHost.Step();

            // Load hands back the resource object itself, while Clone gives a separate instance
            // that still carries the Enemy component.
            Assert.Same(Resources.Load<GameObject>("Prefabs/Enemy_Regular"), loaded);
            Assert.NotSame(loaded, cloned);
            Assert.NotNull(cloned.GetComponent<Enemy>());
            Assert.IsType<LogError>(error);
            Assert.Contains("Error [DallaVo.AssetManagement.AssetManager] Failed to load asset: 'Missing'.", EngineHost.Log);
            // An empty name throws at once rather than failing through the callback.
            var rejected = Assert.Throws<InvalidOperationException>(() => assets.LoadAsset("", default(DefaultAsynchronousOperation<Sprite>)));
            Assert.Equal("Cannot pass a null or empty file name to Load/Clone. Use CreateAssetLoadGroup if a handle is required", rejected.Message);
        }

        [Fact]
        public void AGroupFinalisesAfterItsChildrenAndACancelledLoadNeverCompletes()
        {
            var assets = new TestGame().Manager<AssetManager>();
            int before = ManagedObjects(assets);
            var events = new List<string>();
            // The registered scene factory creates a camera named Marker, so the scene callback
            // can prove the right scene loaded.
            EngineHost.RegisterScene("TestScene", () => new GameObject("Marker").AddComponent<Camera>());

            var group = assets.CreateAssetLoadGroup(new GroupOperation { events = events }, null, () => events.Add("group finalised"));
            assets.LoadAssetScene("TestScene", new DefaultAsynchronousOperation<SceneManager.IScene>(scene => events.Add(scene.FindComponent<Camera>().name)),
                group, () => events.Add("scene finalised"));
            var cancelled = assets.LoadAsset("ApplicationData", new DefaultAsynchronousOperation<ApplicationDataStorage>(data => events.Add("data"))
            {
                cancelAction = () => events.Add("data cancelled"),
            }, group);
            // Three entries are added: the group, the scene load and the data load.
            Assert.Equal(before + 3, ManagedObjects(assets));

            // Only the first Cancel succeeds; the cancelled load is finalised at once, but its
            // group waits for the other child.
            Assert.True(cancelled.Cancel());
            Assert.False(cancelled.Cancel());
            Assert.True(cancelled.Finalised);
            Assert.False(group.Finalised);
            EngineHost.Run(0.2f);

            // The cancel action runs first and "data" never appears; the scene result comes before
            // its finaliser, and the group completes and finalises last, after which the tracked
            // count is back at the baseline.
            Assert.Equal(new[] { "data cancelled", "Marker", "scene finalised", "group complete", "group finalised" }, events);
            Assert.True(group.Finalised);
            Assert.Equal(before, ManagedObjects(assets));
        }

        [Fact]
        public void TheBestFontIsTheSmallestAtOrAboveTheSizeWithinTheGroup()
        {
            var group = ScriptableObject.CreateInstance<FontGroup>();
            Font[] fonts = { new Font { fontSize = 10 }, new Font { fontSize = 14 }, new Font { fontSize = 20 } };
            Set(group, "fontsBySize", fonts);

            // A request of 8 gives 10, 16 gives 20 and an exact 14 gives 14; 30 is above every
            // size, so the largest font, 20, is used.
            Assert.Same(fonts[0], group.GetBestFontForSize(8));
            Assert.Same(fonts[2], group.GetBestFontForSize(16));
            Assert.Same(fonts[1], group.GetBestFontForSize(14));
            Assert.Same(fonts[2], group.GetBestFontForSize(30));
            Assert.Same(fonts[0], group.smallestFont);
            Assert.Same(fonts[2], group.largestFont);
            Assert.Equal(fonts, group.fonts);
        }

        [Fact]
        public void FileUrlsEscapeEachSegmentAndAndroidFoldersAreResolvedOnceInTheDataFolder()
        {
            // Each segment is escaped on its own, so the space becomes %20 while the slashes stay.
            Assert.Equal("file:///a%20b/c", FilenameHelper.GetFileUrl(new SystemPath("/a b/c")));

            string folder = new TestGame().DataFolder;
            // Android external and internal paths resolve to the "external" and "files" folders
            // inside the data folder, and the external folder is created.
            string external = FilenameHelper.GetFileUrl(AndroidHelper.AndroidExternalPath);
            Assert.Equal(FilenameHelper.GetFileUrl(new SystemPath(Path.Combine(folder, "external"))), external);
            Assert.Equal(FilenameHelper.GetFileUrl(new SystemPath(Path.Combine(folder, "files"))), FilenameHelper.GetFileUrl(AndroidHelper.AndroidInternalPath));
            Assert.True(Directory.Exists(Path.Combine(folder, "external")));

            // After the data folder is reconfigured the external path is unchanged, so it was
            // resolved once and kept.
            EngineHost.Configure(1080, 1920, Path.Combine(folder, "other"), null);
            Assert.Equal(external, FilenameHelper.GetFileUrl(AndroidHelper.AndroidExternalPath));
        }

        [Fact]
        public void EqualQueriesShareOneResultAndADisposableIsDisposedOnce()
        {
            // Equal queries return the same cached result; a different name returns another.
            var first = AttributeHelper.GetReflectionTypeResult(new Query("a"));
            Assert.Same(first, AttributeHelper.GetReflectionTypeResult(new Query("a")));
            Assert.NotSame(first, AttributeHelper.GetReflectionTypeResult(new Query("b")));

            var disposable = new Disposable();
            var held = disposable;
            // The first call disposes and sets the reference to null; the second sees null and
            // does nothing, so Dispose runs once.
            DisposableHelper.DisposeAndMakeDefault(ref held);
            DisposableHelper.DisposeAndMakeDefault(ref held);
            Assert.Equal(1, disposable.disposed);
            Assert.Null(held);
        }

        [Fact]
        public void InverseLerpProjectsOntoTheLineUnclamped()
        {
            // Projecting (1, 5, 0) onto the line from origin to (2, 0, 0) gives 1 / 2 = 0.5; (4,
            // 0, 0) gives 2, so the result is not clamped to 1.
            Assert.Equal(0.5f, Vector3Extensions.InverseLerp(Vector3.zero, new Vector3(2, 0, 0), new Vector3(1, 5, 0)));
            Assert.Equal(2f, Vector3Extensions.InverseLerp(Vector3.zero, new Vector3(2, 0, 0), new Vector3(4, 0, 0)));
        }

        /// <summary>A bounce populator on an active object, showing a new node.</summary>
        static (UiDataStorageNodeBounce, Animation) Bounce()
        {
            GameObject go = Root("Bounce");
            var populator = go.AddComponent<UiBouncePopulator>();
            var node = new UiDataStorageNodeBounce();
            // The node is registered before the object is activated, and after the step the new
            // animation value has been applied.
            populator.Register(node);
            go.SetActive(true);
            Assert.Same(node, populator.Node);
            node.animation.Value = UiDataStorageNodeBounce.Animation.Level1;
            EngineHost.Step();
            return (node, go.GetComponent<Animation>());
        }

        [Fact]
        public void ABounceClipPlaysOnResumesAfterReEnableAndReportsItsEndOnce()
        {
            // On the main menu, where the game runs; a clip plays in scaled time.
            new TestGame().Do("press acceptButton", "wait 1");
            var (node, animation) = Bounce();
            int finished = 0;
            node.finishedAction += () => finished++;
            EngineHost.Step();
            Assert.True(animation.isPlaying);

            // Disabling and re-enabling the object leaves the clip playing; one second of run time
            // lets it end, and the finish is reported once.
            animation.gameObject.SetActive(false);
            animation.gameObject.SetActive(true);
            Assert.True(animation.isPlaying);
            EngineHost.Run(1f);

            Assert.False(animation.isPlaying);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void AValueWithoutAClipStopsTheBounceAndCountsAsFinished()
        {
            new TestGame();
            var (node, animation) = Bounce();
            int finished = 0;
            node.finishedAction += () => finished++;

            // None has no clip, so the bounce stops and this still counts as one finish.
            node.animation.Value = UiDataStorageNodeBounce.Animation.None;
            EngineHost.Step();

            Assert.False(animation.isPlaying);
            Assert.Equal(1, finished);
        }
    }
}
