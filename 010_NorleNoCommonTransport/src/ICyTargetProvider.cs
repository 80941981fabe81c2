/*
 * Receives a mutable IList of targets so that it can refine them in place.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    public interface ICyTargetProvider
    {
        #region Methods

        void TryRefineTargets(IList<IBrinoVexTarget> targets);

        #endregion
    }
}
