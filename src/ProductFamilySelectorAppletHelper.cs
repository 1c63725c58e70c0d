/*
 * Makes MetaDataApplet's tree-building and key-extraction methods available to
 * ProductFamilySelectorApplet, which creates one helper per request with its own Context. Each
 * member forwards to the base class. The overloads with fewer arguments fix the missing flag to
 * true.
 */
using Welririx.Data;
using Welririx.Data.Objects.OracleClient;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Security;
using Welririx.Security.Data;
using Welririx.Security.Data.Objects;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.GridEvents;
using Welririx.UI.Web.Events;

namespace Welririx.MetaData
{
    #region ProductFamilySelectorApplet

    /// <summary>
    /// Helper for MetaDataApplet for ProductFamilySelectorApplet only
    /// </summary>
    public class ProductFamilySelectorAppletHelper : MetaDataApplet
    {
        /// <summary>
        /// Helper ctor
        /// </summary>
        /// <param name="context"></param>
        public ProductFamilySelectorAppletHelper(Context context)
        {
            // Every forwarded call runs against this Context, which the selector supplies from its
            // RetrieveStateSettings.
            Context = context;
        }

        /// <summary>
        /// helper method
        /// </summary>
        /// <returns></returns>
        public Result PopulateNodeChildren(bool welririx)
        {
            // Fixes the first flag to true and passes the caller's value as the second.
            return PopulateNodeChildren(true, welririx);
        }

        /// <summary>
        /// helper method
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public new int ExtractPrimaryKey(string nodeID)
        {
            return base.ExtractPrimaryKey(nodeID);
        }

        /// <summary>
        /// helper method
        /// </summary>
        /// <returns></returns>
        public new Result ConstructInitialTree(bool prodOnly, bool welririx)
        {
            return base.ConstructInitialTree(prodOnly, welririx);
        }

        public new Result ConstructInitialTree(bool welririx)
        {
            // Fixes the families-only flag to true.
            return base.ConstructInitialTree(true, welririx);
        }
    }
    #endregion
}
