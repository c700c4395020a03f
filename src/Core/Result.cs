using System;
using System.Collections;

namespace Welririx.Core
{
    /// <summary>
    /// The outcome of an operation: a list of entries, each with its source, code, severity and
    /// message. A Result with no entry of severity Error or heavier is a success; results are
    /// gathered with +, which joins their entries.
    /// </summary>
    public class Result
    {
        private object m_objSource = null;
        private long m_lCode = 0;
        private ResultSeverity m_enSeverity = ResultSeverity.Information;
        private string m_sMessage = "";
        private Exception m_objException = null;
        private bool m_bIsNoDataFound = false;
        /// <summary>
        /// The entries; a Result made by a constructor is its own single entry.
        /// </summary>
        private ArrayList m_alEntries = new ArrayList();

        private Result()
        {
        }

        public Result(object p_objSource, long p_lCode, ResultSeverity p_enSeverity, string p_sMessage)
            : this(p_objSource, p_lCode, p_enSeverity, p_sMessage, null)
        {
        }

        public Result(object p_objSource, long p_lCode, ResultSeverity p_enSeverity, string p_sMessage, Exception p_objException)
        {
            this.m_objSource = p_objSource;
            this.m_lCode = p_lCode;
            this.m_enSeverity = p_enSeverity;
            this.m_sMessage = p_sMessage;
            this.m_objException = p_objException;
            this.m_alEntries.Add(this);
        }

        public Result(long p_lCode, ResultSeverity p_enSeverity, string p_sMessage)
            : this(null, p_lCode, p_enSeverity, p_sMessage, null)
        {
        }

        public Result(long p_lCode, ResultSeverity p_enSeverity, Exception p_objException)
            : this(null, p_lCode, p_enSeverity, p_objException.Message, p_objException)
        {
        }

        /// <summary>
        /// A new Result with no entries.
        /// </summary>
        public static Result Success
        {
            get
            {
                return new Result();
            }
        }

        /// <summary>
        /// A successful Result that tells a loader's caller that nothing matched.
        /// </summary>
        public static Result NoDataFound
        {
            get
            {
                Result objResult = new Result();
                objResult.m_bIsNoDataFound = true;
                return objResult;
            }
        }

        /// <summary>
        /// Joins the entries of both results into a new one; it is no data found when either is.
        /// </summary>
        public static Result operator +(Result p_objFirst, Result p_objSecond)
        {
            Result objResult = new Result();
            objResult.m_alEntries.AddRange(p_objFirst.m_alEntries);
            objResult.m_alEntries.AddRange(p_objSecond.m_alEntries);
            objResult.m_bIsNoDataFound = p_objFirst.m_bIsNoDataFound || p_objSecond.m_bIsNoDataFound;
            return objResult;
        }

        /// <summary>
        /// False once any entry is of severity Error or heavier; Information entries keep success.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                foreach (Result objEntry in this.m_alEntries)
                {
                    if (objEntry.m_enSeverity >= ResultSeverity.Error)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True when a loader found nothing that matched.
        /// </summary>
        public bool IsNoDataFound
        {
            get
            {
                return this.m_bIsNoDataFound;
            }
        }

        /// <summary>
        /// The messages of the entries, in the order they were gathered.
        /// </summary>
        public string[] Messages
        {
            get
            {
                string[] arrMessages = new string[this.m_alEntries.Count];
                for (int i = 0; i < arrMessages.Length; i++)
                {
                    arrMessages[i] = ((Result)this.m_alEntries[i]).m_sMessage;
                }
                return arrMessages;
            }
        }
    }
}
