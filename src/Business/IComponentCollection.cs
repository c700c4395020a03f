using System.Collections;

namespace Welririx.Core.Business
{
    /// <summary>
    /// A component that holds other components in order.
    /// </summary>
    public interface IComponentCollection : IComponent, IEnumerable
    {
        Result Add(IComponent p_objComponent);
        Result Clear();
        int Count { get; }
        IComponent this[int p_iIndex] { get; }
    }
}
