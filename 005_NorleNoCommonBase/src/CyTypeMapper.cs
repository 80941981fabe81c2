/*
 * A process-wide singleton that maps GUIDs to types, types to GUIDs, and enum types to their
 * archiver objects. The first MapType or GetEnumHandler call runs PvtDoInit. PvtDoInit walks from
 * the entry assembly through its references recursively, skipping assemblies whose leading name
 * part is excluded. For assemblies carrying CyTypeMapperAssemblyAttribute, it maps their types
 * marked with CyTypeMapperAttribute. GetGuid answers from Type.GUID without a scan, and
 * ForceTypeLoadFromAssemblies reruns the walk on a background thread. The maps are read and
 * written under m_lock.
 */
namespace NorleNo.Common.Base {
	using System;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading;
	
	
	
	/// <summary>
	/// Responsible for simply lookup from types to Guids & vice-versa
	/// This object can be called from any thread in a fully threadsafe manner.
	/// this is a strongly desired invariant, however violations will probably not cause harm, 
	/// just failures of false-negative in terms of finding the right type from the Guid / Guid from type.
	/// </summary>
	public class CyTypeMapper {
		//
		// Fields
		//
		private Dictionary<Guid,Type> m_mapper;
		/// <summary>
		/// Filled by MapTypes and also by GetGuid for any type asked about; the string map holds
		/// the same GUIDs in Guid.ToString form.
		/// </summary>
		private Dictionary<Type,Guid> m_typeToGuid;
		private Dictionary<Type,string> m_typeToGuidStr;
		private CyDictionary<string,Assembly> m_nameToAssembly = new CyDictionary<string,Assembly>();
		/// <summary>
		/// Full names are recorded when an assembly is skipped by name or mapped, so the walk does
		/// not repeat it and reference cycles end.
		/// </summary>
		private HashSet<string> m_mappedAssemblies;
		/// <summary>
		/// Matched only against the part of an assembly's simple name before the first dot, with
		/// exact case: System.Xml is skipped, SystemTools is not.
		/// </summary>
		private readonly ISet<string> NonInterestingAssemblies = new HashSet<string>() {"System", "Microsoft", "ActiproSoftware", "mscorlib", "ICSharpCode", "MySql", "AxInterop", "Interop", "MigraDoc", "PdfSharp" };
		private readonly object m_lock;
		private bool m_haveMapped;
		private Dictionary<Type, ICyEnumArchiver> m_enumHandlers;
		//
		// Constructors
		//
		
		private CyTypeMapper() {
			m_mapper = new Dictionary<Guid, Type>();
			m_typeToGuid = new Dictionary<Type, Guid>();
			m_typeToGuidStr = new Dictionary<Type, string>();
			m_mappedAssemblies = new HashSet<string>();
			m_lock = new object();
			m_haveMapped = false;
			m_enumHandlers = new Dictionary<Type, ICyEnumArchiver>();
		}
		
		// static methods for Singleton Pattern
		private static CyTypeMapper _thisWrapper = null;
		private static readonly object _instLock = new object();
		
		/// <summary>
		/// returns an instance of this singleton class
		/// </summary>
		/// <returns></returns>
		public static CyTypeMapper GetInstance() {
			// Locking here stops racing first calls from building two instances.
			lock (_instLock) {
			if (_thisWrapper == null) {
				_thisWrapper = new CyTypeMapper();
			}
			return _thisWrapper;
			}
		}
		
		//
		// Methods
		//
		
		public Type MapType(Guid typeGuid) {
			Type retVal;
			lock (m_lock) {
				// Runs the full scan on the first lookup only; the nested lock on m_lock is
				// re-entrant on the same thread. A GUID that is not mapped throws
				// CyTypeMapperException.
				GetInstance().PvtDoInit(CyTypeMapperThreadArgs.Empty);
				if (!m_mapper.TryGetValue(typeGuid, out retVal))
                    throw new CyTypeMapperException("No type found with requested GUID: '" + typeGuid + "'");
				return retVal;
			}
		}

		public void GetGuid(Type type, out Guid guid) {
			lock (m_lock) {
				// Uses Type.GUID for any type, mapped or not, and caches it. Nothing is added to
				// m_mapper, so MapType cannot find a type that was only seen here.
				if (!m_typeToGuid.TryGetValue(type,out guid)) {
					guid = type.GUID;
					m_typeToGuid[type] = guid;
					m_typeToGuidStr[type] = guid.ToString();
				}
			}
		}

		public void GetGuid(Type type, out string guid) {
			lock (m_lock) {
				if (!m_typeToGuidStr.TryGetValue(type,out guid)) {
					var tmp = type.GUID;
					m_typeToGuid[type] = tmp;
					guid = tmp.ToString();
					m_typeToGuidStr[type] = guid;
				}
			}
		}

		public ICyEnumArchiver GetEnumHandler(Type enumType) {
			ICyEnumArchiver retVal;
			lock (m_lock) {
				GetInstance().PvtDoInit(CyTypeMapperThreadArgs.Empty);
				ICyEnumArchiver cyEh;
				// An enum with no registered handler gives null rather than an exception.
				if (m_enumHandlers.TryGetValue(enumType, out cyEh)) {
					retVal = cyEh;
				} else {
					retVal = null;
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Takes m_lock, like PvtDoInit.
		/// </summary>
		public static void pvt_MapTypesFromAssembly(Assembly start) {
			CyTypeMapper mapper = GetInstance();
			lock (mapper.m_lock) {
				mapper.FindInterestingAssemblies(start.GetName());
			}
		}
		
        /// <summary>
        /// Returns as soon as the thread starts, and a lookup that needs m_lock waits while the
        /// scan holds it. Force reruns the walk but keeps m_mappedAssemblies. Only assemblies not
        /// visited before, such as ones reachable only from relevantAsms, get mapped.
        /// </summary>
        public static void ForceTypeLoadFromAssemblies(IEnumerable<Assembly> relevantAsms) {
                CyTypeMapper mapper = GetInstance();
                CyTypeMapperThreadArgs initArgs = new CyTypeMapperThreadArgs { Force = true, RelevantAssemblies = new List<Assembly>(relevantAsms) };
                Thread thr = CyBasic.CreateThreadWithInvariantCulture(delegate(object o) {
                        // PvtDoInit has already reported the failure; nothing on this thread can handle it.
                        try { mapper.PvtDoInit(o); } catch (Exception e) { }
                });
                thr.Start(initArgs);
        }

		private class CyTypeMapperThreadArgs {
			/// <summary>
			/// Shared arguments for an unforced scan with no extra assemblies.
			/// </summary>
			static private CyTypeMapperThreadArgs m_empty = new CyTypeMapperThreadArgs { Force = false, RelevantAssemblies = new Assembly[] { } };
			private bool _force;
			public bool Force {
				get { return _force; }
				set { _force = value; }
			}

			private IEnumerable<Assembly> _relevantAsms;
			public IEnumerable<Assembly> RelevantAssemblies {
				get { return _relevantAsms; }
				set { _relevantAsms = value; }
			}

			public static CyTypeMapperThreadArgs Empty {
				get { return m_empty; }
			}

		}
		
		private void PvtDoInit(object initObj) {
			try {
				CyTypeMapperThreadArgs args = (CyTypeMapperThreadArgs)initObj;
				lock (m_lock) {
					// m_haveMapped is set only after the whole walk succeeds, so a scan that
					// throws is retried on the next lookup.
					if (!m_haveMapped || args.Force) {
						// Seeding m_nameToAssembly with the loaded assemblies lets GetAssembly
						// return them without calling Assembly.Load.
						foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) m_nameToAssembly[asm.FullName] = asm;
						// A host without a managed entry assembly (a test runner) starts from this one.
						Assembly entryAsm = Assembly.GetEntryAssembly() ?? typeof(CyTypeMapper).Assembly;
						FindInterestingAssemblies(entryAsm.GetName());
						foreach (Assembly asm in args.RelevantAssemblies) {
							FindInterestingAssemblies(asm.GetName());
						}
						m_haveMapped = true;
					}
				}
			} catch(Exception e) {
				// Reports the failure through the current application's message manager when there
				// is one, then rethrows to the caller.
				CyApp xApp = (CyApp)CyApp.GetCurrentApp();
				if (xApp != null && xApp.MessageManager != null) {
					bse.InternalError(xApp.MessageManager, 
					                   xApp.ExecutableName, 
					                   e.ToString());
				}
                throw;
			}
		}
		
		private void FindInterestingAssemblies(AssemblyName assemblyName) {
			if (m_mappedAssemblies.Contains(assemblyName.FullName)) {
				return;
			}
			
			// We're looking only at assemblies, whose name starts
			// with a name that's not on our list of non-interesting 
			// assemblies.
			
			String[] nameParts = assemblyName.Name.Split( new char [] { '.' }, 2 );
			if (this.NonInterestingAssemblies.Contains(nameParts[0])) {
				m_mappedAssemblies.Add(assemblyName.FullName);
				return;
			}
			
			Assembly curAssembly = GetAssembly(assemblyName);
			// Assembly.Load can resolve to an assembly with a different full name, such as another
			// version, so the resolved name is checked and recorded as well.
			if (curAssembly == null || m_mappedAssemblies.Contains(curAssembly.FullName)) {
				return;
			}
			m_mappedAssemblies.Add(curAssembly.FullName);
			MapTypes(curAssembly);
			
			
			AssemblyName[] referencedAssemblies = curAssembly.GetReferencedAssemblies();
			foreach (AssemblyName asmReference in referencedAssemblies) {
				FindInterestingAssemblies( asmReference  );
			}
		}

		private Assembly GetAssembly(AssemblyName asmName) {
			Assembly retVal = null;
			try {
				string fullName = asmName.FullName;
				
				Assembly asmTarget;
				if (!m_nameToAssembly.TryGetValue(fullName, out asmTarget)) {
					asmTarget = Assembly.Load(asmName);
					m_nameToAssembly.Add(fullName, asmTarget);
					retVal = asmTarget;
				} else {
					retVal = asmTarget;
				}
				
			} catch(Exception e) {
				// Any load failure aborts the whole walk, and the original exception is kept as
				// the inner one.
				throw new CyTypeMapperException(
				    String.Format("Failed to load assembly {0}: {1}", asmName.FullName, e.Message), e);
			}
			return retVal;
		}
		
		/// <summary>
		/// Sets m_haveMapped, so a later lookup never runs the full scan; it takes
		/// m_lock.
		/// </summary>
		internal void pvt_RemapType(Type t) {
			lock (m_lock) {
				m_haveMapped = true;
				// Indexer assignment replaces any type already under that GUID, where MapTypes
				// throws on a duplicate. The type-to-GUID maps are not updated.
				m_mapper[t.GUID] = t;
			}
		}
		
		private void MapTypes(Assembly curAssembly) {
			
			// Assemblies without CyTypeMapperAssemblyAttribute map no types, but
			// FindInterestingAssemblies still walks their references.
			if (!curAssembly.IsDefined(typeof(CyTypeMapperAssemblyAttribute), false)){
				return;
			}
			
			// lets go through the curAssembly, and map all it's CyTypeMapperAttributes classes...
			Type[] typesInAssembly = curAssembly.GetTypes();
			foreach (Type curType in typesInAssembly) {
				// Attributes count only when declared on the type itself. Only types that also
				// carry an explicit GuidAttribute enter the GUID maps, while the enum handler is
				// created either way.
				if (curType.IsDefined(typeof(CyTypeMapperAttribute), false)) {
					if (curType.IsDefined(typeof(CyEnumTypeArchiverAttribute), false)) {
						CreateEnumHandler(curType);
					}

					bool mappedByGuid = false;
					if (curType.IsDefined(typeof(System.Runtime.InteropServices.GuidAttribute), false)) {
						mappedByGuid = true;
					}
					if (mappedByGuid) {
						Guid curGuid = curType.GUID;
						m_typeToGuid[curType] = curGuid;
						m_typeToGuidStr[curType] = curGuid.ToString();
						try {
							m_mapper.Add(curGuid, curType);
						} catch (ArgumentException ae) {
							throw new ArgumentException(String.Format("{0} has the same GUID as {1} ({2})", curType.FullName, m_mapper[curType.GUID].FullName, curType.GUID), ae);
						}
					}				
				}
			}
		}
		
		private void CreateEnumHandler(Type curType) {
			// The true argument lets a non-public parameterless constructor be used. The handler
			// must implement ICyEnumArchiver and name an enum type in ForType, and each enum may
			// have only one handler; any failure throws CyTypeMapperException.
			object obj = Activator.CreateInstance(curType, true);
			
			ICyEnumArchiver enumHandler = obj as ICyEnumArchiver;
			if (enumHandler == null) {
				string cant = String.Format("Class {0} does not implement the ICyEnumArchiver interface", curType.FullName);
				throw new CyTypeMapperException(cant);
			}

			Type archiveType = enumHandler.ForType;
			if (archiveType == null || !archiveType.IsEnum) {
				string cant = String.Format("Class {0} does not return a proper enum type", curType.FullName);
				throw new CyTypeMapperException(cant);
			}
			ICyEnumArchiver existingHandler;
			if (m_enumHandlers.TryGetValue(archiveType, out existingHandler)) {
				string cant = String.Format("Type {0} already has a handler: {1}. Duplicate handler: {2}", archiveType.FullName, existingHandler.GetType().FullName, curType.FullName);
				throw new CyTypeMapperException(cant);
			}
			m_enumHandlers[archiveType] = enumHandler;
		}
	}
}
