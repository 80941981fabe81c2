/*
 * Runs named work units in dependency order and helps harness tests tidy up and find their files.
 * A work list keeps each unit's name, work, dependency names and extra data at the same index of
 * four lists; MakeInitially and MakeFinally rewrite those dependency arrays before RunUnits
 * repeatedly calls the action on every unit whose dependencies have all run. The static helpers
 * delete a directory or file, wait for it to vanish and check the outcome through the harness, or
 * build a test workspace path from the test assembly's location.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace NorleNo.Common.Base
{
	#region Work container

	/// <summary>
	/// AddUnit and RemoveUnit must keep the four parallel lists the same length and in step, since
	/// one index addresses a unit in all of them.
	/// </summary>
	internal class CyHarnessWorkList<TWrk, TMisc>
	{
		public int Length {
			get { return m_names.Count; }
		}

		public CyHarnessWorkList() {
			m_names = new List<string>();
			m_work = new List<TWrk>();
			m_deps = new List<string[]>();
			m_misc = new List<TMisc>();
		}

		public void AddUnit(string wrkName, TWrk wrk, string[] deps, TMisc misc) {
			m_names.Add(wrkName);
			m_work.Add(wrk);
			m_deps.Add(deps);
			m_misc.Add(misc);
		}

		/// <summary>
		/// Every unit except this one and those the harness treats as finally units gets this
		/// unit's name appended to its dependencies; this unit's own dependencies become an empty
		/// array, so it is ready on the first pass.
		/// </summary>
		public void MakeInitially(int item) {
			string first = m_names[item];
			for (int i = 0; i < m_names.Count; ++i) {
				// for all other work items, traverse the dependency array.
				// if the item is not in the array then add the name of the item
				// as the first dependency
				if (i != item && !CyHarness.IsFinallyDependency(m_deps[i])) {
					string[] oldDep = m_deps[i];
					if (oldDep != null) {
						string[] newDep = new string[oldDep.Length + 1];
						int n = 0;
						foreach (string s in oldDep) {
							newDep[n++] = s;
						}
						newDep[oldDep.Length] = first;
						m_deps[i] = newDep;
					}
					else {
						string[] newDep = new string[1] { first };
						m_deps[i] = newDep;
					}
				}
			}
			List<string> firstdeps = new List<string>();
			m_deps[item] = firstdeps.ToArray();
		}

		/// <summary>
		/// The array names only units present now, so units added afterwards are not waited for.
		/// </summary>
		public void MakeFinally(int item) {
			List<string> fd = new List<string>();
			for (int i = 0; i < m_names.Count; ++i) {
				if (i != item) {
					fd.Add(m_names[i]);
				}
			}
			m_deps[item] = fd.ToArray();
		}

		/// <summary>
		/// Runs every unit whose dependencies have run; returns the report of the units left over,
		/// or null when all ran.
		/// </summary>
		public string RunUnits(CyHarnessWorkAction<TWrk,TMisc> action) {
			SortedList<string, object> sl = new SortedList<string, object>();
			bool reduced = true;
			// Passes repeat while one of them ran something; a name that is never added, or a
			// cycle, leaves its units behind for the report.
			while (reduced && m_names.Count > 0) {
				reduced = false;
				// Removing a unit shifts the next one into index i, which this pass then skips;
				// with A free and B depending on A, pass one runs A and pass two runs B.
				for (int i = 0; i < m_names.Count; ++i) {
					string wrkName = m_names[i];
					TWrk trg = m_work[i];
					string[] deps = m_deps[i];
					TMisc misc = m_misc[i];
					bool satisfied = true;
					int index = 0;
					// A null array counts as satisfied, so units left for the report always have
					// an array to list.
					while (satisfied && deps != null && index < deps.Length) {
						satisfied = sl.ContainsKey(deps[index]);
						++index;
					}
					if (satisfied) {
						action(trg, misc);
						reduced = true;
						RemoveUnit(wrkName);
						sl.Add(wrkName, null);
					}
				}
			}
			if (m_names.Count > 0) {
				StringBuilder sb = new StringBuilder();

				sb.Append("Unsatisfiable dependency found!\n\n");
				for (int i = 0; i < m_names.Count; ++i) {
					sb.AppendFormat("{0}:", m_names[i]);
					for (int j = 0; j < m_deps[i].Length; ++j) {
						sb.AppendFormat(" {0}", m_deps[i][j]);
					}
					sb.Append("\n");
				}
				return sb.ToString();
			}
			return null;
		}

		private void RemoveUnit(string wrkName) {
			int index = m_names.IndexOf(wrkName);
			m_names.RemoveAt(index);
			m_work.RemoveAt(index);
			m_deps.RemoveAt(index);
			m_misc.RemoveAt(index);
		}

		private List<string> m_names;
		private List<TWrk> m_work;
		private List<string[]> m_deps;
		private List<TMisc> m_misc;
	}

	#endregion

	public static class CyHarnessUtils
    {
        public static void DeleteDirectory(ICyTestHarness h, string dirName,
            bool recursive)
        {
            if (System.IO.Directory.Exists(dirName))
            {
                // Only the second attempt's error is checked when a retry happens.
                CyErr err = CyDirectory.Delete(dirName, recursive);
                if (System.IO.Directory.Exists(dirName))
                {
                    err = CyDirectory.Delete(dirName, recursive);
                }
                h.Check(err);
                int count = 0;
                // Deletion may finish late, so this polls up to WaitForMaxCount times, sleeping
                // WaitForQuantum each time, before the final checks.
                while (System.IO.Directory.Exists(dirName) &&
                    count < CyHarness.WaitForMaxCount)
                {
                    ++count;
                    System.Threading.Thread.Sleep(CyHarness.WaitForQuantum);
                }
            }
            h.Check(!System.IO.Directory.Exists(dirName));
            h.Check(!System.IO.File.Exists(dirName));
        }

        public static void DeleteFile(ICyTestHarness h, string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                CyErr err = CyFile.Delete(fileName);     
                h.Check(err);
                int count = 0;
                while (System.IO.File.Exists(fileName) &&
                    count < CyHarness.WaitForMaxCount)
                {
                    ++count;
                    System.Threading.Thread.Sleep(CyHarness.WaitForQuantum);
                }
            }
            h.Check(!System.IO.Directory.Exists(fileName));
            h.Check(!System.IO.File.Exists(fileName));
        }

        public static string GetUnitTestWorkspace(Type unitTestClassType, ICyTestHarness h,
		                                          string workspaceName)
        {
			// With the assembly at /bin/Tests.dll and workspace "w", the result is
			// /bin/test_files/Tests/w/w.cywrk.
			string execPath = System.IO.Path.GetDirectoryName(unitTestClassType.Assembly.Location);
			string wrkDir = System.IO.Path.Combine(execPath, "test_files");
			wrkDir = System.IO.Path.Combine(wrkDir,
				System.IO.Path.GetFileNameWithoutExtension(unitTestClassType.Assembly.Location));
			wrkDir = System.IO.Path.Combine(wrkDir, workspaceName);
			h.IsTrue(System.IO.Directory.Exists(wrkDir));
			string fullWrkName = string.Format("{0}.cywrk", workspaceName);
			fullWrkName = System.IO.Path.Combine(wrkDir, fullWrkName);
			h.Check(System.IO.File.Exists(fullWrkName));
			return fullWrkName;
        }
    }
}
