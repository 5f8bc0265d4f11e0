/*
 * Maps each Software value to the suffix used in release file names; Grasshopper becomes "GH", and
 * any undefined value becomes "x".
 */
namespace PluginUtils.SoftwareUpdating
{
    public static class SoftwareExtensions
    {
        public static string ToCustomString(this Software software)
        {
            return software switch
            {
                Software.Rhino => "Rhino",
                Software.Revit => "Revit",
                Software.Revit2024 => "Revit2024",
                Software.Revit2025 => "Revit2025",
                Software.Grasshopper => "GH",
                _ => "x"
            };
        }
    }
}
