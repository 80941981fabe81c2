using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The design-wide resource models of a project, by resource type. A plain project file
    /// holds none, so no model is found for it.
    /// </summary>
    public class CyPrjMgmtDWRMgr
    {
        private readonly Dictionary<CyResourceType, ICyResourceModel> m_models = new Dictionary<CyResourceType, ICyResourceModel>();

        public ICyResourceModel GetResourceModel(CyResourceType type)
        {
            ICyResourceModel model;
            return m_models.TryGetValue(type, out model) ? model : null;
        }
    }
}
