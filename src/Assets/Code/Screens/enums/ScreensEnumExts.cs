/*
 * Parses screen names into ScreensEnum values; the error-returning form does the matching and an
 * Option form wraps it.
 */
using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Screens.enums {
  public static class ScreensEnumExts {
    /// <summary>
    /// Drops the error message: a known name gives Some, anything else None.
    /// </summary>
    public static Option<ScreensEnum> parseScreensEnum(this string name) => parseScreensEnumE(name).rightValue;
    /// <summary>
    /// Matching is exact and case-sensitive. Each Forwarder name maps to the same value as its base
    /// name, so "Level Select Forwarder" gives LevelSelect. Unmatched names, null included, return
    /// Left with a message that quotes the name.
    /// </summary>
    public static Either<string, ScreensEnum> parseScreensEnumE(this string name) {
      if (name == "Start") return Either<string, ScreensEnum>.Right(ScreensEnum.Start);
      if (name == "Car Select") return Either<string, ScreensEnum>.Right(ScreensEnum.CarSelect);
      if (name == "Car Select Forwarder") return Either<string, ScreensEnum>.Right(ScreensEnum.CarSelect);
      if (name == "Level Select") return Either<string, ScreensEnum>.Right(ScreensEnum.LevelSelect);
      if (name == "Level Select Forwarder") return Either<string, ScreensEnum>.Right(ScreensEnum.LevelSelect);
      if (name == "World Select") return Either<string, ScreensEnum>.Right(ScreensEnum.WorldSelect);
      if (name == "World Unlock") return Either<string, ScreensEnum>.Right(ScreensEnum.WorldUnlock);
      if (name == "No Ads") return Either<string, ScreensEnum>.Right(ScreensEnum.NoAds);
      if (name == "Play") return Either<string, ScreensEnum>.Right(ScreensEnum.Play);
      if (name == "Level Finished") return Either<string, ScreensEnum>.Right(ScreensEnum.LevelFinished);
      if (name == "Level Finished Forwarder") return Either<string, ScreensEnum>.Right(ScreensEnum.LevelFinished);
      if (name == "Parental Gate") return Either<string, ScreensEnum>.Right(ScreensEnum.ParentalGate);
      if (name == "Settings") return Either<string, ScreensEnum>.Right(ScreensEnum.Settings);

      if (name == "Lottery") return Either<string, ScreensEnum>.Right(ScreensEnum.Lottery);
      // The name differs from the member: "Currency Dialogs" gives Currency.
      if (name == "Currency Dialogs") return Either<string, ScreensEnum>.Right(ScreensEnum.Currency);

      // Unlike the other multi-word names, this one has no space.
      if (name == "MoreGames") return Either<string, ScreensEnum>.Right(ScreensEnum.MoreGames);
      if (name == "About") return Either<string, ScreensEnum>.Right(ScreensEnum.About);
      return Either<string, ScreensEnum>.Left($"Unkown screen name '{name}'");
    }
  }
}
