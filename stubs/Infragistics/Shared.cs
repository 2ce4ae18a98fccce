// Stand-in for the Infragistics WinForms controls (Infragistics.Shared part): the keyed base that
// columns, tabs, tools and data columns share.
namespace Infragistics.Shared
{
    /// <summary>An object named by a key, with a free Tag.</summary>
    public abstract class KeyedSubObjectBase
    {
        protected KeyedSubObjectBase(string key) { Key = key; }

        public virtual string Key { get; set; }

        public object Tag { get; set; }

        public override string ToString() { return Key; }
    }
}
