/*
 * Converts ad-targeting age and gender, plain or optional, into values passed to Android Java
 * calls, with absent options becoming null.
 */
using com.beltelor.CalroRa.Android.Bindings;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class AdTargetingExts {
    public static int toJava(this Age age) => age.value.toIntClamped();
    
    /// <summary>
    /// Age is boxed as java.lang.Integer so that an absent age can be passed as null.
    /// </summary>
    public static AndroidJavaObject toJava(this Option<Age> ageOpt) =>
      ageOpt.fold(null as AndroidJavaObject, age => new CalroRa.Android.Bindings.java.lang.Integer(age.toJava()).java);

    public static string toJava(this Gender gender) => Gender_.str.asString(gender);

    public static string toJava(this Option<Gender> genderOpt) =>
      genderOpt.fold((string)null, (Gender gender) => gender.toJava());
  }
}
