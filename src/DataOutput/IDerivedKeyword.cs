using System.Collections;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// A derived keyword's definition: the chain of rules that makes its value.
    /// </summary>
    public interface IDerivedKeyword
    {
        int DerivedKeywordKey { get; set; }
        Result LoadByKey();
        Result LoadRulesInExecutionOrder();
        /// <summary>
        /// The IDerivedKeywordRule entries, in the order they run.
        /// </summary>
        ArrayList DerivedKeywordRules { get; }
    }
}
