using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using NorleNo.Common.Base.DocMgr;
using System.Runtime.Serialization.Formatters.Binary;
using NorleNo.Toolkit;
using System.Diagnostics;
using System.Security.Cryptography;

#if READ_GUIDS
using System.Resources;
#endif


namespace NorleNo.Common.Base
{
    public delegate void PostDeSerializeFixups(CyArchiver ar, object data);
    
    
    public enum CyArchiveType
    {
        XML,
        GZIP_XML, 
        BINARY,
        BINARY_V2,
    }

    // ------------------------------------------------------------------------
    // Serialization mode of custom data
    // ------------------------------------------------------------------------
    public enum CySerializationMode
    {
        STANDARD,
        USER,
        ZZZ,
    }

    // ------------------------------------------------------------------------
    // List of delegates
    // ------------------------------------------------------------------------
    public delegate void DnyamicSerDelegateV2(CyArchiver ar, object obj);
    public delegate object DnyamicDeSerDelegateV2(CyArchiver ar, object obj, CyInstanceDesc inst);
    public delegate object DnyamicCloneDelegateV2(CyArchiver ar, object dst, object src);
    public delegate object DnyamicFastCloneDelegateV2(ICyCloneHelper ar, object src);
    // ------------------------------------------------------------------------
    // CyArchiveDbg
    // 
    // Debug levels for archiver
    // ------------------------------------------------------------------------
    public enum CyArchiveDbgLevel
    {
        None,
        BasicStats,
        AdvancedStats,
        DbgTrace,
    }


    // ------------------------------------------------------------------------
    // Archiver interface
    // This set of interfcae allows custom data objects to have
    // functions which will be called by the archiver pre and post 
    // serailization hooks
    // ------------------------------------------------------------------------
    public interface ICyArchiverHooks
    {
        void BeforeSerializationHook(CyInstanceDesc inst, CyClassDesc cd);
        void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD);
    }


    // ------------------------------------------------------------------------
    // Version 2 Archiver interface
    // ------------------------------------------------------------------------
    public interface ICyArchiverHooksV2
    {
        void BeforeSerializationHookV2(CyArchiver ar);
        void AfterSerializationHookV2(CyArchiver ar);
        void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD);
    }


    // ------------------------------------------------------------------------
    // Custom data that can be serialized and cloned
    // ------------------------------------------------------------------------
    public interface ICyCustomData : IXmlSerializable, ICyCloneable<ICyCustomData>
    {
        CySerializationMode DataType
        {
            get;
        }

        string CanonicalAnchor
        {
            set;
        }

        CyErr DeserializationCleanup(CyAbsPath canonicalAnchor);
    }


    // ------------------------------------------------------------------------
    // Converts enum values of a given type to and from strings
    // ------------------------------------------------------------------------
    public interface ICyEnumArchiver
    {
        Type ForType
        {
            get;
        }

        ushort Version
        {
            get;
        }

        string Serialize(object obj);
        object DeSerialize(string str, ushort version);
    }


    // -----------------------------------------------------------------------
    public delegate object InstanceCreator(CyArchiver ar);
    public delegate object OnDeSerDelegateV2(object obj, CyInstanceDesc inst, CyClassDesc cd);
    public delegate object OnSerDelegateV2(object obj, CyArchiver ar);


} // namespace NorleNo.Common.Base
