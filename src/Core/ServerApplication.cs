using System;
using System.Reflection;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.Core
{
    /// <summary>
    /// The application's settings and its factory of components by moniker.
    /// </summary>
    public static class ServerApplication
    {
        private static string m_sAgencyName = "";
        private static string m_sKeywordFilePath = "";

        /// <summary>
        /// The namespace of the agency's own objects, set by the caller.
        /// </summary>
        public static string AgencyName
        {
            get
            {
                return m_sAgencyName;
            }
            set
            {
                m_sAgencyName = value;
            }
        }

        /// <summary>
        /// The path of the keyword file that KeywordSetup and DerivedKeyword load from.
        /// </summary>
        public static string KeywordFilePath
        {
            get
            {
                return m_sKeywordFilePath;
            }
            set
            {
                m_sKeywordFilePath = value;
            }
        }

        /// <summary>
        /// Creates the component whose full type name is the moniker, looked up among the loaded
        /// assemblies, and hands a Component the user. Gives null for a moniker that names no
        /// component that can be created.
        /// </summary>
        public static IComponent NewComponent(string p_sMoniker, IAccessUser p_objUser)
        {
            if (p_sMoniker == null || p_sMoniker.Length == 0)
                return null;
            foreach (Assembly objAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type objType = objAssembly.GetType(p_sMoniker, false);
                if (objType != null && !objType.IsAbstract && typeof(IComponent).IsAssignableFrom(objType)
                    && objType.GetConstructor(Type.EmptyTypes) != null)
                {
                    IComponent objComponent = (IComponent)Activator.CreateInstance(objType);
                    if (objComponent is Component)
                        ((Component)objComponent).UserInfo = p_objUser;
                    return objComponent;
                }
            }
            return null;
        }
    }
}
