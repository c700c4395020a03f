namespace Welririx.Core.Business
{
    /// <summary>
    /// An agency's personalized extension of a business object.
    /// </summary>
    public interface IEnhancedComponent : IComponent
    {
    }
}
