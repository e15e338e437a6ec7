using System;

/// <summary>
/// The CI build that made this build, from the CI's variables of the same names (empty when
/// unset); BUILD_DATE is the build's date.
/// </summary>
public static partial class GeneratedBuildInfo {
  public static readonly string
    CI_BUILD_REF = ci(nameof(CI_BUILD_REF)), CI_BUILD_REF_NAME = ci(nameof(CI_BUILD_REF_NAME)),
    CI_BUILD_ID = ci(nameof(CI_BUILD_ID)), CI_PIPELINE_ID = ci(nameof(CI_PIPELINE_ID)),
    CI_BUILD_NAME = ci(nameof(CI_BUILD_NAME)), BUILD_DATE = ci(nameof(BUILD_DATE));

  static string ci(string name) => Environment.GetEnvironmentVariable(name) ?? "";
}
