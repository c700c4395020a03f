/*
 * Holds ColumnInfo objects in a CollectionBase list and looks them up by moniker with linear
 * scans. Lookups compare monikers with case-sensitive string equality and stop at the first match,
 * so when monikers repeat only the earliest added column is found.
 */
using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;

namespace Welririx.Core.ImportEngine
{
	/// <summary>
    /// A typed collection to hold ColumnInfo objects
    /// </summary>
    public class ColumnInfoCollection : CollectionBase
    {
        public ColumnInfo this[int Index]
        {
            get
            {
                // The cast relies on every entry being a ColumnInfo, which holds as long as items
                // go in through Add; an index out of range throws from the underlying list.
                return (ColumnInfo) List[Index];
            }
        }

        public void Add(ColumnInfo p_objColumnInfo)
        {
            List.Add(p_objColumnInfo);
        }

        /// <summary>
        /// Method to check if a moniker is present in the column info collection.
        /// </summary>
        /// <param name="p_sMoniker">String for which to search.</param>
        /// <returns>true/false</returns>
        public bool Exists(string p_sMoniker)
        {
            try
            {
                bool bReturn = false;
                foreach(ColumnInfo currentColumnInfo in this)
                {
                    if(currentColumnInfo.Moniker == p_sMoniker)
                    {
                        bReturn = true;
                        break;
                    }
                }
                return bReturn;
            }
            catch(Exception)
            {
                throw;
            }
        }

        #region GetColumnInfoByMoniker
        public ColumnInfo GetColumnInfoByMoniker(string p_sMoniker)
        {
            
            // When nothing matches, this fresh ColumnInfo with default fields is returned rather
            // than null, so callers need no null check but must tell a miss from a match
            // themselves.
            ColumnInfo objColInfo = new ColumnInfo() ;
            
            try
            {
                foreach(ColumnInfo currentColumnInfo in this)
                {
                    if(p_sMoniker == currentColumnInfo.Moniker)
                    {
                        objColInfo = currentColumnInfo;
                        break;
                    }
                }
                
            }
            catch(Exception)
            {
                throw;
            }

            return objColInfo; 
        }
        
        #endregion // GetColumnInfoByMoniker
    }
}
