// The type mapper reads the breakpoint types of this assembly from project files by their Guids.
[assembly: NorleNo.Common.Base.CyTypeMapperAssembly]
