/*
 * Checks the framework types that the import engine rests on, each outside any import. It covers
 * how Result entries combine and print, Converter's fallback values, reflective SetProperty and
 * GetProperty on Order, caching of personalized components, NewComponent by moniker, and keyword
 * loading from the file that ServerApplication.KeywordFilePath names.
 */
using System.IO;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.DataOutput;
using Xunit;

namespace ImportTests
{
    /// <summary>
    /// The rules of the framework types that the import jobs rest on.
    /// </summary>
    public class FrameworkTests
    {
        [Fact]
        public void AResultFailsOnceAnEntryIsAnErrorOrHeavier()
        {
            // An Information entry added to Success still counts as success. Adding NoDataFound
            // keeps IsSuccess true and also sets IsNoDataFound.
            Result objResult = Result.Success + new Result(1, ResultSeverity.Information, "note");
            Assert.True(objResult.IsSuccess);
            Result objNoData = objResult + Result.NoDataFound;
            Assert.True(objNoData.IsSuccess && objNoData.IsNoDataFound);

            // A SevereError entry makes IsSuccess false and clears IsNoDataFound. ResultToString
            // then joins both messages with Environment.NewLine, in the order they were added.
            objResult += new Result(this, 2, ResultSeverity.SevereError, "broken");
            Assert.False(objResult.IsSuccess);
            Assert.False(objResult.IsNoDataFound);
            Assert.Equal("note" + System.Environment.NewLine + "broken", Converter.ResultToString(objResult));
        }

        [Fact]
        public void ConverterGivesDefaultsInsteadOfThrowing()
        {
            // Leading zeros are parsed away. Null, empty and non-numeric text all give 0 instead
            // of an exception, and a null string gives "".
            Assert.Equal(7, Converter.CastToInt("007"));
            Assert.Equal(0, Converter.CastToInt(null));
            Assert.Equal(0, Converter.CastToInt(""));
            Assert.Equal(0, Converter.CastToInt("seven"));
            Assert.Equal("", Converter.CastToString(null));
        }

        [Fact]
        public void SetPropertyReportsAMissingPropertyOrAWrongTypeAsAnError()
        {
            Order objOrder = new Order();
            Assert.True(objOrder.SetProperty("Number", 4).IsSuccess);
            Assert.Equal(4, objOrder.GetProperty("Number"));
            // Neither an unknown property name nor a value of the wrong type throws. Both come
            // back as a failed Result, and the first carries the "not found" message.
            Assert.Contains("Property Colour is not found", Converter.ResultToString(objOrder.SetProperty("Colour", "red")));
            Assert.False(objOrder.SetProperty("Number", "four").IsSuccess);
        }

        [Fact]
        public void APersonalizedComponentIsMadeOnceAndOnlyForAnEnhancedMoniker()
        {
            Order objOrder = new Order();
            IEnhancedComponent objFirst = null;
            IEnhancedComponent objSecond = null;
            // Loading the same moniker twice gives back the same instance, and it is the only
            // agency child. Filtering GetAgencyChildren by the Line moniker finds nothing.
            Assert.True(objOrder.LoadPersonalizedComponent("TestAgency.OrderExtra", ref objFirst).IsSuccess);
            Assert.True(objOrder.LoadPersonalizedComponent("TestAgency.OrderExtra", ref objSecond).IsSuccess);
            Assert.Same(objFirst, objSecond);
            Assert.Equal(new IComponent[] { objFirst }, objOrder.GetAgencyChildren(null));
            Assert.Empty(objOrder.GetAgencyChildren("ImportTests.Line"));

            // The ImportTests.Line moniker is not accepted as a personalized component, so loading
            // it fails.
            Assert.False(objOrder.LoadPersonalizedComponent("ImportTests.Line", ref objFirst).IsSuccess);
        }

        [Fact]
        public void NewComponentGivesNullForAMonikerThatNamesNoComponent()
        {
            // An unknown type, a type that is not a component, and the Component base type itself
            // all give null. The Line moniker gives a Line.
            Assert.Null(ServerApplication.NewComponent("ImportTests.Nothing", null));
            Assert.Null(ServerApplication.NewComponent("System.String", null));
            Assert.Null(ServerApplication.NewComponent("Welririx.Core.Business.Component", null));
            Assert.IsType<Line>(ServerApplication.NewComponent("ImportTests.Line", null));
        }

        [Fact]
        public void LoadingAKeywordFindsNoDataForAnUnknownNameAndFailsWithoutTheFile()
        {
            string sPath = Path.Combine(Path.GetTempPath(), "keywords-" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(sPath, ImportRun.Keywords);
            // KeywordFilePath is static. It stays pointed at the deleted file once this test ends,
            // until the next ImportRun.Start sets it again.
            ServerApplication.KeywordFilePath = sPath;
            KeywordSetup objKeyword = new KeywordSetup();
            objKeyword.Name = "KW_NONE";
            Result objResult = objKeyword.LoadByID();
            // An unknown keyword name is not a failure: it is a success flagged NoDataFound.
            Assert.True(objResult.IsSuccess && objResult.IsNoDataFound);

            // Once the file is gone, loading even a known keyword fails.
            File.Delete(sPath);
            objKeyword.Name = "KW_ORDER_NO";
            Assert.False(objKeyword.LoadByID().IsSuccess);
        }
    }
}
