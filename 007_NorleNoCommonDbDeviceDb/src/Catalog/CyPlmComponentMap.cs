/*
 * Builds, for one device, the set of component base names that device may use, from a whitelist
 * file. Each line of the file has the form "Component = Rsc, Rsc" or "Component = *". A component
 * is allowed when every resource it lists is supported on the device: present, positive if it
 * reads as an int, and true if it reads as a bool. A missing file leaves the set empty and records
 * no error. A parse or read failure writes a message, records the error and also leaves the set
 * empty, because the whole file is discarded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    class CyPlmComponentMap
    {
        /// <summary>
        /// Lookups ignore case, so "ADC" and "adc" are the same entry.
        /// </summary>
        readonly ISet<string> m_compBaseNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly List<CyErr> m_parseErrors = new List<CyErr>();

        public CyPlmComponentMap(ICyDcDevice device)
        {
            var app = CyApp.GetCurrentApp();
            Dictionary<string, IEnumerable<CyDevCatRscs>> compsPerResource = null;
            // The whitelist path from the marketing series is joined to the install folder.
            // `Path.Combine` returns the second path alone when it is rooted.
            var filePath = Path.Combine(app.InstallLocation, device.MarketingSeries.ComoponentWhitelist);
            if (File.Exists(filePath))
            {
                compsPerResource = LoadFile(filePath, m_parseErrors);
            }

            if (compsPerResource != null)
            {
                PopulateAllowedComponents(device, compsPerResource);
            }
        }

        public bool IsLegalComponentForPart(string compBaseName)
        {
            return m_compBaseNames.Contains(compBaseName);
        }

        public int ParseErrorCount
        {
            get { return m_parseErrors.Count; }
        }

        public IEnumerable<CyErr> ParseErrors
        {
            get { return m_parseErrors; }
        }

        #region Private Helpers

        /// <summary>
        /// A "*" entry has an empty resource list, so the inner loop never runs and the component
        /// is always added.
        /// </summary>
        void PopulateAllowedComponents(ICyDcDevice device, Dictionary<string, IEnumerable<CyDevCatRscs>> compsPerResource)
        {
            foreach (var compName in compsPerResource.Keys)
            {
                var isLegalComponent = true;
                foreach (var resource in compsPerResource[compName])
                {
                    var rsc = device.GetResource(resource);
                    if (!IsSupportedResource(rsc))
                    {
                        isLegalComponent = false;
                        break;
                    }
                }

                if (isLegalComponent)
                {
                    m_compBaseNames.Add(compName);
                }
            }
        }

        /// <summary>
        /// Text that is neither int nor bool counts as supported. "0", "-3" and "No" do not. The
        /// int test runs first, and "1" is not a bool here, so the two tests do not overlap on it.
        /// </summary>
        bool IsSupportedResource(CyDcResource resource)
        {
            if (resource == null)
            {
                return false;
            }

            if (resource.IsInt && resource.IntValue <= 0)
            {
                return false;
            }

            if (resource.IsBool && !resource.BoolValue)
            {
                return false;
            }

            return true;
        }

        // Returns a dictionary where the key is a component name without version information
        // and the value is an enumeration of resources listed for that component in the
        // whitelist file.
        static Dictionary<string, IEnumerable<CyDevCatRscs>> LoadFile(string path, List<CyErr> parseErrors)
        {
            CyErr err;
            var compsPerResource = new Dictionary<string, IEnumerable<CyDevCatRscs>>();

            try
            {
                // The file is parsed only when the read reports OK. Exceptions from reading or
                // parsing are turned into a `CyErr`, so callers never see them.
                using (var s = new StreamReader(CyDataFile.ReadFile(path, out err)))
                {
                    if (err.IsOK)
                    {
                        err = ParseFile(path, s, compsPerResource);
                    }
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }

            if (err.IsNotOK)
            {
                CyApp.GetCurrentApp().MessageManager.WriteLine(err.Message);
                // The partly filled dictionary is thrown away, so a file that fails halfway grants
                // no components.
                compsPerResource = new Dictionary<string, IEnumerable<CyDevCatRscs>>();
                parseErrors.Add(err);
            }

            return compsPerResource;
        }

        static CyErr ParseFile(string path, StreamReader s, Dictionary<string, IEnumerable<CyDevCatRscs>> compsPerResource)
        {
            // Every line is counted, comments and blank lines included, so the reported number
            // matches the line in the file.
            var lineNum = 0;
            while (!s.EndOfStream)
            {
                var line = s.ReadLine();
                ++lineNum;
                if (line != null)
                {
                    line = line.Trim();
                    // Only lines whose trimmed text starts with '#' are comments. A '#' later in a
                    // line is not removed.
                    if (!line.StartsWith("#") && line.Length > 0)
                    {
                        // Exactly one '=' is required, so "A=B=C" and a line with no '=' are both
                        // errors.
                        var parts = line.Split(new[] { '=' });
                        if (parts.Length != 2)
                        {
                            return ParseError(path, lineNum);
                        }

                        var component = parts[0].Trim();
                        // The dictionary compares keys with case, so "ADC" and "adc" are not
                        // duplicates here, although the final set merges them.
                        if (compsPerResource.ContainsKey(component))
                        {
                            return ParseError(path, lineNum);
                        }

                        var resourceList = new List<CyDevCatRscs>();
                        var resources = parts[1].Trim();
                        // "*" means the component needs no resources. An empty right side such as
                        // "A =" also ends with an empty list, so that component is allowed too.
                        if (resources != "*")
                        {
                            // `RemoveEmptyEntries` drops empty gaps such as ",,". A space-only
                            // piece such as ", ," stays, trims to empty, fails `Enum.TryParse`,
                            // and so causes a parse error.
                            var resourceParts = parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var resPart in resourceParts)
                            {
                                CyDevCatRscs rsc;
                                // Unknown names and a resource repeated on one line both fail.
                                // `Enum.TryParse` also accepts numeric text, even for undefined
                                // values.
                                if (!Enum.TryParse(resPart.Trim(), true, out rsc) || resourceList.Contains(rsc))
                                {
                                    return ParseError(path, lineNum);
                                }

                                resourceList.Add(rsc);
                            }
                        }

                        compsPerResource.Add(component, resourceList);
                    }
                }
            }

            // Parsing stops at the first bad line, so at most one error is reported per file.
            return CyErr.Ok;
        }

        static CyErr ParseError(string path, int lineNum)
        {
            return new CyErr("Parse error in '{0}' on line {1}", path, lineNum);
        }
        #endregion
    }
}
