/*
 * Zoomable view contract: scale factor, fit to page, fit to selection, and zoom command validity.
 */
namespace NorleNo.Framework {
    public interface ICyZoomTarget {
        float ZoomScale { get; set; }
        void ZoomToPage();
        void ZoomToSelection();
        bool IsZoomCommandValid(CyCommandID id);
    }
}
