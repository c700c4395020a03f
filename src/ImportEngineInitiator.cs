/*
 * Drives a whole import: Start loads the template and opens the data reader, Process parses every
 * record into one collection plus a list of failed records, and End closes the reader. The three
 * calls share the template info, the open reader, and the collection and error list held in
 * fields, so Start must succeed before Process. ProcessFile reads all the data into memory and
 * drops double quotes. It then hands the text reader to ProcessRecord.ParseRecord, either from the
 * start or after each line that equals the template's good-data start tag. Add, Update and Delete
 * wrap the base persistence calls in a named transaction.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Welririx.Core.Business;

namespace Welririx.Core.ImportEngine
{
    public class ImportEngineInitiator : Component, IImportEngineInitiator
    {
        private TemplateInfo m_objTemplateInfo;
        private ImportActors m_objDefaultDataActors = new ImportActors();
        private IComponentCollection m_objDefaultCollection;
        private ArrayList m_alErrorRecords = new ArrayList();
        /// <summary>
        /// Passed by reference into every ParseRecord call, so whatever it collects accumulates
        /// across all records of a run.
        /// </summary>
        private ArrayList p_alRecordIdentifiers = new ArrayList();
        private StreamReader m_srData;

        /// <summary>
        /// Always returns null.
        /// </summary>
        public override IComponentData UnderlyingDataStore
        {
            get
            {
                IComponentData objComponentData = null;
                return objComponentData;
            }
        }
        /// <summary>
        /// Loads the template before the data, and opens the data only if the template loaded;
        /// LoadData fills m_srData through ref. On an exception, any reader already opened is
        /// closed and the error is returned.
        /// </summary>
        public Result Start(string p_sTemplateFilePath, string p_sDataFilePath)
        {
            Result objResult = Result.Success;
            try
            {
                this.m_objTemplateInfo = new TemplateInfo(this.UserInfo);
                this.m_objTemplateInfo.DataFilePath = p_sDataFilePath;
                this.m_objTemplateInfo.TemplateFilePath = p_sTemplateFilePath;
                objResult += this.m_objTemplateInfo.LoadTemplate();
                if (objResult.IsSuccess)
                {
                    objResult += this.m_objTemplateInfo.LoadData(ref this.m_srData);
                }
            }
            catch (Exception exp)
            {
                if (null != this.m_srData)
                    this.m_srData.Close();
                objResult += new Result(this, (long)500, ResultSeverity.Error, "Exception in Start()" + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// The out values stay null unless ProcessFile finished without throwing. An exception
        /// comes back as an error result, and the reader is closed.
        /// </summary>
        public Result Process(out IComponentCollection p_objDefaultCollection, out ArrayList p_arErrorRecords)
        {
            Result objResult = Result.Success;
            p_objDefaultCollection = null;
            p_arErrorRecords = null;
            try
            {
                objResult += ProcessFile();
                p_objDefaultCollection = this.m_objDefaultCollection;
                p_arErrorRecords = this.m_alErrorRecords;
            }
            catch (Exception exp)
            {
                if (null != this.m_srData)
                    this.m_srData.Close();
                objResult += new Result(this, (long)500, ResultSeverity.Error, "Exception in Process()" + exp);
            }
            return objResult;
        }
        /// <summary>
        /// Closes the reader if one was opened. ProcessFile already closes it after reading, so
        /// this covers runs where Process was never reached.
        /// </summary>
        public Result End()
        {
            Result objResult = Result.Success;
            try
            {
                if (null != this.m_srData)
                    this.m_srData.Close();
            }
            catch (Exception exp)
            {
                objResult += new Result(this, (long)500, ResultSeverity.Error, "Exception in End(). " + exp.Message);
            }
            return objResult;
        }
        private Result ProcessFile()
        {
            Result objResult = Result.Success;
            try
            {
                // The result collection is created once, from the DefaultActorCollectionMoniker of
                // the first template actor flagged as default. It is kept in the field so records
                // appended by ParseRecord land in it.
                if (null == this.m_objDefaultCollection)
                {
                    string strColectionMoniker = "";
                    foreach (ImportActor objActor in this.m_objTemplateInfo.TemplateActors)
                    {
                        if (objActor.IsDefaultActor)
                        {
                            strColectionMoniker = objActor.DefaultActorCollectionMoniker;
                            break;
                        }
                    }
                    this.m_objDefaultCollection = ServerApplication.NewComponent(strColectionMoniker, this.UserInfo) as IComponentCollection;
                }
                ProcessRecord objRecordProcessor = new ProcessRecord(this.m_objTemplateInfo);
                string strWord = this.m_srData.ReadToEnd();
                // Every double quote character is removed from the whole text before any parsing.
                strWord = strWord.Replace("\"", "");
                this.m_srData.Close();
                StringReader srWordReader = new StringReader(strWord);
                bool bStarted;
                string strLine;
                // Peek returns -1 at the end of the text, which ends the loop. With no start tag,
                // ParseRecord is called from the current position on every pass. With a start tag,
                // lines are consumed one by one and ParseRecord runs only right after a line
                // exactly equal to the tag, so lines before it are skipped.
                while (srWordReader.Peek() > 0)
                {
                    bStarted = false;
                    if (this.m_objTemplateInfo.StartTagForGoodData == "")
                    {
                        this.m_objTemplateInfo.EndTagForGoodData = "";
                        bStarted = true;
                    }
                    else
                    {
                        strLine = srWordReader.ReadLine();
                        if (strLine == null)
                        {
                            strWord = "";
                            srWordReader.Close();
                        }
                        else
                        {
                            if (strLine == this.m_objTemplateInfo.StartTagForGoodData)
                            {
                                bStarted = true;
                            }
                        }
                    }
                    if (bStarted)
                    {
                        objResult += objRecordProcessor.ParseRecord(srWordReader, ref this.m_objDefaultCollection, ref this.m_alErrorRecords, ref p_alRecordIdentifiers);
                    }
                }
                // A run with nothing imported and nothing rejected adds an Information result with
                // code -1 naming the data file, rather than an error.
                if (this.m_objDefaultCollection.Count == 0 && m_alErrorRecords.Count == 0)
                {
                    objResult += new Result((long)-1, ResultSeverity.Information, "There is no record to import in the Import Data File '" + this.m_objTemplateInfo.DataFilePath + "'.");
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objResult;
        }
        /// <summary>
        /// Reads the text of a StringBuilder through its ISerializable data, returning the entry
        /// stored under the name m_StringValue.
        /// </summary>
        public static string GetStringValue(StringBuilder sb)
        {
            SerializationInfo info = new SerializationInfo(typeof(StringBuilder), new FormatterConverter());
            ((ISerializable)sb).GetObjectData(info, new StreamingContext());
            return info.GetString("m_StringValue");
        }
        /// <summary>
        /// Begins a named transaction, runs AddInternal, and commits on success or rolls back on a
        /// failed result or an exception; an exception also adds a result with code 2031. If
        /// BeginTransaction fails, nothing else runs and its result is returned.
        /// </summary>
        public override Result Add()
        {
            Result objResult = Result.Success;
            objResult = base.BeginTransaction("AddImportEngineInitiator");
            if (objResult.IsSuccess)
            {
                try
                {
                    objResult = base.AddInternal();
                    if (objResult.IsSuccess)
                    {
                        objResult = base.CommitTransaction("AddImportEngineInitiator");
                    }
                    else
                    {
                        objResult += base.RollBackTransaction("AddImportEngineInitiator");

                    }
                }
                catch (Exception e)
                {
                    objResult += base.RollBackTransaction("AddImportEngineInitiator");
                    objResult += new Result((long)2031, ResultSeverity.Error, e);
                }
            }
            return objResult;
        }
        /// <summary>
        /// Same pattern as Add, using UpdateInternal and code 2032 for an exception.
        /// </summary>
        public override Result Update()
        {
            Result objResult = Result.Success;
            objResult = base.BeginTransaction("UpdateImportEngineInitiator");
            if (objResult.IsSuccess)
            {
                try
                {
                    objResult = base.UpdateInternal();
                    if (objResult.IsSuccess)
                    {
                        objResult = base.CommitTransaction("UpdateImportEngineInitiator");
                    }
                    else
                    {
                        objResult += base.RollBackTransaction("UpdateImportEngineInitiator");
                    }
                }
                catch (Exception e)
                {
                    objResult += base.RollBackTransaction("UpdateImportEngineInitiator");
                    objResult += new Result((long)2032, ResultSeverity.Error, e);
                }
            }
            return objResult;
        }
        /// <summary>
        /// Same pattern as Add, using DeleteInternal and code 2033 for an exception.
        /// </summary>
        public override Result Delete()
        {
            Result objResult = Result.Success;
            objResult = base.BeginTransaction("DeleteImportEngineInitiator");
            if (objResult.IsSuccess)
            {
                try
                {
                    objResult = base.DeleteInternal();
                    if (objResult.IsSuccess)
                    {
                        objResult = base.CommitTransaction("DeleteImportEngineInitiator");
                    }
                    else
                    {
                        objResult += base.RollBackTransaction("DeleteImportEngineInitiator");
                    }
                }
                catch (Exception e)
                {
                    objResult += base.RollBackTransaction("DeleteImportEngineInitiator");
                    objResult += new Result((long)2033, ResultSeverity.Error, e);
                }
            }
            return objResult;
        }
    }
}
