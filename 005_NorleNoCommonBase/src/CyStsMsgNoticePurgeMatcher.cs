using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Class to purge status notices matching specific criteria.
    /// </summary>
    internal class CyStsMsgNoticePurgeMatcher
    {
        /// <summary>
        /// Matches a status message notice to a set of criteria.
        /// </summary>
        /// <remarks>If an argument is null, then the argument is irrelevant to the criteria.
        /// The method returns true if the status message notice matches the criteria.</remarks>
        /// <param name="srcs">A set of document locations that may be associated with the notice.</param>
        /// <param name="agent">The agent that posted the notice.</param>
        /// <param name="n">The notice to be considered.</param>
        /// <param name="projectID">The project id to be associated with the notice.</param>
        /// <returns>True if the notice matches the criteria.</returns>
        public static bool Match(IEnumerable<CyDocLoc> srcs, object agent, CyStsMsg n, Guid? projectID = null)
        {
            // Agent is compared by reference. A null agent or a null project ID leaves that
            // criterion unchecked.
            if ((agent != null && n.Agent != agent) ||
                   (projectID != null && n.ProjectId != projectID))
                return false;

                // A null location set matches any notice that passed the agent and project checks;
                // an empty set matches none.
                if (srcs == null)
                    return true;

                foreach (CyDocLoc l in srcs)
                {
                    if (n.ContainsLoc(l))
                        return true;
                }

                return false;
            }
        }
}
