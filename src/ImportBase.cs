/*
 * Turns keyword tags such as "ACT1.KW_BILL_ID" into the moniker, property and data type of a
 * business object, reading keyword definitions through components made by ServerApplication with
 * the session's UserInfo. The public ResolveKeyword overloads go through ParsePossibleKeywordTag
 * and the private ResolveKeyword, which hands derived keywords to ResolveDerivedKeyword; that
 * method calls ResolveKeyword again for each parameter naming another keyword and gathers each
 * rule's reflected method, target object and argument array. Most resolution failures are added to
 * the returned Result as errors rather than thrown, while GetPropertyInfo rethrows. One generic
 * rule object is cached per instance and reused across calls.
 */
using System;
using System.Collections;
using System.Reflection;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.DataOutput;
using Welririx.Core.AccessControl;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// Base class for imports; resolves keywords to monikers, properties and derived keyword rules.
    /// </summary>
    public class ImportBase
    {

        //--------------------------------------------------
        // These are the constants used
        //--------------------------------------------------

        public enum ImportActorType {NONE=0, OBJECT=1, COLLECTION=2, ITERATOR=3, AGENCYOBJECT=4}
        public enum ImportRowType { None=0, Row=1, Header=2, Footer=3}
        public enum DataFileType {None=0, Delimited=1, FixedLength=2}

        //--------------------------------------------------
        // Private members
        //--------------------------------------------------
        private IAccessUser m_objUserInfo = null;
        /// <summary>
        /// Shared instance for rules whose InvokeMoniker is the generic KeywordRule moniker; it is
        /// created on the first such rule and reused by later resolutions on this object, while
        /// other rule monikers get a new component each time.
        /// </summary>
        private IKeywordRule m_objGenericRuleImplementation;
        private Hashtable m_htPropInfoPool = null;
        
        //--------------------------------------------------
        // Public properties
        //--------------------------------------------------
        /// <summary>
        /// This gives the user information for the session.
        /// </summary>
        public IAccessUser UserInfo
        {
            get
            {
                return m_objUserInfo;
            }
            set
            {
                m_objUserInfo = value;
            }
        }
        
        /// <summary>
        /// Resolves a tag when the caller needs only moniker, property, data type and actor ID; any
        /// derived keyword rule lists built along the way are dropped. p_sActorId comes back as the
        /// prefix before the dot in the tag, or as the sub-keyword's actor when a derived keyword's
        /// first parameter names another keyword.
        /// </summary>
        public Result ResolveKeyword(string p_sKeywordTag, bool p_bIsRequired, ref KeywordDataType p_enDataType, ref string p_sActorId, ref string p_sMoniker, ref string p_sProperty)
        {
            Result objResult = Result.Success;
            ArrayList arDKWRules = null;
            ArrayList arDKWRuleParams = null;

            objResult += this.ResolveKeyword(p_sKeywordTag, p_bIsRequired, ref p_enDataType, ref p_sActorId, ref p_sMoniker, ref p_sProperty, ref arDKWRules, ref arDKWRuleParams);
            return objResult;
        }

        /// <summary>
        /// Fills a column from a keyword tag, using the column's IsRequired flag to decide whether
        /// a missing derived rule method is an error. The resolved actor ID is not stored on the
        /// column.
        /// </summary>
        public Result ResolveKeyword(string p_sKeywordTag, ref ColumnInfo p_objColumnInfo)
        {
            Result objResult = Result.Success ;
            
            string sMoniker     = NullDefault.StringDefault;
            string sProperty    = NullDefault.StringDefault;
            
            KeywordDataType enDataType = KeywordDataType.NULL;
            
            string sActorID     = NullDefault.StringDefault;
            
            ArrayList arDKWRules = null;
            ArrayList arDKWRuleParams = null;

            objResult += this.ResolveKeyword(p_sKeywordTag, p_objColumnInfo.IsRequired, 
                                             ref enDataType, 
                                             ref sActorID, 
                                             ref sMoniker, 
                                             ref sProperty, 
                                             ref arDKWRules, 
                                             ref arDKWRuleParams);
            
            // On failure the column is left untouched, so a partly resolved moniker or property
            // never reaches it.
            if (objResult.IsSuccess)
            {
                p_objColumnInfo.Moniker     = sMoniker;
                p_objColumnInfo.Property    = sProperty;
                p_objColumnInfo.DataType    = enDataType;

                // Rule lists are null for non-derived keywords and for an optional derived keyword
                // whose method was not found; in both cases any lists already on the column are
                // kept rather than cleared.
                if (arDKWRules != null)
                {
                    p_objColumnInfo.DKWRules = arDKWRules;
                    p_objColumnInfo.DKWRuleParams = arDKWRuleParams;
                }
            }
            
            return objResult;
        }

        /// <summary>
        /// Returns the reflected public property p_sProperty of the component for p_sMoniker, or
        /// null when its type has no such property. htBOPool is a caller-owned cache from moniker
        /// to component: the first request for a moniker creates and stores the component and later
        /// ones reuse it, so sharing one pool across columns creates each business object once.
        /// </summary>
        public PropertyInfo GetPropertyInfo(string p_sMoniker, string p_sProperty, ref Hashtable htBOPool)
        {
            try
            {
                IComponent objBORef     = null;
                if (!htBOPool.ContainsKey(p_sMoniker))
                {
                    objBORef     = ServerApplication.NewComponent(p_sMoniker, this.UserInfo);
                    htBOPool.Add(p_sMoniker, objBORef);
                }
                else
                {
                    objBORef = htBOPool[p_sMoniker] as IComponent;
                }

                // If the pooled entry is null or not an IComponent, objBORef is null and GetType
                // throws; the catch rethrows, so the caller gets the exception rather than a
                // Result.
                System.Type                 enumObjType     = objBORef.GetType();
                System.Reflection.PropertyInfo  objPropInfo     = enumObjType.GetProperty(p_sProperty);

                return objPropInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #region ResolveKeyword
        /// <summary>
        /// Core resolver shared by both public overloads and by ResolveDerivedKeyword. Because
        /// p_sKeywordValue is passed by ref into the parser, the error messages below show the
        /// trimmed, upper-cased tag. Moniker and property are written only by the branch for the
        /// keyword's type, so an agency variable keyword sets just the property and leaves the
        /// moniker as the caller passed it.
        /// </summary>
        private Result ResolveKeyword(string p_sKeywordValue,
                                      bool p_bIsRequired, 
                                      ref KeywordDataType p_enDataType,
                                      ref string p_sActorId,
                                      ref string p_sMoniker,
                                      ref string p_sProperty,
                                      ref ArrayList p_arDKWRules,
                                      ref ArrayList p_arDKWRuleParams
                                     )
        {
            Result objResult    = Result.Success ;
            string sKeywordName = NullDefault.StringDefault;
            
            // Runs outside the try, so a null tag throws a NullReferenceException from Trim
            // instead of producing an error Result; it also overwrites p_sActorId with the tag's
            // prefix.
            ParsePossibleKeywordTag(ref p_sKeywordValue, ref p_sActorId, ref sKeywordName);

            try
            {
                IKeywordSetup objKeywordSetup     = ServerApplication.NewComponent("Welririx.Core.DataOutput.KeywordSetup",this.UserInfo) as IKeywordSetup;            
                
                if (objKeywordSetup != null)
                {
                    // The lookup uses only the parsed keyword name, so a tag the parser rejects is
                    // looked up by the default string.
                    objKeywordSetup.Name = sKeywordName;
                    objResult += objKeywordSetup.LoadByID();
            
                    //Error in Finding Keyword Information  BOF
                    if (objResult.IsSuccess && !objResult.IsNoDataFound)
                    {
                        // The keyword's own data type is set first; a derived keyword may replace
                        // it with the type of the keyword named by its first parameter.
                        p_enDataType = objKeywordSetup.DataType;
                        switch(objKeywordSetup.Type)
                        {
                            case KewordType.AGENCY_VARIABLE:
                                string sVariableName = NullDefault.StringDefault;
                                objResult += objKeywordSetup.GetAgencyVariableKeywordValue(ref sVariableName);
                                // If the variable lookup fails, the break leaves p_sProperty
                                // unchanged and the failure stays in objResult.
                                if (!objResult.IsSuccess)
                                    break;

                                p_sProperty = sVariableName;
                                break;
                            case KewordType.BO_MONIKER_PROPERTY:
                                objResult += objKeywordSetup.GetBOMonikerProperty(ref p_sMoniker, ref p_sProperty);
                                break;

                            case KewordType.AGENCY_MONIKER_PROPERTY:
                                objResult += objKeywordSetup.GetAgencyMonikerProperty(ref p_sMoniker, ref p_sProperty);
                                break;
                            
                            case KewordType.DERIVED:
                                // Derived keywords are keyed by DetailsKey and can nest, since
                                // their parameters may name further keywords that come back
                                // through this method.
                                objResult += this.ResolveDerivedKeyword(objKeywordSetup.DetailsKey, p_bIsRequired, 
                                                                        ref p_enDataType, 
                                                                        ref p_sActorId, 
                                                                        ref p_sMoniker, 
                                                                        ref p_sProperty, 
                                                                        ref p_arDKWRules,
                                                                        ref p_arDKWRuleParams);
                                break;

                            default:
                                objResult += new Result(this, 499, ResultSeverity.Error, "Invalid keyword type for :" + p_sKeywordValue + ": in ResolveKeyword().");
                                break;
                        }
                    }
                    else
                    {
                        objResult += new Result(this, 499, ResultSeverity.Error, "Unable to load keyword :" + p_sKeywordValue + ": in ResolveKeyword().");
                    }
                }
                else
                {
                    objResult += new Result(this, 499, ResultSeverity.Error, "NULL Keyword object in ResolveKeyword().");
                }

            } //end of the try
            
            catch(Exception e)
            {
                // The caught exception is attached to the Result, unlike in ResolveDerivedKeyword,
                // which keeps only its message.
                objResult += new Result(this, 499, ResultSeverity.Error, "Exception :" + e.Message + ": in ResolveKeyword().", e);
            }


            return objResult;
        }

        #endregion // ResolveKeyword

        /// <summary>
        /// Splits a tag into an optional actor ID and a keyword name that must start with "KW_".
        /// For "ACT1.KW_BILL_ID", IndexOf gives 4, so the actor is "ACT1" and the keyword is
        /// Substring(5, 15 - 4 - 1 = 10), "KW_BILL_ID". "KW_A.B" takes the second branch whole.
        /// "ACT1.BILL" and ".KW_X" (dot at index 0) leave both at NullDefault.StringDefault, and
        /// since the prefix test is case-sensitive and runs before upper-casing, so does
        /// "kw_bill_id".
        /// </summary>
        private void ParsePossibleKeywordTag(ref string p_sKeywordTag, ref string p_sActorId, ref string p_sKeywordName)
        {
            string sKeywordTag    = p_sKeywordTag.Trim();

            string sActorId     = NullDefault.StringDefault;
            string sKeyword     = NullDefault.StringDefault;

            if (sKeywordTag.IndexOf(".") > 0 && !sKeywordTag.StartsWith("KW_"))
            {
                sActorId        = sKeywordTag.Substring(0,sKeywordTag.IndexOf("."));
                sKeyword        = sKeywordTag.Substring(sKeywordTag.IndexOf(".")+1,(sKeywordTag.Length-sActorId.Length-1));
                
                if (!sKeyword.StartsWith("KW_"))
                {
                    sActorId    = NullDefault.StringDefault;
                    sKeyword    = NullDefault.StringDefault;
                }
            }
            else if (sKeywordTag.StartsWith("KW_"))
            {
                sKeyword        = sKeywordTag;
            }

            // Tag and keyword name are returned upper-cased, but the actor ID keeps its original
            // case.
            p_sKeywordTag   = sKeywordTag.ToUpper();
            p_sActorId      = sActorId;
            p_sKeywordName  = sKeyword.ToUpper();
        }

        /// <summary>
        /// This is the derived keyword case.
        /// </summary>
        /// <param name="p_nDerivedKeywordKey"></param>
        /// <returns>Result.Success/Result.Failure</returns>
        private Result ResolveDerivedKeyword(   int p_nDerivedKeywordKey, bool p_bIsRequired,
                                                ref KeywordDataType p_enDataType,
                                                ref string p_sActorId,
                                                ref string p_sMoniker,
                                                ref string p_sProperty,
                                                ref ArrayList p_arDKWRules,
                                                ref ArrayList p_arDKWRuleParams
                                             )
        {
            // Loads the derived keyword and walks its rules in execution order. For each rule it
            // resolves KW_ parameters, finds the rule's public method by name and exact parameter
            // types, and appends a two-item list of MethodInfo and target object to p_arDKWRules
            // with the argument array at the same index in p_arDKWRuleParams; the lists are
            // created when the first method is found. Once objResult fails, later rules do
            // nothing.
            Result objResult        = Result.Success;

            try
            {
                IDerivedKeyword objDerivedKeyWord = ServerApplication.NewComponent("Welririx.Core.DataOutput.DerivedKeyword",this.m_objUserInfo) as IDerivedKeyword;
                if (objDerivedKeyWord != null)
                {
                    objDerivedKeyWord.DerivedKeywordKey = p_nDerivedKeywordKey;
                    objResult += objDerivedKeyWord.LoadByKey();
                    if (objResult.IsSuccess && !objResult.IsNoDataFound)
                    {
                        // The result of loading rules is not checked before the loop; a failure
                        // here makes each rule stop at the IsSuccess checks below.
                        objResult += objDerivedKeyWord.LoadRulesInExecutionOrder();

                        // Only the first rule resolves its parameter 0; later rules leave
                        // parameter 0 exactly as loaded and resolve only the rest.
                        bool bIsFirst = true;
                        foreach (IDerivedKeywordRule currentRule in objDerivedKeyWord.DerivedKeywordRules)
                        {
                            if (objResult.IsSuccess)
                            {
                                objResult   += currentRule.LoadParametersInOrder();
                            }
                            
                            if (objResult.IsSuccess)
                            {
                                // Left empty for a rule with no parameters, so GetMethod finds the
                                // parameterless overload.
                                Type[] aTypesOfParams = Type.EmptyTypes;
                                object[] aParams = new object[0];
                                // Types and values come back in parameter order and serve both to
                                // select the method overload and as its arguments, so their
                                // positions must match the method signature.
                                int nRuleMethodParameterCount = currentRule.ParameterCount;

                                if (nRuleMethodParameterCount > 0)
                                {
                                    aTypesOfParams = new Type[nRuleMethodParameterCount];
                                    aParams = new object[nRuleMethodParameterCount];
                                    objResult += currentRule.GetTypeAndValueOfParameters(ref aTypesOfParams, ref aParams);
                                    if (objResult.IsSuccess)
                                    {
                                        for(int iParamCount=0; objResult.IsSuccess && iParamCount<nRuleMethodParameterCount; iParamCount++)
                                        {
                                            if (bIsFirst || iParamCount > 0)
                                            {
                                                object objValue = aParams[iParamCount];
                                                if (objValue != null)
                                                {
                                                    string sParamValue = Converter.CastToString(objValue);
                                                    // Only values whose string form starts with "KW_"
                                                    // are resolved; any other parameter stays as loaded.
                                                    if (sParamValue.StartsWith("KW_") )
                                                    {
                                                        // Nested keywords get this keyword's actor prefix, if
                                                        // it has one, so they resolve against the same actor.
                                                        if (p_sActorId.Length > 0)
                                                            sParamValue = p_sActorId + "." + sParamValue;
                                                        string sMoniker = NullDefault.StringDefault;
                                                        string sProperty = NullDefault.StringDefault;
                                                        KeywordDataType enDataType = KeywordDataType.NULL;
                                                        string sSubActorId = NullDefault.StringDefault;
                                                        ArrayList arSubDKWRules = null;
                                                        ArrayList arSubDKWRuleParams = null;

                                                        // Nested resolution gets its own actor, moniker,
                                                        // property and rule lists; the nested keyword's own
                                                        // derived rules are not kept, only its moniker,
                                                        // property, data type and actor.
                                                        objResult += this.ResolveKeyword(sParamValue, p_bIsRequired, ref enDataType, ref sSubActorId, ref sMoniker, ref sProperty, ref arSubDKWRules, ref arSubDKWRuleParams);

                                                        // This break leaves only the parameter loop; the
                                                        // failed Result then skips the method lookup and
                                                        // every later rule.
                                                        if (!objResult.IsSuccess)
                                                            break;
                                                                        
                                                        if (iParamCount == 0) //Assumption is that the first parameter is always the one for which the Keyword is called.
                                                        {
                                                            p_sActorId  = sSubActorId;
                                                            p_sMoniker  = sMoniker;
                                                            p_sProperty = sProperty;
                                                            p_enDataType= enDataType;
                                                            // The first parameter's value is replaced with the
                                                            // default of its declared type from
                                                            // ConvertParamValueToType, so the stored argument
                                                            // array holds a typed default in that slot.
                                                            aParams[iParamCount] = this.ConvertParamValueToType(aTypesOfParams[iParamCount], aParams[iParamCount]);
                                                        }
                                                        else
                                                        {
                                                            // Other keyword parameters become strings: moniker
                                                            // "Bill" and property "DueDate" give
                                                            // "KW_Bill_DueDate", and an empty moniker gives just
                                                            // the property name.
                                                            if (sMoniker != "")
                                                                aParams[iParamCount] = "KW_" + sMoniker + "_" + sProperty;
                                                            else
                                                                aParams[iParamCount] = sProperty;

                                                        }
                                                    }
                                                }
                                                else{
                                                    // A null parameter value is an error even for
                                                    // optional columns and stops this rule's parameters.
                                                    objResult += new Result(this, 499, ResultSeverity.Error, "NULL Parameter value in ResolveDerivedKeyword().");
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (objResult.IsSuccess)
                                {
                                    object objRuleRef   = null;

                                    // A component that does not implement IKeywordRule here, or
                                    // IComponent in the other branch, becomes null through the
                                    // as-cast and is reported below.
                                    if (currentRule.InvokeMoniker.Equals("Welririx.Core.DataOutput.KeywordRule"))
                                    {
                                        if (m_objGenericRuleImplementation == null)
                                        {
                                            m_objGenericRuleImplementation = ServerApplication.NewComponent(currentRule.InvokeMoniker, this.UserInfo) as IKeywordRule;
                                        }

                                        objRuleRef = m_objGenericRuleImplementation;
                                    }
                                    else
                                    {
                                        objRuleRef = ServerApplication.NewComponent(currentRule.InvokeMoniker, this.UserInfo) as IComponent;
                                    }

                                    if (objRuleRef != null)
                                    {
                                        string sMethod = currentRule.Method;
                                        System.Type enumType = objRuleRef.GetType();
                                        // GetMethod needs an exact match on public method name and
                                        // parameter types; with Type.EmptyTypes it finds only the
                                        // parameterless overload, and types in the wrong order
                                        // make it return null.
                                        System.Reflection.MethodInfo objMethod = enumType.GetMethod(sMethod, aTypesOfParams);
                                        if (objMethod != null)
                                        {
                                            if (p_arDKWRules == null)
                                            {
                                                p_arDKWRules        = new ArrayList();
                                                p_arDKWRuleParams   = new ArrayList();
                                            }
                                            
                                            // Each rule entry is a two-element list, index 0 the
                                            // MethodInfo and index 1 the object to invoke it on;
                                            // its arguments sit at the same index in
                                            // p_arDKWRuleParams, so the two lists must stay in
                                            // step.
                                            ArrayList arReflectInfo = new ArrayList(2);
                                            arReflectInfo.Add(objMethod);
                                            arReflectInfo.Add(objRuleRef);

                                            p_arDKWRules.Add(arReflectInfo);
                                            p_arDKWRuleParams.Add(aParams);
                                        }
                                        else
                                        {
                                            // For a required column a missing method is an error.
                                            // For an optional one the result stays successful but
                                            // both lists are set to null, dropping entries from
                                            // earlier rules, and the break stops all later rules,
                                            // so the keyword resolves with no rules at all.
                                            if (p_bIsRequired)
                                            {
                                                objResult += new Result(this, 499, ResultSeverity.Error, "Unable to find method :" + sMethod + ": in BO having moniker :" + currentRule.InvokeMoniker + ": in ResolveDerivedKeyword().");
                                            }
                                            else//Ad-hoc logic to make the method optional.
                                            {
                                                p_arDKWRules = null;
                                                p_arDKWRuleParams = null;
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        objResult += new Result(this, 499, ResultSeverity.Error, "NULL object for rule :" + currentRule.InvokeMoniker + ": in ResolveDerivedKeyword().");
                                        break;
                                    }

                                }
                                // Reached only when no break occurred; later rules then skip their
                                // parameter 0.
                                bIsFirst = false;
                            }
                        }
                    }
                    else
                    {
                        objResult += new Result(this, 499, ResultSeverity.Error, "Unable to load DerivedKeyword in ResolveDerivedKeyword().");
                    }
                }
                else
                {
                    objResult += new Result(this, 499, ResultSeverity.Error, "NULL DerivedKeyword object in ResolveDerivedKeyword().");
                }
            }
            catch(Exception e)
            {
                // Any exception becomes an error Result carrying only the message text; the rule
                // lists may hold entries added before the exception.
                objResult += new Result(this, 499, ResultSeverity.Error, "UNHANDLED EXCEPTION in ResolveDerivedKeyword(). " + e.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Returns the default for the parameter type and ignores the incoming value. Matching is
        /// by Type.Name, so "Int32" means System.Int32, Object parameters get null, and any
        /// unlisted type, including a nullable DateTime whose name is "Nullable`1", gets the string
        /// default.
        /// </summary>
        private Object ConvertParamValueToType(Type p_objParamType, Object p_objValue)
        {
            try
            {
                switch (p_objParamType.Name) 
                {
                    case "Object":
                        p_objValue = null;
                        break;

                    case "DateTime":
                        p_objValue = Welririx.Core.Business.NullDefault.DateTimeDefault;
                        break;

                    case "Int16":
                    case "Int32":
                    case "Int64":
                        p_objValue = Welririx.Core.Business.NullDefault.IntDefault;
                        break;

                    case "Double":
                        p_objValue = Welririx.Core.Business.NullDefault.DoubleDefault;
                        break;

                    case "Decimal":
                        p_objValue = Welririx.Core.Business.NullDefault.DecimalDefault;
                        break;

                    default:
                        p_objValue = Welririx.Core.Business.NullDefault.StringDefault ;
                        break;
                }

                return p_objValue;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
