/*
 * Holds the IRQ connection to a fixed-function block and a DMA. Each block is stored with its
 * signal name, exactly as the constructor receives them.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The structure represents the IRQ connection to FFBs/DMAs
    /// </summary>
    public class CyIrqConnectionInfo
    {
        public readonly string FFB;
        public readonly string FFBSig;
        public readonly string DMA;
        public readonly string DMASig;

        public CyIrqConnectionInfo(string ffb, string ffbSig, string dma, string dmaSig)
        {
            FFB = ffb;
            FFBSig = ffbSig;
            DMA = dma;
            DMASig = dmaSig;
        }
    }
}
