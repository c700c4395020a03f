/*
 * Splits import text into records and fills the template's data rows with each record's lines or
 * characters, handing each filled record to ProcessColumns. ParseRecord loops over the reader:
 * GetRecordData picks line or character reading, HasNewHeader flags a changed header,
 * ParseColumnData runs only when the read succeeded and some row was filled, and
 * ResetForNextRecord clears rows before the next pass. The template's ImportDataRows collection is
 * the state all these steps share, so its DataString and IsProcessed values can carry from one
 * record to the next. In line mode a line that starts a new record is carried over to the
 * following call, and a line equal to the end tag for good data stops the parse.
 */
using System.IO;
using System;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// Reads records against the template given to the constructor; the two flags below are
    /// per-parse and per-record state changed by the private steps.
    /// </summary>
    public class ProcessRecord: ImportBase
    {
        /// <summary>
        /// Template whose ImportDataRows receive each record's text; the same row objects are
        /// passed to ProcessColumns and cleared by ResetForNextRecord.
        /// </summary>
        TemplateInfo m_objTemplateInfo;
        /// <summary>
        /// Set by ReadByLine when a line equals the template's end tag for good data; ParseRecord
        /// clears it at the start and stops after the record in which it is set.
        /// </summary>
        Boolean m_bEndTagForGoodDataFound = false;
        /// <summary>
        /// True once AddImportDataRow has stored text in any row of the current record;
        /// ResetForNextRecord sets it back to false after each record.
        /// </summary>
        Boolean m_sIsProcessed = Welririx.Core.Business.NullDefault.BoolDefault;
        public ProcessRecord(TemplateInfo p_objTemplateInfo)
        {
            this.m_objTemplateInfo = p_objTemplateInfo;
        }

        public Boolean IsRecordProcessed
        {
            get
            {
                return (m_sIsProcessed);
            }
            set
            {
                this.m_sIsProcessed = value;
            }
        }

        /// <summary>
        /// Returns the combined result of reading and header checks over all records, and
        /// exceptions become an error result instead of propagating. The three ref collections are
        /// only passed through to ParseColumnData here.
        /// </summary>
        public Welririx.Core.Result ParseRecord(StringReader p_sReader, ref Welririx.Core.Business.IComponentCollection p_objDefaultCollection,
            ref ArrayList p_alErrorRecords, ref ArrayList p_alRecordIdentifiers)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                // One column parser is built per call and reused for every record.
                ProcessColumns objProcessColumns = new ProcessColumns(this.m_objTemplateInfo);
                m_bEndTagForGoodDataFound = false;
                // Remembers the last footer state across records, because ResetForNextRecord only
                // overwrites it when the template has a Footer row.
                Boolean bIsFooterProcessed = false; 
                // Starts true so the first record's header counts as new; afterwards
                // ResetForNextRecord and HasNewHeader set it.
                Boolean bIsNewHeader = true;
                // Passed by ref to ReadByLine, which leaves it false whenever it carries a line
                // over to the next record.
                Boolean bReadline = true;
                // Holds a line that ReadByLine read but that begins the next record; a non-empty
                // value keeps the loop going even after the reader is exhausted.
                string sCurrentLine = Welririx.Core.Business.NullDefault.StringDefault;
                string sLastHeader = Welririx.Core.Business.NullDefault.StringDefault;

                // Peek returns -1 at the end of the text, and 0 when the next character is NUL, so
                // either one ends the loop once no line is carried over to the next record.
                while (p_sReader.Peek() > 0 || sCurrentLine.Length > 0)
                {
                    Welririx.Core.Result oResult2 = Welririx.Core.Result.Success;
                    ImportDataRowCollection imDataRows = this.m_objTemplateInfo.ImportDataRows;
                    // Fills ImportDataRows from the reader; this must run before HasNewHeader,
                    // which compares the freshly read header text.
                    oResult2 += GetRecordData(imDataRows, p_sReader, ref bReadline, ref sCurrentLine);
                    oResult2 += HasNewHeader(ref sLastHeader, ref bIsNewHeader);
                    // A record that cannot be read fails the parse; one whose columns fail is kept
                    // as an error record by ProcessColumns instead.
                    oResult += oResult2;
                    if (oResult2.IsSuccess)
                    {
                        // Skips column parsing when nothing was stored, such as a blank record or
                        // input that ended before any row matched.
                        if (this.IsRecordProcessed)
                        {
                            oResult2 += objProcessColumns.ParseColumnData(imDataRows,
                                ref p_objDefaultCollection, ref p_alErrorRecords,
                                ref p_alRecordIdentifiers, bIsNewHeader);
                        }
                    }
                    // Clears row text even when reading failed, so stale data is not parsed with
                    // the next record; its result is not added to the returned one.
                    oResult2 += ResetForNextRecord(ref bIsFooterProcessed, ref bIsNewHeader);
                    // Lines before the end tag were parsed above; the end-tag line itself is
                    // consumed and not stored, and any text after it stays unread.
                    if (this.m_bEndTagForGoodDataFound)
                        break;
                }
            }
            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception in ParseRowData(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Scans Header rows from last to first and, at the first whose text differs from
        /// lastHeader, records that text and sets the flag true. It never sets the flag false, so
        /// the value left by ResetForNextRecord stands when every header matches. Example: a header
        /// still holding 'H1' from the previous record leaves the flag false, while a new 'H2' line
        /// sets it true.
        /// </summary>
        private Welririx.Core.Result HasNewHeader(ref string lastHeader, ref Boolean p_bIsNewHeader)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                for (int ndx = m_objTemplateInfo.ImportDataRows.Count - 1; ndx >= 0; ndx--)
                {
                    ImportDataRow oDataRow = m_objTemplateInfo.ImportDataRows[ndx];
                    if (oDataRow.Type == ImportRowType.Header)
                    {
                        if (oDataRow.DataString != lastHeader)
                        {
                            lastHeader = oDataRow.DataString;
                            p_bIsNewHeader = true;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception in ResetForNextRecord(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Ends a record: clears the processed flag, reads the last Footer row's IsProcessed and
        /// uses it to choose what to keep. After a footer every row is cleared and the next header
        /// counts as new; otherwise only Row-type rows are cleared, so header text stays and is
        /// shared by the following records.
        /// </summary>
        private Welririx.Core.Result ResetForNextRecord(ref Boolean p_bIsFooterProcessed, ref Boolean p_bIsNewHeader)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                this.IsRecordProcessed = false;
                // Only the last Footer row is consulted; with no Footer row the ref value keeps
                // whatever the caller passed in.
                for (int ndx = m_objTemplateInfo.ImportDataRows.Count - 1; ndx >= 0; ndx--)
                {
                    ImportDataRow oDataRow = m_objTemplateInfo.ImportDataRows[ndx];
                    if (oDataRow.Type == ImportRowType.Footer)
                    {
                        p_bIsFooterProcessed = oDataRow.IsProcessed;
                        break;
                    }
                }
                if (p_bIsFooterProcessed)
                {
                    p_bIsNewHeader = true;
                }
                else
                {
                    p_bIsNewHeader = false;
                }

                // Example: Header, Row and Footer rows with the footer unread leave the Header's
                // text in place for the next record, where HasNewHeader finds it unchanged.
                foreach (ImportDataRow oDataRow in m_objTemplateInfo.ImportDataRows)
                {
                    if (p_bIsFooterProcessed || oDataRow.Type == ImportRowType.Row)
                    {
                        oDataRow.DataString = "";
                        oDataRow.IsProcessed = false;
                    }
                }
            }
            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception in ResetForNextRecord(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Stores one row's text in the template row at p_iPosition and marks both the row and the
        /// record as processed. For delimited files the start tag is cut off by its length, not by
        /// matching its text, and then one leading column delimiter. Example: tag 'HDR', delimiter
        /// ',', line 'HDR,A,B' stores 'A,B'. Fixed-length rows keep the tag.
        /// </summary>
        private Welririx.Core.Result AddImportDataRow(ImportDataRowCollection p_objImpDataRows, int p_iPosition, string p_sRowString)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                if (m_objTemplateInfo.FileType == ImportBase.DataFileType.Delimited)
                {
                    if (p_objImpDataRows[p_iPosition].StartTag.Length > 0)
                    {
                        p_sRowString = p_sRowString.Remove(0, p_objImpDataRows[p_iPosition].StartTag.Length);
                        if (p_sRowString.StartsWith(m_objTemplateInfo.ColumnDelimiter))
                        {
                            p_sRowString = p_sRowString.Remove(0, m_objTemplateInfo.ColumnDelimiter.Length);
                        }
                    }
                }
                ImportDataRow oDataRow = p_objImpDataRows[p_iPosition];
                oDataRow.DataString = p_sRowString;
                oDataRow.IsProcessed = true;
                // ParseRecord reads this flag to decide whether to call ParseColumnData.
                this.IsRecordProcessed = true;
            }
            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception in AddImportDataRow(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Chooses the reader: a record delimiter that is exactly CR, LF or CR LF means a record is
        /// made of lines, and any other delimiter means records are cut at the delimiter text
        /// character by character.
        /// </summary>
        private Welririx.Core.Result GetRecordData(ImportDataRowCollection p_objImpDataRows, StringReader p_sReader, ref Boolean bReadline, ref string sCurrentLine)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                if (m_objTemplateInfo.RecordDelimiter == "\r" || m_objTemplateInfo.RecordDelimiter == "\n" || m_objTemplateInfo.RecordDelimiter == "\r\n")
                {
                    // ReadLine splits on any of the three line endings, so the exact delimiter
                    // only selects this path.
                    oResult += ReadByLine(p_objImpDataRows, p_sReader, ref bReadline, ref sCurrentLine);
                }
                else
                {
                    oResult += ReadByCharacter(p_objImpDataRows, p_sReader);
                }
            }

            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception while reading data in GetRecordData(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Reads characters up to the next record delimiter and stores the text, without CR or LF,
        /// in template row 0. When row 0 has a start tag, characters are dropped until a full
        /// occurrence of that tag begins. A whitespace-only result is not stored, so
        /// IsRecordProcessed stays false and no columns are parsed. If the reader ends before a
        /// delimiter, whatever was gathered is used.
        /// </summary>
        private Welririx.Core.Result ReadByCharacter(ImportDataRowCollection p_objImpDataRows, StringReader p_sReader)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                StringBuilder sb = new StringBuilder();
                string sWord = "";
                // Only row 0 is used in this mode; an empty row collection throws here and is
                // reported through the catch.
                string sStartTag = m_objTemplateInfo.ImportDataRows[0].StartTag;
                string sTagWord = "";
                // Turns true once the whole start tag has been read; from then on characters go
                // straight to the record text.
                Boolean bFirstTag = false;
                // Unlike the outer loop in ParseRecord, this stops only at end of text (-1), so a
                // NUL character is read as data.
                while (p_sReader.Peek() != -1)
                {
                    int i = p_sReader.Read();
                    char cCharacter = System.Convert.ToChar(i);

                    if (sStartTag.Length > 0)
                    {
                        if (bFirstTag == false)
                        {
                            sTagWord = sTagWord + cCharacter;
                            if (sStartTag.StartsWith(sTagWord))
                            {
                                if (sTagWord == sStartTag)
                                {
                                    bFirstTag = true;
                                }
                            }
                            else
                            {
                                // A mismatch drops the partial tag from the record text. Its longest
                                // tail that still starts the tag is kept, so the tag search goes on
                                // from there.
                                while (!sStartTag.StartsWith(sTagWord))
                                    sTagWord = sTagWord.Substring(1);
                                sb.Length = 0;
                                // When no tail remains, the character is dropped without reaching
                                // the delimiter check below.
                                if (sTagWord.Length == 0)
                                    continue;
                                // The kept tail's last character is the current one, which the
                                // append below adds, so only the earlier characters are put back
                                // here.
                                sb.Append(sTagWord, 0, sTagWord.Length - 1);
                            }
                        }
                    }

                    sWord = sWord + cCharacter;
                    // Tracks a possible partial match of a multi-character delimiter. The record
                    // ends when the whole delimiter has been read, and the delimiter's characters
                    // already appended are taken off the record text. After a mismatch the longest
                    // tail that still starts the delimiter is kept.
                    if (this.m_objTemplateInfo.RecordDelimiter.StartsWith(sWord))
                    {
                        if (sWord == this.m_objTemplateInfo.RecordDelimiter)
                        {
                            // CR and LF were never appended, so they are not counted, and the
                            // final delimiter character is never appended because of the break.
                            // Example: delimiter '|~' on 'ab|~' appends 'a', 'b' and '|', then on
                            // '~' removes one character, leaving 'ab'.
                            sb.Length -= sWord.Substring(0, sWord.Length - 1).Replace("\r", "").Replace("\n", "").Length;
                            break;
                        }
                    }
                    else
                        while (!this.m_objTemplateInfo.RecordDelimiter.StartsWith(sWord))
                            sWord = sWord.Substring(1);

                    // Line breaks are dropped everywhere inside a record, so a record may span
                    // several lines.
                    if (cCharacter != '\r' && cCharacter != '\n')
                    {
                        sb.Append(cCharacter);
                    }
                }

                string nStr = GetStringValue(ref sb);
                // A record that is empty or all whitespace, such as trailing text after the last
                // delimiter, is not stored.
                if (nStr.Trim().Length > 0)
                {
                    oResult += this.AddImportDataRow(p_objImpDataRows, 0, nStr);
                }
            }

            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception while reading data in ReadByCharacter(). " + objException.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Returns the builder's text by having it write its serialization data into a
        /// SerializationInfo and reading the entry named m_StringValue. This needs StringBuilder's
        /// serialization to write an entry by that name; the ref parameter is only read.
        /// </summary>
        public static string GetStringValue(ref StringBuilder sb)
        {
            SerializationInfo info = new SerializationInfo(typeof(StringBuilder), new FormatterConverter());
            ((ISerializable)sb).GetObjectData(info, new StreamingContext());
            return info.GetString("m_StringValue");
        }

        /// <summary>
        /// Fills template rows from lines until every row is matched, input ends or the end tag for
        /// good data appears. Each non-blank line is tried against the rows in order: if a row
        /// already filled in this record has a matching tag, the line begins the next record and is
        /// handed back in p_sCurrentLine for the next call; otherwise the first unfilled row whose
        /// tag matches takes the line. Blank lines are skipped and not counted.
        /// </summary>
        private Welririx.Core.Result ReadByLine(ImportDataRowCollection p_objImpDataRows, StringReader p_sReader, ref Boolean bReadline, ref string p_sCurrentLine)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            try
            {
                // Number of leading template rows treated as filled for this record; rows skipped
                // on the way to a match count too, so from then on they are only checked as signs
                // of a new record.
                int iProcessedCount = 0;
                string sCurrentLine = "";

                while (true)
                {
                    // With Header, Row and Footer rows, this ends the record once the footer line
                    // is stored, or at once after a carried line is set aside.
                    if (iProcessedCount == m_objTemplateInfo.ImportDataRows.Count)
                        break;

                    // A new line is read unless a line was carried in and bReadline is false,
                    // which is how the carry-over branch below leaves them.
                    if (bReadline == true || p_sCurrentLine.Length == 0)
                    {
                        sCurrentLine = p_sReader.ReadLine();
                        // A carried line is dropped if a new line is read while it is still set.
                        if (p_sCurrentLine.Length > 0)
                        {
                            p_sCurrentLine = Welririx.Core.Business.NullDefault.StringDefault;
                        }
                    }
                    else if (p_sCurrentLine.Length > 0)
                    {
                        sCurrentLine = p_sCurrentLine;
                        p_sCurrentLine = Welririx.Core.Business.NullDefault.StringDefault;
                    }

                    // Input ended; the record keeps whatever rows were filled so far.
                    if (sCurrentLine == null)
                        break;


                    if (sCurrentLine.Trim().Length > 0)
                    {
                        if (m_objTemplateInfo.EndTagForGoodData.Length > 0)
                        {
                            // The whole line must equal the end tag, case-sensitively; the line is
                            // not stored in any row.
                            if (sCurrentLine.Equals(m_objTemplateInfo.EndTagForGoodData))
                            {
                                m_bEndTagForGoodDataFound = true;
                                break;
                            }
                        }

                        for (int i = 0; i < m_objTemplateInfo.ImportDataRows.Count; i++)
                        {
                            string sStartTagValue = Welririx.Core.Business.NullDefault.StringDefault;
                            string sStartTag = m_objTemplateInfo.ImportDataRows[i].StartTag;
                            int iStartPosition = m_objTemplateInfo.ImportDataRows[i].StartPosition;
                            int iStartLength = m_objTemplateInfo.ImportDataRows[i].StartLength;

                            //if PROCESSED OR Try and Match EXACT tag
                            if (i < iProcessedCount)
                            {
                                // Fixed-length files read the tag at StartPosition; other files
                                // compare the start of the line with the tag, ignoring case.
                                if (iStartPosition > 0)
                                {
                                    if (m_objTemplateInfo.FileType == ImportBase.DataFileType.FixedLength)
                                    {
                                        // StartPosition is 1-based. With position 3 and length 2,
                                        // "AB12CD" gives "12"; a line shorter than that has no tag.
                                        if (sCurrentLine.Length >= iStartPosition - 1 + iStartLength)
                                            sStartTagValue = sCurrentLine.Substring(iStartPosition - 1, iStartLength);
                                    }
                                }
                                else if (sCurrentLine.ToUpper().StartsWith(sStartTag.ToUpper()))
                                {
                                    sStartTagValue = sStartTag;
                                }

                                // Example: with rows Header 'H' and Row 'D', once 'H1' and 'D1'
                                // are stored, a line 'D2' matches the filled Row, so the record
                                // ends with 'H1' and 'D1' and 'D2' starts the next one. An already
                                // filled row with no tag and StartPosition 0 matches every line,
                                // since every line starts with an empty tag.
                                if (sStartTagValue.ToUpper().Equals(sStartTag.ToUpper()))
                                {
                                    // Makes the outer loop stop at its next count check.
                                    iProcessedCount = m_objTemplateInfo.ImportDataRows.Count;
                                    p_sCurrentLine = sCurrentLine;
                                    bReadline = false;
                                    break;
                                }

                                // A filled row whose tag does not match is passed over; later rows
                                // may still take the line.
                                continue;
                            }

                            //Currently not processed , so will match first tag
                            if (iStartPosition > 0)
                            {
                                if (m_objTemplateInfo.FileType == ImportBase.DataFileType.FixedLength)
                                {
                                    if (sCurrentLine.Length >= iStartPosition - 1 + iStartLength)
                                        sStartTagValue = sCurrentLine.Substring(iStartPosition - 1, iStartLength);
                                }
                            }
                            else if (sCurrentLine.ToUpper().StartsWith(sStartTag.ToUpper()))
                            {
                                sStartTagValue = sStartTag;
                            }

                            //If Row has no tag, but there is a row with matching tag next, let that row process this line
                            if (sStartTag == "")
                            {
                                // A later untagged row with StartPosition 0 also counts as found,
                                // since every line starts with an empty tag, so the line passes to
                                // a later row.
                                Boolean bNextTagFound = false;
                                for (int ndx = i + 1; ndx < m_objTemplateInfo.ImportDataRows.Count; ndx++)
                                {
                                    string sNextStartTagValue = Welririx.Core.Business.NullDefault.StringDefault;
                                    string sNextStartTag = m_objTemplateInfo.ImportDataRows[ndx].StartTag;
                                    int iNextStartPosition = m_objTemplateInfo.ImportDataRows[ndx].StartPosition;
                                    int iNextStartLength = m_objTemplateInfo.ImportDataRows[ndx].StartLength;
                                    if (iNextStartPosition > 0)
                                    {
                                        if (m_objTemplateInfo.FileType == ImportBase.DataFileType.FixedLength)
                                        {
                                            if (sCurrentLine.Length >= iNextStartPosition - 1 + iNextStartLength)
                                                sNextStartTagValue = sCurrentLine.Substring(iNextStartPosition - 1, iNextStartLength);
                                        }
                                    }
                                    else if (sCurrentLine.ToUpper().StartsWith(sNextStartTag.ToUpper()))
                                    {
                                        sNextStartTagValue = sNextStartTag;
                                    }
                                    if (sNextStartTag.ToUpper().Equals(sNextStartTagValue.ToUpper()))
                                    {
                                        bNextTagFound = true;
                                        break;
                                    }
                                }
                                if (bNextTagFound)
                                    continue;

                                // Rows before i that were skipped now count as filled, so in this
                                // record they only serve to detect the next one.
                                iProcessedCount = (i + 1);
                                oResult += AddImportDataRow(p_objImpDataRows, i, sCurrentLine);
                                bReadline = false;

                                // bReadline becomes true only after a Row-type row that is not the
                                // template's last row; any other match leaves it false.
                                if (((i + 1) < p_objImpDataRows.Count))
                                {
                                    if (p_objImpDataRows[i].Type == ImportRowType.Row)
                                    {
                                        bReadline = true;
                                    }
                                }
                                break;
                            }

                            // Tag comparison ignores case in both matching styles; for a
                            // fixed-length row the text at StartPosition must equal the tag.
                            if (sStartTag.ToUpper().Equals(sStartTagValue.ToUpper()))
                            {
                                iProcessedCount = (i + 1);
                                oResult += AddImportDataRow(p_objImpDataRows, i, sCurrentLine);
                                bReadline = false;

                                if (((i + 1) < p_objImpDataRows.Count))
                                {
                                    if (p_objImpDataRows[i].Type == ImportRowType.Row)
                                    {
                                        bReadline = true;
                                    }
                                }
                                break;
                            }
                        } //for
                    } //if (sCurrentLine.Length > 0)
                }// while
            }
            catch (System.Exception objException)
            {
                oResult += new Welririx.Core.Result(this, 400,
                    Welririx.Core.ResultSeverity.Error, "Exception while reading data in ReadByLine(). " + objException.Message);
            }
            return oResult;
        }
    }
}
