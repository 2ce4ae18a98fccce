// Stand-in for the framework's SelsaRo.U8.Framework.ServiceMarkable assembly (not available here):
// the attribute that marks a class or method as callable by the framework's service host.
using System;

namespace SelsaRo.U8.Framework.ServiceMarkable
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public class ServiceVisibleAttribute : Attribute
    {
        public ServiceVisibleAttribute() : this(true) { }

        public ServiceVisibleAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}
