using System;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Analytics;
using Xunit;

namespace Game.Tests {
  public class LoaderPartsTests : EngineTest {
    [Fact]
    public void ageCountsWholeYearsAndRefusesABirthDateInTheFuture() {
      var now = new DateTime(2020, 6, 15);
      // Born 2012-06-16 and judged on 2020-06-15, the eighth birthday is a day away, so the age is
      // 7. Born on 2012-06-15, it is exactly 8.
      Assert.Equal(7u, Age.calculate(new DateTime(2012, 6, 16), now).rightValue.get.value);
      Assert.Equal(8u, Age.calculate(new DateTime(2012, 6, 15), now).rightValue.get.value);
      Assert.True(Age.calculate(now.AddDays(1), now).isLeft);
    }

    /// <summary>
    /// The Loader's stored last session, birth date and gender read back as written.
    /// </summary>
    [Fact]
    public void loaderPrefsRoundTripAndUnreadableOnesGiveTheDefault() {
      // Each call wraps the key anew with None as the default, so each read sees only what is
      // stored under that key.
      PrefVal<Option<A>> pref<A>(string key, ISerializedRW<A> rw) =>
        PrefVal.player.custom(key, Option<A>.None, SerializedRW.opt(rw));

      var session = new LastSessionData(new DateTime(2020, 1, 2, 3, 4, 5), new DateTime(2020, 1, 2, 4, 0, 0));
      pref("last-session-data", LastSessionData.serializedRW).value = session.some();
      pref("gender", Gender_.serializedRW).value = Gender.Girl.some();
      Assert.Equal(session.some(), pref("last-session-data", LastSessionData.serializedRW).value);
      Assert.Equal(Gender.Girl.some(), pref("gender", Gender_.serializedRW).value);

      pref("date_of_birth", SerializedRW.dateTime).value = Option<DateTime>.None;
      Assert.True(pref("date_of_birth", SerializedRW.dateTime).value.isNone);

      // A stored string that cannot be read back must give the default None rather than fail.
      UnityEngine.PlayerPrefs.SetString("gender", "not base64!");
      Assert.True(pref("gender", Gender_.serializedRW).value.isNone);
    }
  }
}
