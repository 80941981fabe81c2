namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A project that builds a program: an ELF file to debug and a hex file to program.
    /// </summary>
    public abstract class CyPrjMgmtProjectExe : CyPrjMgmtProject
    {
        protected CyPrjMgmtProjectExe(CyPrjMgmtWrkspc workspace, string virtualName)
            : base(workspace, virtualName)
        {
        }

        public string ElfFile { get; protected set; }
        public string HexFile { get; protected set; }

        /// <summary>
        /// The options given to the compiler when it compiles and links the sources.
        /// </summary>
        public string Flags { get; protected set; }
    }
}
