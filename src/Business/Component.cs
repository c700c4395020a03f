using System;
using System.Collections;
using System.Reflection;
using Welririx.Core.AccessControl;

namespace Welririx.Core.Business
{
    /// <summary>
    /// The base of every component: properties by name through reflection, the agency's
    /// personalized children, and Add, Update and Delete through the component's data store.
    /// </summary>
    public abstract class Component : IComponent
    {
        private IAccessUser m_objUserInfo = null;
        private object m_objPrimaryKey = NullDefault.IntDefault;
        private ArrayList m_alAgencyChildren = new ArrayList();
        private ArrayList m_alTransactions = new ArrayList();

        /// <summary>
        /// The user the component was created for.
        /// </summary>
        public IAccessUser UserInfo
        {
            get
            {
                return this.m_objUserInfo;
            }
            set
            {
                this.m_objUserInfo = value;
            }
        }

        public object PrimaryKey
        {
            get
            {
                return this.m_objPrimaryKey;
            }
            set
            {
                this.m_objPrimaryKey = value;
            }
        }

        /// <summary>
        /// The store Add, Update and Delete go through; a component without one has null.
        /// </summary>
        public virtual IComponentData UnderlyingDataStore
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The value of the public property of that name, or null when there is none.
        /// </summary>
        public object GetProperty(string p_sProperty)
        {
            PropertyInfo objPropInfo = this.GetType().GetProperty(p_sProperty);
            if (objPropInfo == null)
                return null;
            return objPropInfo.GetValue(this, null);
        }

        /// <summary>
        /// Sets the public property of that name; a missing property or a value of the wrong type
        /// gives an error Result.
        /// </summary>
        public Result SetProperty(string p_sProperty, object p_objValue)
        {
            Result objResult = Result.Success;
            try
            {
                PropertyInfo objPropInfo = this.GetType().GetProperty(p_sProperty);
                if (objPropInfo == null)
                {
                    objResult += new Result(this, 100, ResultSeverity.Error, "Property " + p_sProperty + " is not found on " + this.GetType().FullName + ".");
                }
                else
                {
                    objPropInfo.SetValue(this, p_objValue, null);
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 100, ResultSeverity.Error, "Cannot set property " + p_sProperty + " of " + this.GetType().FullName + ". " + exp.Message, exp);
            }
            return objResult;
        }

        public IComponent[] GetAgencyChildren(string p_sMoniker)
        {
            ArrayList alChildren = new ArrayList();
            foreach (IComponent objChild in this.m_alAgencyChildren)
            {
                if (p_sMoniker == null || objChild.GetType().FullName == p_sMoniker)
                    alChildren.Add(objChild);
            }
            return (IComponent[])alChildren.ToArray(typeof(IComponent));
        }

        /// <summary>
        /// Gives the agency child of that moniker, made with NewComponent on first use and kept.
        /// </summary>
        public Result LoadPersonalizedComponent(string p_sMoniker, ref IEnhancedComponent p_objEnhancedComponent)
        {
            Result objResult = Result.Success;
            IComponent[] arrChildren = this.GetAgencyChildren(p_sMoniker);
            if (arrChildren.Length > 0)
            {
                p_objEnhancedComponent = (IEnhancedComponent)arrChildren[0];
            }
            else
            {
                p_objEnhancedComponent = ServerApplication.NewComponent(p_sMoniker, this.UserInfo) as IEnhancedComponent;
                if (p_objEnhancedComponent == null)
                    objResult += new Result(this, 101, ResultSeverity.Error, "Moniker " + p_sMoniker + " names no personalized component.");
                else
                    this.m_alAgencyChildren.Add(p_objEnhancedComponent);
            }
            return objResult;
        }

        public virtual Result Add()
        {
            return this.AddInternal();
        }

        public virtual Result Update()
        {
            return this.UpdateInternal();
        }

        public virtual Result Delete()
        {
            return this.DeleteInternal();
        }

        /// <summary>
        /// Opens a transaction of that name.
        /// </summary>
        protected Result BeginTransaction(string p_sName)
        {
            this.m_alTransactions.Add(p_sName);
            return Result.Success;
        }

        protected Result CommitTransaction(string p_sName)
        {
            return this.EndTransaction(p_sName);
        }

        protected Result RollBackTransaction(string p_sName)
        {
            return this.EndTransaction(p_sName);
        }

        /// <summary>
        /// Closes the open transaction of that name; an error when none is open.
        /// </summary>
        private Result EndTransaction(string p_sName)
        {
            Result objResult = Result.Success;
            if (this.m_alTransactions.Contains(p_sName))
                this.m_alTransactions.Remove(p_sName);
            else
                objResult += new Result(this, 102, ResultSeverity.Error, "No open transaction " + p_sName + ".");
            return objResult;
        }

        protected Result AddInternal()
        {
            if (this.UnderlyingDataStore == null)
                return this.NoDataStore();
            return this.UnderlyingDataStore.Add(this);
        }

        protected Result UpdateInternal()
        {
            if (this.UnderlyingDataStore == null)
                return this.NoDataStore();
            return this.UnderlyingDataStore.Update(this);
        }

        protected Result DeleteInternal()
        {
            if (this.UnderlyingDataStore == null)
                return this.NoDataStore();
            return this.UnderlyingDataStore.Delete(this);
        }

        private Result NoDataStore()
        {
            return new Result(this, 103, ResultSeverity.Error, "Component " + this.GetType().FullName + " has no data store.");
        }
    }
}
