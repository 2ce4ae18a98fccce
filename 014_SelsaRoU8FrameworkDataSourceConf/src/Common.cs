/*
 * Hands out lazily created shared objects: one ConfigFromXML kept in a private static field, and
 * one U8ResService kept in CommonAPI.u8ResService, so every caller of these accessors gets the
 * same instances.
 */
using SelsaRo.U8.Framework.DataSourceConfig.BO;
using selsaro.VariousTech.securityAndCreditIdentity;
namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
    public class Common
    {
        private static SelsaRo.U8.Framework.DataSourceConfig.BO.ConfigFromXML DataSourceBO;

        public Common()
        {


        }

        internal static ConfigFromXML CallDataSourceBO()
        {
            if (DataSourceBO == null)
            {
                DataSourceBO = new ConfigFromXML();
            }
            return DataSourceBO;

        }
        /// <summary>
        /// Reuses whatever object CommonAPI.u8ResService already holds and casts it to
        /// U8ResService; a new one is created only when that field is null.
        /// </summary>
        internal static U8ResService CallU8ResService()
        {
            if (selsaro.VariousTech.securityAndCreditIdentity.CommonAPI.u8ResService == null)
            {
                selsaro.VariousTech.securityAndCreditIdentity.CommonAPI.u8ResService = new U8ResService();
            }
            return (U8ResService )selsaro.VariousTech.securityAndCreditIdentity.CommonAPI.u8ResService;
        }

        public void SynTaskServicePara( string DefaultCode)
        {
            // This local ConfigFromXML is a new instance of its own, not the shared one returned
            // by CallDataSourceBO.
            SelsaRo.U8.Framework.DataSourceConfig.BO.ConfigFromXML DataSourceBO = new ConfigFromXML(); 
            DataSourceBO.SynTaskServicePara(DefaultCode);  
        }

    }
}
