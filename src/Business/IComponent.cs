namespace Welririx.Core.Business
{
    /// <summary>
    /// A business object whose properties are read and set by name.
    /// </summary>
    public interface IComponent
    {
        object GetProperty(string p_sProperty);
        Result SetProperty(string p_sProperty, object p_objValue);
        /// <summary>
        /// The agency's personalized components of this object that have that moniker, or all of
        /// them for null.
        /// </summary>
        IComponent[] GetAgencyChildren(string p_sMoniker);
        object PrimaryKey { get; set; }
        /// <summary>
        /// Gives this object's agency child of that moniker, made on first use.
        /// </summary>
        Result LoadPersonalizedComponent(string p_sMoniker, ref IEnhancedComponent p_objEnhancedComponent);
    }
}
