/*
 * Stamps audit fields on an entity before it is saved, attributing every change to the fixed
 * SystemUserId.
 */
using System;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.BLL.Utility
{
    internal class ModelBaseAuditHelper
    {
        internal const int SystemUserId = 9999;

        internal static void HandleModelBaseBeforeSave(ModelBase modelBase)
        {
            var currentUserId = SystemUserId;

            var currentUtc = DateTime.UtcNow;
            // An Id of zero or less marks a new record, which also gets creation fields; created
            // and modified times then share the same UtcNow reading.
            if (modelBase.Id <= 0)
            {
                modelBase.CreatedByUserId = currentUserId;
                modelBase.DateCreatedUTC = currentUtc;
            }

            modelBase.ModifiedByUserId = currentUserId;
            modelBase.DateModifiedUTC = currentUtc;
        }
    }
}
