/*
 * Lists the host applications whose plugin builds can be checked for updates.
 */
namespace PluginUtils.SoftwareUpdating;
public enum Software
{
    Rhino,
    Revit,
    Revit2024,
    Revit2025,
    Grasshopper
}
