/*
 * Tests single game components in an otherwise empty engine. Each test resets the engine host to a
 * screen size and a fresh temporary data folder. It then builds objects with the Example.Build
 * helpers and fills the components' fields by name. After activating the objects, it steps or runs
 * the engine for a set time and reads back positions, sizes, logs or playing states. The engine
 * host and HapticFeedback are static, so each test sets them up again before it builds anything.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DallaVo;
using UnityEngine;
using Xunit;
using static Example.Build;

namespace Game.Tests
{
    /// <summary>
    /// The small components a game scene holds, each on its own object in an empty engine.
    /// </summary>
    public class ComponentTests
    {
        static void Screen(int width, int height)
        {
            // Reset comes before Configure, so objects from an earlier test are gone. Each call
            // gets its own new temporary directory.
            EngineHost.Reset();
            EngineHost.Configure(width, height, Directory.CreateTempSubdirectory("component-tests-").FullName, null);
        }

        /// <summary>The field of view that T leaves on a camera of 60 at its start on that screen.</summary>
        static float FieldOfView<T>(int width, int height, string cameraField, params object[] settings) where T : MonoBehaviour
        {
            Screen(width, height);
            GameObject go = Root("Camera");
            var camera = go.AddComponent<Camera>();
            // Fill sets the listed fields, and Set puts the camera into the component's own camera
            // field. One step then runs the component's start on the configured screen.
            Set(Fill(go.AddComponent<T>(), settings), cameraField, camera);
            go.SetActive(true);
            EngineHost.Step();
            return camera.fieldOfView;
        }

        [Fact]
        public void FieldOfViewFollowsTheScreenAspect()
        {
            object[] range = { "fovRange", new Vector2(50, 70), "baseAspectRatio", new Vector2(1, 2), "maxAspectRatio", new Vector2(5, 8) };
            // Aspect 1080/1920 = 0.5625 lies halfway between 1:2 (0.5) and 5:8 (0.625), giving
            // halfway between 50 and 70, so 60. The square screen is past 5:8, so the result is
            // held at 70.
            Assert.Equal(60f, FieldOfView<CameraFov>(1080, 1920, "camera", range), 3);
            Assert.Equal(70f, FieldOfView<CameraFov>(1080, 1080, "camera", range), 3);

            // The reference aspect is 0.5625. At 1080/2340 ≈ 0.4615 the result is 60 × 0.5625 /
            // 0.4615 = 73.125. The wider 0.75 screen keeps 60.
            Assert.Equal(73.125f, FieldOfView<CameraAspectFov>(1080, 2340, "cachedCamera", "referenceAspectRatio", new Vector2(9, 16)), 3);
            Assert.Equal(60f, FieldOfView<CameraAspectFov>(1440, 1920, "cachedCamera", "referenceAspectRatio", new Vector2(9, 16)), 3);
        }

        [Fact]
        public void SafeAreaInsetsByTheNotchOrByTheMarketingLayout()
        {
            (RectTransform, RectTransform) Inset(bool marketingBuild)
            {
                Screen(1080, 1920);
                // A safe area from y 60 to 1820 on a 1920 screen leaves 100 pixels at the top and
                // 60 at the bottom.
                EngineHost.SafeArea = new Rect(0, 60, 1080, 1760);
                GameObject go = Root("SafeArea");
                var area = go.AddComponent<RectTransform>();
                area.sizeDelta = new Vector2(720, 1280);
                var top = Child("Top", go.transform, rect: true).GetComponent<RectTransform>();
                Fill(go.AddComponent<SafeArea>(), "marketingBuild", marketingBuild, "topSafeArea", top);
                go.SetActive(true);
                EngineHost.Step();
                return (area, top);
            }

            var (notched, topBar) = Inset(false);
            // Without a marketing build, the insets are scaled to the area's 1280 height. The top
            // becomes -100 × 1280 / 1920 ≈ -66.7 and sets the top bar's height, and the bottom
            // becomes 60 × 1280 / 1920 = 40.
            Assert.Equal(-100f / 1920 * 1280, notched.offsetMax.y, 3);
            Assert.Equal(100f / 1920 * 1280, topBar.sizeDelta.y, 3);
            Assert.Equal(40f, notched.offsetMin.y, 3);

            var (marketing, _) = Inset(true);
            // A marketing build insets 100 at both ends regardless of the safe area.
            Assert.Equal(-100f, marketing.offsetMax.y, 3);
            Assert.Equal(100f, marketing.offsetMin.y, 3);
        }

        [Fact]
        public void OnlyAMarketingBuildMovesAndShrinksTheDisplays()
        {
            (Transform, Transform) Start(bool marketingBuild)
            {
                Screen(1080, 1920);
                GameObject go = Root("Marketing");
                Transform clip = Child("Clip", go.transform, new Vector3(0, 500, 0), true).transform;
                Transform complete = Child("Complete", go.transform, new Vector3(0, 300, 0), true).transform;
                Fill(go.AddComponent<MarketingUiController>(), "marketingBuild", marketingBuild,
                    "gunClipAndHeadshotDisplayTransform", clip, "levelCompleteTransform", complete);
                go.SetActive(true);
                EngineHost.Step();
                return (clip, complete);
            }

            var (clipDisplay, completePanel) = Start(true);
            // A marketing build moves the clip display from y 500 to 300 at 0.75 scale, and the
            // complete panel from 300 to 200 at 0.9. Without one, nothing moves or scales.
            Assert.Equal(new Vector3(0, 300, 0), clipDisplay.localPosition);
            Assert.Equal(0.75f, clipDisplay.localScale.x, 3);
            Assert.Equal(new Vector3(0, 200, 0), completePanel.localPosition);
            Assert.Equal(0.9f, completePanel.localScale.y, 3);

            var (unchanged, _) = Start(false);
            Assert.Equal(new Vector3(0, 500, 0), unchanged.localPosition);
            Assert.Equal(1f, unchanged.localScale.x);
        }

        [Fact]
        public void SwarmSourcesPlayOnePerGroupOfZombies()
        {
            Screen(1080, 1920);
            GameObject go = Root("Swarm");
            var sources = new[] { Make<AudioSource>("0", go.transform), Make<AudioSource>("1", go.transform), Make<AudioSource>("2", go.transform) };
            var swarm = Fill(go.AddComponent<ZombieSwarmSoundController>(), "audioSources", sources, "zombiesPerAudioSource", 5);
            go.SetActive(true);
            bool[] Playing() => System.Array.ConvertAll(sources, source => source.isPlaying);

            // With 5 zombies per source, 20 zombies play all three sources, 7 play two and 0 stops
            // them all.
            swarm.OnTotalActiveZombiesChanged(20);
            Assert.Equal(new[] { true, true, true }, Playing());
            swarm.OnTotalActiveZombiesChanged(7);
            Assert.Equal(new[] { true, true, false }, Playing());
            swarm.OnTotalActiveZombiesChanged(0);
            Assert.Equal(new[] { false, false, false }, Playing());
        }

        [Fact]
        public void HapticKeyframesVibrateAfterTheirDelaysOnceOrOnLoop()
        {
            Screen(1080, 1920);
            // The log and the enabled flag are static, so they are reset before the controllers
            // are built. Nothing may vibrate before Play.
            HapticFeedback.Log.Clear();
            HapticFeedback.enabled = true;
            GameObject go = Root("Haptics");
            HapticController once = Haptic(go, false, (0.1f, HapticFeedback.ImpactStyle.Light), (0.2f, HapticFeedback.ImpactStyle.Heavy));
            HapticController looped = Haptic(Child("Loop", go.transform), true, (0.1f, HapticFeedback.ImpactStyle.Medium));
            go.SetActive(true);
            EngineHost.Run(1f);
            Assert.Empty(HapticFeedback.Log);

            once.Play();
            // After 0.2 seconds only the first keyframe has fired. The second fires within the
            // next second.
            EngineHost.Run(0.2f);
            Assert.Equal(new[] { "Impact Light" }, HapticFeedback.Log);
            EngineHost.Run(1f);
            Assert.Equal(new[] { "Impact Light", "Impact Heavy" }, HapticFeedback.Log);

            HapticFeedback.Log.Clear();
            // A looped keyframe with a 0.1 second delay, played for half a second, gives five
            // impacts. Stop ends it, so no more impacts come in the second after.
            looped.Play();
            EngineHost.Run(0.5f);
            looped.Stop();
            EngineHost.Run(1f);
            Assert.Equal(Enumerable.Repeat("Impact Medium", 5), HapticFeedback.Log);
        }

        [Fact]
        public void CameraTransitionsReachTheirPointAndReportOnce()
        {
            Screen(1080, 1920);
            GameCamera.GameCameraTranstionInfo Point(GameCamera.CameraTransition which, Vector3 position, GameCamera.TransitionType type, float speed)
            {
                var view = Make<Camera>(which.ToString(), null, position);
                view.orthographicSize = 3;
                view.transform.rotation = Quaternion.AngleAxis(40, Vector3.right);
                return new GameCamera.GameCameraTranstionInfo { cameraTransition = which, cameraComponent = view, cameraTransform = view.transform,
                    transitionSpeed = speed, transitionUpdateType = type };
            }
            GameObject go = Root("Camera");
            var camera = go.AddComponent<Camera>();
            var gameCamera = Fill(go.AddComponent<GameCamera>(), "cam", camera, "gameCameraTransitionInfos", new[]
            {
                Point(GameCamera.CameraTransition.Default, new Vector3(0, 10, -10), GameCamera.TransitionType.Linear, 2),
                Point(GameCamera.CameraTransition.Flame, new Vector3(0, 8, -6), GameCamera.TransitionType.NonLinear, 5),
            });
            var completed = new List<GameCamera.CameraTransition>();
            gameCamera.OnTransitionComplete += completed.Add;
            go.SetActive(true);

            // Activation starts the Default transition. It is not done after 0.4 seconds, but it
            // has finished and reported once by 0.6 seconds, sitting exactly on its point.
            EngineHost.Run(0.4f);
            Assert.Empty(completed);
            EngineHost.Run(0.2f);
            Assert.Equal(new[] { GameCamera.CameraTransition.Default }, completed);
            Assert.Equal(new Vector3(0, 10, -10), go.transform.position);

            gameCamera.TransitionCamera(GameCamera.CameraTransition.Flame);
            // After half a second the nonlinear Flame transition is between its start and end z
            // and has not reported. Five more seconds bring it within 1e-4 of its point and report
            // it once. The camera's orthographic size then matches the point's 3.
            EngineHost.Run(0.5f);
            Assert.Single(completed);
            Assert.True(go.transform.position.z > -10 && go.transform.position.z < -6);
            EngineHost.Run(5f);
            Assert.Equal(new[] { GameCamera.CameraTransition.Default, GameCamera.CameraTransition.Flame }, completed);
            Assert.True((go.transform.position - new Vector3(0, 8, -6)).magnitude < 0.0001f);
            Assert.Equal(3f, camera.orthographicSize, 3);
        }

        [Fact]
        public void ShakeMovesAroundTheRestPositionAndRestoresIt()
        {
            Screen(1080, 1920);
            GameObject go = Root("Shake");
            go.transform.localPosition = new Vector3(1, 2, 3);
            var shake = Fill(go.AddComponent<CameraShake>(), "speed", 40f, "coordinateMagnitudes", new Vector3(0.15f, 0.15f, 0));
            go.SetActive(true);

            // The second Activate(true) while already shaking keeps the shake going. The offset
            // from the rest position stays within the 0.15 magnitudes, and z stays 0 because its
            // magnitude is 0.
            shake.Activate(true);
            EngineHost.Run(0.3f);
            shake.Activate(true);
            EngineHost.Run(0.1f);
            Vector3 offset = go.transform.localPosition - new Vector3(1, 2, 3);
            Assert.True(offset.magnitude > 0 && Mathf.Abs(offset.x) <= 0.15f && Mathf.Abs(offset.y) <= 0.15f && offset.z == 0);

            // After 0.3 seconds without shaking, the position is back at the rest position.
            shake.Activate(false);
            EngineHost.Run(0.3f);
            Assert.Equal(new Vector3(1, 2, 3), go.transform.localPosition);
        }

        [Fact]
        public void ArrowKeysSpinTheWheelAndItsMotionReachesTheMaterial()
        {
            Screen(1080, 1920);
            GameObject go = Root("Wheel");
            go.AddComponent<Rigidbody>();
            var renderer = go.AddComponent<Renderer>();
            Fill(go.AddComponent<ExampleWheelController>(), "acceleration", 30f, "motionVectorRenderer", renderer);
            go.SetActive(true);
            float Motion() => renderer.material.GetFloat(Shader.PropertyToID("_MotionAmount"));

            for (int frame = 0; frame < 10; frame++)
            {
                // The key is pressed again before each step, and one more step runs without a key
                // before the first reading of 0.1.
                EngineHost.KeyDown("up");
                EngineHost.Step();
            }
            EngineHost.Step();
            Assert.Equal(0.1f, Motion(), 3);

            for (int frame = 0; frame < 40; frame++)
            {
                EngineHost.KeyDown("up");
                EngineHost.Step();
            }
            // More up frames stop at 0.25, and as many down frames reach -0.25, so the motion
            // amount stays within ±0.25.
            Assert.Equal(0.25f, Motion(), 3);

            for (int frame = 0; frame < 80; frame++)
            {
                EngineHost.KeyDown("down");
                EngineHost.Step();
            }
            Assert.Equal(-0.25f, Motion(), 3);
        }
    }
}
