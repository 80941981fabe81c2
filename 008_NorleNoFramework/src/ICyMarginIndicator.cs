/*
 * Contracts for markers drawn in a document's margin. An indicator carries its line, its owning
 * document, a precedence for stacking and an optional glyph. A margin-indicator document stores
 * indicators, reports margin clicks and exposes its current line. The manager adds, removes, moves
 * and clears indicators across documents. It raises cancelable events before an add or remove and
 * plain events afterwards, and its generic queries select indicators by type T.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Framework {
    public interface ICyMarginIndicator {
        int LineNumber {
            get;
            set;
        }

        string CanonicalDocName {
            get;
        }

        // Data structure to use to 
        // determine precedence, highest is higher on the z-order.
        // The UI is responsible for determining the precedence
        // it will be hae how to weigh it against breakpoints, or color modifiers
        // or other indicators that are from the framework and not the plugin.
        int Precedence {
            get;
        }

        /// <summary>
        /// Both readable and writable, so an indicator's document can be assigned or changed after
        /// the indicator is created.
        /// </summary>
        ICyMarginIndicatorDocument Document {
            get;
            set;
        }
        
        object DocumentData {
            get;
        }

        /// <summary>
        /// Read together with GetDisplayImage, which supplies the image to show when there is a
        /// glyph.
        /// </summary>
        bool HasGlyph {
            get;
        }

        Image GetDisplayImage();
        
        string CanonicalAnchor { get; set; }
    }

    public interface ICyMarginIndicatorDocument : ICyDocument, ICyLoadedFile {
         event EventHandler<CyMarginClickedEventArgs> MarginClicked;

         void AddIndicator(ICyMarginIndicator indicator);
         void RemoveIndicator(ICyMarginIndicator indicator);
         void Refresh(ICyMarginIndicator indicator);
         /// <summary>
         /// The type parameter narrows results to indicators of type T on the given line.
         /// </summary>
         IEnumerable<T> GetIndicatorsAt<T>(int line)
          where T:ICyMarginIndicator;
         int CurrentLine {
             get;
         }
    }

    public interface ICyMarginIndicatorManager {
        /// <summary>
        /// The Adding and Removing events take cancelable arguments, so a handler can set them to
        /// cancel; the Added, Removed and Moved events carry plain arguments.
        /// </summary>
        event EventHandler<CyCancelableMarginIndicatorEventArgs> IndicatorAdding;
        event EventHandler<CyCancelableMarginIndicatorEventArgs> IndicatorRemoving;
        event EventHandler<CyMarginIndicatorEventArgs> IndicatorAdded;
        event EventHandler<CyMarginIndicatorEventArgs> IndicatorRemoved;
        event EventHandler<CyMarginIndicatorMovedEventArgs> IndicatorMoved;
        event EventHandler<CyMarginIndicatorMovingEventArgs> IndicatorMoving;
        event EventHandler<CyMarginClickedEventArgs> DocumentMarginClicked;

        void GotoIndicator(ICyMarginIndicator indicator);
        void AddIndicator(ICyMarginIndicatorDocument doc, ICyMarginIndicator indicator);
        void AddIndicatorRange(ICyMarginIndicatorDocument doc, IEnumerable<ICyMarginIndicator> indicator);
        void RemoveIndicator(ICyMarginIndicator indicator);
        void MoveIndicator(ICyMarginIndicator indicator, int newLineLocation);
        void ClearAllIndicators<T>()
         where T:ICyMarginIndicator;
        void ClearAllIndicators<T>(ICyMarginIndicatorDocument doc)
         where T:ICyMarginIndicator;
        ICollection<ICyMarginIndicator> GetIndicators<T>()
         where T:ICyMarginIndicator;
        /// <summary>
        /// Results are typed as ICyMarginIndicator rather than T, so callers must cast to the
        /// filtered type.
        /// </summary>
        ICollection<ICyMarginIndicator> GetIndicators<T>(ICyMarginIndicatorDocument doc)
         where T:ICyMarginIndicator;

         void Refresh(ICyMarginIndicator indicator);
    }
}
