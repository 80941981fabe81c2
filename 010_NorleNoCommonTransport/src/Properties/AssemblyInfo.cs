// The type mapper reads the saved devices of this assembly from the settings by their Guids.
[assembly: NorleNo.Common.Base.CyTypeMapperAssembly]
