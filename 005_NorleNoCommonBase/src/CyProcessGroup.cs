/*
 * Holds application name strings and groups spawned processes so they can be ended together.
 * CyProductInfo is a fixed set of three names. Its factory takes the application name from the
 * Windows Forms product name. CyProcessGroup keeps spawners in the order they were added, and
 * Close kills each one.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
#pragma warning disable 1591
    public class CyProductInfo
    {
        public const string PRIVONO_CREATOR_PRODUCT_NAME = "PrivoNo Creator";

        public readonly string AppName;
        public readonly string ProductName;
        public readonly string ProductExe;

        public CyProductInfo(string appName, string productName, string productExe)
        {
            AppName = appName;
            ProductName = productName;
            ProductExe = productExe;
        }
        public static CyProductInfo CreatePrivoNoCreatorInfo()
        {
            return new CyProductInfo(System.Windows.Forms.Application.ProductName,
                                     PRIVONO_CREATOR_PRODUCT_NAME,
                                     "privono_creator.exe");
        }
    }
#pragma warning restore 1591

    /// <summary>
    /// Class encapsulation a group of related processes
    /// </summary>
    public class CyProcessGroup
    {
        IList<CySpawner> m_procs;
        public CyProcessGroup()
        {
            m_procs = new List<CySpawner>();
        }
        public CyErr AddProcess(CySpawner p)
        {
            m_procs.Add(p);
            // Always reports success; the spawner is stored exactly as passed in.
            return CyErr.OK;
        }
        public CyErr Close()
        {
            foreach (CySpawner s in m_procs)
            {
                // Each spawner stays in the list after it has been killed.
                s.Kill();
            }
            return CyErr.OK;
        }
    }
}
