/*
 * Holds a packet's command type byte and payload bytes, which only subclasses set.
 */
namespace ZalteTia.DataInfo.Package
{
    public abstract  class PackageBase 
    {
        public byte PackageType { get; protected set; }
        public byte [] PackageData { get; protected set; }
    }
}
