/*
 * Turns one import record, a group of raw text rows, into business objects described by an import
 * template and attaches them to the right parent collections. ParseColumnData drives the work. It
 * splits each row into column values, by delimiter or by fixed positions, and checks the record
 * identifier against those of earlier records. It then reads the scope identifiers, builds one
 * parent collection per scope and walks down the scopes looking for existing parent objects,
 * before copying every column value onto its actor's business object and linking the objects to
 * each other. The deepest scope, the record identifier columns and the scope identifier columns
 * are worked out on first use and cached in fields, while the row's actors and the per-scope
 * collections are rebuilt on every call. A failed record becomes an ImportErrorRecord in the
 * caller's error list.
 */
using System;
using System.Collections;
using System.Text;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.DataOutput;
using System.Collections.Generic;

namespace Welririx.Core.ImportEngine
{
    #region ProcessColumns Class

	/// <summary>
	/// Called once per record with the same template; the record identifier list that spans records
	/// is owned by the caller and passed in on each call, while template-derived values are cached
	/// in the fields below.
	/// </summary>
	public class ProcessColumns : ImportBase
	{
        #region Properties

        /// <summary>
        /// Template supplying the columns, actors, file type, delimiter and user info; set once by
        /// the constructor and read by every step.
        /// </summary>
        private TemplateInfo m_objTemplateInfo;
        /// <summary>
        /// Actors of the record being parsed, each given a new business object by
        /// GetDistinctDataActors; rebuilt at the start of every ParseColumnData call.
        /// </summary>
        private ImportActors m_objDataActorsInCurrentRow;
        /// <summary>
        /// Columns flagged IsRecordIdentifier, in template order; null until the first
        /// GetRecordIdentifierValues call fills it, then reused for later records.
        /// </summary>
        private ColumnInfoCollection m_objRecIdentifiers;
        /// <summary>
        /// Parent collection for each scope, index 0 being the top scope; recreated by
        /// AddParentBOCollectionByScope and then overwritten scope by scope by
        /// SetParentBOCollectionReferenceByScope.
        /// </summary>
        private System.Collections.ArrayList m_alParentBOCollectionByScope;
        /// <summary>
        /// One column per scope from 0 to m_iLowestScope, built once; the DataValue of each is
        /// refreshed from every record by GetScopeIdentifiers.
        /// </summary>
        private ColumnInfoCollection m_objScopeIdentifiers;
        /// <summary>
        /// Record identifier properties joined with semicolons, e.g. "Code;Branch"; used as the
        /// left side of an error record's identifier text.
        /// </summary>
        private string m_sRecIdentifiersProperty = string.Empty;
        /// <summary>
        /// Deepest scope index; -1 means not yet counted, which GetLowestScope checks before
        /// counting.
        /// </summary>
        private int m_iLowestScope = -1;
        /// <summary>
        /// Whether the current record begins a new header; only read at scope 0 when the scope
        /// identifier column has no property.
        /// </summary>
        private Boolean m_bIsNewHeader;
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// Only stores the template; every derived value is computed during the first
        /// ParseColumnData call.
        /// </summary>
        public ProcessColumns(TemplateInfo p_objTemplateInfo)
		{
            this.m_objTemplateInfo = p_objTemplateInfo;
		}

        #endregion

        #region Methods
        
        /// <summary>
        /// Parses one record and returns the combined Result of its steps, where each step runs
        /// only while that Result is still a success. p_objDefaultCollection is the top-level
        /// collection the record belongs to and is handed back at the end, p_alRecordIdentifiers
        /// gathers identifiers across records so duplicates are caught, and p_alErrorRecords
        /// receives an entry when the record fails. Exceptions are caught and turned into a
        /// SevereError, so the caller only needs to check the Result.
        /// </summary>
        public Result ParseColumnData(ImportDataRowCollection p_objImpDataRows, ref IComponentCollection p_objDefaultCollection,
            ref ArrayList p_alErrorRecords, ref ArrayList p_alRecordIdentifiers, Boolean p_bIsNewHeader)
        {
            Result objResult = Result.Success;

            // Kept in a field because SetParentBOCollectionReferenceByScope, several calls deep,
            // reads it.
            m_bIsNewHeader = p_bIsNewHeader;
            // One string array per data row, filled by GetColumnDataFromDataRows; the finally
            // block reads it too, so it is created before the try.
            ArrayList alColumnData = new ArrayList();
            // Count before this record, so the finally block can tell whether this record's
            // duplicate check appended an identifier.
            int iRecordIdentifierCount = p_alRecordIdentifiers.Count;
            try
            {
                // Must run first because AddParentBOCollectionByScope, GetScopeIdentifiers and the
                // scope walk all loop up to m_iLowestScope.
                GetLowestScope();

                // Gives every non-collection actor a new business object for this record before
                // any value is written to it.
                objResult += GetDistinctDataActors();

                if (objResult.IsSuccess)
                    objResult += GetColumnDataFromDataRows(p_objImpDataRows, ref alColumnData);

                // On success this appends the record's identifier to the shared list, which the
                // finally block takes back out if a later step fails.
                if (objResult.IsSuccess)
                    objResult += CheckDuplicateRecordIdentifiers(alColumnData, ref p_alRecordIdentifiers);

                // Fills each scope identifier's DataValue, which the scope walk below compares
                // against existing parent objects.
                if (objResult.IsSuccess)
                    objResult += GetScopeIdentifiers(alColumnData, p_objImpDataRows);

                // Creates one empty collection per scope; the entry for scope 0 is replaced by the
                // caller's collection in the next step.
                if (objResult.IsSuccess)
                    objResult += AddParentBOCollectionByScope();

                // Starts the scope walk at the top: the caller's collection becomes scope 0, and
                // each deeper scope either reuses a matching existing parent or gets new objects
                // added.
                if (objResult.IsSuccess)
                    objResult += SetParentBOCollectionReferenceByScope(0, p_objDefaultCollection);

                // Get Property values for each record.
                if (objResult.IsSuccess)
                {
                    // Columns are handled in template order, and the first failing column ends the
                    // loop after the extra pass below.
                    foreach (ColumnInfo objColumnInfo in m_objTemplateInfo.ColumnInfoCollection)
                    {
                        if (!objColumnInfo.Skip)
                        {
                            string sPropertyVal = NullDefault.StringDefault;
                            // Empty or the default when the column number lies beyond the values
                            // found in its row.
                            sPropertyVal = GetColumnValue(alColumnData, objColumnInfo);

                            // Required and identifier columns fail here when empty or, for numeric
                            // identifiers, zero.
                            objResult += ValidateRequiredData(sPropertyVal, objColumnInfo);

                            if (objResult.IsSuccess)
                            {
                                ImportActor objDataActor = objColumnInfo.ImportTemplateActor;

                                // The value is written through the column's own actor, with the
                                // row's actor list passed along.
                                if (objResult.IsSuccess)
                                    objResult += objDataActor.SetPropertyValue(objColumnInfo, sPropertyVal, m_objDataActorsInCurrentRow);
                            }

                            // On the first failing column, and only when the last data row is
                            // marked processed, the columns of that last row are applied again
                            // through actors found by moniker before the loop stops.
                            if (!objResult.IsSuccess)
                            {
                                if (p_objImpDataRows[p_objImpDataRows.Count - 1].IsProcessed)
                                    foreach (ColumnInfo objDetailColInfo in m_objTemplateInfo.ColumnInfoCollection)
                                        if (!objDetailColInfo.Skip)
                                        {
                                            // The row number is the ColumnID text before the dash,
                                            // e.g. 3 for "3-2"; only columns whose row number
                                            // equals the row count, i.e. the last row, are used.
                                            int iRow = Converter.CastToInt(objDetailColInfo.ColumnID.Split('-')[0]);
                                            if (iRow == p_objImpDataRows.Count)
                                            {
                                                string sDetMoniker = objDetailColInfo.Moniker;
                                                string sDetPropertyVal = NullDefault.StringDefault;
                                                sDetPropertyVal = GetColumnValue(alColumnData, objDetailColInfo);

                                                // A failed required check here is merged into the
                                                // record's Result and stops this pass, whereas
                                                // failures from the actor lookup or SetPropertyValue
                                                // stay in objDetValResult only.
                                                Result objDetValResult = this.ValidateRequiredData(sDetPropertyVal, objDetailColInfo);
                                                if (objDetValResult.IsSuccess)
                                                {
                                                    ImportActor objDataActor;
                                                    // The actor is looked up among the row's actors by
                                                    // the column's moniker rather than taken from the
                                                    // column's ImportTemplateActor.
                                                    objDetValResult += m_objDataActorsInCurrentRow.GetActorByMoniker(sDetMoniker, out objDataActor);
                                                    if (objDetValResult.IsSuccess)
                                                        objDetValResult += objDataActor.SetPropertyValue(objDetailColInfo, sDetPropertyVal, m_objDataActorsInCurrentRow);

                                                }
                                                else
                                                {
                                                    objResult += objDetValResult;
                                                    break;
                                                }

                                            }
                                        }
                                // Leaves the column loop, so columns after the failing one are not
                                // processed.
                                break;
                            }
                        }
                    }//end of loop on column collection

                    // Linking runs only after every column has been applied, since it uses the
                    // business objects the values were written to.
                    if (objResult.IsSuccess)
                    {
                        //Import Rows can be combined in this group.
                        //So finally define relation among such diasperse actors for current row.
                        objResult += EstablishRelationAmongDataActorsForCurrentRow(p_objImpDataRows);
                    }

                    if (objResult.IsSuccess)
                    {
                        // Index 0 still holds the caller's collection placed there by
                        // SetParentBOCollectionReferenceByScope, so the caller gets back that same
                        // collection with whatever this record added at scope 0.
                        p_objDefaultCollection = (IComponentCollection)m_alParentBOCollectionByScope[0];
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above lands here, and the finally block still
                // records the failure.
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception while attempting to parse the column data.", ex);
            }
            finally
            {
                // On failure the record identifier that this record's duplicate check added is taken
                // back out, so a rejected record does not make a later record with the same
                // identifier look like a duplicate.
                if (!objResult.IsSuccess)
                {
                    //Add Error to error records list
                    string sRecIdentifierValue = string.Empty;
                    // Rebuilds the identifier from the parsed column data; if alColumnData has
                    // fewer rows than an identifier column needs, the lookup throws and
                    // GetRecordIdentifierValues reports that as an error Result.
                    objResult += GetRecordIdentifierValues(alColumnData, ref sRecIdentifierValue);
                    // A higher count than at entry means this call's duplicate check appended an
                    // identifier at the end of the list.
                    if (p_alRecordIdentifiers.Count > iRecordIdentifierCount)
                    {
                        string sLastRecIdentifier = p_alRecordIdentifiers[p_alRecordIdentifiers.Count - 1].ToString();
                        // Only the entry added for this record is removed, because an earlier
                        // record's identifier, which a duplicate matched, must stay in the list.
                        if (sLastRecIdentifier == sRecIdentifierValue)
                            p_alRecordIdentifiers.RemoveAt(p_alRecordIdentifiers.Count - 1);
                    }

                    // Adds the failed record to the caller's error list with the combined Result
                    // as its description; the Result returned by AddErrorRecords is not merged
                    // into objResult.
                    AddErrorRecords(p_objImpDataRows, alColumnData, sRecIdentifierValue, objResult,
                        ref p_alErrorRecords);
                }
            }
            return objResult;
        }

        /// <summary>
        /// Builds an ImportErrorRecord for a failed record from the raw rows joined by line breaks,
        /// the error text from p_objError, the identifier as "properties=values" and the first
        /// default identifier column's value. The record is added to p_arErrorRecords before the
        /// optional fields are filled, and any exception is returned as a SevereError rather than
        /// thrown.
        /// </summary>
        private Result AddErrorRecords(ImportDataRowCollection p_objImpDataRows, ArrayList p_alColumnData, string p_sRecIdentifiersValue, 
            Result p_objError, ref ArrayList p_arErrorRecords)
        {
            Result objResult = Result.Success;

            try
            {
                ImportErrorRecord objErrorRecord;
                objErrorRecord = new ImportErrorRecord();
                StringBuilder sbRecordStr = new StringBuilder();

                foreach (ImportDataRow objImpDataRow in p_objImpDataRows)
                {
                    // AppendLine adds a line break after every row, the last one included.
                    sbRecordStr.AppendLine(objImpDataRow.DataString);
                }

                objErrorRecord.RecordString = sbRecordStr.ToString();
                objErrorRecord.ErrorDescription = Converter.ResultToString(p_objError);
                objErrorRecord.IsProcessed = false;
                // Listed before the identifiers are read, so a record whose column data is short
                // is still listed.
                p_arErrorRecords.Add(objErrorRecord);

                // Set only when the template has record identifier columns and a value was
                // produced, e.g. "Code;Branch=A12;7".
                if (this.m_sRecIdentifiersProperty.Length > 0 && p_sRecIdentifiersValue.Length > 0)
                    objErrorRecord.RecordIdentifierValue = this.m_sRecIdentifiersProperty + "=" + p_sRecIdentifiersValue;

                // Only the first column flagged IsDefaultIdentifier is used; if none is flagged,
                // DefaultBOValue is left unset.
                foreach (ColumnInfo objColInfo in m_objTemplateInfo.ColumnInfoCollection)
                {
                    if (objColInfo.IsDefaultIdentifier)
                    {
                        objErrorRecord.DefaultBOValue = GetColumnValue(p_alColumnData, objColInfo);
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in UpdateErrorRecords(). " + exp.Message);
            }

            return objResult;
        }

        /// <summary>
        /// For each scope from 0 to m_iLowestScope, creates an empty collection through
        /// ServerApplication.NewComponent. The collection comes from the first template actor at
        /// that scope that is either a default actor, using its DefaultActorCollectionMoniker, or a
        /// collection actor, using its own moniker. A scope with neither adds no entry, so every
        /// later scope's collection moves down one index.
        /// </summary>
        private Result AddParentBOCollectionByScope()
        {
            Result objResult = Result.Success;

            try
            {
                // Recreated on every record, so no collection from an earlier record stays here;
                // the caller's collection is put back at scope 0 right after.
                m_alParentBOCollectionByScope = new System.Collections.ArrayList();
                for (int iLoopA = 0; iLoopA <= m_iLowestScope; iLoopA++)
                {
                    foreach (ImportActor objImpDataActor in m_objTemplateInfo.TemplateActors)
                    {
                        if (objImpDataActor.IsDefaultActor && objImpDataActor.Scope == iLoopA)
                        {
                            IComponentCollection componentCollection = ServerApplication.NewComponent(objImpDataActor.DefaultActorCollectionMoniker, m_objTemplateInfo.UserInfo) as IComponentCollection;
                            m_alParentBOCollectionByScope.Add(componentCollection);
                            // Stops at the first match, so each scope adds at most one collection.
                            break;
                        }
                        if (objImpDataActor.ActorType == ImportActorType.COLLECTION && objImpDataActor.Scope == iLoopA)
                        {
                            IComponentCollection componentCollection = ServerApplication.NewComponent(objImpDataActor.Moniker, m_objTemplateInfo.UserInfo) as IComponentCollection;
                            m_alParentBOCollectionByScope.Add(componentCollection);
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in AddParentBOCollectionByScope(). " + exp.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Fails the record when its identifier text is already in the caller's list and otherwise
        /// appends it, while nothing is checked or added when the template has no record identifier
        /// columns. ArrayList.Contains compares the joined strings exactly and case-sensitively, so
        /// "A12;7" and "a12;7" count as different records.
        /// </summary>
        private Result CheckDuplicateRecordIdentifiers(ArrayList p_alColumnData, ref ArrayList p_alRecordIdentifiers)
        {
            Result objResult = Result.Success;

            try
            {
                string sRecIdentifierValue = string.Empty;
                objResult += GetRecordIdentifierValues(p_alColumnData, ref sRecIdentifierValue);

                // GetRecordIdentifierValues has filled m_objRecIdentifiers by now, which is why
                // its Count is read only after that call succeeds.
                if (objResult.IsSuccess && m_objRecIdentifiers.Count > 0)
                {
                    if (p_alRecordIdentifiers.Contains(sRecIdentifierValue))
                        objResult += new Result(this, 300, ResultSeverity.SevereError, "DUPLICATE data in Record Identifier column.");
                    else
                        p_alRecordIdentifiers.Add(sRecIdentifierValue);
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in CheckDuplicateRecordIdentifiers(). " + exp.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Joins the values of all record identifier columns with semicolons into
        /// p_sRecIdentifierValues, e.g. columns Code and Branch holding "A12" and "7" give "A12;7".
        /// The first call also caches those columns and their property names; when the template has
        /// none, the output is left as the caller passed it.
        /// </summary>
        private Result GetRecordIdentifierValues(ArrayList p_alColumnData, ref string p_sRecIdentifierValues)
        {
            Result objResult = Result.Success;

            try
            {
                if (this.m_objRecIdentifiers == null)
                {
                    m_objRecIdentifiers = new ColumnInfoCollection();

                    foreach (ColumnInfo objColInfo in m_objTemplateInfo.ColumnInfoCollection)
                    {
                        if (objColInfo.IsRecordIdentifier)
                        {
                            m_objRecIdentifiers.Add(objColInfo);
                            m_sRecIdentifiersProperty = m_sRecIdentifiersProperty + objColInfo.Property + ";";
                        }
                    }

                    // Drops the trailing semicolon, turning "Code;Branch;" into "Code;Branch".
                    if (m_sRecIdentifiersProperty.Length > 0)
                        m_sRecIdentifiersProperty = m_sRecIdentifiersProperty.Remove(m_sRecIdentifiersProperty.Length - 1);
                }

                if (m_objRecIdentifiers.Count > 0)
                {
                    p_sRecIdentifierValues = "";

                    foreach (ColumnInfo objColInfo in m_objRecIdentifiers)
                    {
                        p_sRecIdentifierValues = p_sRecIdentifierValues +  GetColumnValue(p_alColumnData, objColInfo) + ";";
                    }

                    // Removes the final separator; the loop ran at least once because Count is
                    // above zero, so at least one semicolon is there to remove.
                    p_sRecIdentifierValues = p_sRecIdentifierValues.Remove(p_sRecIdentifierValues.Length - 1);
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in GetRecordIdentifierValues(). " + exp.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Fills m_objDataActorsInCurrentRow with every template actor that is not a collection
        /// actor, giving each a new business object created from its moniker and the template's
        /// user info. Collection actors get no object here, since their collections come from
        /// AddParentBOCollectionByScope.
        /// </summary>
        private Result GetDistinctDataActors()
        {
            Result objResult = Result.Success;
            try
            {
                m_objDataActorsInCurrentRow = new ImportActors();
                //Create all necessary business objects at first
                foreach (ImportActor objImpDataActor in m_objTemplateInfo.TemplateActors)
                {
                    if (objImpDataActor.ActorType != ImportActorType.COLLECTION)
                    {
                        ImportActor objDistinctDataActor = new ImportActor();
                        // The list holds the template's own actor objects rather than copies, so
                        // assigning BusinessObject replaces the object the template actor held for
                        // the previous record.
                        objDistinctDataActor = objImpDataActor; //This is what I need at current iteration.
                        IComponent objBO = ServerApplication.NewComponent(objImpDataActor.Moniker, m_objTemplateInfo.UserInfo);
                        objDistinctDataActor.BusinessObject = objBO;
                        m_objDataActorsInCurrentRow.Add(objDistinctDataActor);
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in CreateDistinctActorComponents(). " + exp.Message);
            }
            return objResult;
        }
        
        /// <summary>
        /// Links this record's business objects once all values are set. Iterator and default
        /// actors at the deepest scope are added to that scope's collection when the first data row
        /// is marked processed, and an iterator whose iterated actor is related by collection also
        /// sets that collection on the iterated actor's parent. Object actors are set into their
        /// parent's relation property, the parent being found by ID or, when the ID is empty, by
        /// moniker. Other actors get no link here.
        /// </summary>
        private Result EstablishRelationAmongDataActorsForCurrentRow(ImportDataRowCollection p_objImpDataRows)
        {
            Result objResult = Result.Success;
            try
            {
                //Build relation among bo
                foreach (ImportActor objDataActor in m_objDataActorsInCurrentRow)
                {
                    string sParentActorID = objDataActor.ParentActorID;
                    string sParentActorMoniker = objDataActor.ParentActorMoniker;

                    if (objDataActor.ActorType == ImportActorType.ITERATOR || objDataActor.IsDefaultActor)
                    {
                        // Shallower iterator and default actors were handled during the scope
                        // walk, either matched to existing objects or added by
                        // ProcessNotFoundCollectionActor.
                        if (objDataActor.Scope == m_iLowestScope && p_objImpDataRows[0].IsProcessed)
                        {
                            IComponentCollection objParentBOCollection = (IComponentCollection)m_alParentBOCollectionByScope[m_iLowestScope];
                            objResult += objParentBOCollection.Add(objDataActor.BusinessObject);

                            if (objDataActor.ActorType == ImportActorType.ITERATOR)
                            {
                                string sIteratesActorID = objDataActor.IteratesActorID;
                                ImportActor objIteratesActor;
                                objResult += m_objTemplateInfo.TemplateActors.GetActorByID(sIteratesActorID, out objIteratesActor);
                                if (objIteratesActor.IsRelatedByCollection)
                                {
                                    ImportActor objParentOfCollection = null;
                                    objResult += m_objDataActorsInCurrentRow.GetActorByID(objIteratesActor.ParentActorID, out objParentOfCollection);
                                    objResult += objParentOfCollection.SetPropertyValue(objIteratesActor, objParentBOCollection);
                                }
                            }
                        }
                    }
                    else
                    {                        
                        // Only OBJECT actors are linked to a parent in this branch.
                        if (objDataActor.ActorType != ImportActorType.AGENCYOBJECT && objDataActor.ActorType == ImportActorType.OBJECT)
                        {                            
                            ImportActor objParentOfBO;
                            if (sParentActorID != string.Empty)
                            {
                                //check by ID
                                objResult += m_objDataActorsInCurrentRow.GetActorByID(sParentActorID, out objParentOfBO);
                            }
                            else
                            {
                                //check by Moniker
                                objResult += m_objDataActorsInCurrentRow.GetActorByMoniker(sParentActorMoniker, out objParentOfBO);
                            }
                            // Writes this object into the parent's PropertyForRelation, so the
                            // child is reached through its parent's business object.
                            objResult += objParentOfBO.SetPropertyValue(objDataActor.PropertyForRelation, objDataActor.BusinessObject);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in EstablishRelationAmongDataActorsForCurrentRow(). " + exp.Message);
            }
            return objResult;
        }

        /// <summary>
        /// Reads an existing child collection from a parent business object. The iterator actor
        /// names the actor it iterates, and that template actor's PropertyForRelation names the
        /// property read from p_objParentActorOfCollectionActor. p_objIteratorCollection is
        /// overwritten only when every lookup succeeded, so after a failure it keeps the value the
        /// caller put in, and a property holding null makes it null.
        /// </summary>
        private Result GetBOCollectionOfIteratorActorFromProperty(ImportActor p_objParentActorOfCollectionActor,
            string p_sIteratorActorID, ref IComponentCollection p_objIteratorCollection)
        {
            Result objResult = Result.Success;
            ImportActor objIteratorActor = null;
            //: get iterating collection actor from current list
            objResult += m_objDataActorsInCurrentRow.GetActorByID(p_sIteratorActorID, out objIteratorActor);

            string sIteratesActorID = objIteratorActor.IteratesActorID;
            ImportActor objIteratesActor = null;
            //: get the collection property name from template
            objResult += m_objTemplateInfo.TemplateActors.GetActorByID(sIteratesActorID, out objIteratesActor);
            string sCollectionPropName = objIteratesActor.PropertyForRelation;
            //: get the collection from parent BO property.
            object objIteratorCollection = null;
            objResult += p_objParentActorOfCollectionActor.GetPropertyValue(sCollectionPropName, ref objIteratorCollection);
            if (objResult.IsSuccess)
                p_objIteratorCollection = (IComponentCollection)objIteratorCollection;
            return objResult;
        }

        #endregion

        #region Column Identification Methods

        /// <summary>
        /// Method to Get An ArrayList of each Data Row of the data properties of the row
        /// </summary>
        private Result GetColumnDataFromDataRows(ImportDataRowCollection p_objImpDataRows, ref ArrayList p_alColumnData)
        {
            Result objResult = Result.Success;

            try
            {
                // Row positions in ColumnIDs are 1-based, so row drCount uses the columns prefixed
                // with drCount+1; arrays are appended in row order, making index i the values of
                // row i+1.
                for (int drCount = 0; drCount < p_objImpDataRows.Count; drCount++)
                {
                    ColumnInfoCollection objColInfoCollection = GetColumnsForDataRow(drCount + 1);

	                // One slot per template column of this row, all starting as empty strings, so
	                // short or empty rows still yield a full-length array.
	                string[] arrColumnValues = new string[objColInfoCollection.Count];
	                for(int i=0;i < arrColumnValues.Length; i++)
	                {
		                arrColumnValues[i] = "";	
	                }
                    string sData = p_objImpDataRows[drCount].DataString;

                    // An empty row, or a file type other than delimited or fixed length, leaves
                    // every slot empty.
                    if (sData.Length > 0)
                    {
                        if (m_objTemplateInfo.FileType == DataFileType.Delimited)
                        {
                            // Convert.ToChar needs ColumnDelimiter to be exactly one character and
                            // throws otherwise, which the catch below turns into a SevereError.
                            // Slot i takes field i trimmed, so with three columns "A, B" gives
                            // ["A", "B", ""], and fields beyond the column count are ignored.
                            string[] strColSubData = sData.Split(Convert.ToChar(m_objTemplateInfo.ColumnDelimiter));
                            // Loop through each column to get the current data and convert that to string
                            for (int i = 0; i < arrColumnValues.Length; i++)
                            {
                                if (i < strColSubData.Length)
                                {
                                    arrColumnValues[i] = strColSubData[i].Trim();
                                }
                            }
                        }
                        else
                        {
                            // Slot i takes the substring of the i-th column in collection order,
                            // while GetColumnValue reads a slot by the column number in the
                            // ColumnID, so those two orders must agree; skipped columns stay
                            // empty.
                            if (m_objTemplateInfo.FileType == DataFileType.FixedLength)
                            {
                                // Loop through each column to get the current data and convert that to string
                                for (int i = 0; i < objColInfoCollection.Count; i++)
                                {
                                    ColumnInfo objColumnInfo = objColInfoCollection[i];
                                    if (!objColumnInfo.Skip)
                                    {
                                        arrColumnValues[i] = this.SubstringData(objColumnInfo, sData);
                                    }
                                }
                            }
                        }
                    }

                    p_alColumnData.Add(arrColumnValues);
                }
            }
            catch (Exception excg)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in GetColumnDataFromRow(). " + excg.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Get array of ColumnInfo for the perticular row
        /// </summary>
        private ColumnInfoCollection GetColumnsForDataRow(int p_iRowPosition)
        {
            try
            {
                // The prefix includes the dash, so row 1 ("1-") does not pick up row 11's columns
                // ("11-"). The loop stops at the first non-matching column after a match, so a
                // row's columns must be listed together in the template.
                bool bDataStarted = false;
                ColumnInfoCollection objColumnInfoCollection = new ColumnInfoCollection();
                string prefixColumnRowStr = Converter.CastToString(p_iRowPosition) + "-";
                foreach (ColumnInfo objColumnInfo in m_objTemplateInfo.ColumnInfoCollection)
                {
                    if (objColumnInfo.ColumnID.StartsWith(prefixColumnRowStr))
                    {
                        bDataStarted = true;
                        objColumnInfoCollection.Add(objColumnInfo);
                    }
                    else
                    {
                        if (bDataStarted)
                            break;
                    }
                }

                return objColumnInfoCollection;
            }
            catch (Exception)
            {
                // Rethrown unchanged, so the caller's catch reports the failure.
                throw;
            }
        }
        
        /// <summary>
        /// Reads one column's value from the parsed rows. The ColumnID part before the dash picks
        /// the row and the number before the first dot of GetColumnIDWitoutRowPrefix picks the
        /// slot, both 1-based, so row 2 and column 3 read index 2 of the array at index 1.
        /// Composite columns then take a substring by their start and length, and the result is
        /// trimmed. A column number beyond the row's slots returns NullDefault.StringDefault, while
        /// other failures are rethrown.
        /// </summary>
        private string GetColumnValue(ArrayList p_alColumnData, ColumnInfo objColumnInfo)
        {
            string sPropertyVal = NullDefault.StringDefault;
            try
            {
                string sColumnDataFromConfig = objColumnInfo.ColumnID;
                int iPosition = Converter.CastToInt(sColumnDataFromConfig.Split('-')[0]) - 1;
                string[] arrColumnValues = (string[])p_alColumnData[iPosition];
                if (arrColumnValues != null)
                {
                    string sColumnDataWithoutRowPrefix = objColumnInfo.GetColumnIDWitoutRowPrefix();
                    
                    int iColumn = Converter.CastToInt(sColumnDataWithoutRowPrefix.Split('.')[0]);                   
                    if (arrColumnValues.Length >= iColumn)
                    {
                        sPropertyVal = arrColumnValues[iColumn - 1];
                        if (objColumnInfo.IsComposite)
                        {
                            // For example, a field "ABC123" with StartPosition 4 and Length 3
                            // gives "123".
                            sPropertyVal = this.SubstringData(objColumnInfo, sPropertyVal);
                        }
                        sPropertyVal = sPropertyVal.Trim();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sPropertyVal;
        }

        /// <summary>
        /// Counts the template actors that are default actors or collection actors, starting from
        /// -1, so the result is the deepest scope index: one default actor and two collection
        /// actors give 2, i.e. scopes 0, 1 and 2. Once a count above -1 is stored, later calls skip
        /// the loop.
        /// </summary>
        private void GetLowestScope()
        {
            try
            {
                if (m_iLowestScope == -1)
                {
                    foreach (ImportActor objImpDataActor in m_objTemplateInfo.TemplateActors)
                    {
                        if (objImpDataActor.IsDefaultActor || objImpDataActor.ActorType == ImportActorType.COLLECTION)
                        {
                            this.m_iLowestScope++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On first use, picks for each scope the first template column at that scope flagged as
        /// default or scope identifier, adding a new blank ColumnInfo when a scope has none so that
        /// the list index always equals the scope. For every record it then reads each of those
        /// columns that has a keyword, validates it, and stores the value in the column's DataValue
        /// for SetParentBOCollectionReferenceByScope to compare.
        /// </summary>
        private Result GetScopeIdentifiers(ArrayList p_alColumnData, ImportDataRowCollection p_objImpDataRows)
        {
            Result objResult = Result.Success;
            try
            {
                if (this.m_objScopeIdentifiers == null)
                {
                    m_objScopeIdentifiers = new ColumnInfoCollection();
                    
                    for (int iLoopA = 0; iLoopA <= m_iLowestScope; iLoopA++)
                    {
                        ColumnInfo objColumnInfo = new ColumnInfo();
                        foreach (ColumnInfo objColInfo in m_objTemplateInfo.ColumnInfoCollection)
                        {
                            if (objColInfo.Scope == iLoopA)
                            {
                                if (objColInfo.IsDefaultIdentifier || objColInfo.IsScopeIdentifier)
                                {
                                    objColumnInfo = objColInfo;
                                    break;
                                }
                            }
                        }

                        m_objScopeIdentifiers.Add(objColumnInfo);
                    }
                }

                foreach (ColumnInfo objColumnInfo in m_objScopeIdentifiers)
                {
                    string sPropertyVal = string.Empty;
                    if (objColumnInfo.Keyword.Length > 0)
                    {                        
                        sPropertyVal = GetColumnValue(p_alColumnData, objColumnInfo);
                        // Lookup values go through an integer cast and back to text, so the stored
                        // DataValue is in that form.
                        if (sPropertyVal.Length > 0 && 
                            objColumnInfo.DataType == KeywordDataType.Lookup)
                            sPropertyVal = Converter.CastToString(Converter.CastToInt( sPropertyVal));

                        objResult += this.ValidateRequiredData(sPropertyVal, objColumnInfo);
                    }

                    // DataValue is written only while the Result is still a success; after a
                    // failure the remaining columns keep their value from the previous record.
                    if (objResult.IsSuccess)
                    {
                        objColumnInfo.DataValue = sPropertyVal;
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 300, ResultSeverity.SevereError, "Exception in GetScopeIdentifiers(). " + exp.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Used when no existing parent matches. For every scope from p_iCurrentScope up to, but
        /// not including, m_iLowestScope, it adds the first iterator or default actor's new
        /// business object at that scope to that scope's collection. For an iterator whose iterated
        /// actor is related by collection, it also sets the collection on that actor's parent
        /// through PropertyForRelation. With m_iLowestScope 2 and a call for scope 1, only scope 1
        /// is handled, and the deepest scope is left to
        /// EstablishRelationAmongDataActorsForCurrentRow.
        /// </summary>
        private Result ProcessNotFoundCollectionActor(int p_iCurrentScope)
        {
            Result objResult = Result.Success;
            for (int iLoopA = p_iCurrentScope; iLoopA < this.m_iLowestScope; iLoopA++)
            {
                IComponentCollection objParentBOCollection = (IComponentCollection)m_alParentBOCollectionByScope[iLoopA];
                foreach (ImportActor objDataActor in m_objDataActorsInCurrentRow)
                {
                    if (objDataActor.Scope == iLoopA)
                    {
                        if (objDataActor.ActorType == ImportActorType.ITERATOR || objDataActor.IsDefaultActor)
                        {
                            if (objDataActor.Scope < m_iLowestScope)
                            {
                                objResult += objParentBOCollection.Add(objDataActor.BusinessObject);
                                if (objDataActor.ActorType == ImportActorType.ITERATOR)
                                {
                                    string sIteratesActorID = objDataActor.IteratesActorID;
                                    ImportActor objIteratesActor;
                                    objResult += m_objTemplateInfo.TemplateActors.GetActorByID(sIteratesActorID, out objIteratesActor);
                                    if (objIteratesActor.IsRelatedByCollection)
                                    {
                                        ImportActor objParentOfCollection = null;
                                        objResult += m_objDataActorsInCurrentRow.GetActorByID(objIteratesActor.ParentActorID, out objParentOfCollection);
                                        objResult += objParentOfCollection.SetPropertyValue(objIteratesActor.PropertyForRelation, objParentBOCollection);
                                    }
                                }
                                // One object per scope is enough, so the search stops at the first
                                // match.
                                break;
                            }
                        }
                    }
                }
            }
            return objResult;
        }

        /// <summary>
        /// Method to set the Parent BO Collection for the current business object
        /// </summary>
        private Result SetParentBOCollectionReferenceByScope(int p_iCurrentScope, IComponentCollection p_objParentBOCollectionByScope)
        {
            Result objResult = Result.Success;
            // The collection in effect for each scope is kept here for
            // ProcessNotFoundCollectionActor and EstablishRelationAmongDataActorsForCurrentRow to
            // add to.
            this.m_alParentBOCollectionByScope[p_iCurrentScope] = p_objParentBOCollectionByScope;
            // At the deepest scope only the collection is stored, and the new object is added to
            // it later.
            if (p_iCurrentScope < this.m_iLowestScope)
            {
                ColumnInfo objColumnInfo = (ColumnInfo)this.m_objScopeIdentifiers[p_iCurrentScope];
                bool bFound = false;
                IComponent objParentBO = null;
                string sComparer;
                // Without a property to match on, only scope 0 of a record that continues the
                // current header reuses an object, namely the last item in the collection.
                if (objColumnInfo.Property.Length == 0)
                {
                    if (p_iCurrentScope == 0 && m_bIsNewHeader==false)
                    {
                        bFound = true;
                        objParentBO = (IComponent)p_objParentBOCollectionByScope[p_objParentBOCollectionByScope.Count - 1];
                    }
                }
                else
                {
                    // Otherwise the collection is searched for the first item whose property,
                    // converted to text, equals the DataValue read by GetScopeIdentifiers;
                    // DataValue "A1" matches an item whose Code is "A1" but not one whose Code is
                    // "a1".
                    foreach (IComponent objIteratorBO in (System.Collections.IEnumerable)p_objParentBOCollectionByScope)
                    {
                        sComparer = objIteratorBO.GetProperty(objColumnInfo.Property).ToString();
                        if (objColumnInfo.DataValue == sComparer)
                        {
                            bFound = true;
                            objParentBO = objIteratorBO;
                            break;
                        }
                    }
                }

                // A match replaces the new business object of this scope's default or iterator
                // actor with the existing one. For example, with m_iLowestScope 1, a match at
                // scope 0 leads to the scope 1 collection being read from that parent and stored
                // by the recursive call.
                if (bFound)
                {
                    ImportActor objDataActor = null;
                    foreach (ImportActor objActor in m_objDataActorsInCurrentRow)
                    {
                        if (objActor.Scope == p_iCurrentScope)
                        {
                            if (objActor.IsDefaultActor || objActor.ActorType == ImportActorType.ITERATOR)
                            {
                                objActor.BusinessObject = objParentBO;
                                objDataActor = objActor;
                                break;
                            }
                        }
                    }
                    // Moves one scope down and finds that scope's iterator actor, whose iterated
                    // property on the matched parent holds the existing child collection.
                    p_iCurrentScope++;
                    if (p_iCurrentScope <= this.m_iLowestScope)
                    {
                        string sIteratorActorID = NullDefault.StringDefault;
                        //iteratoractor and default actor should always be at same scope
                        foreach (ImportActor objActor in m_objDataActorsInCurrentRow)
                        {
                            if (objActor.Scope == p_iCurrentScope)
                            {
                                if (objActor.ActorType == ImportActorType.ITERATOR)
                                {
                                    sIteratorActorID = objActor.ActorID;
                                    break;
                                }
                            }
                        }
                        // Starts as the scope's new collection, so it is still set if the property
                        // read fails.
                        IComponentCollection objIteratorCollection = (IComponentCollection)m_alParentBOCollectionByScope[p_iCurrentScope];
                        objResult += this.GetBOCollectionOfIteratorActorFromProperty(objDataActor, sIteratorActorID, ref objIteratorCollection);

                        // A null collection means the parent has no child collection yet, so new
                        // objects are added from this scope down; otherwise the walk continues
                        // with the existing collection.
                        if (objIteratorCollection == null  )
                        {
                            objResult += ProcessNotFoundCollectionActor(p_iCurrentScope);
                        }
                        else if (p_iCurrentScope <= this.m_iLowestScope)
                        {
                            objResult += SetParentBOCollectionReferenceByScope(p_iCurrentScope, objIteratorCollection);
                        }
                    }
                }
                else
                {
                    // No existing parent matched, so this scope and the deeper ones, down to but
                    // not including the deepest, get new objects.
                    objResult += this.ProcessNotFoundCollectionActor(p_iCurrentScope);
                }
            }
            return objResult;
        }

        #endregion

        #region Subroutines

        /// <summary>
        /// Cuts a column out of a line using a 1-based StartPosition and a Length. With "ABCDEFG",
        /// start 3 and length 2 give "CD", start 6 and length 5 give the rest "FG", and start 10
        /// gives "". A Length of zero or less also takes the rest, and a StartPosition below 1
        /// throws with the column's keyword in the message.
        /// </summary>
        private string SubstringData(ColumnInfo p_objColumn, string p_sCurrentData)
        {
            string subString = "";
            try
            {
                int iStartPosition = p_objColumn.StartPosition;
                int iColumnLength = p_objColumn.Length;
                
                // Check whether position of the start is 1 or greater than 1. If zero then error comes
                if (iStartPosition > 0)
                {
                    // Converts to the 0-based index that String.Substring expects.
                    iStartPosition = iStartPosition - 1;                    
                    if (iStartPosition >= p_sCurrentData.Length)
                    {
                        subString = "";
                    }
                    else
                    {
                        if (iColumnLength > 0)
                        {
                            if (iStartPosition + iColumnLength <= p_sCurrentData.Length)
                            {
                                subString = p_sCurrentData.Substring(iStartPosition, iColumnLength);
                            }
                            else
                            {
                                subString = p_sCurrentData.Substring(iStartPosition);
                            }
                        }
                        else
                        {
                            subString = p_sCurrentData.Substring(iStartPosition);
                        }
                    }
                }
                else
                {
                    throw new Exception("Start Position is less than 1 for keyword " + p_objColumn.Keyword + ".");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return subString;
        }

        /// <summary>
        /// Fails a column that is required or an identifier when its value is empty, and fails an
        /// identifier of lookup, lookup string, long or integer type whose value casts to 0. The
        /// message names the column's role, chosen in the order record, default, then scope
        /// identifier with "Required" as the fallback, and adds its keyword. Columns that are
        /// neither required nor identifiers always pass.
        /// </summary>
        private Result ValidateRequiredData(string p_sCurrentData, ColumnInfo p_objColumnInfo)
        {
            Result objResult = Result.Success;
            string sIdentifierType = "Required";
            if (p_objColumnInfo.IsRecordIdentifier)
                sIdentifierType = "Record Identifier";
            else if(p_objColumnInfo.IsDefaultIdentifier)
                sIdentifierType = "Default Identifier";
            else if(p_objColumnInfo.IsScopeIdentifier)
                sIdentifierType = "Scope Identifier";

            if (p_objColumnInfo.IsRequired || p_objColumnInfo.IsRecordIdentifier || 
                p_objColumnInfo.IsDefaultIdentifier || p_objColumnInfo.IsScopeIdentifier)
            {
                // Values from GetColumnValue are already trimmed, so a field of only spaces counts
                // as empty here.
                if (p_sCurrentData == string.Empty)
                {
                    objResult += new Result(this, 300, ResultSeverity.SevereError, 
                        "No value for "+ sIdentifierType + " field having keyword " + 
                        p_objColumnInfo.Keyword + ".");
                }
                else if((p_objColumnInfo.IsRecordIdentifier || p_objColumnInfo.IsDefaultIdentifier ||
                    p_objColumnInfo.IsScopeIdentifier))
                {
                    if ((p_objColumnInfo.DataType == KeywordDataType.Lookup ||
                        p_objColumnInfo.DataType == KeywordDataType.LookupString ||
                        p_objColumnInfo.DataType == KeywordDataType.Long ||
                        p_objColumnInfo.DataType == KeywordDataType.Integer)
                        && Converter.CastToInt(p_sCurrentData) == 0)
                    {
                        objResult += new Result(this, 300, ResultSeverity.SevereError, "Value is 0 for " +
                            sIdentifierType + " field having keyword " +  p_objColumnInfo.Keyword + ".");
                    }
                }
            }

            return objResult;
        }
        #endregion
    }

    #endregion ProcessColumns Class
}
