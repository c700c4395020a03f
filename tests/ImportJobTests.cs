/*
 * Runs each job of the import engine end to end through ImportRun, against the Order, Line and
 * OrderExtra objects. It covers Start rejecting a missing file or a bad template, header and
 * detail rows, fixed-length files with good-data tags, custom record delimiters with skipped
 * columns, per-record error records, agency actors, and End releasing the data file. Tests that
 * expect a failure call ImportRun.Start and read StartResult. Tests that expect an import call
 * ImportRun.Import, which already asserts that Start, Process and End succeed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Welririx.Core;
using Welririx.Core.ImportEngine;
using Xunit;

namespace ImportTests
{
    /// <summary>
    /// One test a job of the import engine, each through ImportEngineInitiator.
    /// </summary>
    public class ImportJobTests
    {
        /// <summary>
        /// Shared by the tests that read comma-separated lines.
        /// </summary>
        private const string Delimited = "_TYPE='Delimited' _COLUMNDELIMITER=','";
        /// <summary>
        /// A minimal valid row: the order number as default identifier, then the customer.
        /// </summary>
        private const string OrderRow = "<ROW><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><KW_CUSTOMER/></ROW>";

        [Theory]
        [InlineData("no template", Delimited, ImportRun.OrderActor + "|" + OrderRow, "doesn't exist")]
        [InlineData("no data", Delimited, ImportRun.OrderActor + "|" + OrderRow, "The given Data File")]
        [InlineData("", "_TYPE='Delimited'", ImportRun.OrderActor + "|" + OrderRow, "Column Delimiter is not defined.")]
        [InlineData("", Delimited, "<_DEFAULT _ID='ORD' _MONIKER='ImportTests.Order'/>|" + OrderRow, "Collection Moniker is not defined for Default Actor ORD.")]
        [InlineData("", Delimited, ImportRun.OrderActor + "|<ROW><KW_ORDER_NO/><KW_PRODUCT/></ROW>", "No Actor is defined for the Keyword KW_PRODUCT.")]
        [InlineData("", Delimited, ImportRun.OrderActor + "|<ROW><KW_ORDER_NO/><KW_UNKNOWN/></ROW>", "Unable to load keyword :KW_UNKNOWN:")]
        public void StartRejectsAMissingFileOrAnInvalidTemplate(string p_sMissing, string p_sFile, string p_sActorsAndNodes, string p_sReason)
        {
            // The extra "|" makes sure Split gives at least two parts, so arrParts[1] always
            // exists.
            string[] arrParts = (p_sActorsAndNodes + "|").Split('|');
            // Every case first starts with both files in place. The two missing-file cases then
            // call Start again on the same initiator with a path that doesn't exist, and that
            // second result replaces StartResult.
            ImportRun objRun = ImportRun.Start(ImportRun.Template(p_sFile, arrParts[0], arrParts[1]), "1,Acme");
            if (p_sMissing == "no template")
                objRun.StartResult = objRun.Initiator.Start(Path.Combine(objRun.Folder, "none.xml"), objRun.DataPath);
            else if (p_sMissing == "no data")
                objRun.StartResult = objRun.Initiator.Start(objRun.TemplatePath, Path.Combine(objRun.Folder, "none.txt"));

            Assert.False(objRun.StartResult.IsSuccess);
            Assert.Contains(p_sReason, Converter.ResultToString(objRun.StartResult));
        }

        [Fact]
        public void ProcessImportsHeadersWithTheirDetailRows()
        {
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor + ImportRun.LineActors,
                "<HEADER _ROWSTARTTAG='H'><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><KW_CUSTOMER/><KW_ORDER_DATE/><KW_TOTAL/><KW_PAID/></HEADER>"
                + "<ROW _ROWSTARTTAG='D'><DETAIL _ITERATOR='LINE'><KW_PRODUCT/><KW_QUANTITY/></DETAIL></ROW>");
            // The third header repeats order 7, and the test expects it to merge into the first
            // order. That order ends up with lines Bolt, Nut and Washer, leaving two orders in
            // all. Paid reads "Y" and "YES" as true and "N" as false. No errors are expected.
            ImportRun objRun = ImportRun.Import(sTemplate,
                "H,7,Acme,2026-03-04,12.75,Y\nD,Bolt,3\nD,Nut,4\nH,8,Beta,2026-03-05,1,N\nD,Gear,1\nH,7,Acme,2026-03-04,12.75,YES\nD,Washer,9\n");

            Assert.Empty(objRun.ErrorRecords);
            Assert.Equal(2, objRun.Collection.Count);
            Order objFirst = objRun.Order(0);
            Assert.Equal(7, objFirst.Number);
            Assert.Equal("Acme", objFirst.Customer);
            Assert.Equal(new DateTime(2026, 3, 4), objFirst.OrderDate);
            Assert.Equal(12.75m, objFirst.Total);
            Assert.True(objFirst.Paid);
            Assert.False(objRun.Order(1).Paid);
            Assert.Equal("Bolt Nut Washer", Products(objFirst));
            Assert.Equal(9, ((Line)objFirst.Lines[2]).Quantity);
            Assert.Equal("Gear", Products(objRun.Order(1)));
        }

        [Fact]
        public async Task AHeaderWithoutDetailRowsIsFollowedByTheNextHeader()
        {
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor + ImportRun.LineActors,
                "<HEADER _ROWSTARTTAG='H'><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/></HEADER>"
                + "<ROW _ROWSTARTTAG='D'><DETAIL _ITERATOR='LINE'><KW_PRODUCT/></DETAIL></ROW>");
            // Runs on a task with a 20-second limit, so that a hang on back-to-back headers fails
            // the test instead of blocking the run.
            Task<ImportRun> objImport = Task.Run(() => ImportRun.Import(sTemplate, "H,1\nH,2\nD,Gear\nH,3\nH,4\n"));
            Assert.Same(objImport, await Task.WhenAny(objImport, Task.Delay(20000)));
            ImportRun objRun = await objImport;

            // Every header still makes an order, with or without detail rows. "Gear" attaches to
            // the second order, the one whose header came just before it.
            Assert.Equal(4, objRun.Collection.Count);
            Assert.Equal("Gear", Products(objRun.Order(1)));
            Assert.Equal(4, objRun.Order(3).Number);
        }

        [Fact]
        public void ProcessImportsAFixedLengthFileBetweenTheGoodDataTags()
        {
            // Positions are 1-based. For "H   1Acme  ", _STARTPOSITION 2 with _LENGTH 4 reads "
            // 1", giving Number 1, and position 6 with length 6 reads "Acme  ", expected as
            // "Acme". In "DBolt  12", position 7 with length 3 reads " 12", giving Quantity 12.
            string sTemplate = ImportRun.Template("_TYPE='FixedLength' _STARTTAGFORGOODDATA='BEGIN' _ENDTAGFORGOODDATA='END'",
                ImportRun.OrderActor + ImportRun.LineActors,
                "<HEADER _ROWSTARTTAG='H' _ROWSTARTPOSITION='1' _ROWSTARTLENGTH='1'><KW_ORDER_NO _DEFAULTIDENTIFIER='Y' _STARTPOSITION='2' _LENGTH='4'/><KW_CUSTOMER _STARTPOSITION='6' _LENGTH='6'/></HEADER>"
                + "<ROW _ROWSTARTTAG='D' _ROWSTARTPOSITION='1' _ROWSTARTLENGTH='1'><DETAIL _ITERATOR='LINE'><KW_PRODUCT _STARTPOSITION='2' _LENGTH='5'/><KW_QUANTITY _STARTPOSITION='7' _LENGTH='3'/></DETAIL></ROW>");
            // Only lines between the BEGIN and END tags are imported. The "Before" and "After"
            // orders and the Gear line are left out, leaving one order.
            ImportRun objRun = ImportRun.Import(sTemplate,
                "H   9Before\nBEGIN\nH   1Acme  \nDBolt  12\nDNut    5\nEND\nH   2After\nDGear   1\n");

            Assert.Equal(1, objRun.Collection.Count);
            Assert.Equal(1, objRun.Order(0).Number);
            Assert.Equal("Acme", objRun.Order(0).Customer);
            Assert.Equal("Bolt Nut", Products(objRun.Order(0)));
            Assert.Equal(12, ((Line)objRun.Order(0).Lines[0]).Quantity);

            // A line shorter than a row tag's position is no row, and the record goes on.
            sTemplate = ImportRun.Template("_TYPE='FixedLength'", ImportRun.OrderActor + ImportRun.LineActors,
                "<HEADER _ROWSTARTTAG='H' _ROWSTARTPOSITION='1' _ROWSTARTLENGTH='1'><KW_ORDER_NO _DEFAULTIDENTIFIER='Y' _STARTPOSITION='2' _LENGTH='4'/></HEADER>"
                + "<ROW _ROWSTARTTAG='D' _ROWSTARTPOSITION='5' _ROWSTARTLENGTH='1'><DETAIL _ITERATOR='LINE'><KW_PRODUCT _STARTPOSITION='1' _LENGTH='4'/></DETAIL></ROW>");
            // "BoltD" and "Nut D" carry D at position 5 and are detail rows. "ab" is too short to
            // hold position 5, so it is passed over inside the same record.
            objRun = ImportRun.Import(sTemplate, "H   1\nBoltD\nab\nNut D\n");
            Assert.Equal("Bolt Nut", Products(objRun.Order(0)));
        }

        [Fact]
        public void ProcessSplitsRecordsOnTheRecordDelimiterAndPassesOverSkippedColumns()
        {
            // Records split on the two-character "~;" instead of on line ends. _SKIP consumes the
            // x, y and z columns without mapping them.
            string sTemplate = ImportRun.Template("_TYPE='Delimited' _COLUMNDELIMITER='|' _RECORDDELIMITER='~;'", ImportRun.OrderActor,
                "<ROW><KW_ORDER_NO _RECORDIDENTIFIER='Y'/><_SKIP/><KW_CUSTOMER/></ROW>");
            // In the second record, the line break is expected to vanish and the lone "~" before
            // "~;" to stay, giving "Beta~". The last record has no closing delimiter and is still
            // imported.
            ImportRun objRun = ImportRun.Import(sTemplate, "1|x|Acme~;2|y|Be\nta~~;3|z|Gamma");

            Assert.Equal(3, objRun.Collection.Count);
            Assert.Equal("Acme", objRun.Order(0).Customer);
            Assert.Equal("Beta~", objRun.Order(1).Customer);
            Assert.Equal(3, objRun.Order(2).Number);
        }

        [Fact]
        public void AFailingRecordBecomesAnErrorRecordWhileTheGoodOnesImport()
        {
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor,
                "<ROW><KW_ORDER_NO _RECORDIDENTIFIER='Y'/><KW_CUSTOMER _REQUIRED='Y'/><KW_TOTAL/></ROW>");
            // Only orders 1 and 4 import. Order 2 lacks a required customer, order 0 has a zero
            // record identifier, both later "1" records repeat the first one, and "abc" is not a
            // decimal. That makes five error records, kept in file order.
            ImportRun objRun = ImportRun.Import(sTemplate, "1,Acme,10.5\n2,,3\n0,Zed,1\n1,Dup,2\n1,Again,2\n3,Bad,abc\n4,Good,2\n");

            Assert.Equal(2, objRun.Collection.Count);
            Assert.Equal(4, objRun.Order(1).Number);
            Assert.Equal(5, objRun.ErrorRecords.Count);
            string[] arrReasons = { "No value for Required field having keyword KW_CUSTOMER.", "Value is 0 for Record Identifier field having keyword KW_ORDER_NO.",
                "DUPLICATE data in Record Identifier column.", "DUPLICATE data in Record Identifier column.", "Value 'abc' is not compatible with the data type 'Decimal' of keyword KW_TOTAL." };
            string[] arrRecords = { "2,,3", "0,Zed,1", "1,Dup,2", "1,Again,2", "3,Bad,abc" };
            for (int i = 0; i < 5; i++)
            {
                ImportErrorRecord objError = (ImportErrorRecord)objRun.ErrorRecords[i];
                Assert.Contains(arrReasons[i], objError.ErrorDescription);
                // The raw line is trimmed first, because the stored record string may keep its
                // line end.
                Assert.Equal(arrRecords[i], objError.RecordString.Trim());
                Assert.False(objError.IsProcessed);
            }
            // The first duplicate's identifier is stored as "property=value", here "Number=1".
            Assert.Equal("Number=1", ((ImportErrorRecord)objRun.ErrorRecords[2]).RecordIdentifierValue);
        }

        [Fact]
        public void AnAgencyActorFillsThePersonalizedComponentOfItsParent()
        {
            // _BOLINK ties the agency actor to each order by KW_ORDER_NO. KW_REGION then fills
            // that order's OrderExtra, which shows up as its single agency child.
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor + "<_ACTOR _ID='EXT' _MONIKER='TestAgency.OrderExtra' _BOLINK='ORD.KW_ORDER_NO'/>",
                "<ROW><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><KW_REGION/></ROW>");
            ImportRun objRun = ImportRun.Import(sTemplate, "5,North\n6,South\n");

            Assert.Equal(2, objRun.Collection.Count);
            Welririx.Core.Business.IComponent[] arrChildren = objRun.Order(1).GetAgencyChildren(null);
            Assert.Single(arrChildren);
            Assert.Equal("South", ((TestAgency.OrderExtra)arrChildren[0]).Region);
        }

        [Fact]
        public void ABoLinkOnAMonikerOutsideTheAgencyIsAnError()
        {
            // The same _BOLINK on a moniker outside the TestAgency namespace fails Start. The
            // message names the agency that ImportRun.Start sets.
            string sTemplate = ImportRun.Template(Delimited, ImportRun.OrderActor + "<_ACTOR _ID='LN' _MONIKER='ImportTests.Line' _BOLINK='ORD.KW_ORDER_NO'/>",
                "<ROW><KW_ORDER_NO _DEFAULTIDENTIFIER='Y'/><KW_PRODUCT/></ROW>");
            ImportRun objRun = ImportRun.Start(sTemplate, "5,Bolt\n");

            Assert.Contains("Actor LN having a _BOLINK attribute should be a TestAgency Agency object.", Converter.ResultToString(objRun.StartResult));
        }

        [Fact]
        public void EndClosesTheDataFileAndTheInitiatorCannotBeSaved()
        {
            ImportRun objRun = ImportRun.Start(ImportRun.Template(Delimited, ImportRun.OrderActor, OrderRow), "1,Acme\n");
            Assert.True(objRun.StartResult.IsSuccess, Converter.ResultToString(objRun.StartResult));
            // After a successful Start, the data file is still held open, so an exclusive open
            // throws.
            Assert.Throws<IOException>(() => File.Open(objRun.DataPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());

            Assert.True(objRun.Initiator.End().IsSuccess);
            // After End, the same exclusive open succeeds, which shows that End released the file.
            File.Open(objRun.DataPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            ImportEngineInitiator objInitiator = (ImportEngineInitiator)objRun.Initiator;
            // The initiator is a component with no data store, so Add, Update and Delete all fail
            // with that message.
            foreach (Result objResult in new[] { objInitiator.Add(), objInitiator.Update(), objInitiator.Delete() })
            {
                Assert.False(objResult.IsSuccess);
                Assert.Contains("has no data store", Converter.ResultToString(objResult));
            }
        }

        /// <summary>
        /// Lists the order's line products in order, separated by spaces. Trim drops the leading
        /// space the loop adds, and an order with no lines gives "".
        /// </summary>
        private static string Products(Order p_objOrder)
        {
            string sProducts = "";
            foreach (Line objLine in p_objOrder.Lines)
                sProducts += " " + objLine.Product;
            return sProducts.Trim();
        }
    }
}
