/*
 * Holds a compile-time version string that other code can read as a constant.
 */
namespace SolmeTix.Platform.iOS
{
  public static class ProjectMetadata
  {
    // Nuget versions
    public const string Version = "2.9.10";
  }
}
