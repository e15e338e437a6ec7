/*
 * Connects the no-ads screen to the shared item-unlock screen logic under the NoAds screen id.
 */
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Unlock;

namespace Assets.Code.Screens {
  public class NoAdsScreen : ItemUnlockScreen {
    public new class Init : ItemUnlockScreen.Init {
      public Init(NoAdsScreen backing) : base(backing, ScreensEnum.NoAds) {}
    }
  }
}
