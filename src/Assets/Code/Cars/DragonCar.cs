/*
 * Controls a flying car that moves forward by itself, steers only vertically and fires projectiles
 * on a cooldown. Its weapon index and health are kept in player prefs and carried over only when
 * the next level played is exactly one above the previous one. upgradeDragon and downgradeDragon
 * step the weapon index and unlock or remove shield objects. updatePhysicsInner sets the velocity
 * directly each step and triggers shootProjectile. Start must run before physics updates, because
 * it sets the speed ranges and the highest weapon index.
 */
using Assets.Code.Models;
using Assets.Code.Sounds;
using Code.events;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using UnityEngine;
using UnityEngine.Audio;
using JetBrains.Annotations;
namespace Assets.Code.Cars
{
    public class DragonCar : BaseCar, IMB_Start
    {
        [SerializeField, NotNull] CarProjectileBinding[] projectiles;
        [SerializeField, NotNull] ParticleSystem prefireParticles;

        [Header("Auto Movement"), SerializeField] float verticalSpeedMin = 15f;
        [SerializeField] float verticalSpeedMax = 50f;
        [SerializeField] float verticalSpeedChangeRate = 10f;
        [SerializeField] float forwardSpeedMin = 10f;
        [SerializeField] float forwardSpeedMax = 25f;
        [SerializeField] float forwardSpeedChangeRate = 5f;

        private bool isAutoMoving = true;
        private bool isAutoShooting = true;

        [NotNull]
        [SerializeField]
        private Shield[] shields;
        
        [SerializeField, AdvancedInspector.CreateDerived] CodeEvent[] evtAfterFullUpgrade;

        private PrefVal<uint> prevPlayedLevelNumber;
        private PrefVal<uint> currentProjectileIndex;
        private uint currentAmmountOfShields;

        private uint maxProjectileIndex;
        private uint maxAmmountOfShields;

        public void setMovingActive(bool active) => isAutoMoving = active;
        public void setShootingActive(bool active) => isAutoShooting = active;

        private float currentCooldown;
        private float currentVerticalSpeed;
        private float currentForwardSpeed;
        private PrefVal<uint> currentHealth; 
        
        private Option<Transform> carSpritesShootPosition;

        public void Start()
        {
            // The highest valid index into projectiles. currentProjectileIndex is never raised
            // above it by upgradeDragon.
            maxProjectileIndex = (uint)(projectiles.Length - 1);
            maxAmmountOfShields = (uint)shields.Length;

            currentVerticalSpeed = verticalSpeedMin;
            currentForwardSpeed = forwardSpeedMin;

            // An optional shoot point on the car sprites. When present, it overrides the
            // projectile binding's own position.
            carSpritesShootPosition = F.opt(carSprites.GetComponent<DragonShootPositionBinding>())
                .map(a => a.shootPosition);
        }

        public override void init(
            bool realPlayer,
            Option<WorldBinding.PlayerHp> startingHealth,
            Option<System.Tpl<CarBinding, CarSprites, AudioMixerGroup>> carSpritesOpt,
            LevelNumber levelNumber)
        {
            base.init(realPlayer, startingHealth, carSpritesOpt, levelNumber);

            prevPlayedLevelNumber = PrefVal.player.uinteger("prevPlayedLevelNumber", 0);
            currentProjectileIndex = PrefVal.player.uinteger("currentProjectileIndex", 0);
            // The saved health defaults to the starting HP, or to 1 when none is given.
            currentHealth = PrefVal.player.uinteger("currentHealth",
                startingHealth.fold(() => 1u, hp => hp.hp));

            bool initialHealthSet = false;
            // Progress carries over only for consecutive levels. For example, if the previous
            // level was 4, playing 5 restores saved health, while replaying 4 or skipping to 7
            // resets the weapon to index 0.
            if (levelNumber.value == prevPlayedLevelNumber.value + 1)
            {
                initialHealthSet = true;
                foreach(var health in healthOpt)
                {
                    health.value = currentHealth.value;
                }
            }
            else
            {
                currentProjectileIndex.value = 0;
            }

            prevPlayedLevelNumber.value = (uint)levelNumber.value;
            // Health changes are written back to prefs. The flag is still true while subscribing
            // in the carried-over case, so a value delivered then does not overwrite the saved
            // health; it is cleared right after.
            foreach(var health in healthOpt)
            {
                health.subscribeWhileAlive(gameObject, u => {
                    if(!initialHealthSet)currentHealth.value = u; 
                });
            }
            initialHealthSet = false;
        }

        private void upgradeShield()
        {
            if(currentAmmountOfShields < maxAmmountOfShields)
                currentAmmountOfShields ++;
        }

        private void downgradeShield()
        {
            currentAmmountOfShields --;
            setActiveShields();
        }

        /// <summary>
        /// Shows the first currentAmmountOfShields shields. For example, with 3 shields and an
        /// amount of 2, entries 0 and 1 are active and entry 2 is hidden.
        /// </summary>
        private void setActiveShields()
        {
            for(int i = 0; i < maxAmmountOfShields; i++)
            {
                shields[i].shield.SetActive(i+1 <= currentAmmountOfShields);
            }
        }

        /// <summary>
        /// Raises the weapon index by one until it reaches the top. Once there, each further call
        /// fires evtAfterFullUpgrade instead, and no shield unlocks on that call.
        /// </summary>
        public void upgradeDragon()
        {
            var raised = currentProjectileIndex.value < maxProjectileIndex;
            if (raised)
                currentProjectileIndex.value += 1;
            else
                evtAfterFullUpgrade.invoke();
            foreach(Shield shield in shields)
            {
                // A shield unlocks when the weapon index is raised to one below its configured
                // level, so enableFromBulletLevel 3 unlocks at index 2.
                if (raised && currentProjectileIndex.value == shield.enableFromBulletLevel - 1)
                    upgradeShield();
            }
            setActiveShields();
        }

        /// <summary>
        /// Takes a shield away while more than one remains; otherwise it lowers the weapon index
        /// and drops forward speed to the minimum. At index 0 with one shield or none, nothing
        /// changes.
        /// </summary>
        public void downgradeDragon()
        {
            if (currentAmmountOfShields > 1)
                downgradeShield();
            else if (currentProjectileIndex.value != 0)
            {
                currentProjectileIndex.value -= 1;
                currentForwardSpeed = forwardSpeedMin;
            }
        }

        public void reduceForwardSpeed() => currentForwardSpeed = forwardSpeedMin;

        protected override void updatePhysicsInner(BaseCar.DriveMode driveMode, float tilt)
        {
            // Vertical speed restarts at the minimum whenever the drive mode changes. Otherwise it
            // ramps up, so with min 15 and rate 10, half a second in the same mode gives 20,
            // capped at the max.
            if (driveMode != lastDriveMode)
            {
                currentVerticalSpeed = verticalSpeedMin;
            }
            else
            {
                currentVerticalSpeed = Mathf.Clamp(currentVerticalSpeed + verticalSpeedChangeRate * Time.deltaTime,
                    verticalSpeedMin, verticalSpeedMax);
            }

            float yVelocity = 0;
            if (driveMode == BaseCar.DriveMode.AccelerateForward) yVelocity = currentVerticalSpeed;
            if (driveMode == BaseCar.DriveMode.AccelerateBackward) yVelocity = -1 * currentVerticalSpeed;

            // With auto movement off, forward speed stays at the minimum and horizontal velocity
            // is zero.
            currentForwardSpeed = isAutoMoving ? Mathf.Clamp(currentForwardSpeed + forwardSpeedChangeRate * Time.deltaTime,
                forwardSpeedMin, forwardSpeedMax) : forwardSpeedMin;

            // Velocity is assigned rather than added as force, so this step's value replaces any
            // earlier push.
            body.velocity = new Vector2(isAutoMoving ? currentForwardSpeed : 0, yVelocity);

            // While auto shooting, fires once the cooldown drops below zero, then waits the
            // projectile's own cooldown.
            if (isAutoShooting && currentCooldown < 0)
            {
                // The weapon is chosen by the persisted index, so an upgrade changes the next
                // shot.
                var projectile = projectiles[currentProjectileIndex.value];
                shootProjectile(projectile, this);
                currentCooldown = projectile.fireCooldown;
            }
            currentCooldown -= Time.deltaTime;
        }

        public void shootProjectile(CarProjectileBinding binding, BaseCar car)
        {
            if (binding.particles) binding.particles.Play(true);

            var direction = binding.shotPosition.right;

            // A recoil impulse pushes the shooting car opposite to the shot direction.
            car.body.AddForce(-direction * binding.pushBackForce, ForceMode2D.Impulse);

            var shotPosition = carSpritesShootPosition.isSome
                ? carSpritesShootPosition.get.position : binding.shotPosition.position;

            foreach(var shootPoint in carSpritesShootPosition)
            {
                prefireParticles.transform.position = shootPoint.position;
            }

            var projectile = Instantiate(binding.projectilePrefab, shotPosition, Quaternion.identity);

            // Starting from the car's velocity before adding the shot impulse makes the projectile
            // keep the car's motion plus its own push.
            if (binding.inheritCarVelocity)
            {
                projectile.body.velocity = car.body.velocity;
            }

            projectile.body.AddForce(direction * binding.fireForce, ForceMode2D.Impulse);
        }

        [System.Serializable]
        public struct Shield
        {
            [NotNull]
            public GameObject shield;
            public uint enableFromBulletLevel;
        }
    }

    class DragonShootPositionBinding : MonoBehaviour
    {
        [NotNull] 
        public Transform shootPosition;
    }
}
