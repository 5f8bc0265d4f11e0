/*
 * Builds paths for a PlanFinder folder under the user's temp directory and its CurrentVersion and
 * NewVersion subfolders; these methods only combine paths and create no folders.
 */
using System.IO;

namespace Utils
{
    public static class Directories
    {
        public static string GetTempPlanFinderDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "PlanFinder");
        }

        public static string GetTempPlanFinderCurrentVersionDirectory()
        {
            return Path.Combine(GetTempPlanFinderDirectory(), "CurrentVersion");
        }

        public static string GetTempPlanFinderNewVersionDirectory()
        {
            return Path.Combine(GetTempPlanFinderDirectory(), "NewVersion");
        }
    }
}
