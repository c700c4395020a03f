using System;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// One rule of a derived keyword: a method of the component named by InvokeMoniker, with its
    /// parameters.
    /// </summary>
    public interface IDerivedKeywordRule
    {
        string InvokeMoniker { get; }
        string Method { get; }
        Result LoadParametersInOrder();
        int ParameterCount { get; }
        /// <summary>
        /// Fills the caller's arrays, sized ParameterCount, with each parameter's type and value.
        /// </summary>
        Result GetTypeAndValueOfParameters(ref Type[] p_arrTypes, ref object[] p_arrValues);
    }
}
