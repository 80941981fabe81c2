/*
 * Holds the editor name, guidance state and text, pin IDs and (port, pin) pairs of one physical
 * pin in read-only fields, so it can be passed by reference across app domains.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
#endregion

namespace NorleNo.JalneMex {
    #region DWR pin

    #region physical pin

    public class CyAutoDWRPhysicalPinInfo : System.MarshalByRefObject {

        public readonly string PinEditorDisplayName;

        public readonly CyAutoDWRPinGuidanceState GuidanceState;
        public readonly string GuidanceDetails;
        public readonly bool GuidanceIsPreferred;

        public readonly IEnumerable<string> PinIDs;

        /// <summary>
        /// The tuple is (Port, Pin)
        /// </summary>
        public readonly IEnumerable<Tuple<int, int>> PortPins;


        public CyAutoDWRPhysicalPinInfo(string pinEditorDisplayName, CyAutoDWRPinGuidanceState guidanceState, string guidanceDetails, bool guidanceIsPreferred, IEnumerable<string> pinIDs, IEnumerable<Tuple<int, int>> pads) {

            Contract.Requires(pinIDs != null);

            PinEditorDisplayName = pinEditorDisplayName;
            GuidanceState = guidanceState; GuidanceDetails = guidanceDetails; GuidanceIsPreferred = guidanceIsPreferred;
            // Both sequences are copied into new lists, so later changes to the caller's
            // collections don't show through. A null pads makes the List constructor throw
            // ArgumentNullException.
            PinIDs = new List<string>(pinIDs);
            PortPins = new List<Tuple<int, int>>(pads);
        }

        /// <summary>
        /// A null lease keeps the remoted object alive for the life of its app domain.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }

    }//class CyAutoDWRPhysicalPinInfo 

    #endregion

    #endregion

}//namespace NorleNo.JalneMex
