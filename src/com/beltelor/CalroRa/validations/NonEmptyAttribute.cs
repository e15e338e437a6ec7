using System;

namespace com.beltelor.CalroRa.validations {
  /// <summary>
  /// Marks a collection field that the object validator requires to be non-empty.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class NonEmptyAttribute : Attribute { }
}
