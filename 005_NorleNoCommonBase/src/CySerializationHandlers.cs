/*
 * Caches, per type, the reflection handles and emitted delegates an archiver uses to serialize,
 * deserialize and clone instances of that type. The scanning constructor finds methods marked with
 * the handler attributes and picks the constructor that deserialization will call. The Prepare
 * methods later turn these into delegates through CyArchiver's emit helpers, each batch built once
 * under a shared lock. The V2 delegate properties stay null until the matching Prepare method has
 * run, and cloning preparation also runs serialization and deserialization preparation.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace NorleNo.Common.Base
{
    internal class CySerializationHandlers
    {
        /// <summary>
        /// Records only the type and the lock. No methods are scanned and no constructor is chosen,
        /// so every handle and delegate field keeps its default.
        /// </summary>
        public CySerializationHandlers(Type type)
        {
            m_type = type;
            m_lock = new object();
        }

        private ConstructorInfo m_deserCtor;
        private MethodInfo m_onBeforeSerializationHandler;
        private MethodInfo m_onDeserializationFixupHandler;
        private OnSerDelegateV2 m_onBeforeSerializationHandlerV2;
        private OnSerDelegateV2 m_onAfterSerializationHandlerV2;
        private OnDeSerDelegateV2 m_onDeserializationFixupHandlerV2;
        private DnyamicSerDelegateV2 m_dynamicSerV2;
        private DnyamicSerDelegateV2 m_dynamicSerDbgV2;
        private InstanceCreator m_deserCtorDel;
        private MethodInfo m_onBeforeSerMIV2;
        private MethodInfo m_onAfterSerMIV2;
        private MethodInfo m_onDeserializationFixupHandlerMIV2;
        private DnyamicCloneDelegateV2 m_dynClonerV2;
        private DnyamicCloneDelegateV2 m_dynClonerDbgV2;
        private ConstructorInfo m_ctorV2;
        private MethodInfo m_clonerV2;
        private DnyamicFastCloneDelegateV2 m_dynFastClonerV2;
        /// <summary>
        /// Defaults to true and is replaced by the CallFixup value of a CyClonerV2 attribute when
        /// one is found.
        /// </summary>
        private bool m_clonerCallFixupV2 = true;
        /// <summary>
        /// Guards the three Prepare methods so that concurrent callers emit each batch of delegates
        /// once.
        /// </summary>
        private object m_lock;

        private Type m_type;

        public ConstructorInfo DeserCtor
        {
            get { return m_deserCtor; }
        }

        public MethodInfo OnBeforeSerializationHandler
        {
            get { return m_onBeforeSerializationHandler; }
        }

        public MethodInfo OnDeserializationFixupHandler
        {
            get { return m_onDeserializationFixupHandler; }
        }

        public OnSerDelegateV2 OnBeforeSerializationHandlerV2
        {
            get { return m_onBeforeSerializationHandlerV2; }
        }

        public OnSerDelegateV2 OnAfterSerializationHandlerV2
        {
            get { return m_onAfterSerializationHandlerV2; }
        }

        public OnDeSerDelegateV2 OnDeserializationFixupHandlerV2
        {
            get { return m_onDeserializationFixupHandlerV2; }
        }

        public DnyamicSerDelegateV2 DynamicSerV2
        {
            get { return m_dynamicSerV2; }
        }

        /// <summary>
        /// Emitted on first read with the debug flag set, separately from
        /// PrepareForSerializationV2, which builds only the non-debug variant.
        /// </summary>
        public DnyamicSerDelegateV2 DynamicSerDbgV2
        {
            get 
            { 
                if (m_dynamicSerDbgV2 == null)
                    m_dynamicSerDbgV2 = CyArchiver.EmitSerializationCode(m_type, true); 
                return m_dynamicSerDbgV2; 
            }
        }

        public InstanceCreator DeserCtorDel
        {
            get { return m_deserCtorDel; }
        }

        public MethodInfo BeforeSerMIV2
        {
            get { return m_onBeforeSerMIV2; }
        }
        public MethodInfo AfterSerMIV2
        {
            get { return m_onAfterSerMIV2; }
        }
        public MethodInfo DeserializationFixupHandlerMIV2
        {
            get { return m_onDeserializationFixupHandlerMIV2; }
        }

        public DnyamicCloneDelegateV2 ClonerV2
        {
            get { return m_dynClonerV2; }
        }

        public DnyamicCloneDelegateV2 ClonerDbgV2
        {
            get { return m_dynClonerDbgV2; }
        }

        public DnyamicFastCloneDelegateV2 FastClonerV2
        {
            get { return m_dynFastClonerV2; }
        }

        /// <summary>
        /// True only when the cloner attribute did not turn fixup off and a fixup delegate exists,
        /// which needs PrepareForDeSerializationV2 to have run with a fixup method found.
        /// </summary>
        public bool CallFixupForFastClonerV2
        {
            get { return m_clonerCallFixupV2 && OnDeserializationFixupHandlerV2 != null; }
        }

        /// <summary>
        /// BINDING_FLAGS decides which methods and constructors are considered. A
        /// CySerializationException is thrown when an attribute marks more than one method or when
        /// no usable constructor exists.
        /// </summary>
        public CySerializationHandlers(Type type, BindingFlags BINDING_FLAGS)
        {
            m_type = type;
            m_lock = new object();

            MethodInfo[] methods = type.GetMethods(BINDING_FLAGS);

            foreach (MethodInfo mi in methods)
            {
                object[] cyHandlers;

                // Passing false reads only attributes declared on the method itself. One method
                // may carry several of these attributes and fill several slots.
                cyHandlers = mi.GetCustomAttributes(typeof(CyOnBeforeSerialization), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_onBeforeSerializationHandler != null)
                        throw new CySerializationException("Only one OnBeforeSerialization handler is permitted");
                    m_onBeforeSerializationHandler = mi;
                }

                cyHandlers = mi.GetCustomAttributes(typeof(CyOnDeserializationFixup), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_onDeserializationFixupHandler != null)
                        throw new CySerializationException("Only one OnDeserializationFixup handler is permitted");
                    m_onDeserializationFixupHandler = mi;
                }

                cyHandlers = mi.GetCustomAttributes(typeof(CyOnBeforeSerializationV2), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_onBeforeSerMIV2 != null)
                        throw new CySerializationException("Only one CyOnBeforeSerializationV2 handler is permitted");
                    m_onBeforeSerMIV2 = mi;
                }

                cyHandlers = mi.GetCustomAttributes(typeof(CyOnAfterSerializationV2), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_onAfterSerMIV2 != null)
                        throw new CySerializationException("Only one CyOnAfterSerializationV2 handler is permitted");
                    m_onAfterSerMIV2 = mi;
                }

                cyHandlers = mi.GetCustomAttributes(typeof(CyOnDeserializationFixupV2), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_onDeserializationFixupHandlerMIV2 != null)
                        throw new CySerializationException("Only one CyOnDeserializationFixupV2 handler is permitted");
                    m_onDeserializationFixupHandlerMIV2 = mi;
                }

                cyHandlers = mi.GetCustomAttributes(typeof(CyClonerV2), false);
                if (cyHandlers.Length > 0)
                {
                    if (m_clonerV2 != null)
                        throw new CySerializationException("Only one CyClonerV2 handler is permitted");
                    m_clonerV2 = mi;
                    // A non-empty result means the attribute is present, so the first element is
                    // cast to read its CallFixup setting.
                    CyClonerV2 cl = (CyClonerV2)cyHandlers[0];
                    m_clonerCallFixupV2 = cl.CallFixup;
                }
            }

            // When no V2 fixup method is marked, the method marked CyOnDeserializationFixup serves
            // as the V2 fixup too, so the older attribute still gets a V2 delegate.
            if (m_onDeserializationFixupHandlerMIV2 == null)
                m_onDeserializationFixupHandlerMIV2 = m_onDeserializationFixupHandler;

            // Looks for a constructor taking exactly one CyArchiver. Only types that
            // CySerializable.IsBuiltinType accepts may lack it.
            m_deserCtor = type.GetConstructor(BINDING_FLAGS, null, new Type[] { typeof(CyArchiver) }, null);

            if (m_deserCtor == null && !CySerializable.IsBuiltinType(type))
            {
                string msg = @"Cannot locate deserialization constructor for type " + type.FullName;
                throw new CySerializationException(msg);
            }

            ConstructorInfo ci = m_deserCtor;

            // Reached only for such builtin types, which fall back to a parameterless constructor.
            if (ci == null)
            {
                ci = type.GetConstructor(BINDING_FLAGS, null, Type.EmptyTypes, null);

                if (ci == null)
                {
                    string msg = string.Format("No appropriate ctor defined for desrialization for type " + type.FullName);
                    throw new CySerializationException(msg);
                }
            }

            // PrepareForDeSerializationV2 hands m_ctorV2 to EmitCtorCall, so it is either the
            // CyArchiver constructor or the parameterless one.
            m_ctorV2 = ci;
        }

        #region De\Serialization putting together methods

        /// <summary>
        /// This action puts together DynamicMethods for serialization using EMIT
        /// </summary>
        public void PrepareForSerializationV2()
        {
            lock (m_lock)
            {
                // The null check on the main serializer means the before and after hook delegates
                // are emitted in the same single pass. After the first call this block is skipped.
                if (m_dynamicSerV2 == null)
                {
                    m_dynamicSerV2 = CyArchiver.EmitSerializationCode(m_type, false);

                    if (m_onAfterSerMIV2 != null)
                        m_onAfterSerializationHandlerV2 = CyArchiver.EmitSerHookDelegate(m_type, m_onAfterSerMIV2, ".AfterSer");

                    if (m_onBeforeSerMIV2 != null)
                        m_onBeforeSerializationHandlerV2 = CyArchiver.EmitSerHookDelegate(m_type, m_onBeforeSerMIV2, ".BeforeSer");
                }
            }
        }

        /// <summary>
        /// This action puts together DynamicMethods for cloning using EMIT
        /// </summary>
        public void PrepareForCloningV2()
        {
            lock (m_lock)
            {
                if (m_dynClonerV2 == null)
                {
                    // A fast cloner is emitted only when a CyClonerV2 method was found; otherwise
                    // FastClonerV2 stays null.
                    if (m_clonerV2 != null)
                        m_dynFastClonerV2 = CyArchiver.EmitFastCloningCode(m_type, m_clonerV2);
                    m_dynClonerV2 = CyArchiver.EmitCloningCode(m_type, false);
                    // Both the normal and the debug cloning delegate are built here, so
                    // ClonerDbgV2 is set whenever ClonerV2 is.
                    m_dynClonerDbgV2 = CyArchiver.EmitCloningCode(m_type, true);
                }
            }

            // Called after the lock is released. Each takes the lock itself and skips work already
            // done, so repeated calls emit nothing new.
            PrepareForSerializationV2();
            PrepareForDeSerializationV2();
        }

        /// <summary>
        /// This action puts together DynamicMethods for deserialization using EMIT
        /// </summary>
        public void PrepareForDeSerializationV2()
        {
            lock (m_lock)
            {
                // Keyed on the constructor delegate, so the fixup delegate is emitted together
                // with it at most once.
                if (m_deserCtorDel == null)
                {
                    m_deserCtorDel = CyArchiver.EmitCtorCall(m_type, m_ctorV2);

                    if (m_onDeserializationFixupHandlerMIV2 != null)
                        m_onDeserializationFixupHandlerV2 = CyArchiver.EmitDeSerHookDelegate(m_type, m_onDeserializationFixupHandlerMIV2);
                }
            }
        }

        #endregion
    }
}
