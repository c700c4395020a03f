using System.Collections;
using Welririx.Core.Business;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// Imports a data file through a template: Start loads both, Process builds the business
    /// objects and the error records, End closes the data file.
    /// </summary>
    public interface IImportEngineInitiator
    {
        Result Start(string p_sTemplateFilePath, string p_sDataFilePath);
        Result Process(out IComponentCollection p_objDefaultCollection, out ArrayList p_arErrorRecords);
        Result End();
    }
}
