/*
 * Holds one actor of an import template: a business component together with its place in the actor
 * hierarchy. It writes imported text into that component's properties. A column value is trimmed,
 * optionally passed through a chain of derived-keyword rule methods whose parameters can pull
 * property values from other actors, and converted to the .NET type of the target property. The
 * value is then set on the actor's own component or, for agency-object actors, on a personalized
 * component loaded from the parent actor's component. ImportActors is the ordered list these
 * lookups scan, and a failed lookup yields a blank actor rather than null. Errors are reported by
 * adding to the returned Result, and most methods turn caught exceptions into error results.
 */
using System;
using System.Collections;
using System.Reflection;
using Welririx.Core.Business;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// This class contains all the properties and methods to deal with the 
    /// Component(Agency Object or Entity) which will be used for performing 
    /// Import. It has details regarding the hierarchy of the objects and the 
    /// fields that need to be used for import.
    /// </summary>
    public class ImportActor : ImportBase
    {
        private bool m_bDefaultActor = NullDefault.BoolDefault;
        private string m_sParentMoniker = NullDefault.StringDefault;
        private string m_sMoniker = NullDefault.StringDefault;
        private string m_sActorID = NullDefault.StringDefault;
        private string m_sPropertyForRelation = NullDefault.StringDefault;
        private bool m_bRelatedByCollection = NullDefault.BoolDefault;
        private bool m_bRelatedColPropWritable = NullDefault.BoolDefault;
        private int m_iScope = NullDefault.IntDefault;
        private string m_sParentActorID = NullDefault.StringDefault;
        private ImportActorType m_enActorType;
        /// <summary>
        /// Every property read and write goes through this component. SetPropertyValue for an
        /// agency-object actor replaces it with the personalized component it loaded, so later
        /// reads on this actor see that component.
        /// </summary>
        private IComponent m_objComponent;
        private string m_sIterateActorID = NullDefault.StringDefault;
        private string m_sDefaultActorCollectionMoniker = NullDefault.StringDefault;
        public IComponent BusinessObject
        {
            get
            {
                return this.m_objComponent;
            }
            set
            {
                this.m_objComponent = value;
            }
        }
        public bool IsDefaultActor
        {
            get
            {
                return this.m_bDefaultActor;
            }
            set
            {
                this.m_bDefaultActor = value;
            }
        }
        public string ParentActorMoniker
        {
            get
            {
                return this.m_sParentMoniker;
            }
            set
            {
                this.m_sParentMoniker = value;
            }
        }
        public string Moniker
        {
            get
            {
                return this.m_sMoniker;
            }
            set
            {
                this.m_sMoniker = value;
            }
        }
        public string ActorID
        {
            get
            {
                return this.m_sActorID;
            }
            set
            {
                this.m_sActorID = value;
            }
        }
        /// <summary>
        /// Names the property through which a collection is read or written on the actor that
        /// receives it; SetPropertyValue(ImportActor, object) reads this from the collection actor
        /// it is given.
        /// </summary>
        public string PropertyForRelation
        {
            get
            {
                return this.m_sPropertyForRelation;
            }
            set
            {
                this.m_sPropertyForRelation = value;
            }
        }
        public bool IsRelatedByCollection
        {
            get
            {
                return this.m_bRelatedByCollection;
            }
            set
            {
                this.m_bRelatedByCollection = value;
            }
        }
        /// <summary>
        /// Chooses how a collection value is applied: when true the property is set directly,
        /// otherwise the existing collection object is cleared and refilled in place.
        /// </summary>
        public bool IsRelatedCollectionPropertyWritable
        {
            get
            {
                return this.m_bRelatedColPropWritable;
            }
            set
            {
                this.m_bRelatedColPropWritable = value;
            }
        }
        public int Scope
        {
            get
            {
                return this.m_iScope;
            }
            set
            {
                this.m_iScope = value;
            }
        }
        /// <summary>
        /// ActorID looked up with ImportActors.GetActorByID to find the parent whose component
        /// loads an agency-object actor's personalized component.
        /// </summary>
        public string ParentActorID
        {
            get
            {
                return this.m_sParentActorID;
            }
            set
            {
                this.m_sParentActorID = value;
            }
        }
        public ImportActorType ActorType
        {
            get
            {
                return this.m_enActorType;
            }
            set
            {
                this.m_enActorType = value;
            }
        }
        public string IteratesActorID
        {
            get
            {
                return this.m_sIterateActorID;
            }
            set
            {
                this.m_sIterateActorID = value;
            }
        }
        /// <summary>
        /// Moniker that ImportEngineInitiator passes to ServerApplication.NewComponent to create
        /// the collection gathering imported records; it is read from the first template actor
        /// whose IsDefaultActor is true.
        /// </summary>
        public string DefaultActorCollectionMoniker
        {
            get
            {
                return this.m_sDefaultActorCollectionMoniker;
            }
            set
            {
                this.m_sDefaultActorCollectionMoniker = value;
            }
        }
        /// <summary>
        /// Reads a property from BusinessObject into p_objValue. When BusinessObject is null, as on
        /// the blank actor a failed lookup returns, the exception is caught, an error result is
        /// returned and p_objValue is left unchanged.
        /// </summary>
        public Result GetPropertyValue(string p_sBOProperty, ref object p_objValue)
        {
            Result objResult = Result.Success;
            try
            {
                p_objValue = (object)this.BusinessObject.GetProperty(p_sBOProperty);
            }
            catch (Exception exp)
            {
                objResult = objResult + new Result(this, (long)300, ResultSeverity.Error, "Exception in GetPropertyValue(). " + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// Sets a property from an already typed value. A null value sets nothing and returns
        /// success. Value-type values and values whose type name ends in Collection are set as they
        /// are; any other value is treated as a child component and may have its key adjusted
        /// first.
        /// </summary>
        public Result SetPropertyValue(string p_sBOProperty, object p_objValue)
        {
            Result objResult = Result.Success;
            try
            {
                if (p_objValue != null)
                {
                    Type ObjectType = p_objValue.GetType();
                    if (!ObjectType.IsValueType && !ObjectType.Name.EndsWith("Collection"))
                    {
                        // A reference value that is not an IComponent, such as a string, makes
                        // this cast throw, and the catch turns that into an error result.
                        IComponent objChildComponent = (IComponent)p_objValue;
                        IComponent[] arrChildComponent = objChildComponent.GetAgencyChildren(null);
                        // Only a child that has agency children of its own gets a new key: an
                        // empty string key becomes "-", and a non-string key that
                        // Converter.CastToInt reads as 0 becomes -1. Any other key is left as it
                        // is.
                        if (arrChildComponent != null && arrChildComponent.Length > 0)
                        {
                            Type PrimaryKeyType = objChildComponent.PrimaryKey.GetType();
                            if (PrimaryKeyType == typeof(string))
                            {
                                if (objChildComponent.PrimaryKey.ToString().Equals(""))
                                {
                                    objChildComponent.PrimaryKey = "-";
                                }
                            }
                            else
                            {
                                if (Converter.CastToInt(objChildComponent.PrimaryKey) == 0)
                                {
                                    objChildComponent.PrimaryKey = -1;
                                }
                            }
                        }
                    }
                    objResult = this.BusinessObject.SetProperty(p_sBOProperty, p_objValue);
                }
            }
            catch (Exception exp)
            {
                objResult = objResult + new Result(this, (long)300, ResultSeverity.Error, "Exception in SetPropertyValue(). " + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// Applies an imported collection to the property named by the collection actor's
        /// PropertyForRelation. If that property is writable, the value is set directly through the
        /// overload above. Otherwise the items are copied into a fresh collection of the collection
        /// actor's moniker and then moved into the existing collection object, which stays the same
        /// instance.
        /// </summary>
        public Result SetPropertyValue(ImportActor p_objCollectionActor, object p_objValue)
        {
            Result objResult = Result.Success;
            try
            {
                if (null != p_objValue)
                {
                    string strMoniker = p_objCollectionActor.Moniker;
                    string strProperty = p_objCollectionActor.PropertyForRelation;
                    if (p_objCollectionActor.IsRelatedCollectionPropertyWritable)
                    {
                        objResult += SetPropertyValue(strProperty, p_objValue);
                    }
                    else
                    {
                        IComponentCollection objCollection = (IComponentCollection)this.BusinessObject.GetProperty(strProperty);
                        IComponentCollection objNewCollection = ServerApplication.NewComponent(strMoniker, this.UserInfo) as IComponentCollection;
                        IComponentCollection iolImportValueColl = (IComponentCollection)p_objValue;
                        foreach (IComponent objNewComponent in iolImportValueColl)
                        {
                            objNewCollection.Add(objNewComponent);
                        }
                        // Example: an existing collection with 3 items and an import of 2 ends
                        // holding exactly those 2. An import with 0 items leaves the 3 untouched,
                        // because Clear runs only when there is something to add. A null existing
                        // collection cannot be filled and is reported as an error.
                        if (null != objCollection)
                        {
                            if (objNewCollection.Count > 0)
                            {
                                objResult += objCollection.Clear();
                                foreach (IComponent objComponent in objNewCollection)
                                {
                                    objCollection.Add(objComponent);
                                }
                            }
                        }
                        else
                        {
                            objResult = objResult + new Result(this, (long)300, ResultSeverity.Error, "Objets in collection property " + strProperty + " of moniker " + this.Moniker + " cannot be added or set.");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                objResult = objResult + new Result(this, (long)300, ResultSeverity.Error, "Exception in SetPropertyValue(). " + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// Converts and sets a column value on BusinessObject without running derived-keyword
        /// rules. A null, empty or all-whitespace value sets nothing and returns success. Otherwise
        /// the trimmed text is converted to the property's type first, so a value that does not
        /// convert never reaches SetProperty.
        /// </summary>
        public Result SetPropertyValue(ColumnInfo p_objColumnInfo, string p_sValue)
        {
            Result objResult = Result.Success;
            if (p_sValue != null && p_sValue.Trim().Length > 0)
            {
                object objValue = p_sValue.Trim();
                if (objResult.IsSuccess)
                {
                    objResult += ConvertValueDataTypeForProperty(p_objColumnInfo, ref objValue);
                    if (objResult.IsSuccess)
                    {
                        objResult += this.BusinessObject.SetProperty(p_objColumnInfo.Property, objValue);
                    }
                    else
                    {
                        objResult += new Result(this, (long)300, ResultSeverity.Error, "Cannot set the property value for " + this.BusinessObject);
                    }
                }
            }
            return objResult;
        }
        /// <summary>
        /// Full path for one column: derived-keyword rules run on the trimmed text, then type
        /// conversion, then the set. Each step runs only if every earlier step succeeded, because
        /// the Result accumulates. Blank values are skipped with success, as in the overload above.
        /// </summary>
        public Result SetPropertyValue(ColumnInfo p_objColumnInfo, string p_sValue, ImportActors p_objDataActors)
        {
            Result objResult = Result.Success;
            if (p_sValue != null && p_sValue.Trim().Length > 0)
            {
                object objValue = p_sValue.Trim();
                objResult += GetDerivedKeywordData(p_objColumnInfo, p_objDataActors, ref objValue);
                if (objResult.IsSuccess)
                {
                    objResult += ConvertValueDataTypeForProperty(p_objColumnInfo, ref objValue);
                    if (objResult.IsSuccess)
                    {
                        // For an agency-object actor the value does not go to the current
                        // BusinessObject. A personalized component of this actor's moniker is
                        // loaded from the parent actor's component, the property is set on it, and
                        // that component becomes this actor's BusinessObject.
                        if (this.ActorType == ImportActorType.AGENCYOBJECT)
                        {
                            ImportActor objParentActor;
                            // GetActorByID returns a blank new ImportActor when no ID matches, so a
                            // missing parent has no business object and is reported as an error.
                            objResult += p_objDataActors.GetActorByID(this.ParentActorID, out objParentActor);
                            IComponent objParentComponent = objParentActor.BusinessObject;
                            IEnhancedComponent objPersonalizedComponent = null;
                            if (objParentComponent == null)
                                objResult += new Result(this, (long)300, ResultSeverity.Error, "No parent actor " + this.ParentActorID + " for agency actor " + this.ActorID + ".");
                            else
                                objResult += objParentComponent.LoadPersonalizedComponent(this.Moniker, ref objPersonalizedComponent);
                            // When the parent is missing, the error added above makes the result
                            // fail, so the still-null personalized component is not touched.
                            if (objResult.IsSuccess)
                            {
                                objResult += objPersonalizedComponent.SetProperty(p_objColumnInfo.Property, objValue); 
                                this.BusinessObject = objPersonalizedComponent;
                            }
                        }
                        else
                        {
                            objResult += this.BusinessObject.SetProperty(p_objColumnInfo.Property, objValue);
                        }
                    }
                    else
                    {
                        objResult += new Result(this, (long)300, ResultSeverity.Error, "Cannot set the property value for " + this.BusinessObject);
                    }
                }
            }
            return objResult;
        }
        /// <summary>
        /// Runs every derived-keyword rule of the column in order, feeding each rule's return value
        /// in as the next rule's input, so the final p_objValue is the last rule's output.
        /// DKWRules[i] is a list holding the MethodInfo at 0 and the target instance at 1, and
        /// DKWRuleParams[i] holds that rule's parameter array. With no rules the value comes back
        /// unchanged.
        /// </summary>
        private Result GetDerivedKeywordData(ColumnInfo p_objColumnInfo, ImportActors p_objDataActors, ref object p_objValue)
        {
            Result objResult = Result.Success;
            if (p_objColumnInfo.DKWRules != null)
            {
                for (int iDKWParamIndex = 0; iDKWParamIndex < p_objColumnInfo.DKWRules.Count; ++iDKWParamIndex)
                {
                    // *** Get the rule and its parameters
                    ArrayList alDKWRule = (ArrayList)p_objColumnInfo.DKWRules[iDKWParamIndex];
                    MethodInfo objMethodInfo = (MethodInfo)alDKWRule[0];
                    object objInstance = alDKWRule[1];
                    object[] arrDKWParams = (object[])p_objColumnInfo.DKWRuleParams[(int)iDKWParamIndex];
                    object[] arrParams = new object[arrDKWParams.Length];
                    for (int iParamIndex = 0; iParamIndex < arrDKWParams.Length; iParamIndex++)
                    {
                        string strDKWParam = arrDKWParams[iParamIndex].ToString();
                        // A parameter of the form KW_<moniker>_<property> is replaced by that
                        // property's current value on the actor with that moniker. Example:
                        // KW_Client_Name splits into KW, Client and Name, so the Name value of
                        // actor Client is passed. Only the second and third pieces are read. Other
                        // parameters are passed through as stored.
                        if (strDKWParam.StartsWith("KW_"))
                        {
                            string[] arrDKWParamCompnents = strDKWParam.Split('_');
                            ImportActor objImportActor;
                            // An unknown moniker yields a blank actor with a success result. The
                            // read that follows then fails on that actor's null component and
                            // returns an error.
                            objResult += p_objDataActors.GetActorByMoniker(arrDKWParamCompnents[1], out objImportActor);
                            if (objResult.IsSuccess)
                            {
                                objResult += objImportActor.GetPropertyValue(arrDKWParamCompnents[2], ref arrParams[iParamIndex]);
                            }
                            // The first parameter that cannot be resolved stops all remaining
                            // rules and leaves p_objValue as the previous rule produced it.
                            if (!objResult.IsSuccess)
                            {
                                return objResult;
                            }
                        }
                        else
                        {
                            arrParams[iParamIndex] = arrDKWParams[iParamIndex];
                        }
                    }
                    // *** invoke the rule
                    if (objResult.IsSuccess)
                    {
                        // Argument slot 0 always receives the value being transformed. Whatever
                        // the rule parameters hold at index 0 is overwritten, so every rule method
                        // with parameters must take the value as its first parameter.
                        if (arrParams.Length > 0)
                            arrParams[0] = p_objValue;
                        // Invoke is not inside a try, so an exception thrown by a rule method is
                        // not turned into a Result here and passes on to the caller.
                        p_objValue = objMethodInfo.Invoke(objInstance, arrParams);
                    }
                }
            }
            return objResult;
        }
        /// <summary>
        /// Turns the value into an instance of the target property's type, chosen by the simple
        /// name of BOPropertyInfo.PropertyType. For every listed type except Object, Empty and
        /// DBNull, the value is first rendered as a string and p_objValue is cleared. A failed
        /// parse therefore leaves null, and the check at the end reports it. Type names not listed,
        /// such as enum types or Nullable`1, fall to default and are an error.
        /// </summary>
        private Result ConvertValueDataTypeForProperty(ColumnInfo p_objColumnInfo, ref object p_objValue)
        {
            Result objResult = Result.Success;
            string strValue = NullDefault.StringDefault;
            string strDataType = NullDefault.StringDefault;
            try
            {
                strDataType = p_objColumnInfo.BOPropertyInfo.PropertyType.Name;
                if (strDataType != "Object" && strDataType != "Empty" && strDataType != "DBNull")
                {
                    strValue = Converter.CastToString(p_objValue);
                    p_objValue = null;
                }
                switch (strDataType)
                {
                    // Only Y or YES, in any letter case, gives true. Every other string, including
                    // True or 1, gives false, so a Boolean never fails to convert.
                    case "Boolean":
                        bool bValue = false;
                        if (strValue.ToUpper() == "Y" || strValue.ToUpper() == "YES")
                            bValue = true;
                        p_objValue = bValue;
                        break;
                    case "Byte":
                        byte byteValue = (byte)0;
                        // An empty string converts to zero for each numeric type. Example for
                        // Int32: "" becomes 0 and "42" becomes 42, while "4x" or "3000000000"
                        // fails TryParse and ends as an incompatibility error.
                        if (strValue == "") strValue = "0";
                        if (byte.TryParse(strValue, out byteValue))
                        {
                            p_objValue = byteValue;
                        }
                        break;
                    case "Char":
                        char chrValue = '\0';
                        // char.TryParse accepts exactly one character, so "AB" or an empty string
                        // ends as an error.
                        if (char.TryParse(strValue, out chrValue))
                            p_objValue = chrValue;
                        break;
                    case "DateTime":
                        DateTime dtValue = NullDefault.DateTimeDefault;
                        if (DateTime.TryParse(strValue, out dtValue))
                        {
                            // A parsed DateTime.MinValue is treated like a failed parse and ends
                            // as an incompatibility error.
                            if (dtValue != DateTime.MinValue)
                            {
                                p_objValue = dtValue;
                            }
                        }
                        break;
                    case "Decimal":
                        decimal decValue = (decimal)0;
                        if (strValue == "") strValue = "0";
                        if (decimal.TryParse(strValue, out decValue))
                        {
                            p_objValue = decValue;
                        }
                        break;
                    case "Double":
                        double dblValue = (double)0;
                        if (strValue == "") strValue = "0";
                        if (double.TryParse(strValue, out dblValue))
                        {
                            p_objValue = dblValue;
                        }
                        break;
                    case "Int16":
                        short shValue = (short)0;
                        if (strValue == "") strValue = "0";
                        if (short.TryParse(strValue, out shValue))
                        {
                            p_objValue = shValue;
                        }
                        break;
                    case "Int32":
                        int iValue = (int)0;
                        if (strValue == "") strValue = "0";
                        if (int.TryParse(strValue, out iValue))
                        {
                            p_objValue = iValue;
                        }
                        break;
                    case "Int64":
                        long lValue = (long)0;
                        if (strValue == "") strValue = "0";
                        if (long.TryParse(strValue, out lValue))
                        {
                            p_objValue = lValue;
                        }
                        break;
                    case "SByte":
                        sbyte sbValue = (sbyte)0;
                        if (strValue == "") strValue = "0";
                        if (sbyte.TryParse(strValue, out sbValue))
                        {
                            p_objValue = sbValue;
                        }
                        break;
                    case "Single":
                        float fValue = (float)0;
                        if (strValue == "") strValue = "0";
                        if (float.TryParse(strValue, out fValue))
                        {
                            p_objValue = fValue;
                        }
                        break;
                    case "String":
                        // Strings are set as the CastToString text, with no parse.
                        p_objValue = strValue;
                        break;
                    case "UInt16":
                        ushort ushValue = (ushort)0;
                        if (strValue == "") strValue = "0";
                        if (ushort.TryParse(strValue, out ushValue))
                        {
                            p_objValue = ushValue;
                        }
                        break;
                    case "UInt32":
                        uint uiValue = (uint)0;
                        if (strValue == "") strValue = "0";
                        if (uint.TryParse(strValue, out uiValue))
                        {
                            p_objValue = uiValue;
                        }
                        break;
                    case "UInt64":
                        ulong ulValue = (ulong)0;
                        if (strValue == "") strValue = "0";
                        if (ulong.TryParse(strValue, out ulValue))
                        {
                            p_objValue = ulValue;
                        }
                        break;
                    // These type names keep the incoming value untouched, and it is an error only
                    // if that value is null.
                    case "Object":
                    case "Empty":
                    case "DBNull":
                        break;
                    default:
                        objResult += new Result(this, (long)300, ResultSeverity.Error, "Not a valid data type.");
                        break;
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, (long)300, ResultSeverity.Error, "Exception in ValidateDataAgainstProperty(). " + exp.Message);
            }
            // Reached when no error was added but no value was produced, meaning a failed parse or
            // a null value for the pass-through types. The message names the keyword so the
            // offending column can be found.
            if (objResult.IsSuccess && p_objValue == null)
            {
                objResult += new Result(this, (long)300, ResultSeverity.Error, "Value '" + strValue + "' is not compatible with the data type '" + strDataType + "' of keyword " + p_objColumnInfo.Keyword + ".");
            }
            return objResult;
        }
    }
    /// <summary>
    /// Summary description for ImportActors.
    /// </summary>
    public class ImportActors : CollectionBase
    {
        public ImportActor this[int Index]
        {
            get
            {
                return (ImportActor)List[Index];
            }
        }
        public void Add(ImportActor p_objImportTemplateActor)
        {
            List.Add(p_objImportTemplateActor);
        }
        /// <summary>
        /// Linear scan matching either Moniker or ActorID, chosen by p_bIsMoniker, with ordinal
        /// string equality; it stops at the first match.
        /// </summary>
        public bool Exists(string p_sIDorMoniker, bool p_bIsMoniker)
        {
            bool blnExist = false;
            try
            {
                if (p_bIsMoniker)
                {
                    foreach (ImportActor objImportTemplateActor in this)
                    {
                        if (objImportTemplateActor.Moniker == p_sIDorMoniker)
                        {
                            blnExist = true;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (ImportActor objImportTemplateActor in this)
                    {
                        if (objImportTemplateActor.ActorID == p_sIDorMoniker)
                        {
                            blnExist = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return blnExist;
        }
        /// <summary>
        /// Returns the first actor whose Moniker equals the given one. When none matches, the out
        /// value is a new blank ImportActor, not null, and the result is still success. Callers
        /// detect a miss through the blank actor's fields or its null BusinessObject.
        /// </summary>
        public Result GetActorByMoniker(string p_sActorMoniker, out ImportActor p_objImportActor)
        {
            Result objResult = Result.Success;
            p_objImportActor = new ImportActor();
            try
            {
                foreach (ImportActor objImportTemplateActor in this)
                {
                    if (objImportTemplateActor.Moniker.Equals(p_sActorMoniker))
                    {
                        p_objImportActor = objImportTemplateActor;
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, (long)300, ResultSeverity.Error, "Exception in GetActorByMoniker(). " + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// Same as GetActorByMoniker but matched on ActorID. A miss also yields a blank actor with
        /// a success result.
        /// </summary>
        public Result GetActorByID(string p_sActorID, out ImportActor p_objImportActor)
        {
            Result objResult = Result.Success;
            p_objImportActor = new ImportActor();
            try
            {
                foreach (ImportActor objImportTemplateActor in this)
                {
                    if (objImportTemplateActor.ActorID.Equals(p_sActorID))
                    {
                        p_objImportActor = objImportTemplateActor;
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, (long)300, ResultSeverity.Error, "Exception in GetActorByID(). " + exp.Message);
            }
            return objResult;
        }
        /// <summary>
        /// Returns the first actor flagged IsDefaultActor, or a new blank actor when none is
        /// flagged.
        /// </summary>
        public ImportActor GetDefaultActor()
        {
            ImportActor objDefaultImportActor = new ImportActor();
            try
            {
                foreach (ImportActor objImportActor in this)
                {
                    if (objImportActor.IsDefaultActor)
                    {
                        objDefaultImportActor = objImportActor;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objDefaultImportActor;
        }
    }
}
