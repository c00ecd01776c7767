/*
 * Builds the enemy templates and the bullet template from plain components, setting their
 * serialized fields by reflection through Build. Register makes one inactive holder and builds
 * three enemies under it. Each Enemy call wires that enemy's parts and registers its root with the
 * host as a prefab. Once all three are registered, Register loads ApplicationData and hands that
 * one object to every hit-area component the Enemy calls returned. Each enemy's body parts,
 * detachable copies and animation links are built first, because the Enemy component takes them as
 * arrays. Bullet is separate and is called by SceneBuilder with its own holder.
 */
using System.Collections.Generic;
using System.Reflection;
using DallaVo.DataManagement;
using UnityEngine;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The pooled prefabs, built as active templates under an inactive holder so that only their
    /// clones wake: one enemy per type (registered as "Prefabs/Enemy_&lt;Type&gt;", the paths the data
    /// file names) and the gun's bullet.
    /// </summary>
    public static class PrefabBuilder
    {
        /// <summary>Registers the enemy prefabs; call before ApplicationData is first loaded, as it refers to them.</summary>
        public static void Register()
        {
            // Root returns an inactive object, so each enemy root below is inactive in the
            // hierarchy even though its own active flag is set.
            Transform holder = Root("EnemyPrefabs").transform;
            // After the type come the root's max health, the depth (z scale of the body and of
            // each part collider) and the attack speed. For example, Fatty has 6 health, is 1.2
            // deep and attacks at speed 3.
            var hitAreas = new List<BodyEnemyHitAreas>
            {
                Enemy(holder, global::Enemy.EnemyType.Regular, 3, 0.8f, 4f),
                Enemy(holder, global::Enemy.EnemyType.Fatty, 6, 1.2f, 3f),
                Enemy(holder, global::Enemy.EnemyType.Speedy, 2, 0.6f, 6f)
            };
            // Loaded only after the three Enemy calls have registered their prefabs.
            // Resources.Load returns null when no asset has that name, and Set then stores null.
            var data = Resources.Load<ApplicationDataStorage>("ApplicationData");
            foreach (BodyEnemyHitAreas areas in hitAreas)
            {
                // Every hit-area component gets the same storage object.
                Set(areas, "applicationDataStorage", data);
            }
        }

        /// <summary>
        /// An enemy: a model root with a body, a centre Head strip and two arm strips (each a BodyPart with
        /// health and an Enemy-layer collider, bullets fly at y = 1), a detachable copy per part, and the
        /// health, animation, sound, fire and push-back parts on the root.
        /// </summary>
        static BodyEnemyHitAreas Enemy(Transform holder, Enemy.EnemyType type, int health, float depth, float attackSpeed)
        {
            // The enum name gives the root its name, such as Enemy_Regular, and the registered
            // path below is built from the same string.
            GameObject root = Child("Enemy_" + type, holder);
            Transform model = Child("Model", root.transform).transform;
            Renderer body = Make<Renderer>("Body", model, new Vector3(0, 1, 0));
            body.transform.localScale = new Vector3(1, 2, depth);
            var renderers = new List<Renderer> { body };
            var parts = new List<BodyPart>();
            var links = new List<object>();
            // The link type is private and nested, so it is looked up by name, and New creates and
            // fills its instances by reflection.
            System.Type linkType = typeof(Enemy).GetNestedType("BodyPartAnimationLink", BindingFlags.NonPublic);
            // The order of this array fixes the part indices: 0 is the Head, 1 is LeftBody and 2
            // is RightBody. The hit-area fill below depends on that order.
            foreach (BodyPart.BodyPartId id in new[] { BodyPart.BodyPartId.Head, BodyPart.BodyPartId.LeftBody, BodyPart.BodyPartId.RightBody })
            {
                // Every part sits at the body's centre (0, 1, 0), with a collider as large as the
                // body, (1, 2, depth).
                GameObject part = Child(id.ToString(), model, new Vector3(0, 1, 0));
                Box(part, new Vector3(1, 2, depth), GameEnums.Layer.Enemy);
                Renderer look = Make<Renderer>(id + "Model", part.transform);
                renderers.Add(look);
                // A part's own max health is 1 for the Head and 2 for each side, separate from the
                // root's health. Its detachable copy is parented to the model.
                parts.Add(Fill(part.AddComponent<BodyPart>(), "thisBodyPartId", id, "attachedPartObject", look.gameObject,
                    "linkedDetachableBodyPart", Detachable(id + "Detached", model, look.gameObject),
                    "healthComponent", Fill(part.AddComponent<HealthComponent>(), "maxHealth", id == BodyPart.BodyPartId.Head ? 1 : 2)));
                // Each part gets two clips named after its id. For the Head these are HitHead at
                // 0.3 s and DestroyedHead at 0.4 s.
                links.Add(New(linkType, "bodyPartId", id, "animationInfos", new[]
                {
                    Info("Hit" + id, 0.3f, global::Enemy.AnimationInfo.State.RegularHit),
                    Info("Destroyed" + id, 0.4f, global::Enemy.AnimationInfo.State.DestroyedHit)
                }));
            }

            // This 3 second timer lives on the root and becomes the fire handler's state timer.
            var timer = Fill(root.AddComponent<Game.Timer.BaseTimer>(), "duration", 3f);
            var fire = Fill(root.AddComponent<StateHandlerEnemyOnFire>(), "stateTimer", timer,
                "particleSystemsFire", new[] { Make<ParticleSystem>("Fire", root.transform), Make<ParticleSystem>("FireSmoke", root.transform) });
            // The push-back curve rises from 0 at time 0 to 1 at 0.2 s.
            Fill(root.AddComponent<EnemyHitPushBack>(), "pushDistance", 0.5f, "deathDistanceMultiplier", 2f, "movementCurve", Curve(0, 0, 0.2f, 1));
            // parts[0] is the Head, so the head strip is given as the body transform, and the two
            // side strips are given as the arms.
            var hitAreas = Fill(root.AddComponent<BodyEnemyHitAreas>(), "enemyType", type, "bodyTransform", parts[0].transform,
                "leftArmTransform", parts[1].transform, "rightArmTransform", parts[2].transform);

            // The three death infos keep the default state. The explosion haptic is a single Heavy
            // impulse at delay 0, played once.
            var enemy = Fill(root.AddComponent<Enemy>(), "attackSpeed", attackSpeed, "changeDeathLayerDelay", 1f,
                "bodyParts", parts.ToArray(), "stateHandlerOnFire", fire, "bodyTransform", body.transform,
                "audioControlHit", Audio("HitAudio", root.transform), "audioControlDeathRegular", Audio("DeathAudio", root.transform),
                "audioControlDeathHeadshot", Audio("HeadshotAudio", root.transform), "audioControlExplode", Audio("ExplodeAudio", root.transform),
                "bodyPartAnimationLinks", links.ToArray(),
                "regularDeathAnimationInfo", Info("Death", 1.2f), "headshotDeathAnimationInfo", Info("DeathHeadshot", 1.2f),
                "popDeathAnimationInfo", Info("Pop", 0.8f), "attackAnimatonTriggerName", "Attack", "respawnTriggerName", "Respawn",
                "cachedAnimator", root.AddComponent<Animator>(), "healthComponent", Fill(root.AddComponent<HealthComponent>(), "maxHealth", health),
                "closeDistanceToTarget", 6f, "attackDistance", 2f, "enemyType", type, "modelRootTransform", model,
                "hideRenderersOnDeath", renderers.ToArray(), "hapticControllerForExplosion", Haptic(root, false, (0f, DallaVo.HapticFeedback.ImpactStyle.Heavy)));

            // Both movement controllers are read back from the Enemy and given the same swarm
            // weights. Each field must already hold an object, because Set throws on a null
            // target.
            foreach (string swarm in new[] { "movingToGetTargetInSightController", "movingToTargetController" })
            {
                Fill(Get(enemy, swarm), "speedMultiplier", 1f, "swarmProximityRadius", 3f, "separationProximityRadius", 1.5f,
                    "alignmentWeight", 0.2f, "cohesionWeight", 0.1f, "separationWeight", 0.5f, "moveToTargetWeight", 1f, "correctPositionWeight", 0.5f);
            }
            // Only the controller that moves to the target gets a max speed multiple (2). The
            // attack movement controller gets just a speed multiplier of 1.
            Set(Get(enemy, "movingToTargetController"), "maxSpeedMultiple", 2f);
            Set(Get(enemy, "attackMovementController"), "speedMultiplier", 1f);

            // Registration comes after every field is set. The path must match the one
            // ApplicationData names: Prefabs/Enemy_ followed by the enum name.
            EngineHost.RegisterPrefab("Prefabs/Enemy_" + type, root);
            return hitAreas;
        }

        /// <summary>
        /// When no state is passed, it is the enum's zero value; the death infos rely on this.
        /// </summary>
        static Enemy.AnimationInfo Info(string name, float length, Enemy.AnimationInfo.State state = default)
        {
            return new Enemy.AnimationInfo { state = state, animationName = name, animationLength = length };
        }

        /// <summary>The flying copy of a part: blown away from the shot, it sinks once it lands on the Floor.</summary>
        static DetachableBodyPart Detachable(string name, Transform model, GameObject attached)
        {
            // The copy starts at the part's centre with a 1x1x1 collider, already on the DeadEnemy
            // layer. The attached and detached layers set below name the layer for each state.
            GameObject go = Child(name, model, new Vector3(0, 1, 0));
            BoxCollider box = Box(go, Vector3.one, GameEnums.Layer.DeadEnemy);
            return Fill(go.AddComponent<DetachableBodyPart>(), "forceMultiplier", 300f, "upwardsModifier", 5f, "cachedRigidbody", go.AddComponent<Rigidbody>(), "attachedBodyPart", attached,
                "enableVfxOnDetachObjects", new[] { Make<ParticleSystem>("Blood", go.transform).gameObject }, "originalParent", model,
                "attachedLayer", GameEnums.Layer.Enemy, "detachedLayer", GameEnums.Layer.DeadEnemy, "cachedCollider", box);
        }

        /// <summary>The bullet template: trail, a renderer child hidden on a hit, and its two sounds.</summary>
        public static Bullet Bullet(Transform holder)
        {
            // The bullet is built under the caller's holder. SceneBuilder passes its Prefabs root,
            // which it never activates.
            GameObject go = Child("Bullet", holder);
            var trail = go.AddComponent<TrailRenderer>();
            trail.time = 0.3f;
            // The raycast mask holds only the Enemy and Landscape bits, made by Mask OR-ing 1
            // shifted by each layer's index.
            return Fill(go.AddComponent<Bullet>(), "maxTargetMovementSpeed", 5f, "trailRenderer", trail,
                "rendererObject", Make<Renderer>("Model", go.transform).gameObject,
                "raycastLayerMask", Mask(GameEnums.Layer.Enemy, GameEnums.Layer.Landscape),
                "audioSourceController", Audio("HitAudio", go.transform), "audioControllerEndedLifeOnLandscape", Audio("LandscapeAudio", go.transform));
        }
    }
}
