/*
 * Describes an installed plugin: its host software, its installed integer version compared with
 * the release number, and an assembly directory.
 */
namespace PluginUtils.SoftwareUpdating
{
    public class SoftwareState
    {
        public Software Software { get; set; }
        public int Version { get; set; }
        public string AssemblyDirectory { get; set; }

        public SoftwareState(Software software, int version, string assemblyDirectory)
        {
            Software = software;
            Version = version;
            AssemblyDirectory = assemblyDirectory;
        }
    }
}
