using System;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A person's age in whole years.
  /// </summary>
  public partial struct Age {
    public readonly uint value;

    public Age(uint value) { this.value = value; }

    /// <summary>
    /// Whole years from the birth date to now; Left when the birth date is after now.
    /// </summary>
    public static Either<string, Age> calculate(DateTime dateOfBirth, DateTime now) {
      if (dateOfBirth > now) return Either<string, Age>.Left($"Date of birth {dateOfBirth} is after {now}");
      var years = now.Year - dateOfBirth.Year;
      if (now < dateOfBirth.AddYears(years)) years--;
      return Either<string, Age>.Right(new Age((uint) years));
    }

    public override string ToString() => value.ToString();
  }
}
