/*
 * Reports a failure during type mapping and offers the usual exception constructors: a fixed
 * default message, a custom message, a wrapped inner exception, and serialization support.
 */
using System;

namespace NorleNo.Common.Base
{        
    public class CyTypeMapperException : Exception
    {
	    public CyTypeMapperException() : base("An error occurred during type mapping.") { }

	     public CyTypeMapperException(string message) : base(message) {}
	    
	     public CyTypeMapperException(string message, Exception innerException) : base(message, innerException) {}
     	
	    protected CyTypeMapperException(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

    }
}
