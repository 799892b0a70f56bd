// Stand-in for SolidWorks (the host CAD system, not rebuilt here): the command server imports
// SolidWorks.Interop.swcommands but uses nothing from it; this empty enumeration lets the namespace exist.
namespace SolidWorks.Interop.swcommands
{
    public enum swCommands_e { }
}
