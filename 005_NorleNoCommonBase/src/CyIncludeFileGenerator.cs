using System;
using System.IO;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Base class for generating #define statements in a variety of files
    /// </summary>
    public abstract class CyIncludeFileGenerator
    {
        /// <summary>
        /// Passed into the header comment of every generated file, whatever its type.
        /// </summary>
        protected const string Description = "This file provides all of the address values for the entire PrivoNo device.";

        /// <summary>
        /// filename, minus path but with extension
        /// </summary>
        protected string FileName { get; private set; }

        /// <summary>
        /// Used both to open and to close the guard, so it must stay the same for the whole file.
        /// </summary>
        protected string GuardName { get; private set; }

        /// <summary>
        /// text writer for adding the text
        /// </summary>
        protected TextWriter Writer { get; private set; }

        protected string Notes { get; private set; }

        protected string PrivoNoCreatorVersion { get; private set; }

        /// <summary>
        /// The filename must be non-null, since the guard is derived from it. The third argument is
        /// stored as Notes for the file header.
        /// </summary>
        protected CyIncludeFileGenerator(TextWriter writer, string filename, string notes)
        {
            FileName = filename;
            // The guard is the file name upper-cased with every character other than a letter,
            // digit or underscore turned into an underscore, so "cydevice.h" becomes "CYDEVICE_H".
            GuardName = Regex.Replace(filename.ToUpperInvariant(), "[^a-z0-9_]", "_",
                                                         RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            Writer = writer;
            Notes = notes;
            // Read once, when the writer is created, so a current application instance must exist
            // at that point.
            PrivoNoCreatorVersion = CyApp.GetCurrentApp().AppMarketingProductNameWithVersion;
        }

        /// <summary>
        /// Write the beginning of the file using a notation appropriate for the file.
        /// </summary>
        public abstract void GenerateFileHeader();

        /// <summary>
        /// Write a comment, use sparingly.
        /// 
        /// ASM files don't have multi-line comments in all assemblers so don't throw
        /// an exception but do nothing in those cases.
        /// </summary>
        /// <param name="text"></param>
        public virtual void GenerateComment(string text)
        {
        }

        /// <summary>
        /// Write a define in a format specific to the type of the file.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public abstract void GenerateDefine(string name, string value);

        /// <summary>
        /// Write a define with a specific type in a format specific to the type of the file.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public abstract void GenerateDefine(string name, UInt32 value);

        /// <summary>
        /// Write the ending of the file using a notation appropriate for the file
        /// </summary>
        public abstract void GenerateFileFooter();

        /// <summary>
        /// C-style header file
        /// </summary>
        private class CyIncludeFileGeneratorC : CyIncludeFileGenerator
        {
            public CyIncludeFileGeneratorC(TextWriter writer, string filename, string description)
                : base(writer, filename, description)
            { }

            /// <summary>
            /// Call order is header, then defines and comments, then footer; the guard opened here
            /// only closes in the footer.
            /// </summary>
            public override void GenerateFileHeader()
            {
                Writer.WriteLine(CyBasic.GetFileCommentC(FileName, Notes, Description));
                Writer.WriteLine("#if !defined({0})", GuardName);
                Writer.WriteLine("#define {0}", GuardName);
            }

            public override void GenerateFileFooter()
            {
                Writer.WriteLine("#endif /* {0} */", GuardName);
            }

            public override void GenerateDefine(string name, string value)
            {
                Writer.WriteLine("#define {0} {1}", name, value);
            }

            public override void GenerateDefine(string name, UInt32 value)
            {
                // Always eight lower-case hex digits with a "u" suffix so the C compiler treats
                // the value as unsigned; 0xABCD is written as 0x0000abcdu.
                Writer.WriteLine("#define {0} 0x{1:x8}u",  name, value);
            }

            public override void GenerateComment(string text)
            {
                Writer.WriteLine("/* {0} */", text);
            }
        }

        /// <summary>
        /// KEIL assembly include file
        /// </summary>
        private class CyIncludeFileGeneratorAsmKeil : CyIncludeFileGenerator
        {
            public CyIncludeFileGeneratorAsmKeil(TextWriter writer, string filename, string description)
                : base(writer, filename, description)
            { }

            public override void GenerateFileHeader()
            {
                Writer.WriteLine(CyBasic.GetFileCommentAsm(FileName, Notes, Description));
                // This writer puts preprocessor include guards under an assembler-style comment
                // header; GenerateFileFooter must be called to close the #if opened here.
                Writer.WriteLine("#if !defined({0})", GuardName);
                Writer.WriteLine("#define {0}", GuardName);
            }

            public override void GenerateFileFooter()
            {
                Writer.WriteLine("#endif /* {0} */", GuardName);
            }

            public override void GenerateDefine(string name, string value)
            {
                Writer.WriteLine("{0} SET {1}", name, value);
            }

            public override void GenerateDefine(string name, UInt32 value)
            {
                // Goes through the string overload, so the value carries no "u" suffix; 0xABCD
                // becomes "NAME SET 0x0000abcd".
                GenerateDefine(name, string.Format("0x{0:x8}", value));
            }
        }

        /// <summary>
        /// GNU assembly include file
        /// </summary>
        private class CyIncludeFileGeneratorAsmGnu : CyIncludeFileGenerator
        {
            public CyIncludeFileGeneratorAsmGnu(TextWriter writer, string filename, string description)
                : base(writer, filename, description)
            { }

            public override void GenerateFileHeader()
            {
                // GNU files take a C-style comment header and have no include guard, which is why
                // the footer writes nothing.
                Writer.WriteLine(CyBasic.GetFileCommentC(FileName, Notes, Description));
            }

            public override void GenerateFileFooter()
            {
            }

            public override void GenerateDefine(string name, string value)
            {
                Writer.WriteLine(".set {0}, {1}", name, value);
            }

            public override void GenerateDefine(string name, UInt32 value)
            {
                GenerateDefine(name, string.Format("0x{0:x8}", value));
            }
        }

        /// <summary>
        /// RV assembly include file
        /// </summary>
        private class CyIncludeFileGeneratorAsmRv : CyIncludeFileGenerator
        {
            public CyIncludeFileGeneratorAsmRv(TextWriter writer, string filename, string description)
                : base(writer, filename, description)
            { }

            public override void GenerateFileHeader()
            {
                Writer.WriteLine(CyBasic.GetFileCommentAsm(FileName, Notes, Description));
            }

            public override void GenerateFileFooter()
            {
                // END closes the RV source, so nothing may be written after the footer.
                Writer.WriteLine("    END");
            }

            public override void GenerateDefine(string name, string value)
            {
                // Each define takes three lines and is skipped if the symbol is already defined,
                // so a repeated name keeps its first value instead of being redefined.
                Writer.WriteLine("    IF :LNOT::DEF:{0}", name);
                Writer.WriteLine("{0} EQU {1}", name, value);
                Writer.WriteLine("    ENDIF");
            }

            public override void GenerateDefine(string name, UInt32 value)
            {
                GenerateDefine(name, string.Format("0x{0:x8}", value));
            }
        }

        /// <summary>
        /// IAR Systems assembly include file
        /// </summary>
        private class CyIncludeFileGeneratorAsmIar : CyIncludeFileGenerator
        {
            public CyIncludeFileGeneratorAsmIar(TextWriter writer, string filename, string description)
                : base(writer, filename, description)
            { }

            /// <summary>
            /// IAR files have no include guard, so the footer writes nothing.
            /// </summary>
            public override void GenerateFileHeader()
            {
                Writer.WriteLine(CyBasic.GetFileCommentAsm(FileName, Notes, Description));
            }

            public override void GenerateFileFooter()
            {
            }

            public override void GenerateDefine(string name, string value)
            {
                Writer.WriteLine("#define {0} {1}", name, value);
            }

            public override void GenerateDefine(string name, UInt32 value)
            {
                GenerateDefine(name, string.Format("0x{0:x8}", value));
            }
        }


        /// <summary>
        /// Factory method to return the proper subclass instance for a file type.
        /// </summary>
        /// <param name="type">Type of file the methods will be creating definitions for</param>
        /// <param name="writer">Text writer object</param>
        /// <param name="filename">Name of file being written to</param>
        /// <param name="desc">Notes that will be stuffed into top of generated file as a comment</param>
        /// <returns></returns>
        public static CyIncludeFileGenerator Create(CyIncludeFileType type, TextWriter writer, string filename, string desc)
        {
            // Returns null for any type without a writer, so callers must check the result before
            // use.
            switch (type)
            {
                case CyIncludeFileType.C:
                    return new CyIncludeFileGeneratorC(writer, filename, desc);

                case CyIncludeFileType.ASMKEIL:
                    return new CyIncludeFileGeneratorAsmKeil(writer, filename, desc);

                case CyIncludeFileType.ASMGNU:
                    return new CyIncludeFileGeneratorAsmGnu(writer, filename, desc);

                case CyIncludeFileType.ASMRV:
                    return new CyIncludeFileGeneratorAsmRv(writer, filename, desc);

                case CyIncludeFileType.ASMIAR:
                    return new CyIncludeFileGeneratorAsmIar(writer, filename, desc);

                default:
                    return null;
            }
        }
    }
}
