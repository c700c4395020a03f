using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// The generic rule component, made once by ImportBase and shared by every rule that names
    /// it. An application's own rule methods live on its own component, named by the rule's
    /// invoke moniker.
    /// </summary>
    public class KeywordRule : Component, IKeywordRule
    {
    }
}
