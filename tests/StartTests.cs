using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchGoesThroughConsentAndTheMainMenuIntoARunningLevel()
        {
            var game = new TestGame();
            game.Do("wait 1");
            Assert.NotNull(game.Panel("uiscene_gdpr"));

            game.Do("press acceptButton", "wait 1");
            Assert.Null(game.Panel("uiscene_gdpr"));
            Assert.NotNull(game.Panel("uiscene_main_menu"));

            game.Do("press startButton");
            Assert.Equal(GameController.State.SelectWeapon, game.Controller.CurrentState);

            game.Do("weapon 1", "wait 2");
            Assert.Equal(GameController.State.Playing, game.Controller.CurrentState);
            Assert.Equal(Gun.GunType.SMG, game.Find<WeaponSelector>().CurrentGunSelection);
            Assert.NotEmpty(UnityEngine.EngineHost.FindAll<Enemy>());
        }
    }
}
