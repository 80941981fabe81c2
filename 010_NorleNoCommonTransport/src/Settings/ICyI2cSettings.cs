/*
 * I2C settings that hold a settable address and a memory offset size as ints, with a Save method.
 */
namespace NorleNo.Common.Transport.Settings
{
    public interface ICyI2cSettings : IBrinoVexSettings
    {
        #region Properties

        int SelectedI2cAddress { get; set; }
        int SelectedI2cMemoryOffsetSize { get; set; }

        #endregion
        
        void Save();
    }
}
