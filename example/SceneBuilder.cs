/*
 * Lays out the game scene in code and gives its builder to the host under a fixed name. BuildScene
 * makes every root through NewRoot, so each root starts inactive and is recorded in one list. The
 * components that others refer to (GameController, Player, Gun, EnemyControl) are added empty
 * first. Then come the camera, the UI, the player and gun, the enemies and the environment, each
 * filled by reflection and pointing at those first components. The GameController is filled last.
 * A final loop activates every recorded root except the prefab holder. ApplicationData is loaded
 * once and shared by the clip UI, EnemyControl and GameController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo.DataManagement;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The game scene ("GameScene") laid out in code: the player faces +z from the origin, zombies come up
    /// a road 6 wide, the camera looks down from behind. Roots are built inactive, their fields set, then
    /// activated, so every Awake finds its references.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// The name under which the builder is registered.
        /// </summary>
        public const string SceneName = "GameScene";

        public static void Register()
        {
            // The method itself is passed, not its result, so nothing is built until the host
            // calls BuildScene.
            EngineHost.RegisterScene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            // This may be null if no asset is found. The clip UI below handles that with its
            // 30-round fallback, while the other fields simply receive null.
            var data = Resources.Load<ApplicationDataStorage>("ApplicationData");
            // Every root made through NewRoot is collected here so the last loop can activate it.
            var roots = new List<GameObject>();
            Transform NewRoot(string name)
            {
                // Root creates the object inactive, so its components wait for the final
                // activation.
                roots.Add(Root(name));
                // This is the entry just added.
                return roots[roots.Count - 1].transform;
            }

            // Components referred to before they are filled in.
            Transform controllerRoot = NewRoot("GameController");
            // These four components are added before anything else because the camera, UI,
            // flamethrower, enemy and environment fills below refer to them.
            var gameController = controllerRoot.gameObject.AddComponent<GameController>();
            Transform playerRoot = NewRoot("Player");
            var player = playerRoot.gameObject.AddComponent<Player>();
            // The gun is a child of the Player root, one unit up, and is filled only after the UI
            // it points to exists.
            GameObject gunObject = Child("Gun", playerRoot, new Vector3(0, 1, 0));
            var gun = gunObject.AddComponent<Gun>();
            Transform enemyRoot = NewRoot("EnemyControl");
            var enemyControl = enemyRoot.gameObject.AddComponent<EnemyControl>();

            // Camera: a shaking rig holding the camera, and the transforms it moves between.
            Transform rig = NewRoot("CameraShake");
            // The rig shakes at speed 40, by up to 0.15 on x and y and not at all on z, with each
            // axis offset in time.
            var shake = Fill(rig.gameObject.AddComponent<CameraShake>(), "speed", 40f,
                "coordinateMagnitudes", new Vector3(0.15f, 0.15f, 0), "coordinateTimeOffsets", new Vector3(0, 1.3f, 2.1f));
            // The camera sits 14 up and 10 behind and is pitched down 50 degrees about x. Its view
            // centre meets y = 0 at about z = -10 + 14 / tan 50° ≈ 1.75, just ahead of the player.
            var cam = Make<Camera>("Main Camera", rig, new Vector3(0, 14, -10));
            cam.transform.rotation = Quaternion.AngleAxis(50, Vector3.right);
            cam.fieldOfView = 60;
            // The 9:16 reference matches the 1080x1920 screen that Program configures.
            Fill(cam.gameObject.AddComponent<CameraAspectFov>(), "cachedCamera", cam, "referenceAspectRatio", new Vector2(9, 16));
            Transform points = NewRoot("CameraPoints");
            GameCamera.GameCameraTranstionInfo Point(GameCamera.CameraTransition which, Vector3 position, float angle)
            {
                // Each transition point is a disabled camera used only for its pose.
                var view = Make<Camera>(which.ToString(), points, position);
                view.enabled = false;
                view.transform.rotation = Quaternion.AngleAxis(angle, Vector3.right);
                return new GameCamera.GameCameraTranstionInfo { cameraTransition = which, cameraComponent = view, cameraTransform = view.transform,
                    transitionSpeed = 2, transitionUpdateType = GameCamera.TransitionType.Linear };
            }
            // The Default point copies the main camera's own pose. The Flame point is lower and
            // closer, at (0, 11, -7) and 45 degrees.
            var gameCamera = Fill(cam.gameObject.AddComponent<GameCamera>(), "cam", cam, "gameCameraTransitionInfos", new[]
            {
                Point(GameCamera.CameraTransition.Default, new Vector3(0, 14, -10), 50),
                Point(GameCamera.CameraTransition.Flame, new Vector3(0, 11, -7), 45)
            });

            // UI
            Transform ui = NewRoot("Canvas");
            ui.gameObject.AddComponent<Canvas>();
            Text Label(string name, Transform parent, string text = "")
            {
                var label = Make<Text>(name, parent);
                label.text = text;
                return label;
            }
            GameObject waveObject = Child("WaveStartUi", ui);
            // The wave start UI gets a Canvas of its own under the root Canvas, and that Canvas is
            // what fills its canvas field.
            var waveStart = Fill(waveObject.AddComponent<WaveStartUi>(), "canvas", waveObject.AddComponent<Canvas>(), "text", Label("Text", waveObject.transform));

            GameObject completeObject = Child("LevelCompleteUi", ui);
            // Fader adds a CanvasGroup and a DisplayCanvasGroup that fades it at speed 4.
            var levelComplete = Fill(completeObject.AddComponent<LevelCompleteUi>(), "displayCanvasGroup", Fader(completeObject),
                "levelText", Label("Level", completeObject.transform), "textEnemiesKilled", Label("Kills", completeObject.transform),
                "textHeadshots", Label("Headshots", completeObject.transform), "textAccuracy", Label("Accuracy", completeObject.transform));

            GameObject introObject = Child("GameplayIntroUi", ui);
            // This label is only a child with fixed text; no field refers to it.
            Label("Text", introObject.transform, "Tap to shoot!");
            var intro = Fill(introObject.AddComponent<GameplayIntroUi>(), "displayBeforeFade", 0.5f, "displayCanvasGroup", Fader(introObject));

            GameObject overObject = Child("GameOverScreen", ui);
            var wipe = overObject.AddComponent<Image>();
            // The wipe starts at 0 in the image's material.
            wipe.material.SetFloat("_wipe", 0);
            AnimationClip show = Clip("GameOverDisplay", 1f), hide = Clip("GameOverHide", 0.5f);
            // Animation makes show the default clip because it comes first. Both clips are also
            // passed by field for display and hide.
            var gameOver = Fill(overObject.AddComponent<GameOverScreen>(), "screenWipeImage", wipe, "animationComponent", Animation(overObject, show, hide),
                "animationClipDisplay", show, "animationClipHide", hide, "levelText", Label("Level", overObject.transform));

            GameObject feedbackObject = Child("GameFeedbackUi", ui);
            var popups = new HeadshotFeedbackUiElement[3];
            var destinations = new RectTransform[3];
            // The three destinations sit at x = -300, 0 and 300, all at y 1700, one per popup.
            for (int i = 0; i < 3; i++)
            {
                // Passing true gives these children a RectTransform, which GetComponent then
                // returns.
                destinations[i] = Child("Destination" + i, feedbackObject.transform, new Vector3(300 * (i - 1), 1700, 0), true).GetComponent<RectTransform>();
                GameObject popup = Child("HeadshotPopup" + i, feedbackObject.transform, default, true);
                popups[i] = Fill(popup.AddComponent<HeadshotFeedbackUiElement>(), "cachedAnimation", Animation(popup, Clip("HeadshotPop", 0.8f)),
                    "displayCanvasGroup", Fader(popup), "cachedRectTransform", popup.GetComponent<RectTransform>(), "imageComponent", popup.AddComponent<Image>(),
                    "imageComponentSprites", new Sprite[3], "worldOffset", new Vector3(0, 2, 0));
            }
            var feedback = Fill(feedbackObject.AddComponent<GameFeedbackUiController>(), "cachedHeadshotElements", popups, "chainedHeadshotDestinations", destinations);

            GameObject streakObject = Child("HeadshotStreakUi", ui);
            var streakGroup = streakObject.AddComponent<CanvasGroup>();
            // The streak group starts fully transparent.
            streakGroup.alpha = 0;
            var streak = Fill(streakObject.AddComponent<HeadshotStreakUi>(), "canvasGroup", streakGroup, "cachedAnimator", streakObject.AddComponent<Animator>(),
                "triggerHeadshot", "Headshot", "triggerReset", "Reset");

            // The weapon select panel: the host's weapon command calls WeaponSelected(n) as its button n would.
            GameObject selectObject = Child("WeaponSelectUi", ui);
            // Program's weapon command treats this panel as shown only while this CanvasGroup is
            // interactable.
            var weaponSelectUi = Fill(selectObject.AddComponent<WeaponSelectUi>(), "canvasGroup", selectObject.AddComponent<CanvasGroup>());
            // The selector is a child of the GameController root and refers to the panel.
            var weaponSelector = Fill(Make<WeaponSelector>("WeaponSelector", controllerRoot), "weaponSelectUi", weaponSelectUi);

            GameObject remainingObject = Child("EnemiesRemainingUi", ui);
            var remaining = Fill(remainingObject.AddComponent<EnemiesRemainingUi>(), "displayCanvasGroup", Fader(remainingObject),
                "remainingText", Make<TMPro.TextMeshProUGUI>("Text", remainingObject.transform));

            // Clip UI: one per gun type, a bullet animation per round of that gun's clip.
            GameObject clipsObject = Child("GunClipUi", ui);
            AnimationClip used = Clip("BulletUsed", 0.25f);
            var clipUis = new List<GunClipUi>();
            // There is one clip UI per value of the GunType enum, built in enum order.
            foreach (Gun.GunType type in Enum.GetValues(typeof(Gun.GunType)))
            {
                GameObject clipObject = Child("Clip" + type, clipsObject.transform);
                // The first data entry whose gunType matches is used. When the storage is null, or
                // no entry matches, gunData is null.
                DataStorageGun gunData = data?.GetDataStorage<DataStorageGun>().FirstOrDefault(item => item.gunType == type);
                // With no data the count is 30. With a capacity of 0 it becomes 1, so each clip UI
                // always has at least one round.
                var rounds = new Animation[Math.Max(gunData != null ? gunData.baseClipCapacity : 30, 1)];
                for (int i = 0; i < rounds.Length; i++)
                {
                    // Every round shares the single BulletUsed clip.
                    rounds[i] = Animation(Child("Round" + i, clipObject.transform), used);
                }
                GameObject reloadObject = Child("Reload", clipObject.transform);
                // The reload overlay is a child with a RectTransform; the image sits on the Reload
                // object itself.
                var reload = Fill(reloadObject.AddComponent<GunClipUiReload>(),
                    "reloadOverlay", Child("Overlay", reloadObject.transform, default, true).GetComponent<RectTransform>(), "image", reloadObject.AddComponent<Image>());
                clipUis.Add(Fill(clipObject.AddComponent<GunClipUi>(), "gunType", type, "canvasGroup", clipObject.AddComponent<CanvasGroup>(),
                    "bulletAnimations", rounds, "gunClipUiReload", reload));
            }
            var clipUi = Fill(clipsObject.AddComponent<GunClipUiController>(), "gunClipUis", clipUis.ToArray());

            GameObject reloadingObject = Child("ReloadingUi", ui);
            // The enter curve goes from -400 to 0 over 0.25 s, and the exit curve goes from 0 back
            // to -400.
            var reloading = Fill(reloadingObject.AddComponent<ReloadingUi>(),
                "elementsRectTransform", Child("Elements", reloadingObject.transform, default, true).GetComponent<RectTransform>(),
                "enterAnimationCurve", Curve(0, -400, 0.25f, 0), "exitAnimationCurve", Curve(0, 0, 0.25f, -400));

            GameObject flashObject = Child("GunFlash", ui);
            // The flash curve falls from 1 to 0 over 0.1 s.
            var flash = Fill(flashObject.AddComponent<GunFlash>(), "animationCurve", Curve(0, 1, 0.1f, 0), "canvasGroup", flashObject.AddComponent<CanvasGroup>());

            // Player and gun; the gun's length (z scale) is the aim line's, set per gun from the data.
            Transform killZone = Child("KillZone", playerRoot).transform;
            // The kill zone is scaled 4 by 4 on the ground around the player.
            killZone.localScale = new Vector3(4, 1, 4);
            Transform body = Child("Body", playerRoot, new Vector3(0, 1, 0)).transform;
            body.localScale = new Vector3(1, 2, 1);
            Transform gunTransform = gunObject.transform;
            Transform aim = Child("Aim", gunTransform).transform;
            // The aim line starts half a unit along the gun's z and is coloured red.
            Renderer aimLine = Make<Renderer>("AimLine", gunTransform, new Vector3(0, 0, 0.5f));
            aimLine.material.SetColor("_Color", new Color(1, 0.2f, 0.2f, 1));
            // This root is also created inactive, but the final loop leaves it off, so the bullet
            // template built under it never runs.
            Transform holder = NewRoot("Prefabs");
            // Sixty bullets are cached, and they leave from a muzzle 0.05 along the gun's z.
            Fill(gun, "gunClipUiController", clipUi, "gunFlash", flash, "bulletPrefab", PrefabBuilder.Bullet(holder), "totalBulletsToCache", 60,
                "bulletOrigin", Child("Muzzle", gunTransform, new Vector3(0, 0, 0.05f)).transform,
                "targettingRenderer", aimLine, "reloadingUi", reloading,
                "audioControllerShoot", Audio("ShootAudio", gunTransform), "audioControllerReloaded", Audio("ReloadedAudio", gunTransform),
                "hapticControllerReload", Haptic(Child("ReloadHaptic", gunTransform), false,
                    (0f, DallaVo.HapticFeedback.ImpactStyle.Light), (0.2f, DallaVo.HapticFeedback.ImpactStyle.Light)),
                "audioControllerShootEmpty", Audio("EmptyAudio", gunTransform),
                "inactiveAlpha", 0.1f, "targettingLimit", 40f, "initialTargettingSpeedAcceleration", 1f, "targettingObject", aim);

            // The flamethrower sits on its own root: the player is hidden at its Start, and the
            // flamethrower must still start and listen for the first bullet's end.
            Transform flameRoot = NewRoot("Flamethrower");
            // Fill returns the same controller, so its AudioSource can be found and set to loop.
            AudioSourceController flameAudio = Fill(Audio("FlameAudio", flameRoot), "fadeSpeed", 2f);
            flameAudio.GetComponent<AudioSource>().loop = true;
            // The flamethrower gets a 5 second state timer, a 12 unit ray on the Enemy layer only,
            // and 3 chained headshots. Its haptic loops one Light impulse with a 0.1 s delay.
            var flamethrower = Fill(flameRoot.gameObject.AddComponent<StateHandlerGunFlamethrower>(), "gameController", gameController, "player", player,
                "particleSystemsFlame", new[] { Make<ParticleSystem>("Flame", gunTransform), Make<ParticleSystem>("FlameSmoke", gunTransform) },
                "rayOrigin", aim, "gun", gun, "cameraShake", shake, "chainedHeadshotsToActivate", 3, "rayLength", 12f,
                "rayLayerMask", Mask(GameEnums.Layer.Enemy), "rayAccelerationDuration", 0.5f, "applyDamageDelay", 0.2f,
                "stateTimer", Fill(flameRoot.gameObject.AddComponent<Game.Timer.BaseTimer>(), "duration", 5f), "aimSpeedMultiplier", 3f,
                "headshotStreakUi", streak, "gameCamera", gameCamera, "audioSourceController", flameAudio,
                "hapticController", Haptic(Child("FlameHaptic", flameRoot), true, (0.1f, DallaVo.HapticFeedback.ImpactStyle.Light)));

            // The head point is 1.8 up on the Player root, and the body child is centred at 1 with
            // height scale 2.
            Fill(player, "gun", gun, "stateHandlerFlamethrower", flamethrower, "killZoneTransform", killZone, "bodyTransform", body,
                "headTransform", Child("Head", playerRoot, new Vector3(0, 1.8f, 0)).transform, "fractionHeadMoveToGun", 0.5f,
                "animator", playerRoot.gameObject.AddComponent<Animator>(), "shootAnimationTriggerName", "Shoot", "deathAnimationName", "Death",
                "resetAnimationTriggerName", "Reset", "audioControllerDeath", Audio("DeathAudio", playerRoot));

            // Enemies: rows start 12 ahead; mini waves come from three areas beside and beyond the road.
            Transform swarmSound = Child("SwarmSound", enemyRoot).transform;
            // Each spawn area is a box collider centred on its object, with no excluded waves or
            // enemy types.
            SpawnArea Area(string name, Vector3 position, Vector3 size)
            {
                GameObject area = Child(name, enemyRoot, position);
                var box = area.AddComponent<BoxCollider>();
                box.size = size;
                return Fill(area.AddComponent<SpawnArea>(), "spawnAreaCollider", box, "excludedBeforeWaves", 0, "excludedEnemyTypes", new Enemy.EnemyType[0]);
            }
            // The road is 6 wide, with spawn rows starting at distance 12 and spaced 3 apart.
            Fill(enemyControl, "applicationData", data, "enemiesRemainingUi", remaining, "player", player, "roadWidth", 6f,
                "closestSpawnRowDistance", 12f, "distanceBetweenSpawnRows", 3f, "enemyCacheParentObject", Child("EnemyCache", enemyRoot),
                "swarmSoundController", Fill(swarmSound.gameObject.AddComponent<ZombieSwarmSoundController>(), "zombiesPerAudioSource", 5,
                    "audioSources", new[] { Source("Swarm0", swarmSound), Source("Swarm1", swarmSound), Source("Swarm2", swarmSound) }),
                "spawnAreas", new[]
                {
                    Area("SpawnLeft", new Vector3(-9, -0.5f, 30), new Vector3(4, 0.1f, 10)),
                    Area("SpawnRight", new Vector3(9, -0.5f, 30), new Vector3(4, 0.1f, 10)),
                    Area("SpawnAhead", new Vector3(0, -0.5f, 45), new Vector3(6, 0.1f, 6))
                });

            // Environment pieces scroll back one spacing per level. Missed bullets end on the landscape walls beside the
            // near road (bouncing while they have health left) or, further out, silently on the BulletEndCatcher.
            Transform environment = NewRoot("Environment");
            // Three pieces are given to EnvironmentControl, with a spacing of 60 and a move speed
            // of 40.
            var pieces = new GameObject[3];
            for (int i = 0; i < pieces.Length; i++)
            {
                pieces[i] = Child("Environment" + i, environment);
            }
            Fill(environment.gameObject.AddComponent<EnvironmentControl>(), "gameController", gameController, "environmentObjects", pieces,
                "landscapeSpacing", 60f, "moveSpeed", 40f, "enemyControl", enemyControl);
            Transform landscape = NewRoot("Landscape");
            // The side walls stand at x = ±14 and run from z -11 to 30. Their height is 4, centred
            // at y 1.
            Box(Child("WallLeft", landscape, new Vector3(-14, 1, 9.5f)), new Vector3(1, 4, 41), GameEnums.Layer.Landscape);
            Box(Child("WallRight", landscape, new Vector3(14, 1, 9.5f)), new Vector3(1, 4, 41), GameEnums.Layer.Landscape);
            // The back wall, 30 wide at z -11, closes the space behind the player.
            Box(Child("WallBack", landscape, new Vector3(0, 1, -11)), new Vector3(30, 4, 1), GameEnums.Layer.Landscape);
            // The catcher is 80 wide at z 61, far past the side walls' far ends at z 30.
            Box(Child("BulletEndCatcher", landscape, new Vector3(0, 1, 61)), new Vector3(80, 4, 1), GameEnums.Layer.Landscape);
            Transform floor = NewRoot("Floor");
            // The floor's centre is at y -0.5 and it is 1 thick, so its top is at y 0. It covers x
            // -30 to 30 and z -25 to 75.
            floor.localPosition = new Vector3(0, -0.5f, 25);
            Box(floor.gameObject, new Vector3(60, 1, 100), GameEnums.Layer.Floor);

            Transform vfxRoot = NewRoot("VfxLevelComplete");
            Make<ParticleSystem>("Confetti", vfxRoot);
            // The confetti particle system is a child of this root, and the controller is given
            // only its audio.
            var vfx = Fill(vfxRoot.gameObject.AddComponent<VfxLevelCompleteController>(), "audioSourceController", Audio("Audio", vfxRoot));

            // The same WeaponSelector is assigned to both gunSelector and weaponSelector.
            Fill(gameController, "displayWaveCompleteTime", 2f, "delayBeforeNextLevel", 2f, "blockSkipToNextLevelTime", 0.5f,
                "applicationData", data, "player", player, "gameCamera", cam, "enemyControl", enemyControl, "gunSelector", weaponSelector,
                "weaponSelector", weaponSelector, "waveStartUi", waveStart, "levelCompleteUi", levelComplete, "gameplayIntroUi", intro,
                "gameOverUi", gameOver, "gameFeedbackUi", feedback, "endOfLevelVfxController", vfx);

            // Roots become active in creation order, with GameController first and Floor and
            // VfxLevelComplete last.
            foreach (GameObject root in roots)
            {
                // Only the Prefabs holder stays inactive.
                root.SetActive(root.transform != holder);
            }
        }
    }
}
