/*
 * Tests derived keywords, whose value comes from a chain of rule methods on TextRules rather than
 * straight from the data. Each test writes a template and data through ImportRun. It then checks
 * either the Note that the chain leaves on each Order or the message that makes Start fail. The
 * rules behind KW_CODE, KW_MISSING_RULE, KW_LINE_RULE and KW_UNNAMED are in ImportRun.Keywords.
 */
using Welririx.Core;
using Xunit;

namespace ImportTests
{
    /// <summary>
    /// Derived keywords: a column whose value its rule chain makes, and the rules' error paths.
    /// </summary>
    public class DerivedKeywordTests
    {
        /// <summary>
        /// Every record is one line split on commas, so the tests here need no row tags.
        /// </summary>
        private const string Delimited = "_TYPE='Delimited' _COLUMNDELIMITER=','";

        /// <summary>
        /// For KW_CODE, the column's own data ("ab") is expected to reach Join as its KW_NOTE
        /// parameter: Join("ab", "Acme", "-HQ", 3) gives "ab/Acme-HQ/3", and Upper on "previous"
        /// turns that into "AB/ACME-HQ/3". For KW_UNNAMED, Upper runs first and Unnamed then gives
        /// "unnamed", so the last rule's result is what lands in Note. The "ORD." prefix and the
        /// bare name are expected to give the same result.
        /// </summary>
        [Theory]
        [InlineData("ORD.KW_CODE", "AB/ACME-HQ/3", "CD/BETA-HQ/3")]
        [InlineData("KW_CODE", "AB/ACME-HQ/3", "CD/BETA-HQ/3")]
        [InlineData("ORD.KW_UNNAMED", "unnamed", "unnamed")]
        public void ADerivedColumnImportsTheValueItsRuleChainMakes(string p_sColumn, string p_sFirstNote, string p_sSecondNote)
        {
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor,
                "<ROW><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><KW_CUSTOMER/><" + p_sColumn + "/></ROW>");
            ImportRun objRun = ImportRun.Import(sTemplate, "1,Acme,ab\n2,Beta,cd\n");

            Assert.Equal(p_sFirstNote, objRun.Order(0).Note);
            Assert.Equal(p_sSecondNote, objRun.Order(1).Note);
        }

        [Fact]
        public void AMissingRuleMethodFailsARequiredColumnAndLeavesAnOptionalOnePlain()
        {
            // The {0} slot either adds _REQUIRED='Y' to the derived column or leaves it out, so
            // both runs share one template.
            string sTemplate = "<ROW><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><ORD.KW_MISSING_RULE{0}/></ROW>";
            ImportRun objRun = ImportRun.Start(ImportRun.Template(Delimited, ImportRun.OrderActor, string.Format(sTemplate, " _REQUIRED='Y'")), "1,plain\n");
            Assert.Contains("Unable to find method :NoSuchMethod: in BO having moniker :ImportTests.TextRules:", Converter.ResultToString(objRun.StartResult));

            // Without _REQUIRED, Start is expected to succeed despite the missing method, and the
            // column's raw text "plain" is imported into Note unchanged.
            objRun = ImportRun.Import(ImportRun.Template(Delimited, ImportRun.OrderActor, string.Format(sTemplate, "")), "1,plain\n");
            Assert.Equal("plain", objRun.Order(0).Note);
        }

        [Fact]
        public void AParameterKeywordWhoseObjectNoEarlierColumnFillsFailsStart()
        {
            // KW_LINE_RULE takes KW_PRODUCT, a Line property. Only the detail rows under the LINE
            // actor fill it, and those come after the header column that needs it.
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor + ImportRun.LineActors,
                "<HEADER _ROWSTARTTAG='H'><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><ORD.KW_LINE_RULE/></HEADER>"
                + "<ROW _ROWSTARTTAG='D'><DETAIL _ITERATOR='LINE'><KW_PRODUCT/></DETAIL></ROW>");
            ImportRun objRun = ImportRun.Start(sTemplate, "H,1,x\nD,Bolt\n");

            Assert.Contains("No Data actor is defined for one of method parameter of Derived Keyword KW_LINE_RULE.", Converter.ResultToString(objRun.StartResult));
        }
    }
}
