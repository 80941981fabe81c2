/*
 * Delegates and interfaces for property descriptors. These are a change callback given the new and
 * old values, and a validator that returns whether a value is acceptable and gives a message
 * through an out parameter. There is also an export and import pair for CyPropBag.
 */
using System.ComponentModel;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public delegate void CyPropChangedEvent(CyPropDescriptor pd, object newValue, object oldValue);
    public delegate bool CyPropValidator(PropertyDescriptor pd, object value, out string msg);

    // ------------------------------------------------------------------------
    internal interface ICyMetaPropDescriptorFriend
    {
        CyPropDescriptor GetRepresentitive();
    }

    // ------------------------------------------------------------------------
    internal interface ICyPropDescriptorValidate
    {
        bool ValidateValue(PropertyDescriptor pd, object value, out string msg);
    }

    // ------------------------------------------------------------------------
    public interface ICyPropEdit
    {
        CyPropBag Export();
        void Import(CyPropBag propBag);
    }
}
