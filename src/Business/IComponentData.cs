namespace Welririx.Core.Business
{
    /// <summary>
    /// The store a component is saved through.
    /// </summary>
    public interface IComponentData
    {
        Result Add(IComponent p_objComponent);
        Result Update(IComponent p_objComponent);
        Result Delete(IComponent p_objComponent);
    }
}
