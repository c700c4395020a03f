/*
 * Test helper that runs the import engine the way a caller does. Start creates a fresh temp folder
 * and writes the template, the data and the shared keyword file into it. It sets
 * ServerApplication's static keyword path and agency name, builds ImportEngineInitiator by moniker
 * and calls Start. Import goes on to Process and End, asserting success at each step, and keeps
 * the collection and error records in public fields. Template builds the template text from its
 * three pieces. Tests run one at a time because the ServerApplication settings are shared static
 * state.
 */
using System;
using System.Collections;
using System.IO;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ImportEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImportTests
{
    /// <summary>
    /// Writes a template, a data file and the keyword file to a folder of their own and imports
    /// them through ImportEngineInitiator, as a caller does.
    /// </summary>
    public class ImportRun
    {
        /// <summary>
        /// Keywords map a column to a property of a moniker. AGENCY_VARIABLE supplies a constant
        /// ("-HQ"). DERIVED points through _DETAILSKEY to the _DERIVEDKEYWORD with the same _KEY. A
        /// rule parameter that names a keyword takes that column's value. Going by KW_CODE's
        /// expected value, "previous" takes the prior rule's result, and other values are literals
        /// of their _TYPE. KW_TOTAL sets no _DATATYPE, yet a bad value is reported against
        /// 'Decimal'.
        /// </summary>
        public const string Keywords = @"<_KEYWORDS>
  <_KEYWORD _NAME='KW_ORDER_NO' _TYPE='BO_MONIKER_PROPERTY' _DATATYPE='Integer' _MONIKER='ImportTests.Order' _PROPERTY='Number'/>
  <_KEYWORD _NAME='KW_CUSTOMER' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='Customer'/>
  <_KEYWORD _NAME='KW_ORDER_DATE' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='OrderDate'/>
  <_KEYWORD _NAME='KW_TOTAL' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='Total'/>
  <_KEYWORD _NAME='KW_PAID' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='Paid'/>
  <_KEYWORD _NAME='KW_NOTE' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='Note'/>
  <_KEYWORD _NAME='KW_LINES' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Order' _PROPERTY='Lines'/>
  <_KEYWORD _NAME='KW_PRODUCT' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Line' _PROPERTY='Product'/>
  <_KEYWORD _NAME='KW_QUANTITY' _TYPE='BO_MONIKER_PROPERTY' _MONIKER='ImportTests.Line' _PROPERTY='Quantity'/>
  <_KEYWORD _NAME='KW_REGION' _TYPE='AGENCY_MONIKER_PROPERTY' _MONIKER='TestAgency.OrderExtra' _PROPERTY='Region'/>
  <_KEYWORD _NAME='KW_SITE' _TYPE='AGENCY_VARIABLE' _VALUE='-HQ'/>
  <_KEYWORD _NAME='KW_CODE' _TYPE='DERIVED' _DETAILSKEY='1'/>
  <_KEYWORD _NAME='KW_MISSING_RULE' _TYPE='DERIVED' _DETAILSKEY='2'/>
  <_KEYWORD _NAME='KW_LINE_RULE' _TYPE='DERIVED' _DETAILSKEY='3'/>
  <_KEYWORD _NAME='KW_UNNAMED' _TYPE='DERIVED' _DETAILSKEY='4'/>
  <_DERIVEDKEYWORD _KEY='1'>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='Join'>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_NOTE'/>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_CUSTOMER'/>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_SITE'/>
      <_PARAMETER _TYPE='System.Int32' _VALUE='3'/>
    </_RULE>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='Upper'>
      <_PARAMETER _TYPE='System.String' _VALUE='previous'/>
    </_RULE>
  </_DERIVEDKEYWORD>
  <_DERIVEDKEYWORD _KEY='2'>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='NoSuchMethod'>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_NOTE'/>
    </_RULE>
  </_DERIVEDKEYWORD>
  <_DERIVEDKEYWORD _KEY='3'>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='Join'>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_NOTE'/>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_PRODUCT'/>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_SITE'/>
      <_PARAMETER _TYPE='System.Int32' _VALUE='1'/>
    </_RULE>
  </_DERIVEDKEYWORD>
  <_DERIVEDKEYWORD _KEY='4'>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='Upper'>
      <_PARAMETER _TYPE='System.String' _VALUE='KW_NOTE'/>
    </_RULE>
    <_RULE _INVOKEMONIKER='ImportTests.TextRules' _METHOD='Unnamed'/>
  </_DERIVEDKEYWORD>
</_KEYWORDS>";

        /// <summary>
        /// The default actor: each record makes one ImportTests.Order, collected into a
        /// ComponentCollection.
        /// </summary>
        public const string OrderActor = "<_DEFAULT _ID='ORD' _MONIKER='ImportTests.Order' _COLLECTIONMONIKER='Welririx.Core.Business.ComponentCollection'/>";
        /// <summary>
        /// LINES is a collection bound to the order's Lines property through ORD.KW_LINES. LINE
        /// makes one Line per detail row and adds it to LINES, and a DETAIL element reaches it
        /// through _ITERATOR='LINE'.
        /// </summary>
        public const string LineActors = "<_ACTOR _ID='LINES' _MONIKER='Welririx.Core.Business.ComponentCollection' _COLLECTION='Y' _RELATIONSHIP='ORD.KW_LINES'/>"
            + "<_ACTOR _ID='LINE' _MONIKER='ImportTests.Line' _ITERATES='LINES'/>";

        public string Folder;
        public string TemplatePath;
        public string DataPath;
        public IImportEngineInitiator Initiator;
        public Result StartResult;
        public Result ProcessResult;
        public IComponentCollection Collection;
        public ArrayList ErrorRecords;

        /// <summary>
        /// A template of that _FILE element's attributes, those actors and those data nodes.
        /// </summary>
        public static string Template(string p_sFileAttributes, string p_sActors, string p_sDataNodes)
        {
            // All three pieces are inserted verbatim, so each test's attribute and node text must
            // already be valid XML.
            return "<WELRIRIX><_FILE " + p_sFileAttributes + "/><_ACTORS>" + p_sActors + "</_ACTORS>" + p_sDataNodes + "</WELRIRIX>";
        }

        /// <summary>
        /// Writes the files and calls Start; Process follows only when Start succeeds.
        /// </summary>
        public static ImportRun Start(string p_sTemplate, string p_sData)
        {
            ImportRun objRun = new ImportRun();
            // A fresh GUID-named folder for each run keeps the runs' files apart.
            objRun.Folder = Path.Combine(Path.GetTempPath(), "import-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(objRun.Folder);
            objRun.TemplatePath = Path.Combine(objRun.Folder, "template.xml");
            objRun.DataPath = Path.Combine(objRun.Folder, "data.txt");
            File.WriteAllText(objRun.TemplatePath, p_sTemplate);
            File.WriteAllText(objRun.DataPath, p_sData);
            File.WriteAllText(Path.Combine(objRun.Folder, "keywords.xml"), Keywords);
            // KeywordFilePath and AgencyName are static, so each run sets them again before
            // building the initiator. The agency name is what makes TestAgency monikers count as
            // agency objects.
            ServerApplication.KeywordFilePath = Path.Combine(objRun.Folder, "keywords.xml");
            ServerApplication.AgencyName = "TestAgency";
            // The initiator is built by moniker through ServerApplication, as a caller would.
            objRun.Initiator = (IImportEngineInitiator)ServerApplication.NewComponent("Welririx.Core.ImportEngine.ImportEngineInitiator", null);
            // Process is left to the caller. Tests that expect Start to fail read StartResult from
            // here.
            objRun.StartResult = objRun.Initiator.Start(objRun.TemplatePath, objRun.DataPath);
            return objRun;
        }

        /// <summary>
        /// Start, Process and End, failing the test when Start or Process fails.
        /// </summary>
        public static ImportRun Import(string p_sTemplate, string p_sData)
        {
            ImportRun objRun = Start(p_sTemplate, p_sData);
            Assert.True(objRun.StartResult.IsSuccess, Converter.ResultToString(objRun.StartResult));
            // Process fills the collection and the error records straight into this run's fields.
            objRun.ProcessResult = objRun.Initiator.Process(out objRun.Collection, out objRun.ErrorRecords);
            Assert.True(objRun.ProcessResult.IsSuccess, Converter.ResultToString(objRun.ProcessResult));
            Assert.True(objRun.Initiator.End().IsSuccess);
            return objRun;
        }

        /// <summary>
        /// Casts the collection entry at that index, so it assumes the default actor's objects are
        /// Orders.
        /// </summary>
        public Order Order(int p_iIndex)
        {
            return (Order)this.Collection[p_iIndex];
        }
    }
}
